/*
 * Builds the standard chart periods, each id a unit flag OR'd with a count, so MinuteUnit | 5
 * gives id 0x2005, whose Key is "m5" and which equals any other Period with that id.
 */
namespace Privotec.Core
{
    /// <summary>The standard chart periods.</summary>
    public static class Periods
    {
        /// <summary>
        /// Trend and tick take the reserved ids 1 and 2, outside the unit scheme, so their keys are
        /// "TREND" and "TICK".
        /// </summary>
        public static readonly Period trend = new Period(Period.TrendId, "分时");
        public static readonly Period tick = new Period(Period.TickId, "分笔");
        public static readonly Period five_sec = new Period(Period.SecondUnit | 5, "5秒");
        public static readonly Period ten_sec = new Period(Period.SecondUnit | 10, "10秒");
        public static readonly Period fifteen_sec = new Period(Period.SecondUnit | 15, "15秒");
        public static readonly Period thirty_sec = new Period(Period.SecondUnit | 30, "30秒");
        public static readonly Period one_min = new Period(Period.MinuteUnit | 1, "1分");
        public static readonly Period three_min = new Period(Period.MinuteUnit | 3, "3分");
        public static readonly Period five_min = new Period(Period.MinuteUnit | 5, "5分");
        public static readonly Period fifteen_min = new Period(Period.MinuteUnit | 15, "15分");
        public static readonly Period thirty_min = new Period(Period.MinuteUnit | 30, "30分");
        /// <summary>
        /// A count of 60 fits in the low 12 bits, so this stays a minute period with key "m60".
        /// </summary>
        public static readonly Period sixty_min = new Period(Period.MinuteUnit | 60, "60分");
        /// <summary>
        /// Id 0x4001 is the first id where IsOverDay turns true.
        /// </summary>
        public static readonly Period day = new Period(Period.DayUnit | 1, "日线");
        public static readonly Period week = new Period(Period.WeekUnit | 1, "周线");
        public static readonly Period month = new Period(Period.MonthUnit | 1, "月线");
        /// <summary>
        /// Month unit with count 3 (0x6003), so Key gives "SEASON" rather than "M3".
        /// </summary>
        public static readonly Period season = new Period(Period.MonthUnit | 3, "季线");
        public static readonly Period year = new Period(Period.YearUnit | 1, "年线");
    }
}
