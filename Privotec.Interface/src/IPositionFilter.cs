using System.Collections.Generic;
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 持仓列表过滤器
    /// </summary>
    public interface IPositionFilter
    {
        /// <summary>
        /// 过滤持仓列表
        /// </summary>
        List<PositionInfo> Filter(List<PositionInfo> positions);

        /// <summary>
        /// 获取可见的交易品种
        /// </summary>
        ProductClass[] GetVisibleProductClasses();

        /// <summary>
        /// 是否包含指定交易品种
        /// </summary>
        bool IncludesProductClass(ProductClass productClass);
    }
}
