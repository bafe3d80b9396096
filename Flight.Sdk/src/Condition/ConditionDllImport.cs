/*
 * Declares the managed bindings to the native ConditionCppWrap library: static extern entry points
 * that forward calls into unmanaged code, and the delegate shapes that native code calls back
 * through. Instance-level calls such as Init, Login and RegisterFront take an apiID string first.
 * Order operations instead take a request id plus a 64-bit investor key, the same ulong type
 * GetInvestorKey returns. Responses arrive through delegates that SubRspMethod registers under an
 * integer method type, and ReleaseCallBack removes them under that same type.
 */
using System;
using System.Runtime.InteropServices;

namespace Flight.Sdk.Condition;

internal class ConditionDllImport
{
    /// <summary>
    /// Every entry point binds to this library by name when it is first called, so a missing
    /// library fails as DllNotFoundException at that first call. A misspelled EntryPoint fails as
    /// EntryPointNotFoundException there too.
    /// </summary>
    private const string DllName = "ConditionCppWrap.dll";

    /// <summary>
    /// Which callback SubRspMethod registers (the values of Flight's DllCallBackType).
    /// </summary>
    public enum CallBackMethodType
    {
        FRONTCONNECTED = 1,
        FRONTDISCONNECTED = 2,
        RSP = 3,
    }

    [DllImport(DllName, EntryPoint = "SetSoftwareLicense_C", CharSet = CharSet.Ansi,
        CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetSoftwareLicense(string apiID, string license);

    /// <summary>
    /// A uint is used for the interval, so negative values cannot be expressed from this side.
    /// </summary>
    [DllImport(DllName, EntryPoint = "SetHeartBeatInterval_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetHeartBeatInterval(string apiID, uint i);

    [DllImport(DllName, EntryPoint = "Init_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern void Init(string apiID);

    [DllImport(DllName, EntryPoint = "Release_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern void Release(string apiID);

    /// <summary>
    /// A bool parameter marshals by default as a 4-byte Win32 BOOL, so the native export must read
    /// an int-sized value for isWriteLog.
    /// </summary>
    [DllImport(DllName, EntryPoint = "CreateApi_C", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CreateApi_C(string apiID, string logPath, bool isWriteLog);

    [DllImport(DllName, EntryPoint = "RegisterFront_C", CharSet = CharSet.Ansi,
        CallingConvention = CallingConvention.Cdecl)]
    public static extern void RegisterFront(string apiID, string address);

    [DllImport(DllName, EntryPoint = "Login_C", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern int Login(string apiID, int requestId, string clientId, string pwd, string version,
        string pcName, string hostName);

    /// <summary>
    /// The optional trailing arguments are filled in by the C# compiler at each call site. Callers
    /// that omit them pass empty strings rather than null pointers.
    /// </summary>
    [DllImport(DllName, EntryPoint = "LoginAccount_C", CharSet = CharSet.Ansi,
        CallingConvention = CallingConvention.Cdecl)]
    public static extern int LoginAccount(string apiID, int requestId, string qs_id, string wt_id, string client_id,
        string investor_id, string pwd, int interface_type, string collect_info, string client_info,
        string account_type, bool is_auto_confirm, bool is_sync_position, string trade_ip = "", string broker_id = "",
        string app_id = "", string authcode = "", string user_product_info = "");

    /// <summary>
    /// Arguments are matched to the native export by position only, so parameter order and types
    /// here must mirror the C signature exactly. The C# names have no effect on marshalling.
    /// </summary>
    [DllImport(DllName, EntryPoint = "ConditionInsertOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ConditionInsertOrder(int requestId, ulong investorKey, string investorId,
        string instrument_id, uint instrument_type, string exchange_id, int direction, string offsetFlag,
        int priceType, double limitPrice, uint volumn, uint validPeriodCount, string conditionSignal,
        int initFlag = 0, uint conditionType = 0, string conditionInfo = "", string brokerId = "",
        int slidePriceType = 1, double slideValue = 0);

    /// <summary>
    /// The whole condition item list crosses the boundary as one ANSI string. The native side
    /// parses it, and nothing here checks its content.
    /// </summary>
    [DllImport(DllName, EntryPoint = "ComplexConditionInsert_C", CharSet = CharSet.Ansi,
        CallingConvention = CallingConvention.Cdecl)]
    public static extern int ComplexConditionInsert(string apiID, int requestId, string conditionitem_list);

    [DllImport(DllName, EntryPoint = "ComplexConditionModify_C", CharSet = CharSet.Ansi,
        CallingConvention = CallingConvention.Cdecl)]
    public static extern int ComplexConditionModify(string apiID, int requestId, string conditionitem_list);

    /// <summary>
    /// ConditionQueryOrder, ConditionDeleteOrder, ConditionPauseOrder, ConditionActivateOrder and
    /// ConditionCancelOrder share one argument layout of request id, investor id, order number and
    /// investor key.
    /// </summary>
    [DllImport(DllName, EntryPoint = "ConditionQueryOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ConditionQueryOrder(int requestId, string investor_id, string order_no,
        ulong investor_key);

    [DllImport(DllName, EntryPoint = "ConditionMultiQueryOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ConditionMultiQueryOrder(int requestId, string investor_id,
        ulong investor_key, string broker_id, uint start_date, uint end_date, int condition_status,
        uint condition_type);

    [DllImport(DllName, EntryPoint = "ComplexConditionQuery_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ComplexConditionQuery(int requestId, string investor_id,
        ulong investor_key, string broker_id, uint start_date, uint end_date, int condition_status,
        uint condition_type, string order_no, uint instrument_type);

    [DllImport(DllName, EntryPoint = "ConditionDeleteOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ConditionDeleteOrder(int requestId, string investor_id, string order_no,
        ulong investor_key);

    /// <summary>
    /// Unlike ConditionInsertOrder, investorKey precedes investorId here, and conditionType is an
    /// int rather than a uint. Reordering either to match the insert call would scramble the native
    /// arguments.
    /// </summary>
    [DllImport(DllName, EntryPoint = "ConditionModifyOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ConditionModifyOrder(int requestId, string investorId, ulong investorKey, string order_no,
        int initFlag, int priceType, uint volumn, string conditionSignal, double limitPrice,
        uint validPeriodCount, int direction, string offsetFlag, int conditionType, int slidePriceType = 1,
        double slideValue = 0);

    [DllImport(DllName, EntryPoint = "ConditionPauseOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ConditionPauseOrder(int requestId, string investor_id, string order_no,
        ulong investor_key);

    [DllImport(DllName, EntryPoint = "ConditionActivateOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ConditionActivateOrder(int requestId, string investor_id, string order_no,
        ulong investor_key);

    [DllImport(DllName, EntryPoint = "ConditionCancelOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ConditionCancelOrder(int requestId, string investor_id, string order_no,
        ulong investor_key);
    
    [DllImport(DllName, EntryPoint = "ComplexConditionOrderQuery_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ComplexConditionOrderQuery(int requestId, ulong investor_key, string order_sys_id, string exchange_id, string trading_day);
    
    [DllImport(DllName, EntryPoint = "ComplexConditionAlterPrice_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ComplexConditionAlterPrice(int requestId, ulong investor_key, string nest_order_no, string condition_list, string cancel_req);

    /// <summary>
    /// The delegate is marshalled to a native function pointer only for as long as the managed
    /// delegate stays reachable. The caller must hold a reference to it until ReleaseCallBack runs
    /// for the same methodType, or the garbage collector may free it while native code still calls
    /// it.
    /// </summary>
    [DllImport(DllName, EntryPoint = "SubRspMethod", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SubRspMethod(string apiID, Delegate func, int methodType);
    
    [DllImport(DllName, EntryPoint = "GetInvestorKey_C", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern ulong GetInvestorKey(string apiID);

    /// <summary>
    /// The result is a raw pointer, and it is not converted here. A caller needing text must read
    /// it, for example with Marshal.PtrToStringAnsi, before passing a value to a string parameter
    /// such as trade_token.
    /// </summary>
    [DllImport(DllName, EntryPoint = "GetTradeToken_C", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetTradeToken(string apiID);

    [DllImport(DllName, EntryPoint = "ReleaseCallBack_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern void ReleaseCallBack(string apiID, int methodType);
    
    /// <summary>
    /// Every argument is positional, including the interleaved close/open pairs for instrument,
    /// exchange, time-volume condition and hedge flag. Swapping a pair silently crosses the two
    /// legs.
    /// </summary>
    [DllImport(DllName, EntryPoint = "InsertRepositionOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int InsertRepositionOrder(int request_id, ulong investor_key, string investor_id,
        uint reposition_type, double fixed_price_spread, uint order_interval, uint condition_type,
        string condition, string specify_start_date, string specify_start_time, string instrument_id_close,
        string instrument_id_open, uint instrument_type, string exchange_id_close, string exchange_id_open,
        uint order_price_type, uint direction, uint time_volume_condition_close, uint time_volume_condition_open,
        string comb_hedge_flag_close, string comb_hedge_flag_open, uint volume_total_original,
        uint volume_limit, uint order_chase_points, uint order_chase_count_limit, uint offset_flag_close,
        uint order_chase_interval, string trade_token);

    [DllImport(DllName, EntryPoint = "CancelRepositionOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CancelRepositionOrder(int request_id, ulong investor_key, string reposition_order_no);

    [DllImport(DllName, EntryPoint = "QueryRepositionOrder_C", CallingConvention = CallingConvention.Cdecl)]
    public static extern int QueryRepositionOrder(int request_id, ulong investor_key, string reposition_order_no,
        string start_time, string end_time, uint status);
    
    /// <summary>
    /// The Cdecl attribute makes the generated thunk match the calling convention the native
    /// library uses when invoking the pointer registered through SubRspMethod.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FrontConnected();

    /// <summary>
    /// On each callback the native char* arguments msg and result are copied into new managed
    /// strings. Handlers may therefore keep them after returning, and is_last marshals as a 4-byte
    /// BOOL.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void RspCommonMethod(int method_type, int reason, string msg, string result, int request_id,
        bool is_last);

    /// <summary>
    /// This carries only an integer reason and an ANSI message. It suits notifications that report
    /// a code with text and no request id.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void RspWithCodeAndMessage(int reason, string msg);
}
