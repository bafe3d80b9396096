namespace Privotec.Sdk
{
    /// <summary>
    /// Indicator packs a chart group is opened with: the trend chart's price-and-average pack and
    /// the tick chart's pack.
    /// </summary>
    public static class indictorskeys
    {
        public const string TrendAndMaPack = IndicatorIds.TrendAverageIndicatorId;
        public const string TickPack = IndicatorIds.TickIndicatorId;
    }
}
