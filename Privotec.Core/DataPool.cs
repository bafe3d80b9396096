namespace Privotec.Core
{
    /// <summary>
    /// The quote data the data centre keeps pushing to the terminal. When a market is initialised
    /// for a new trading day its subscriptions are made again, so that their pushes start from the
    /// new day's data.
    /// </summary>
    public static class DataPool
    {
        public static void MarketChanged(string market) => DataCenter.Current.Resubscribe(market);
    }
}
