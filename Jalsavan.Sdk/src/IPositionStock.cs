using Privotec.Core;
using System;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 持仓自选股票
    /// </summary>
    public interface IPositionStock
    {
        /// <summary>
        /// 是否含有该证券
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        bool Contains(Security security);

        /// <summary>
        /// 设置异步取持仓动作
        /// </summary>
        /// <param name="value">针对关联账户可能为真。如需拉取持仓可设置该值为假</param>
        void SetAsynctoSelf(bool value);
        /// <summary>
        /// Raised when the positions behind this list change.
        /// </summary>
        event Action PositionChanged;
    }
}
