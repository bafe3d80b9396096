/*
 * Declares the managed entry points into one native condition-order library. Each extern method
 * forwards to an exported C function of that DLL using the cdecl convention, and the three
 * delegate types describe the callbacks the library calls back into managed code. The calls cover
 * session setup (create, configure, register a front, log in, init, release), condition and
 * reposition order requests tagged with a request id, and registration of callbacks through
 * SubRspMethod and ReleaseCallBack. The session calls select a native instance by apiID. Most
 * order calls instead carry the investor key and id, while ComplexConditionInsert and
 * ComplexConditionModify take apiID.
 */
using System;
using System.Runtime.InteropServices;

namespace Flight.TradeCenter
{
    /// <summary>
    /// The class has only static extern members, a constant and nested types, and it holds no
    /// state, so nothing here enforces an order between the calls.
    /// </summary>
    class ConditionDllImport
    {
        /// <summary>
        /// Every import resolves against this one file name, and the runtime loads it on the first
        /// call to any of these methods, not when the class is first touched.
        /// </summary>
        private const string DllName = "ConditionCppWrap.dll";

        /// <summary>
        /// Which callback SubRspMethod registers.
        /// </summary>
        public enum DllCallBackType
        {
            ON_FRONT_CONNECTED = 1,
            ON_FRONT_DISCONNECTED = 2,
            COMMON = 3,
        }

        /// <summary>
        /// The Cdecl attribute makes the function pointer built from an instance of this delegate
        /// use the same convention as the imports, so native code can call it without corrupting
        /// the stack.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FrontConnected();

        /// <summary>
        /// With Ansi marshaling, the native char pointers msg and result arrive as managed string
        /// copies that are valid only for that call. is_last, being a bool, is marshaled by default
        /// as a four-byte integer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void RspCommonMethod(int method_type, int reason, string msg,
            string result, int request_id, bool is_last);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void RspWithCodeAndMessage(int reason, string msg);

        /// <summary>
        /// Strings are passed as ANSI copies. The imports below that name no CharSet still marshal
        /// strings as ANSI, because that is the DllImport default.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetSoftwareLicense_C", CharSet = CharSet.Ansi)]
        public static extern void SetSoftwareLicense(string apiID, string license);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetHeartBeatInterval_C")]
        public static extern void SetHeartBeatInterval(string apiID, UInt32 i);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Init_C")]
        public static extern void Init(string apiID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Release_C")]
        public static extern void Release(string apiID);

        /// <summary>
        /// The bool parameters here and elsewhere are marshaled by default as four-byte integers,
        /// so the widths on both sides must agree for the later arguments to line up.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CreateApi_C",
            CharSet = CharSet.Ansi)]
        internal static extern void CreateApi_C(string apiID, string logPath, bool isWriteLog, int legLevel, bool isWriteBusinessLog);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "RegisterFront_C",
            CharSet = CharSet.Ansi)]
        public static extern void RegisterFront(string apiID, string address);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Login_C",
            CharSet = CharSet.Ansi)]
        public static extern int Login(string apiID, int requestId, string clientId, string pwd, string version, string pcName, string hostName);

        /// <summary>
        /// The trailing parameters default to empty strings. C# inserts those defaults at each call
        /// site, so callers that omit them still pass empty strings, not null pointers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LoginAccount_C",
            CharSet = CharSet.Ansi)]
        public static extern int LoginAccount(string apiID, int requestId, string qs_id, string wt_id, string client_id, string investor_id, string pwd, int interface_type
            , string collect_info, string client_info, string account_type, bool is_auto_confirm, bool is_sync_position
            , string trade_ip = "", string broker_id = "", string app_id = "", string authcode = "", string user_product_info = "");

        /// <summary>
        /// This call takes no apiID and names the account only through investorKey and investorId.
        /// Example: a call that stops after conditionSignal passes initFlag 0, conditionType 0,
        /// conditionInfo "", brokerId "", slidePriceType 1 and slideValue 0.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConditionInsertOrder_C")]
        public static extern int ConditionInsertOrder(int requestId, UInt64 investorKey, string investorId,
            string instrument_id, UInt32 instrument_type, string exchange_id, int direction, string offsetFlag, int priceType, double limitPrice,
            UInt32 volumn, UInt32 validPeriodCount, string conditionSignal, int initFlag = 0, UInt32 conditionType = 0, string conditionInfo = "", string brokerId = "", int slidePriceType = 1, double slideValue = 0);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ComplexConditionInsert_C",
            CharSet = CharSet.Ansi)]
        public static extern int ComplexConditionInsert(string apiID, int requestId, string conditionitem_list);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ComplexConditionModify_C",
            CharSet = CharSet.Ansi)]
        public static extern int ComplexConditionModify(string apiID, int requestId, string conditionitem_list);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConditionQueryOrder_C")]
        public static extern int ConditionQueryOrder(int requestId, string investor_id, string order_no, UInt64 investor_key);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConditionMultiQueryOrder_C")]
        public static extern int ConditionMultiQueryOrder(int requestId, string investor_id, UInt64 investor_key,
            string broker_id, UInt32 start_date, UInt32 end_date, int condition_status, UInt32 condition_type);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ComplexConditionQuery_C")]
        public static extern int ComplexConditionQuery(int requestId, string investor_id, UInt64 investor_key,
            string broker_id, UInt32 start_date, UInt32 end_date, int condition_status, UInt32 condition_type, string order_no, UInt32 instrument_type);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConditionDeleteOrder_C")]
        public static extern int ConditionDeleteOrder(int requestId, string investor_id, string order_no, UInt64 investor_key);

        /// <summary>
        /// Here conditionType is an int, while ConditionInsertOrder declares it as UInt32. The
        /// sizes match, so only the signedness differs.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConditionModifyOrder_C")]
        public static extern int ConditionModifyOrder(int requestId, string investorId, UInt64 investorKey, string order_no, int initFlag, int priceType, UInt32 volumn, string conditionSignal, double limitPrice, UInt32 validPeriodCount, int direction, string offsetFlag, int conditionType, int slidePriceType = 1, double slideValue = 0);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConditionPauseOrder_C")]
        public static extern int ConditionPauseOrder(int requestId, string investor_id, string order_no, UInt64 investor_key);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConditionActivateOrder_C")]
        public static extern int ConditionActivateOrder(int requestId, string investor_id, string order_no, UInt64 investor_key);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConditionCancelOrder_C")]
        public static extern int ConditionCancelOrder(int requestId, string investor_id, string order_no, UInt64 investor_key);

        /// <summary>
        /// ulong is the same 64-bit type as the UInt64 used for investor_key elsewhere.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ComplexConditionOrderQuery_C")]
        public static extern int ComplexConditionOrderQuery(int requestId, ulong investor_key, string order_sys_id,
            string exchange_id, string trading_day);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ComplexConditionAlterPrice_C")]
        public static extern int ComplexConditionAlterPrice(int requestId, ulong investor_key, string nest_order_no, string condition_list, string cancel_req);

        /// <summary>
        /// The Delegate argument is marshaled as an unmanaged function pointer. The marshaler does
        /// not keep the delegate alive after this call returns, so the caller must hold a reference
        /// for as long as native code may invoke it, or the garbage collector can collect it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SubRspMethod")]
        public static extern void SubRspMethod(string apiID, Delegate func, int methodType);

        /// <summary>
        /// Returns the 64-bit key, the same width as the investorKey parameters of the order calls.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetInvestorKey_C",
            CharSet = CharSet.Ansi)]
        public static extern UInt64 GetInvestorKey(string apiID);

        /// <summary>
        /// Because the return type is IntPtr, the marshaler neither converts the result to a string
        /// nor frees it, so turning it into text is left to the caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetTradeToken_C",
            CharSet = CharSet.Ansi)]
        public static extern IntPtr GetTradeToken(string apiID);

        /// <summary>
        /// Takes a methodType int like SubRspMethod does, together with the apiID.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReleaseCallBack_C")]
        public static extern void ReleaseCallBack(string apiID, int methodType);

        /// <summary>
        /// Arguments are matched to native parameters only by position and width under cdecl.
        /// Reordering these parameters, or changing a width such as UInt32 to UInt64, shifts every
        /// later argument.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InsertRepositionOrder_C")]
        public static extern int InsertRepositionOrder(int request_id, UInt64 investor_key, string investor_id, UInt32 reposition_type, double fixed_price_spread, UInt32 order_interval, UInt32 condition_type,
            string condition, string specify_start_date, string specify_start_time, string instrument_id_close, string instrument_id_open, UInt32 instrument_type,
            string exchange_id_close, string exchange_id_open, UInt32 order_price_type, UInt32 direction, UInt32 time_volume_condition_close, UInt32 time_volume_condition_open,
            string comb_hedge_flag_close, string comb_hedge_flag_open, UInt32 volume_total_original, UInt32 volume_limit, UInt32 order_chase_points,
            UInt32 order_chase_count_limit, UInt32 offset_flag_close, UInt32 order_chase_interval, string trade_token);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CancelRepositionOrder_C")]
        public static extern int CancelRepositionOrder(int request_id, UInt64 investor_key, string reposition_order_no);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "QueryRepositionOrder_C")]
        public static extern int QueryRepositionOrder(int request_id, UInt64 investor_key, string reposition_order_no, string start_time, string end_time, UInt32 status);
    }
}
