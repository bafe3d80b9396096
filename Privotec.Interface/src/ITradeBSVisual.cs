using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 委买委卖Visual
    /// </summary>
    public interface ITradeBSVisual : IPaintDrawingVisual
    {
        /// <summary>
        /// Trade买卖参数
        /// </summary>
        List<TradeBSParameter> TradeBSParameters { get; set; }
    }
}
