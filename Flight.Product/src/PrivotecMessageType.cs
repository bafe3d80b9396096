namespace Flight.Product
{
    /// <summary>
    /// What a trade module message (MsgType.TradeModuleMsgId, MsgType.StockOptionModuleMsgId) asks of
    /// the trade windows; its number is the message text.
    /// </summary>
    public enum PrivotecMessageType
    {
        EmptyMainWindow = 1, // no known value (value chosen here)
        EmptyStockOptionMainTradeMainWindow = 2, // no known value (value chosen here)
    }
}
