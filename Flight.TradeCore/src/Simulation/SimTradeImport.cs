/*
 * Declares the native entry points of ConditionCppWrap.dll through P/Invoke, all with the cdecl
 * calling convention. The first group takes an apiID string and configures, starts, releases or
 * logs in a named API instance. The later calls take a request id and a 64-bit investor key and
 * send queries, orders, cancels, bank transfers and settlement requests. SubRspMethod hands a
 * managed delegate to the native side under a numeric function type. The records that
 * SimTradeConvert turns into models are string dictionaries keyed by the native field names.
 */
using System;
using System.Runtime.InteropServices;
namespace Flight.TradeCore.Simulation
{
    public class SimTradeImport
    {
        /// <summary>
        /// Resolved by the loader on the first call to any of these functions. If the library
        /// cannot be found, that call throws DllNotFoundException.
        /// </summary>
        const string DllName = @"ConditionCppWrap.dll";

        #region ConditionCppWrap.dll
        /// <summary>
        /// With CharSet.Ansi, each string is marshalled as a null-terminated ANSI char pointer.
        /// Declarations without CharSet get the same Ansi default, so every string in this class is
        /// passed the same way.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern void CreateApi_C(string apiID, string logPath, bool isWriteLog);

        /// <summary>
        /// A bool parameter is marshalled by default as a 4-byte Win32 BOOL, so the native
        /// parameter must be int-sized. The same holds for the other bool parameters here.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetReconnect_C(string apiID, bool need_reconnect);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern void SetSoftwareLicense_C(string apiID, string license);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetHeartBeatInterval_C(string apiID, int i);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern void RegisterFront_C(string apiID, string address);

        /// <summary>
        /// Takes only the instance id, so the front address, license, heartbeat and reconnect
        /// settings above need to be set under the same apiID first.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Init_C(string apiID);

        /// <summary>
        /// Releases the native instance for this apiID.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Release_C(string apiID);

        /// <summary>
        /// The returned int comes straight from native code and is not checked here.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern int Login_C(string apiID, int requestId, string clientId, string pwd, string version, string pcName, string hostName);

        /// <summary>
        /// Trailing parameters have C# default values, so callers that omit them pass empty
        /// strings, not null pointers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern int LoginAccount_C(string apiID, int requestId, string qs_id, string wt_id, string client_id, string investor_id, string pwd, int interface_type, string collect_info, string client_info, string account_type, bool is_auto_confirm, bool is_sync_position,
            string trade_ip = "", string broker_id = "", string app_id = "", string authcode = "", string user_product_info = "");

        /// <summary>
        /// From here on, calls identify the account by a 64-bit investor key instead of the apiID
        /// string. The requestId is passed through to the native side.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryAsset_C(int requestId, UInt64 investorId);

        /// <summary>
        /// Each filter defaults to an empty string when omitted.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryOrders_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "", string insert_time_start = "", string insert_time_end = "");

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryTrades_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "", string insert_time_start = "", string insert_time_end = "");

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryPosition_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "", string histirical = "");

        /// <summary>
        /// Unlike QueryPosition_C, the histirical argument comes before the optional filters and
        /// has no default, so every call must supply it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryPositionDetail_C(int requestId, UInt64 investor_key, string histirical, string instrument_id = "", string exchange_id = "");

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryCommissionRate_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "");

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryInstrument_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "");

        /// <summary>
        /// Price is passed as a double and the volume as a 32-bit int. The side, offset, price-type
        /// and hedge codes are passed as strings.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int InsertOrder_C(int request_id, UInt64 investor_key, string instrument_id, string exchange_id,
                                        string price_type, string direction, string offset_flag, string hedge_flag,
                                        double price, int volumn);
        /// <summary>
        /// Cancelling takes both the investor key and an investor id string, along with the
        /// exchange order id and the instrument.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int CancelOrder_C(int request_id, UInt64 investor_key, string investor_id, string exchange_id, string order_sys_id, string instrument_id);


        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryTransferSerial_C(int requestId, UInt64 investor_key, string bank_id, int currency_id, string start_date = "", string end_date = "");

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryBankAccountMoney_C(int requestId, UInt64 investor_key, string bank_id, int currency_id, string password, string bank_password);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryContractBank_C(int requestId, UInt64 investor_key);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryAccountregister_C(int requestId, UInt64 investor_key);

        /// <summary>
        /// The two transfer calls share one signature and differ only in direction. The amount is
        /// passed as a double.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FromBankToFuture_C(int requestId, UInt64 investor_key, string bank_id, int currency_id, string password, string bank_password, double trade_amount);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FromFutureToBank_C(int requestId, UInt64 investor_key, string bank_id, int currency_id, string password, string bank_password, double trade_amount);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ConfirmSettlementInfo_C(int requestId, UInt64 investor_key, string broker_id, string investor_id);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QuerySettlementInfoConfirm_C(int requestId, UInt64 investor_key, string broker_id, string investor_id);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QuerySettlementInfo_C(int requestId, UInt64 investor_key, string broker_id, string investor_id, string trading_day);

        /// <summary>
        /// The delegate is marshalled to a native function pointer, but the marshaller does not
        /// keep it alive. The caller must hold a reference for as long as native code may call it,
        /// or it can be collected by the garbage collector while still registered.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SubRspMethod(string apiID, Delegate func, int funcType);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryMarginRate_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "");

        /// <summary>
        /// actionType is sent as a plain int and autoClose as a 4-byte BOOL.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ExecOrderInsert_C(int requestID, UInt64 investorKey, string instrumentID, string exchangeID, string offsetFlag, int volumn, bool autoClose, int actionType);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ExecOrderCancel_C(int requestID, UInt64 investorKey, string instrumentID, string exchangeID, string orderID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryExecOrder_C(int requestID, UInt64 investorKey, string instrumentID, string exchangeID);

        /// <summary>
        /// The price argument is what the option cost query is computed from.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int QueryOptionCost_C(int requestID, UInt64 investorKey, string instrumentID, string exchangeID, double price);
        #endregion
    }
}
