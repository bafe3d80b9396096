namespace Privotec.Api.Quotes
{
    /// <summary>
    /// The rise and fall mode of the quotes: the reference price that a contract's rise, fall and
    /// their colours are measured against. The data process sets it from
    /// ChartShowConfig.RiseAndFallMode (0 settlement, 1 close, 2 open) and again on each change.
    /// </summary>
    public static class RiseType
    {
        /// <summary>
        /// One value per reference price; the other names are the spellings the screens use for
        /// the same mode.
        /// </summary>
        public enum RiseFallModeType
        {
            /// <summary>昨结算价</summary>
            Settlement = 0,
            PreSettlement = Settlement,
            Presettlement = Settlement,
            RiseFallModeType_PreSettlement = Settlement,
            ByContract = Settlement,
            RaiseRate = Settlement,

            /// <summary>昨收盘价</summary>
            Closing = 1,
            PreClose = Closing,
            Pre_Close = Closing,

            /// <summary>今开盘价</summary>
            Opening = 2,
            Open = Opening,
            TodayOpen = Opening,
            ByOpen = Opening,
            NowPrice = Opening,
            RiseFallModeType_OpenCompare = Opening,
            RaisePriceForAveragePrice = Opening,
        }

        /// <summary>
        /// The mode in force; Settlement until the configuration is read.
        /// </summary>
        public static RiseFallModeType ShowRiseType { get; set; } = RiseFallModeType.Settlement;
    }
}
