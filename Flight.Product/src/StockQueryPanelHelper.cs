namespace Flight.Product
{
    /// <summary>
    /// Panel widths of the stock-option trade screen: the trade board column and the query
    /// panel's width before the window is resized, as the futures trade screen sizes them.
    /// </summary>
    public static class StockQueryPanelHelper
    {
        public const int TradePanelWidth = 324;

        public const int DefaultQueryPanelWidth = 500;
    }
}
