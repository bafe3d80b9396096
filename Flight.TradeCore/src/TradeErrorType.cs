/*
 * Error kinds reported with trade errors; DisConnectExit and Exit share the value 2.
 */
namespace Flight.TradeCore
{
    public enum TradeErrorType
    {
        None = 0,
        DisConnectWarn = 1,
        DisConnectExit = 2,
        Exit = 2,
        ForQuote = 3,
    }
}
