namespace Flight.Base
{
    /// <summary>
    /// The condition server's order kinds (condition_type), as Product.Data's CondiOrderOp sends and reads
    /// them: plain, with stop orders, at the opening and reversing; a query for 225 asks for the
    /// four together. No code for ExchangeConditionOrder is known: its value, chosen here, matches none of
    /// those the server is sent here.
    /// </summary>
    public enum CondiRespOrderType
    {
        Common = 1,
        AutoOpenStopOrderByServerPrice = 32,
        AutoOpenOrderByServerPrice = 64,
        AutoReverseOrderByServerPrice = 128,
        ExchangeConditionOrder = 256,
    }
}
