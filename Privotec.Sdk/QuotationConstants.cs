namespace Privotec.Sdk
{
    /// <summary>
    /// The indicators a quote page's chart group shows by default: the trend chart's and the tick chart's.
    /// </summary>
    public static class QuotationConstants
    {
        public static readonly string[] TrendIndicatorKeys = { IndicatorIds.TrendAverageIndicatorId, IndicatorIds.TrendVolumeIndicatorId };
        public static readonly string[] TickIndicatorKeys = { IndicatorIds.TickIndicatorId };
    }
}
