using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 用于需要小窗口设置指标
    /// </summary>
    public interface ISmallWindowIndicatorConfig
    {
        /// <summary>
        /// 设置默认指标
        /// </summary>
        /// <param name="list">默认指标</param>
        void SetDefaultIndicators( List<string> list,string name );
    }
}
