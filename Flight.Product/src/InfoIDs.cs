namespace Flight.Product
{
    /// <summary>
    /// Usage-event ids (CbasCenter.SendCbas takes them as the event id) named by the trade windows.
    /// </summary>
    public static class InfoIDs
    {
        /// <summary>
        /// The trade windows' event id: the one the order and stop windows send as a number.
        /// </summary>
        public const int A2_TRADE_WINDOW = 4096;
    }
}
