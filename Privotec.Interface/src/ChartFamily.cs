namespace Privotec.Interface
{
    /// <summary>
    /// Top-level chart kind.
    /// </summary>
    public enum ChartFamily
    {
        /// <summary>
        /// 趋势
        /// </summary>
        Trend,

        /// <summary>
        /// 蜡烛
        /// </summary>
        Candle,

        /// <summary>
        /// 点结构表格
        /// </summary>
        Tick,

        // Callers' names for the members above.
        Tick_ = Tick,
        day = Candle,
        minute = Trend,
        trend = Trend,
        workspace = Candle
    }
}
