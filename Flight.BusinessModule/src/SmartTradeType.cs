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
        NormalTrade,
        // names the algorithm menu spells, in the order of the algorithms above
        [Description("定时拆单")] Timing = TimeSlicing, [Description("经典冰山")] Hide = ClassicIceberg, [Description("随机冰山")] ImplementationShortfall = RandomIceberg, [Description("随机冰山")] RandomIceBerg = RandomIceberg,
        [Description("高效冰山")] VolumnWeighted = EffcientIceberg, [Description("幽灵拆单")] Pegged = GhostOrderSplitting, [Description("TWAP")] Implementation = TWAP, [Description("VWAP")] Average = VWAP,
        [Description("普通交易")] Spread = NormalTrade,
        [Description("普通交易")] VarietyPoint = NormalTrade, // Flight.Product's mouse order board closes plainly (no algorithm config)
    }
}
