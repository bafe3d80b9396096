using System.Diagnostics;

namespace Privotec.Sdk
{
    /// <summary>
    /// The trade child processes the client started (the trading window, the stock trading
    /// window), so the client can end them when it exits; null while none runs.
    /// </summary>
    public static class trade_commands
    {
        public static Process TradeProcess;

        public static Process StockTradeWindowProcess;
    }
}
