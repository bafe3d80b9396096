/*
 * Kinds of trade message: transaction info or trade status.
 */
namespace Flight.TradeCore
{
    public enum TradeMsgType
    {
        TransactionInfo = 1,
        TradeStatus = 2
    }
}
