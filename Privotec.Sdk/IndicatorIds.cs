namespace Privotec.Sdk
{
    /// <summary>
    /// Keys of the chart indicators (the sets of shown and offered indicators hold them).
    /// </summary>
    public static class IndicatorIds
    {
        public const string TrendAverageIndicatorId = "TrendAverage";
        public const string TrendVolumeIndicatorId = "TrendVolume";
        public const string TrendFutureQZXVolumeIndicatorId = "TrendFutureQZXVolume";
        public const string TrendMacdIndicatorId = "TrendMACD";
        public const string TrendKdjIndicatorId = "TrendKDJ";
        public const string TrendRsiIndicatorId = "TrendRSI";
        public const string CandleIndicatorId = "Candle";
        public const string CandleMaIndicatorId = "CandleMA";
        public const string CandleVolumeIndicatorId = "CandleVolume";
        public const string TickIndicatorId = "Tick";
    }
}
