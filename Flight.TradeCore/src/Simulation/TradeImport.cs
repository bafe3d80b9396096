/*
 * Binds the simulation client library's C entry points with the cdecl convention, and strings go
 * as ANSI where marked. A caller starts with Initialize, registers callbacks with SubTradePush,
 * then sends requests, each tagged with a caller-chosen request id. Replies come later through
 * those callbacks, not as return values, and CloseT ends the session.
 */
using System.Runtime.InteropServices;

namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// P/Invoke declarations of the simulation counter's client library for SimTradeAdapter (v1):
    /// Initialize connects an account to the counter, SubTradePush registers the reply callbacks,
    /// and each request returns a negative value when it cannot be sent. The library is the one
    /// SimTradeImport names, so the same software licence guards it.
    /// </summary>
    public static class TradeImport
    {
        /// <summary>
        /// The library is resolved at the first call through the normal native search, so a missing
        /// file surfaces then as DllNotFoundException.
        /// </summary>
        const string DllName = @"ConditionCppWrap.dll";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Initialize(string address, string account);

        /// <summary>
        /// The delegates passed here must stay referenced by managed code while the library may
        /// call them, or the garbage collector can reclaim them.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SubTradePush(SimTradeAdapter.OnRspNofityDel onRspNofity, SimTradeAdapter.OnRspRowDel onRspRow);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseT();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QryAsset(int requestID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QryOrder(int requestID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QryPosition(int requestID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QryTrade(int requestID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int QryContract(int requestID, string symbol);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QryBank(int requestID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QryTransfer(int requestID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QryBankBalance(int requestID);

        /// <summary>
        /// Side and offset go as separate arguments, matching MNConvert's ToOrderSide and ToOffset.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int SendOrder(int requestID, string symbol, string orderSide, int offset, double price, int quantity, int orderType);

        /// <summary>
        /// A cancel names the order by the counter's order id together with its symbol and
        /// exchange.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int CancelOrder(int requestID, string orderID, string symbol, string exchange);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReqBankToBroker(int requestID, double amount);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReqBrokerToBank(int requestID, double amount);
    }
}
