namespace Flight.Sdk
{
    /// <summary>
    /// Usage-event ids the pages send through CbasCenter.SendCbas by name.
    /// </summary>
    public static class CbasEventId
    {
        /// <summary>
        /// A stock-option trade setting changed (the id the stock-option general settings page
        /// sends for its changes).
        /// </summary>
        public const int SzCqTradeSettingAction = 18;
    }
}
