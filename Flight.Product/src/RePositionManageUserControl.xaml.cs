/*
 * Two property bags with no behaviour. PositionContract carries a contract's code, display name,
 * side, long and short indicators, hedge indicator and hedge flag. RePosition pairs a display
 * name, empty by default, with a trigger condition type and a display flag.
 */
using Flight.Base;

namespace Flight.Product
{
    internal class PositionContract
    {
        public string CodeName { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public bool IsHedge { get; set; }
        public PosSide PosSide { get; set; }
        public bool IsLong { get; set; }
        public bool IsShort { get; set; }
        public HedgeFlag HedgeFlag { get; set; }
    }

    internal class RePosition
    {
        public string RePositionName { get; set; } = string.Empty;
        /// <summary>
        /// 触发类型
        /// </summary>
        public RepositionConditionType RepositionConditionType { get; set; }
        /// <summary>
        /// 是否显示价差价
        /// </summary>
        public bool IsShowPay { get; set; }
    }

}
