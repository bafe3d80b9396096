using System.ComponentModel;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// 止盈损方向类型
    /// </summary>
    public enum StopInputType
    {
        /// <summary>
        /// 跳点
        /// </summary>
        [Description("跳点")]
        Point=0,

        /// <summary>
        /// 限价差
        /// </summary>
        [Description("价差")]
        PriceDiff,

        /// <summary>
        /// 止损价
        /// </summary>
        [Description("价格")]
        Price,
        /// <summary>
        /// 盈亏值
        /// </summary>
        [Description("盈亏值")]
        Expected,
        /// <summary>
        /// 盈亏率
        /// </summary>
        [Description("盈亏率")]
        ExpectedRate,

    }
}
