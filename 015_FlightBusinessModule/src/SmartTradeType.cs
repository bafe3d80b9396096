using System.ComponentModel;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Kinds of smart order. Captions come from Description, and TWAP and VWAP show their own names
    /// as captions.
    /// </summary>
    public enum SmartTradeType
    {
        /// <summary>
        /// 定时拆单
        /// </summary>
        [Description("定时拆单")]
        TimeSlicing,
        /// <summary>
        /// 经典冰山
        /// </summary>
        [Description("经典冰山")]
        ClassicIceberg,
        /// <summary>
        /// 随机冰山
        /// </summary>
        [Description("随机冰山")]
        RandomIceberg,
        /// <summary>
        /// 高效冰山
        /// </summary>
        [Description("高效冰山")]
        EffcientIceberg,
        /// <summary>
        /// GhostOrderSplitting has a caption but no summary comment. EffcientIceberg is spelled
        /// that way in code.
        /// </summary>
        [Description("幽灵拆单")]
        GhostOrderSplitting,
        [Description("TWAP")]
        TWAP,
        [Description("VWAP")]
        VWAP,
        [Description("普通交易")]
        NormalTrade
    }
}
