/*
 * Wraps a native condition-order gateway API and turns its callback-style replies into awaitable
 * results. Each public request method takes a fresh request id, calls the native function, then
 * polls in WaitResponse. Meanwhile OnRspMethod, running on the gateway's callback thread, stores a
 * ResultInfo under that id through AddRsp. Multi-part query replies are first gathered by StepAdd
 * and posted as one list by ComplateStepAdd. Init must run first: it either connects and logs in
 * to a gateway or attaches to an API that already exists, and every request method checks for a
 * nonzero investorKey before sending. Pushes from the gateway are parsed and raised as the class's
 * events, with parent order ids attached from two lookup dictionaries.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using static Flight.Base.BrokerAccount;

namespace Flight.TradeCenter
{
    public class RequestSdkCondition : ICondiRequest, IDisposable
    {
        /// <summary>
        /// Source of request ids. Each request takes Interlocked.Increment, so the first id is 1
        /// and concurrent callers get distinct ids. CONTION_MESSAGE_REQUEST_ID sits at the top of
        /// the int range and is kept for the connect/login outcome.
        /// </summary>
        int _requestID = 0;
        /// <summary>
        /// Gateway-side investor number. 0 means not initialised, and every public request method
        /// refuses to send while it is 0. It is set by Init's attach path or by a successful
        /// account-login reply.
        /// </summary>
        ulong investorKey = 0;
        /// <summary>
        /// Completed replies keyed by request id, guarded by objLock. AddRsp writes, replacing any
        /// earlier entry for the same id. WaitResponse takes an entry and removes it. An entry
        /// nobody waits for stays until ClearCache.
        /// </summary>
        private readonly Dictionary<int, ResultInfo<object>> _messageDict = new Dictionary<int, ResultInfo<object>>();
        /// <summary>
        /// Partial query rows keyed by request id, guarded by partLocker. They stay here until the
        /// reply flagged is_last moves them into _messageDict as one list.
        /// </summary>
        private readonly Dictionary<int, List<object>> stepResponseDict = new Dictionary<int, List<object>>();
        private readonly object objLock = new object();
        private readonly object partLocker = new object();
        /// <summary>
        /// Token from the account-login reply, or read from the existing API on the attach path.
        /// CreateRepositionOrderAsync refuses to run without it.
        /// </summary>
        private string _tradeToken;
        /// <summary>
        /// The callback delegates are held in fields so they stay reachable for as long as this
        /// object lives, while the native side holds the pointers passed to SubRspMethod.
        /// </summary>
        private ConditionDllImport.FrontConnected frontConnected;
        private ConditionDllImport.RspWithCodeAndMessage frontDisConnected;
        private ConditionDllImport.RspCommonMethod rspMethod;
        /// <summary>
        /// Fixed slot in _messageDict for the connect/login outcome. Login posts its result here
        /// and Init(address) waits on it; this is separate from the per-call ids.
        /// </summary>
        private const int CONTION_MESSAGE_REQUEST_ID = int.MaxValue;
        private List<string> _gatewayAddressList;
        /// <summary>
        /// True once a connect-and-login has succeeded. OnFrontConnected uses it to tell a failed
        /// reconnection apart from the first attempt.
        /// </summary>
        private bool _hasLoginSuccess;
        private bool isDisposed;
        private readonly object disposeLock = new object();

        /// <summary>
        /// Parent mapping in two steps. At submit time, the request id (as a string) maps to the
        /// caller's ParentOrderID. When the insert reply arrives, AddRspOrder or AddRspComplexOrder
        /// copies that parent into _orderParentDict keyed by the gateway order number. Change
        /// pushes then use that key to set ParentOrderID. Neither map is trimmed except by
        /// ClearCache.
        /// </summary>
        private Dictionary<string, string> _parentOrderDict = new Dictionary<string, string>();
        private Dictionary<string, string> _orderParentDict = new Dictionary<string, string>();

        /// <summary>
        /// Must be filled before Init. counter_type, client_id and wtid form the API key, and
        /// is_need_init chooses both the init path and what Dispose releases.
        /// </summary>
        public CondiLoginReq LoginInfo { get; set; } = new CondiLoginReq();

        /// <summary>
        /// Raised from the callback path for single and nested condition-order pushes (trigger,
        /// change and complex change), always with LoginInfo.Account as the account.
        /// </summary>
        public event Action<BrokerAccount, CondiRespOrder> ConditionOrderChanged;
        public event Action<BrokerAccount, RepositionRspInfo> RePostionOrderChanged;

        public event Action<BrokerAccount, bool> Inited;
        public event Action<BrokerAccount, string, double> TriggerPriceChanged;

        /// <summary>
        /// Raised for pushes that link nested condition orders to an exchange order; see
        /// OnRtnOrderRelativeComplexCondition.
        /// </summary>
        public event Action<BrokerAccount, CondiQryNestOrdersResult> OrderRelativeConditionCreated;
        /// <summary>
        /// The list is kept by reference. TestAndConnect later shuffles it with RandomSort, which
        /// empties this same list object and replaces the field with a new list.
        /// </summary>
        public RequestSdkCondition(List<string> addressList)
        {
            _gatewayAddressList = addressList;
        }
        /// <summary>
        /// The finalizer path releases the native handle through Dispose(false) but leaves the
        /// managed caches alone.
        /// </summary>
        ~RequestSdkCondition()
        {
            Dispose(false);
        }
        /// <summary>
        /// Returns an empty string on success or an error message. With is_need_init, connection
        /// and login go through TestAndConnect, and _hasLoginSuccess is set only after that
        /// succeeds. Otherwise the API instance named by GetApiID must already exist: only the
        /// COMMON callback is attached, and the investor key and trade token are read from the
        /// instance. A key of 0 on that path is reported as failure.
        /// </summary>
        public async Task<string> Init()
        {
            // Reset first, so a connect callback that arrives during a fresh init does not report
            // a reconnection failure.
            _hasLoginSuccess = false;

            if (LoginInfo.is_need_init)
            {
                var initResp = await TestAndConnect();
                if (initResp.IsError)
                {
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokePrintLogMessage("条件单初始化失败：" + initResp.ErrorMsg + "，使用条件单需重新登录", LoginInfo.Account);
                    return initResp.ErrorMsg;
                }
                _hasLoginSuccess = true;
            }
            else
            {
                rspMethod = OnRspMethod;
                ConditionDllImport.SubRspMethod(GetApiID(), rspMethod, (int)ConditionDllImport.DllCallBackType.COMMON);
                investorKey = ConditionDllImport.GetInvestorKey(GetApiID());
                var tokenJson = ConditionDllImport.GetTradeToken(GetApiID());
                // PtrToStringAnsi copies the native ANSI string, and a zero pointer gives null. A
                // null token later makes CreateRepositionOrderAsync refuse to run.
                var tokenStr = Marshal.PtrToStringAnsi(tokenJson);
                _tradeToken = tokenStr;
                if (investorKey == 0)
                {
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokePrintLogMessage("条件单：获取投资者唯一编号失败，使用条件单需重新登录", LoginInfo.Account);
                    return "条件单：获取投资者唯一编号失败";
                }
                LogHelper.Trade.LogInfo($"{LoginInfo.Account.AccountID} 条件单获取投资者唯一编号:{investorKey}");
            }
            return string.Empty;
        }

        /// <summary>
        /// Key for the native API instance; every ConditionDllImport call that takes an id passes
        /// this one. With CounterType.SFIT it is client_id alone. Otherwise wtid is appended to
        /// client_id, so client_id "100" and wtid "7" give "1007".
        /// </summary>
        string GetApiID()
        {
            if (LoginInfo.counter_type == CounterType.SFIT)
            {
                return LoginInfo.client_id;
            }
            return LoginInfo.client_id + LoginInfo.wtid;
        }
        /// <summary>
        /// Tries gateway addresses in random order and returns the first Init(address) result that
        /// is not a timeout. Each address has the form ip:port and is first probed with a raw TCP
        /// connect limited to one second. Addresses that fail to parse or that throw are removed
        /// from the list; ones that don't answer in time are skipped but kept. A result with
        /// ErrorNo -2, WaitResponse's timeout, moves on to the next address. Any other result,
        /// success or gateway error, is returned at once. If every address fails, the result is -1.
        /// </summary>
        async Task<ResultInfo> TestAndConnect()
        {
            LogHelper.Trade.LogWhenInnerUser("Condition gateway address list: " + string.Join(",", _gatewayAddressList));
            _gatewayAddressList = RandomSort(_gatewayAddressList);
            for (int i = 0; i < _gatewayAddressList.Count; i++)
            {
                var address = _gatewayAddressList[i];
                try
                {
                    var ipAndPort = address.Split(':');
                    // Split(':') must give at least two parts. An address with no colon makes
                    // ipAndPort[1] throw, and the catch below then removes it like any other bad
                    // address.
                    if (!IPAddress.TryParse(ipAndPort[0], out IPAddress ipAddress) || !int.TryParse(ipAndPort[1], out int port))
                    {
                        _gatewayAddressList.Remove(address);
                        continue;
                    }
                    IPEndPoint iPEndPoint = new IPEndPoint(ipAddress, port);
                    // 测试是否可以连上
                    using (Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                    {
                        // BeginConnect with WaitOne(1000) caps the probe at about one second. If
                        // the attempt has not completed by then, the address is skipped for this
                        // round.
                        var result = client.BeginConnect(iPEndPoint, null, null);
                        result.AsyncWaitHandle.WaitOne(1000);
                        if (!result.IsCompleted)
                        {
                            LogHelper.Trade.LogError($"Condition gateway connect failed: " + address[6..]);
                            client.Close();
                            continue;
                        }
                        client.Close();
                    }
                    //连得上再实际初始化一次，避免受限于平台流量负载均衡导致连不上
                    var resp = await Init(address);
                    // -2 is WaitResponse's timeout code, so a gateway that accepted TCP but never
                    // finished the login handshake moves on to the next address. Init(address) has
                    // already released its native instance in that case.
                    if (resp.ErrorNo == -2)
                    {
                        continue;
                    }
                    LogHelper.Trade.LogInfo("Condition gateway address selected: " + address[3..]);
                    return resp;
                }
                catch (Exception ex)
                {
                    // The exception is logged and the address dropped. This covers a missing port
                    // part and a port that fails IPEndPoint's range check.
                    APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(TestAndConnect), ex.ToString() ?? "");
                    _gatewayAddressList.Remove(address);
                }
            }
            return new ResultInfo(-1, "所有地址不可用");
        }
        /// <summary>
        /// Creates the native API instance and configures it. It then subscribes the connect,
        /// disconnect and common callbacks, registers the address, starts the API and waits on
        /// CONTION_MESSAGE_REQUEST_ID. The outcome arrives indirectly: the gateway's connect
        /// callback starts Login on another thread, and Login posts its result to that slot. On
        /// error the native instance is released, so the next address starts again from
        /// CreateApi_C.
        /// </summary>
        async Task<ResultInfo> Init(string address)
        {
            //先进行清除缓存，不然使用重新初始化会导致以前缓存的东西还在，导致登录可能会有问题
            ClearCache();
            bool isInner = InnerUser.IsInner();
            ConditionDllImport.CreateApi_C(GetApiID(), @".\gatewaysdklog", true, 1,isInner);// 1代表条件单，0代表普通委托流
            ConditionDllImport.SetSoftwareLicense(GetApiID(), "<SOFTWARE_LICENSE>");
            ConditionDllImport.SetHeartBeatInterval(GetApiID(), 5);

            //设置各回报方法的委托
            frontConnected = OnFrontConnected;
            ConditionDllImport.SubRspMethod(GetApiID(), frontConnected, (int)ConditionDllImport.DllCallBackType.ON_FRONT_CONNECTED);
            frontDisConnected = OnFrontDisConnected;
            ConditionDllImport.SubRspMethod(GetApiID(), frontDisConnected, (int)ConditionDllImport.DllCallBackType.ON_FRONT_DISCONNECTED);
            rspMethod = OnRspMethod;
            ConditionDllImport.SubRspMethod(GetApiID(), rspMethod, (int)ConditionDllImport.DllCallBackType.COMMON);

            ConditionDllImport.RegisterFront(GetApiID(), address);
            // ClearCache above removed any stale entry in the fixed slot, so only a post caused by
            // this start can satisfy the wait below.
            ConditionDllImport.Init(GetApiID());

            // WaitResponse allows about five seconds (100 polls of 50 ms). That time must cover
            // the connect callback, both login round trips and the final post to the fixed slot.
            var resp = await WaitResponse(CONTION_MESSAGE_REQUEST_ID).ConfigureAwait(false);
            if (resp.IsError)
            {
                LogHelper.Trade.LogError($"{LoginInfo.Account.AccountID} 条件单初始化失败 {resp.ErrorMsg}:{address.Split(':')[1]}");
                ConditionDllImport.Release(GetApiID());
            }
            return resp;
        }
        /// <summary>
        /// Runs for the first connect and for every reconnect. Login is moved to a new thread at
        /// highest priority so this callback returns without waiting for Login's replies. Those
        /// replies are handled through OnRspMethod.
        /// </summary>
        private void OnFrontConnected()
        {
            LogHelper.Trade.LogInfo("条件单建立连接");
            //当前收到回报在api内部线程上，需转到处理业务的线程上
            new Thread(async () =>
            {
                //先重新登录
                var loginSuccess = await Login();
                // Only a failed reconnect is shown to the user. On the first connect
                // _hasLoginSuccess is still false, and the failure reaches Init through the fixed
                // slot instead.
                if (!loginSuccess && _hasLoginSuccess)
                {
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokePrintLogMessage("断线重连后条件单初始化失败，需要重新登录交易才能正常使用条件单", LoginInfo.Account);
                }
            })
            { Priority = ThreadPriority.Highest }.Start();
        }

        /// <summary>
        /// Logs in with two round trips: a user-level Login, then LoginAccount for the trading
        /// account. Each waits on its own fresh request id. Every exit posts the outcome to
        /// CONTION_MESSAGE_REQUEST_ID, either the error or 0 with "ok". Init(address) is waiting on
        /// that slot. The method returns true only when both steps succeeded.
        /// </summary>
        private async Task<bool> Login()
        {
            var reqID = Interlocked.Increment(ref _requestID);
            var result = ConditionDllImport.Login(
                GetApiID(),
                reqID,
                Jalsavan.Sdk.NewProtocol.CurrentToken.Info.UserID ?? "",
                "",
                "",
                "",
                ""
                );
            // A nonzero return means the native call itself failed. No reply will arrive for
            // reqID, so the failure is posted straight to the fixed slot.
            if (result != 0)//调用接口错误
            {
                AddRsp(CONTION_MESSAGE_REQUEST_ID, -1, "调用Login方法错误");
                return false;
            }
            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            if (resp.IsError)
            {
                AddRsp(CONTION_MESSAGE_REQUEST_ID, resp.ErrorNo, resp.ErrorMsg);
                return false;
            }

            var loginReqID = Interlocked.Increment(ref _requestID);
            var version = ApplicationHelper.GetExeVersion();
            // client_info is extended with '|'-separated client version and OS fields. For
            // example, client_info "x" and version "V" give "x|clientver=PCV|osv=Windows".
            var clientInfo = LoginInfo.client_info + "|" + "clientver=PC" + version + "|" + "osv=Windows";
            var counterType = NewConditionConverter.ConverterCounterTypeToInterfaceType(LoginInfo.counter_type);
            var appMarket = "JalsavanWin";//iOS还是Android影响不大，都填Windows
            ConditionDllImport.LoginAccount(
                GetApiID(),
                loginReqID,
                LoginInfo.qsid ?? "",
                LoginInfo.wtid ?? "",
                Jalsavan.Sdk.NewProtocol.CurrentToken.Info.UserID ?? "",
                LoginInfo.client_id,
                LoginInfo.trade_password,
                counterType,
                LoginInfo.hardware_info,
                clientInfo,
                "3",
                true,
                true,
                "",
                "",
                "",
                "",
                appMarket
                );
            // OnRspLoginAccount stores the trade token and investor key before posting this reply.
            // Both are therefore set by the time this wait returns success.
            var loginResp = await WaitResponse(loginReqID);
            if (loginResp.IsError)
            {
                AddRsp(CONTION_MESSAGE_REQUEST_ID, loginResp.ErrorNo, loginResp.ErrorMsg);
                return false;
            }
            AddRsp(CONTION_MESSAGE_REQUEST_ID, 0, "ok");
            return true;
        }

        /// <summary>
        /// Only logs; reconnection is not driven from here, and a later connect callback runs Login
        /// again. Reason 5004 is the one case that is also shown on the user console.
        /// </summary>
        private void OnFrontDisConnected(int reason, string msg)
        {
            LogHelper.Trade.LogInfo($"{LoginInfo.Account.AccountID} 条件单断开连接，状态码：{reason},原因：{msg}");
            if (reason == 5004)
            {
                Jalsavan.Sdk.AppService.ConsoleEvent.InvokePrintLogMessage("条件单认证错误，需要重新登录交易才能正常使用条件单", LoginInfo.Account);
            }
        }

        /// <summary>
        /// The single entry point for every COMMON callback, running on the SDK's thread. A nonzero
        /// code short-circuits: 9999 becomes a success with no data, and any other code is posted
        /// as an error under request_id. Code 0 is dispatched by method type either to a handler
        /// that parses result and posts it for a waiting request, or to one that raises an event.
        /// Exceptions are caught and logged here, so none propagate back into the native caller.
        /// </summary>
        private void OnRspMethod(int method_type, int code, string msg, string result, int request_id, bool is_last)
        {
            try
            {
                if (code != 0)
                {
                    // With 9999, a request expecting a list gets Data null and ErrorNo 0. Rows
                    // already gathered by StepAdd for that id are not posted.
                    if (code == 9999)//查询无内容
                    {
                        AddRsp(request_id, 0, "查询返回无内容");
                    }
                    else
                    {
                        AddRsp(request_id, code, msg);
                        LogHelper.Trade.LogError($"{LoginInfo.Account.AccountID} 条件单回报错误，错误码：{code}，错误信息：{msg}，回报类型：{method_type}，回报ID：{request_id}");
                    }
                    return;
                }

                RspMethodType type = (RspMethodType)method_type;
                switch (type)
                {
                    case RspMethodType.LOGIN:   //UFController登录 C端发送，对应LoginRsp方法
                        // Only the code matters to Login, and it is 0 here. result rides along as
                        // Data.
                        AddRsp(request_id, code, msg, result);
                        break;
                    case RspMethodType.LOGIN_ACCOUNT:
                        OnRspLoginAccount(request_id, result);
                        break;
                    case RspMethodType.CLIENT_ACCOUNT_KILLED:
                        // Kick-out pushes are only logged. _hasLoginSuccess and investorKey are
                        // left unchanged.
                        OnRspExit(result); //踢下线的回调
                        break;
                    case RspMethodType.CONDITION_INSERT_ORDER:
                        // Single-order replies all go through AddRspOrder. The method type is
                        // passed so that only inserts record a parent link.
                        AddRspOrder(request_id, code, msg, result, type);
                        break;
                    case RspMethodType.CONDITION_PAUSE_ORDER:  
                        AddRspOrder(request_id, code, msg, result, type);
                        break;
                    case RspMethodType.CONDITION_MODIFY_ORDER:
                        AddRspOrder(request_id, code, msg, result, type);
                        break;
                    case RspMethodType.CONDITION_ACTIVE_ORDER:
                        AddRspOrder(request_id, code, msg, result, type);
                        break;
                    case RspMethodType.CONDITION_DELETE_ORDER:
                        AddRspOrder(request_id, code, msg, result, type);
                        break;
                    case RspMethodType.CONDITION_CANCEL_ORDER:
                        AddRspOrder(request_id, code, msg, result, type);
                        break;
                    case RspMethodType.CONDITION_QUERY_ORDER:
                    case RspMethodType.CONDITION_MULTI_QUERY_ORDER:
                    case RspMethodType.COMPLEX_CONDITION_QUERY:
                        // The three query types share one handler. It picks the parser from the
                        // type and collects rows until is_last.
                        OnRspQuery(result, request_id, is_last, type);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_INSERT:
                        AddRspComplexOrder(request_id, code, msg, result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_MODIFY:
                        // The modify reply is posted as raw JSON text; ModifyNestAsync reads
                        // order_no from it.
                        AddRsp(request_id, code, msg, result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_ORDER_QUERY:
                        AddRspComplexReleativeOrder(request_id, code, msg, result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_ALTER_PRICE:
                        AddRsp(request_id, code, msg, result);
                        break;
                    case RspMethodType.CONDITION_TRIGGER_EVENT:
                        OnRtnConditionTriggered(result);
                        break;
                    case RspMethodType.CONDITION_CHANGED_EVENT:
                        OnRtnConditionChanged(result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_EVENT:
                        OnRtnComplexConditionChanged(code, msg, result);
                        break;
                    case RspMethodType.CONDITION_TRIGGERPRICE_EVENT:
                        OnRtnTriggerPriceChanged(code, msg, result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_ALTER_PRICE_CANCEL_ERROR_EVENT:
                        OnRtnAlterPriceError(result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_ENTRUST_EVENT:
                        OnRtnOrderRelativeComplexCondition(result);
                        break;
                    case RspMethodType.INSERT_REPOSITION_ORDER:
                        OnRepositionRspCreate(request_id, code, msg, result);
                        break;
                    case RspMethodType.Cancel_REPOSITION_ORDER:
                        AddRsp(request_id, code, msg, result);
                        break;
                    case RspMethodType.Query_REPOSITION_ORDER:
                        OnRepositionRspQuery(result, request_id, is_last);
                        break;
                    case RspMethodType.REPOSITION_ORDER_Notify:
                        OnRtnRepositionTriggered(result);
                        break;
                    case RspMethodType.CONDITION_ORDER_EVENT:
                    case RspMethodType.CONDITION_TRADE_EVENT:
                    case RspMethodType.COMPLEX_CONDITION_FAILED_EVENT:
                    default:
                        // Order, trade and failed-complex pushes are accepted and ignored, as are
                        // unknown types.
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogFatal(ex.ToString());
            }
        }
        /// <summary>
        /// Parses a rollover push and raises RePostionOrderChanged. If any field is missing,
        /// JTokenToRePositionOrder returns null and the push is dropped.
        /// </summary>
        void OnRtnRepositionTriggered(string result)
        {
            try
            {
                if (InnerUser.IsInner())
                {
                    LogHelper.Trade.LogInfo("移仓单推送：" + result);
                }
                var response = JsonNode.Parse(result);
                var repo = JTokenToRePositionOrder(response);
                if (repo == null)
                {
                    return;
                }
                RePostionOrderChanged?.Invoke(LoginInfo.Account, repo);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(OnRtnRepositionTriggered), "");
            }
        }
        /// <summary>
        /// Posts the parsed rollover order as Data for CreateRepositionOrderAsync. When a field is
        /// missing, Data is null while the error number and message still come through.
        /// </summary>
        void OnRepositionRspCreate(int requestID, int errorNo, string errorMsg, string result)
        {
            if (InnerUser.IsInner())
            {
                LogHelper.Trade.LogInfo("创建移仓单响应：" + result);
            }
            var response = JsonHelper.GetJObjectByString(result);
            var repo = JTokenToRePositionOrder(response);
            AddRsp(requestID, errorNo, errorMsg, repo);
        }

        /// <summary>
        /// Rollover rows are gathered per request id until is_last, then posted as one list.
        /// </summary>
        void OnRepositionRspQuery(string result, int request_id, bool is_last)
        {
            if (InnerUser.IsInner())
            {
                LogHelper.Trade.LogInfo("查询移仓单响应：" + result);
            }
            // A null or empty batch adds nothing, but is_last still completes the request, so an
            // empty final part just ends the list.
            var datas = ParseRePositionOrderList(result);
            if (datas != null && datas.Any())
            {
                datas.ForEach(r => StepAdd(request_id, r));
            }
            if (is_last)
            {
                ComplateStepAdd<RepositionRspInfo>(request_id, 0, "ok");
            }
        }

        /// <summary>
        /// Chooses the parser by reply type. CONDITION_QUERY_ORDER carries one order under
        /// "result". The list types carry "results", and for COMPLEX_CONDITION_QUERY each row wraps
        /// the order in "condition_order_info". Rows build up per request id, and is_last posts
        /// them as one List&lt;CondiRespOrder&gt;. For example, parts of 3 rows and 2 rows, the
        /// second flagged is_last, give QueryAsync a list of 5.
        /// </summary>
        void OnRspQuery(string result, int request_id, bool is_last, RspMethodType rspMethdoType)
        {
            var datas = rspMethdoType == RspMethodType.CONDITION_QUERY_ORDER ?
                    ParseSingleConditionOrder(result) :
                    ParseConditionOrderList(result, rspMethdoType == RspMethodType.COMPLEX_CONDITION_QUERY);
            if (datas != null && datas.Any())
            {
                datas.ForEach(r => StepAdd(request_id, r));
            }
            if (is_last)
            {
                ComplateStepAdd<CondiRespOrder>(request_id, 0, "ok");
            }
        }

        /// <summary>
        /// Expects the keys investor_key, investor_id and message. A missing key makes the
        /// Dictionary indexer throw KeyNotFoundException, which OnRspMethod catches and logs.
        /// </summary>
        void OnRspExit(string result)
        {
            var response = JsonParser.Instanse.DeserializeToStr<Dictionary<string, string>>(result);
            ulong.TryParse(response["investor_key"], out ulong invKey);
            string investorID = response["investor_id"];
            string message = NewConditionConverter.DecodeBase64(response["message"]);
            LogHelper.Trade.LogError($"条件单账户被登出，investor_key:{invKey}, investor_id:{investorID}, message:{message}");
        }

        /// <summary>
        /// Reads the "login" object. Its code becomes the posted error number, so 0 means success
        /// to Login. The trade token and investor key are stored only when the code is 0. If the
        /// key does not parse, investorKey stays 0; this is logged and shown, but code 0 is still
        /// posted. A code that is not numeric fails TryParse and leaves result_code at 0.
        /// </summary>
        void OnRspLoginAccount(int request_id, string result)
        {
            var response = JsonHelper.GetJObjectByString(result);
            var login = response["login"];
            int.TryParse(login["code"].ToString(), out int result_code);
            if (result_code == 0)
            {
                _tradeToken = login["trade_token"]?.ToString();
                ulong.TryParse(login["investor_key"].ToString(), out investorKey);
                if (investorKey == 0)
                {
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokePrintLogMessage("条件单获取投资者编号失败，使用条件单需重新登录", LoginInfo.Account);
                    LogHelper.Trade.LogError(LoginInfo.Account.AccountID + " 条件单获取投资者唯一编号失败");
                }
            }
            // The gateway message is Base64 text and is decoded before being passed on as the
            // error message.
            string message = NewConditionConverter.DecodeBase64(login["message"].ToString());
            AddRsp(request_id, result_code, message);
        }

        /// <summary>
        /// Checks the instrument code, sends the single condition order with the exchange taken
        /// from that code, and waits for the insert reply. AddRspOrder turns that reply into a
        /// CondiRespOrder. If the reply could not be parsed, Data holds the raw text and the
        /// returned order is null. A nonzero native return means nothing was sent and no parent
        /// mapping is stored.
        /// </summary>
        public async Task<ResultInfo<CondiRespOrder>> CreateAsync(CondiCreateReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            var cf = new Jalsavan.Sdk.Code_F(req.instrument_id);
            if (cf.IsBad)
            {
                return new ResultInfo<CondiRespOrder>(-1, "合约转换失败", null);
            }
            // These counts are expected to be non-negative. In the default unchecked context a
            // cast of -1 to uint gives 4294967295.
            uint volume_total_original = (uint)req.volume_total_original;
            uint valid_period_count = (uint)req.valid_period_count;
            uint conditionType = (uint)req.condition_type;
            var ret = ConditionDllImport.ConditionInsertOrder(
                reqID,
                investorKey,
                req.investor_id,
                req.instrument_id,
                req.instrument_type,
                cf.Exchange.ToString(),
                req.direction,
                req.comb_offset_flag,
                req.order_price_type,
                req.limit_price,
                volume_total_original,
                valid_period_count,
                req.condition,
                req.init_flag,
                conditionType,
                "",
                "",
                req.slideprice_type,
                req.slide_value);
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用创建条件单接口失败，请重新登录", null);
            }

            // Stored under the request id so the insert reply can link the new order number to the
            // caller's parent order; see _parentOrderDict.
            if (!string.IsNullOrEmpty(req.ParentOrderID))
            {
                _parentOrderDict.Add(reqID.ToString(), req.ParentOrderID);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(resp.ErrorNo, resp.ErrorMsg, resp.Data as CondiRespOrder);
        }
        /// <summary>
        /// Sends a set of linked items as one nested order serialised to JSON. Each item's
        /// exchange_id is filled from its instrument code, which changes the caller's objects. The
        /// first bad code aborts before anything is sent. investor_id is taken from the last item
        /// and ParentOrderID from the first. On success the result is the new order number string
        /// that AddRspComplexOrder posts.
        /// </summary>
        public async Task<ResultInfo<string>> CreateNestAsync(List<CondiCreateReq> listReq)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<string>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            string investorID = string.Empty;
            foreach (var req in listReq)
            {
                investorID = req.investor_id;
                var cf = new Jalsavan.Sdk.Code_F(req.instrument_id);
                if (cf.IsBad)
                {
                    return new ResultInfo<string>(-1, "合约转换失败", null);
                }
                req.exchange_id = cf.Exchange.ToString();
            }

            var insertInfo = new MultipleInsertReq()
            {
                investor_key = investorKey,
                investor_id = investorID,
                condition_items = listReq,
                nest_type = "NestConditionType_OpenAndStop"
            };
            var reqJson = JsonParser.Instanse.Serialize(insertInfo);
            var ret = ConditionDllImport.ComplexConditionInsert(
                GetApiID(),
                reqID,
                reqJson);
            if (ret != 0)
            {
                return new ResultInfo<string>(-1, "调用创建条件单接口失败，请重新登录", null);
            }

            if (!string.IsNullOrEmpty(listReq.First().ParentOrderID))
            {
                _parentOrderDict.Add(reqID.ToString(), listReq.First().ParentOrderID);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            // A gateway error, or a reply that posted no order number, is returned with the
            // gateway's error number and message.
            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo<string>(resp.ErrorNo, resp.ErrorMsg, null);
            }
            return new ResultInfo<string>(0, "ok", resp.Data.ToString());
        }

        /// <summary>
        /// Only the outcome is used. The parsed order in the reply is discarded, and the gateway's
        /// error number and message are returned.
        /// </summary>
        public async Task<ResultInfo> DeleteAsync(CondiSetStatusReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo(-1, "条件单初始化失败，请重新登录");
            }
            var reqID = Interlocked.Increment(ref _requestID);
            var ret = ConditionDllImport.ConditionDeleteOrder(
                reqID,
                req.investor_id,
                req.order_no,
                investorKey);
            if (ret != 0)
            {
                return new ResultInfo(-1, "调用删除条件单接口失败");
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(resp.ErrorNo, resp.ErrorMsg, null);
        }
        /// <summary>
        /// Follows the same request-and-wait pattern as CreateAsync but does no instrument check or
        /// parent mapping. AddRspOrder parses the reply into the updated order.
        /// </summary>
        public async Task<ResultInfo<CondiRespOrder>> ModifyAsync(CondiModifyReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            uint volume_total_original = (uint)req.volume_total_original;
            uint valid_period_count = (uint)req.valid_period_count;

            var ret = ConditionDllImport.ConditionModifyOrder(
                reqID,
                req.investor_id,
                investorKey,
                req.order_no,
                req.init_flag,
                req.order_price_type,
                volume_total_original,
                req.condition,
                req.limit_price,
                valid_period_count,
                req.direction,
                req.comb_offset_flag,
                req.condition_type,
                req.slideprice_type,
                req.slide_value);
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用修改条件单接口失败", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(resp.ErrorNo, resp.ErrorMsg, resp.Data as CondiRespOrder);
        }
        /// <summary>
        /// Replaces a nested order. orderNo is sent as condition_order_no and preOrderNo as
        /// order_no. Item exchange ids are filled in the same way as in CreateNestAsync. The new
        /// order_no is read from the raw JSON reply and returned.
        /// </summary>
        public async Task<ResultInfo<string>> ModifyNestAsync(List<CondiCreateReq> reqList, string orderNo, string preOrderNo)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<string>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            string investorID = string.Empty;
            foreach (var req in reqList)
            {
                investorID = req.investor_id;
                var cf = new Jalsavan.Sdk.Code_F(req.instrument_id);
                if (cf.IsBad)
                {
                    return new ResultInfo<string>(-1, "合约转换失败", null);
                }
                req.exchange_id = cf.Exchange.ToString();
            }

            var modifyReq = new MultipleModifyReq()
            {
                investor_key = investorKey,
                investor_id = investorID,
                condition_items = reqList,
                nest_type = "NestConditionType_OpenAndStop",
                order_no = preOrderNo,
                condition_order_no = orderNo,
            };
            var reqJson = JsonParser.Instanse.Serialize(modifyReq);
            var ret = ConditionDllImport.ComplexConditionModify(GetApiID(), reqID, reqJson);
            if (ret != 0)
            {
                return new ResultInfo<string>(-1, "调用修改条件单接口失败，请重新登录", null);
            }
            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo<string>(resp.ErrorNo, resp.ErrorMsg, null);
            }
            var jobj = JsonNode.Parse(resp.Data.ToString());
            var newOrderNo = jobj["order_no"].SafeToString();
            return new ResultInfo<string>(0, "ok", newOrderNo);
        }
        /// <summary>
        /// Pause request; the reply is parsed by AddRspOrder, and its order comes back as Data.
        /// </summary>
        public async Task<ResultInfo<CondiRespOrder>> PauseAsync(CondiSetStatusReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            var ret = ConditionDllImport.ConditionPauseOrder(
                reqID,
                req.investor_id,
                req.order_no,
                investorKey
                );
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用暂停条件单接口失败", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(resp.ErrorNo, resp.ErrorMsg, resp.Data as CondiRespOrder);
        }
        /// <summary>
        /// Activation request with the same shape as PauseAsync. Its reply also goes through
        /// AddRspOrder.
        /// </summary>
        public async Task<ResultInfo<CondiRespOrder>> StartAsync(CondiSetStatusReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            var ret = ConditionDllImport.ConditionActivateOrder(
                reqID,
                req.investor_id,
                req.order_no,
                investorKey);
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用激活条件单接口失败", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(resp.ErrorNo, resp.ErrorMsg, resp.Data as CondiRespOrder);
        }

        /// <summary>
        /// Cancel request with the same shape as PauseAsync. Its reply also goes through
        /// AddRspOrder.
        /// </summary>
        public async Task<ResultInfo<CondiRespOrder>> CancelAsync(CondiSetStatusReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            var ret = ConditionDllImport.ConditionCancelOrder(
                reqID,
                req.investor_id,
                req.order_no,
                investorKey);
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用取消条件单接口失败", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(resp.ErrorNo, resp.ErrorMsg, resp.Data as CondiRespOrder);
        }

        /// <summary>
        /// Times arrive as "yyyy-MM-dd HH:mm:ss" and are sent as yyyyMMdd numbers. A time that
        /// fails to parse leaves its string empty, uint.TryParse then gives 0, and that bound is
        /// sent as 0. Rows arrive through OnRspQuery and are returned as one list.
        /// </summary>
        public async Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(CondiQueryReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<List<CondiRespOrder>>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            var isStartDate = DateTime.TryParseExact(req.begin_time, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime startDate);
            var isEndDate = DateTime.TryParseExact(req.end_time, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime endDate);
            string beginTime = "";
            string endTime = "";
            if (isStartDate)
            {
                beginTime = startDate.ToString("yyyyMMdd");
            }
            if (isEndDate)
            {
                endTime = endDate.ToString("yyyyMMdd");
            }

            uint.TryParse(beginTime, out uint bt);
            uint.TryParse(endTime, out uint et);
            var ret = ConditionDllImport.ComplexConditionQuery(
                reqID,
                req.investor_id,
                investorKey,
                "",
                bt,
                et,
                req.condition_status,
                (uint)req.condition_type,
                req.order_no,
                req.instrument_type
                );
            if (ret != 0)
            {
                return new ResultInfo<List<CondiRespOrder>>(-1, "调用查询条件单接口错误", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            // A successful reply with no rows leaves Data null, because ComplateStepAdd had
            // nothing collected. This returns ErrorNo 0 with a null list.
            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo<List<CondiRespOrder>>(resp.ErrorNo, resp.ErrorMsg, null);
            }

            var condiOrders = resp.Data as List<CondiRespOrder>;
            return new ResultInfo<List<CondiRespOrder>>(resp.ErrorNo, resp.ErrorMsg, condiOrders);
        }

        /// <summary>
        /// Looks up the nested condition orders tied to an exchange order.
        /// AddRspComplexReleativeOrder turns the reply into List&lt;CondiQryNestOrdersResult&gt;.
        /// Null request fields are sent as empty strings. Any error is flattened to -1, keeping the
        /// gateway's message.
        /// </summary>
        public async Task<ResultInfo<List<CondiQryNestOrdersResult>>> QueryNestRelativeOrderAsync(CondiNestOrdersQueryReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<List<CondiQryNestOrdersResult>>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            var ret = ConditionDllImport.ComplexConditionOrderQuery(
                reqID,
                investorKey,
                req.order_sys_id??"",
                req.exchange_id??"",
                req.trading_day??""
                );
            if (ret != 0)
            {
                return new ResultInfo<List<CondiQryNestOrdersResult>>(-1, "调用查询条件单关联委托接口错误", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            if (resp.IsError)
            {
                return new ResultInfo<List<CondiQryNestOrdersResult>>(-1, resp.ErrorMsg, null);
            }

            var datas = resp.Data as List<CondiQryNestOrdersResult>;
            return new ResultInfo<List<CondiQryNestOrdersResult>>(resp.ErrorNo, resp.ErrorMsg, datas);
        }

        /// <summary>
        /// Sends a replacement nested order together with a cancel request for the existing one.
        /// cancelReq is changed in place: it is marked as a change order and given the investor key
        /// and client_id. Both parts use LoginInfo.client_id as investor_id, not the items' own
        /// investor_id. Success carries no data.
        /// </summary>
        public async Task<ResultInfo<string>> NestOrderAlterPriceAsync(string preOrderNo, List<CondiCreateReq> reqList, OrderCancelReq cancelReq)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<string>(-1, "条件单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);

            var alterPriceReq = new MultipleInsertReq()
            {
                investor_key = investorKey,
                investor_id = LoginInfo.client_id,
                condition_items = reqList,
                nest_type = "NestConditionType_OpenAndStop"
            };
            var orderReqJson = JsonParser.Instanse.Serialize(alterPriceReq);
            cancelReq.is_change_order = true;
            cancelReq.investor_key = investorKey;
            cancelReq.investor_id = LoginInfo.client_id;
            var cancelReqJson = JsonParser.Instanse.Serialize(cancelReq);

            var ret = ConditionDllImport.ComplexConditionAlterPrice(
                reqID,
                investorKey,
                preOrderNo,
                orderReqJson??"",
                cancelReqJson??""
                );
            if (ret != 0)
            {
                return new ResultInfo<string>(-1, "调用条件单关联委托改价接口错误", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            if (resp.IsError)
            {
                return new ResultInfo<string>(-1, resp.ErrorMsg, null);
            }
            return new ResultInfo<string>(0, "ok", null);
        }


        private void OnRtnConditionTriggered(string result)
        {
            try
            {
                // Trigger pushes are raised as parsed. Unlike change pushes, no ParentOrderID is
                // looked up.
                var condiOrder = ParseConditionOrder(result);
                if (condiOrder == null)
                {
                    return;
                }
                ConditionOrderChanged?.Invoke(LoginInfo.Account, condiOrder);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(OnRtnConditionTriggered), "");
            }
        }
        private void OnRtnConditionChanged(string result)
        {
            try
            {
                var condiOrder = ParseConditionOrder(result);
                if (condiOrder == null)
                {
                    return;
                }
                // Change pushes for single orders get their ParentOrderID by order_no, the key
                // AddRspOrder stores under.
                if (_orderParentDict.TryGetValue(condiOrder.order_no, out var parentOrderID))
                {
                    condiOrder.ParentOrderID = parentOrderID;
                }
                ConditionOrderChanged?.Invoke(LoginInfo.Account, condiOrder);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(OnRtnConditionChanged), "");
            }
        }

        //关联条件单变化
        private void OnRtnComplexConditionChanged(int code, string msg, string result)
        {
            try
            {
                // The order sits under "condition_order_info". Nested items are parsed with
                // opening items filtered out. The parent is found by pre_order_no, the key
                // AddRspComplexOrder stores under. If the order part fails to parse, condiOrder is
                // null, the next access throws into the catch, and the push is dropped.
                var response = JsonNode.Parse(result);
                var condiOrder = JTokenToCondiRespOrder(response["condition_order_info"]);

                if (response["nest_condition_info"] != null)
                {
                    //前置条件  止盈止损单会取出两个
                    condiOrder.NestConditionInfos = ParseNestConditionItems(response["nest_condition_info"]);
                }

                if (_orderParentDict.TryGetValue(condiOrder.pre_order_no, out var parentOrderID))
                {
                    condiOrder.ParentOrderID = parentOrderID;
                }

                ConditionOrderChanged?.Invoke(LoginInfo.Account, condiOrder);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(OnRtnComplexConditionChanged), "");
            }
        }

        //条件单推送触发价格变化
        private void OnRtnTriggerPriceChanged(int code, string msg, string result)
        {
            try
            {
                // Only pushes with a parseable trigger_price are raised. A missing order_no throws
                // into the catch.
                var response = JsonNode.Parse(result);
                var orderNo = response["order_no"].ToString();
                if (double.TryParse(response["trigger_price"].SafeToString() ?? "", out double triggerPrice))
                {
                    TriggerPriceChanged?.Invoke(LoginInfo.Account, orderNo, triggerPrice);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(OnRtnTriggerPriceChanged), "");
            }
        }


        private void OnRtnOrderRelativeComplexCondition(string result)
        {
            try
            {
                // Keeps opening items (filterOpen false) and raises OrderRelativeConditionCreated
                // only when at least one item parsed.
                var response = JsonNode.Parse(result);
                var datas = ParseNestConditionItems(response["nest_condition_info"], false);
                if (datas != null && datas.Any())
                {
                    //组合返回
                    var repData = new CondiQryNestOrdersResult()
                    {
                        order_sys_id = response["order_sys_id"].ToString(),
                        pre_order_no = response["pre_order_no"].ToString(),
                        orders = datas
                    };
                    OrderRelativeConditionCreated?.Invoke(LoginInfo.Account, repData);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(OnRtnOrderRelativeComplexCondition), "");
            }
        }

        private void OnRtnAlterPriceError(string result)
        {
            try
            {
                var response = JsonNode.Parse(result);
                // Logs a decoded message only when code is not "0". No waiting request is
                // completed by this push.
                if (response["code"].ToString() != "0")
                {
                    var msg = NewConditionConverter.DecodeBase64(response["message"].ToString());
                    LogHelper.Trade.LogError("AlterPrice error: " + msg);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + "OnRtnNestAlterPrice", "");
            }
        }

        /// <summary>
        /// Returns null for empty input; otherwise builds the list from "results". Each row has its
        /// own try, so a malformed row is logged and skipped while the others are kept. isNest
        /// selects whether the order sits under "condition_order_info".
        /// </summary>
        private List<CondiRespOrder> ParseConditionOrderList(string result, bool isNest)
        {
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            var datas = new List<CondiRespOrder>();
            var response = JsonHelper.GetJObjectByString(result);
            foreach (var child in response["results"].AsArray())
            {
                try
                {
                    var data = isNest ?
                            JTokenToCondiRespOrder(child["condition_order_info"]) :
                            JTokenToCondiRespOrder(child);
                    if (child["nest_condition_info"] != null)
                    {
                        //前置条件
                        data.NestConditionInfos = ParseNestConditionItems(child["nest_condition_info"]);
                    }
                    if (data != null)
                    {
                        datas.Add(data);
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(ParseConditionOrderList), "");
                }
            }
            return datas;
        }

        /// <summary>
        /// Converts rollover rows the same way, row by row, each under its own try. Null
        /// conversions are skipped.
        /// </summary>
        private List<RepositionRspInfo> ParseRePositionOrderList(string result,bool isNest=false)
        {
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            var datas = new List<RepositionRspInfo>();
            var response = JsonHelper.GetJObjectByString(result);
            foreach (var child in response["results"].AsArray())
            {
                try
                {
                    var data = JTokenToRePositionOrder(child);
                    if (data != null)
                    {
                        datas.Add(data);
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(ParseRePositionOrderList), "");
                }
            }
            return datas;
        }

        /// <summary>
        /// Returns a one-item list, an empty list when the order failed to convert, or null when
        /// the JSON itself could not be read.
        /// </summary>
        private List<CondiRespOrder> ParseSingleConditionOrder(string result)
        {
            var datas = new List<CondiRespOrder>();
            try
            {
                var response = JsonNode.Parse(result);
                var data = JTokenToCondiRespOrder(response["result"]);
                if (data != null)
                {
                    datas.Add(data);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(ParseSingleConditionOrder), "");
                return null;
            }
            return datas;
        }
        private CondiRespOrder ParseConditionOrder(string result)
        {
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            // Parse is outside the try, so malformed JSON throws to the caller, whose own catch
            // logs it. Conversion failures are logged here and give null.
            var response = JsonNode.Parse(result);
            CondiRespOrder condiOrder = null;
            try
            {
                condiOrder = JTokenToCondiRespOrder(response);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(ParseConditionOrder), "");
            }
            return condiOrder;
        }

        /// <summary>
        /// Converts one rollover JSON object. Text fields use child[key].ToString(), so a missing
        /// key throws and the whole conversion returns null. Numeric fields go through TryParse and
        /// keep the type's default when the value doesn't parse. Text enum values are mapped to
        /// numbers by NewConditionConverter.
        /// </summary>
        private RepositionRspInfo JTokenToRePositionOrder(JsonNode child)
        {
            var rsp = new RepositionRspInfo();
            try
            {
                rsp.reposition_order_no = child["reposition_order_no"].ToString();
                rsp.reposition_type = NewConditionConverter.ConvertRepositionTypeEnumToInt(child["reposition_type"].ToString());
                if (double.TryParse(child["fixed_price_spread"].ToString(), out double fixedPriceSpread))
                {
                    rsp.fixed_price_spread = fixedPriceSpread;
                }
                if (int.TryParse(child["order_interval"].ToString(), out int interval))
                {
                    rsp.order_interval = interval;
                }
                rsp.condition_type = NewConditionConverter.ConvertConditionTypeEnumToInt(child["condition_type"].ToString());
                rsp.condition = child["condition"].ToString();
                rsp.specify_start_date = child["specify_start_date"].ToString();
                rsp.specify_start_time = child["specify_start_time"].ToString();
                rsp.instrument_id_close = child["instrument_id_close"].ToString();
                rsp.instrument_id_open = child["instrument_id_open"].ToString();
                rsp.instrument_type = NewConditionConverter.ConvertInstrumentTypeEnumToUInt(child["instrument_type"].ToString());
                rsp.exchange_id_close = child["exchange_id_close"].ToString();
                rsp.exchange_id_open = child["exchange_id_open"].ToString();
                rsp.order_price_type = NewConditionConverter.ConvertOrderPriceTypeEnumToInt(child["order_price_type"].ToString());
                rsp.direction = NewConditionConverter.ConvertDirectionEnumToInt(child["direction"].ToString());
                rsp.time_volume_condition_close = NewConditionConverter.ConvertTimeVolumeConditionEnumToInt(child["time_volume_condition_close"].ToString());
                rsp.time_volume_condition_open = NewConditionConverter.ConvertTimeVolumeConditionEnumToInt(child["time_volume_condition_open"].ToString());
                rsp.comb_hedge_flag_close = child["comb_hedge_flag_close"].ToString();
                rsp.comb_hedge_flag_open = child["comb_hedge_flag_open"].ToString();
                if (int.TryParse(child["volume_total_original"].ToString(), out int volumeTotal))
                {
                    rsp.volume_total_original = volumeTotal;
                }
                if (int.TryParse(child["volume_limit"].ToString(), out int volumeLimit))
                {
                    rsp.volume_limit = volumeLimit;
                }
                if (int.TryParse(child["order_chase_points"].ToString(), out int chasePoints))
                {
                    rsp.order_chase_points = chasePoints;
                }
                if (int.TryParse(child["order_chase_count_limit"].ToString(), out int chaseLimit))
                {
                    rsp.order_chase_count_limit = chaseLimit;
                }
                rsp.trade_token = child["trade_token"].ToString();
                if(int.TryParse(child["volume_executed"].ToString(), out int executedVol))
                {
                    rsp.volume_executed = executedVol;
                }
                if (int.TryParse(child["volume_reposition_open"].ToString(), out int openVol))
                {
                    rsp.volume_reposition_open = openVol;
                }
                rsp.insert_time = child["insert_time"].ToString();
                rsp.start_time = child["start_time"].ToString();
                rsp.end_time = child["end_time"]. ToString();
                rsp.reposition_status = NewConditionConverter.ConvertRepositionStatusEnumToInt(child["reposition_status"].ToString());
                rsp.message = child["message"].ToString();
                return rsp;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + "JTokenToRepositionRespOrder", "");
                return null;
            }
        }

        /// <summary>
        /// Converts one condition-order JSON object. The rules match JTokenToRePositionOrder: a
        /// missing text field makes the whole result null, and numbers that don't parse keep their
        /// defaults. message is Base64-decoded. Inner users also get each converted order written
        /// to the trade log.
        /// </summary>
        private CondiRespOrder JTokenToCondiRespOrder(JsonNode child)
        {
            var rsp = new CondiRespOrder();
            try
            {
                rsp.order_no = child["order_no"].ToString();
                rsp.pre_order_no = child["pre_order_no"].ToString();
                rsp.instrument_id = child["instrument_id"].ToString();
                rsp.exchange_id = child["exchange_id"].ToString();
                rsp.comb_offset_flag = child["comb_offset_flag"].ToString();
                if (double.TryParse(child["limit_price"].ToString(), out double limitPrice))
                {
                    rsp.limit_price = limitPrice;
                }
                if (int.TryParse(child["volume_total_original"].ToString(), out int volumeTotalOrg))
                {
                    rsp.volume_total_original = volumeTotalOrg;
                }
                if (int.TryParse(child["valid_period_count"].ToString(), out int validPeriodCount))
                {
                    rsp.valid_period_count = validPeriodCount;
                }
                rsp.condition = child["condition"].ToString();
                if (int.TryParse(child["condition_type"].ToString(), out int conditionType))
                {
                    rsp.condition_type = conditionType;
                }
                rsp.insert_time = child["insert_time"].ToString();
                rsp.end_time = child["end_time"].ToString();
                rsp.modify_time = child["modify_time"].ToString();
                rsp.trigger_time = child["trigger_time"].ToString();
                rsp.trigger_tips = child["trigger_tips"].ToString();
                rsp.message = NewConditionConverter.DecodeBase64(child["message"].ToString());
                if (int.TryParse(child["expire_date"].ToString(), out int expireDate))
                {
                    rsp.expire_date = expireDate;
                }
                rsp.direction = NewConditionConverter.ConvertDirectionEnumToInt(child["direction"].ToString());
                rsp.order_price_type = NewConditionConverter.ConvertOrderPriceTypeEnumToInt(child["order_price_type"].ToString());
                if (double.TryParse(child["slide_value"].ToString() ?? "", out double slideValue))
                {
                    rsp.slide_value = slideValue;
                }
                // slide_value must already be parsed at this point, because the slide price type
                // conversion takes it as an input.
                rsp.slideprice_type = NewConditionConverter.ConvertOrderSlidePriceTypeEnumToInt(child["slideprice_type"].ToString(), rsp.slide_value);
                rsp.condition_status = NewConditionConverter.ConvertStatusEnumToInt(child["condition_status"].ToString());
                rsp.source = child["source"].ToString();
                if (double.TryParse(child["trigger_price"].ToString() ?? "", out double triggerPrice))
                {
                    rsp.trigger_price = triggerPrice;
                }
                rsp.instrument_type = NewConditionConverter.ConvertInstrumentTypeEnumToUInt(child["instrument_type"].ToString());

                if (InnerUser.IsInner())
                {
                    LogOrder(rsp);
                }
                return rsp;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(JTokenToCondiRespOrder), "");
                return null;
            }
        }

        /// <summary>
        /// Returns null when the node or its "condition_items" is missing. With filterOpen, items
        /// whose comb_offset_flag is "0" are skipped, so a three-item set with one opening item
        /// yields two; the query and link paths pass false and keep every item. Items that throw
        /// are logged and skipped.
        /// </summary>
        private List<CondiRespOrder> ParseNestConditionItems(JsonNode json, bool filterOpen = true)
        {
            if (json == null || json["condition_items"] == null)
            {
                return null;
            }
            var datas = new List<CondiRespOrder>();
            var array = json["condition_items"].AsArray();
            //前置条件默认三个顺序为  平今 平仓 开仓
            foreach (var child in array)
            {
                try
                {
                    var data = ParseNestConditionItem(child, filterOpen);
                    if (data == null)
                    {
                        continue;
                    }
                    datas.Add(data);
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, nameof(RequestSdkCondition) + "." + nameof(ParseNestConditionItems), "");
                }
            }
            return datas;
        }

        /// <summary>
        /// There is no try here. A missing text field throws to ParseNestConditionItems. The open
        /// filter runs right after the flag is read, so opening items skip the rest of the parsing.
        /// </summary>
        private CondiRespOrder ParseNestConditionItem(JsonNode child, bool filterOpen)
        {
            var rsp = new CondiRespOrder();

            rsp.instrument_id = child["instrument_id"].ToString();
            rsp.exchange_id = child["exchange_id"].ToString();
            rsp.comb_offset_flag = child["comb_offset_flag"].ToString();
            //过滤开仓
            if (rsp.comb_offset_flag == "0" && filterOpen)
            {
                return null;
            }

            if (double.TryParse(child["limit_price"].ToString(), out double limitPrice))
            {
                rsp.limit_price = limitPrice;
            }
            if (int.TryParse(child["volume_total_original"].ToString(), out int volumeTotalOrg))
            {
                rsp.volume_total_original = volumeTotalOrg;
            }
            if (int.TryParse(child["valid_period_count"].ToString(), out int validPeriodCount))
            {
                rsp.valid_period_count = validPeriodCount;
            }
            rsp.condition = child["condition"].ToString();
            if (int.TryParse(child["condition_type"].ToString(), out int conditionType))
            {
                rsp.condition_type = conditionType;
            }
            rsp.direction = NewConditionConverter.ConvertDirectionEnumToInt(child["direction"].ToString());
            if (double.TryParse(child["slide_value"].ToString() ?? "", out double slideValue))
            {
                rsp.slide_value = slideValue;
            }
            rsp.order_price_type = NewConditionConverter.ConvertOrderPriceTypeEnumToInt(child["order_price_type"].ToString());
            rsp.slideprice_type = NewConditionConverter.ConvertOrderSlidePriceTypeEnumToInt(child["slideprice_type"].ToString(), rsp.slide_value);
            if (int.TryParse(child["stop_loss_type"].ToString(), out int stopLossType))
            {
                rsp.stop_loss_type = stopLossType;
            }
            if (int.TryParse(child["base_price_type"].ToString(), out int basePriceType))
            {
                rsp.base_price_type = basePriceType;
            }
            if (double.TryParse(child["price_difference"].ToString(), out double priceDiff))
            {
                rsp.price_difference = priceDiff;
            }
            return rsp;
        }

        private void LogOrder(CondiRespOrder order)
        {
            string content = $"条件单信息，编号：{order.order_no},合约号：{order.instrument_id},condition:{order.condition},市场：{order.exchange_id},状态：{order.condition_status}," +
                $"comb_offset_flag:{order.comb_offset_flag},limit_price:{order.limit_price},volume_total_original:{order.volume_total_original}," +
                $"valid_period_count:{order.valid_period_count},condition_type:{order.condition_type},insert_time:{order.insert_time}," +
                $"end_time:{order.end_time},modify_time:{order.modify_time},trigger_time:{order.trigger_time},trigger_tips:{order.trigger_tips},expire_date:{order.expire_date}," +
            $"direction:{order.direction},order_price_type:{order.order_price_type}";
            // The slide fields are appended only when slideprice_type is not -1.
            if (order.slideprice_type != -1)
            {
                content = $"条件单信息，编号：{order.order_no},合约号：{order.instrument_id},condition:{order.condition},市场：{order.exchange_id},状态：{order.condition_status}," +
                    $"comb_offset_flag:{order.comb_offset_flag},limit_price:{order.limit_price},volume_total_original:{order.volume_total_original}," +
                    $"valid_period_count:{order.valid_period_count},condition_type:{order.condition_type},insert_time:{order.insert_time}," +
                    $"end_time:{order.end_time},modify_time:{order.modify_time},trigger_time:{order.trigger_time},trigger_tips:{order.trigger_tips},expire_date:{order.expire_date}," +
                $"direction:{order.direction},order_price_type:{order.order_price_type},slideprice_type:{order.slideprice_type},slide_value:{order.slide_value}";
            }
            LogHelper.Trade.LogInfo(content);
        }

        /// <summary>
        /// 等待响应
        /// </summary>
        private async Task<ResultInfo<object>> WaitResponse(int requestID)
        {
            // Polls instead of waiting on a signal: up to 100 checks 50 ms apart on a pool thread,
            // about five seconds in all. Each check takes objLock, and a found entry is removed,
            // so each id is consumed once. On timeout ErrorNo is -2, the value TestAndConnect
            // treats as "try the next gateway". A reply that arrives later is still stored by
            // AddRsp and stays until ClearCache.
            return await Task.Run(() =>
            {
                for (int i = 0; i < 100; i++)
                {
                    // The sleep comes before the first check, so even an immediate reply costs at
                    // least 50 ms.
                    Thread.Sleep(50);
                    lock (objLock)
                    {
                        if (!_messageDict.ContainsKey(requestID))
                        {
                            continue;
                        }
                        var result = _messageDict[requestID];
                        _messageDict.Remove(requestID);
                        return result;
                    }
                }
                LogHelper.Trade.LogError($"请求条件单超时，请求ID:{requestID}");
                return new ResultInfo<object>(-2, "请求条件单超时", null);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 分步投递
        /// </summary>
        public bool StepAdd(int id, object value)
        {
            // Null rows are refused with false, so the collected list holds only parsed objects.
            // The first row for an id creates its list.
            if (value == null)
            {
                return false;
            }
            lock (partLocker)
            {
                if (stepResponseDict.ContainsKey(id))
                {
                    stepResponseDict[id].Add(value);
                }
                else
                {
                    var items = new List<object> { value };
                    stepResponseDict.Add(id, items);
                }
            }
            return true;
        }
        /// <summary>
        /// 完成分步，完成分步后进行一次性投递
        /// </summary>
        public void ComplateStepAdd<T>(int id, int errorNo, string errorMsg) where T : class
        {
            // Takes and removes the rows under partLocker, then casts them outside the lock. Any
            // row that is not a T becomes a null entry. With no rows collected, values stays null
            // and AddRsp posts Data null.
            List<object> datas = null;
            lock (partLocker)
            {
                if (stepResponseDict.ContainsKey(id))
                {
                    datas = stepResponseDict[id];
                    stepResponseDict.Remove(id);
                }
            }
            List<T> values = null;
            if (datas != null)
            {
                values = datas.Select(s => s as T).ToList();
            }
            AddRsp(id, errorNo, errorMsg, values);
        }

        /// <summary>
        /// Parses the "result" object of a single-order reply. For inserts, it links the new
        /// order_no to the parent recorded under this request id, keeping the first link if that
        /// order number is already known. If parsing throws, the raw reply is posted instead.
        /// Callers casting Data to CondiRespOrder then get null but still see the error number.
        /// </summary>
        private void AddRspOrder(int requestID, int errorNo, string errorMsg, object value, RspMethodType methodType)
        {
            try
            {
                var response = JsonNode.Parse(value.ToString());
                var order = JTokenToCondiRespOrder(response["result"]);

                if (methodType == RspMethodType.CONDITION_INSERT_ORDER &&
                    _parentOrderDict.TryGetValue(requestID.ToString(), out var parentID) &&
                    !_orderParentDict.ContainsKey(order.order_no))
                {
                    _orderParentDict.Add(order.order_no, parentID);
                }

                AddRsp(requestID, errorNo, errorMsg, order);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                AddRsp(requestID, errorNo, errorMsg, value);
            }
        }

        /// <summary>
        /// Posts only the new order number as Data, after the same parent linking as AddRspOrder. A
        /// parse failure throws to OnRspMethod's catch and nothing is posted, so the waiting
        /// request times out with -2.
        /// </summary>
        private void AddRspComplexOrder(int requestID, int errorNo, string errorMsg, string result)
        {
            var response = JsonNode.Parse(result);
            var orderNo = response["order_no"].SafeToString();

            if (_parentOrderDict.TryGetValue(requestID.ToString(), out var parentID) &&
                    !_orderParentDict.ContainsKey(orderNo))
            {
                _orderParentDict.Add(orderNo, parentID);
            }

            AddRsp(requestID, errorNo, errorMsg, orderNo);
        }
        /// <summary>
        /// Each row keeps every item (filterOpen false). Rows with no parseable items are left out,
        /// so an empty "results" array posts an empty list, not null.
        /// </summary>
        private void AddRspComplexReleativeOrder(int requestID, int errorNo, string errorMsg, string result)
        {
            var response = JsonNode.Parse(result);
            var data = response["results"];
            var orders = new List<CondiQryNestOrdersResult>();
            foreach (var child in data.AsArray())
            {
                var items = ParseNestConditionItems(child["nest_condition_info"], false);
                if (items != null && items.Any())
                {
                    var plainData = new CondiQryNestOrdersResult()
                    {
                        order_sys_id = child["order_sys_id"].ToString(),
                        pre_order_no = child["pre_order_no"].ToString(),
                        orders = items
                    };
                    orders.Add(plainData);
                }
            }
            AddRsp(requestID, errorNo, errorMsg, orders);
        }

        /// <summary>
        /// Stores or replaces the reply under objLock. If a second post for the same id arrives
        /// before WaitResponse takes the first, only the later one is seen. This can happen to the
        /// fixed login slot when a reconnect's Login posts again.
        /// </summary>
        private void AddRsp(int requestID, int errorNo, string errorMsg, object value = null)
        {
            lock (objLock)
            {
                var result = new ResultInfo<object>(errorNo, errorMsg, null)
                {
                    Data = value,
                };

                if (!_messageDict.ContainsKey(requestID))
                {
                    _messageDict.Add(requestID, result);
                }
                else
                {
                    _messageDict[requestID] = result;
                }
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) also clears the caches. SuppressFinalize stops the finalizer from
            // running a second release.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The unlocked check is a fast path. The second check inside disposeLock makes the
            // native release happen once even when calls race. With is_need_init the instance was
            // created here and is released entirely. On the attach path only the COMMON callback
            // this object subscribed is detached. The caches are cleared only when Dispose() is
            // called.
            if (isDisposed)
            {
                return;
            }
            lock (disposeLock)
            {
                if (isDisposed)
                {
                    return;
                }

                isDisposed = true;
                if (LoginInfo.is_need_init)
                {
                    ConditionDllImport.Release(GetApiID());
                }
                else
                {
                    ConditionDllImport.ReleaseCallBack(GetApiID(), (int)ConditionDllImport.DllCallBackType.COMMON);
                }
            }
            if (disposing)
            {
                lock (partLocker)
                {
                    ClearCache();
                }
            }
        }
        /// <summary>
        /// Empties the four dictionaries. Init(address) calls it before starting a new instance so
        /// stale replies and parent links from an earlier attempt can't be matched.
        /// </summary>
        void ClearCache()
        {
            stepResponseDict.Clear();
            _messageDict.Clear();
            _parentOrderDict.Clear();
            _orderParentDict.Clear();
        }

        /// <summary>
        /// Builds a random order by repeatedly picking an index among the items left and moving
        /// that item to the result. The input list is emptied in the process. For example, [a, b,
        /// c] might give b, then a, then c.
        /// </summary>
        List<T> RandomSort<T>(List<T> list)
        {
            Random rd = new Random();
            List<T> result = new List<T>();
            var count = list.Count;
            for (int i = 0; i < count; i++)
            {
                var index = rd.Next(list.Count);
                var item = list[index];
                result.Add(item);
                list.Remove(item);
            }
            return result;
        }

        /// <summary>
        /// 创建移仓单
        /// </summary>
        public async Task<ResultInfo<RepositionRspInfo>> CreateRepositionOrderAsync(RepositionOrderCreateReq req)
        {
            // Needs both investorKey and _tradeToken. Both are written into req, so the caller's
            // object is changed.
            if (investorKey == 0)
            {
                return new ResultInfo<RepositionRspInfo>(-1, "创建移仓单失败，请重新登录", null);
            }
            if (string.IsNullOrEmpty(_tradeToken))
            {
                return new ResultInfo<RepositionRspInfo>(-1, "TradeToken获取失败，请重新登录", null);
            }
            req.investor_key = investorKey;
            req.trade_token = _tradeToken;
            var reqID = Interlocked.Increment(ref _requestID);
            //移仓的合约是不带交易所的，主要是条件单代码的和合约号有点问题，条件单合约代码规则：交易所HSI|所属市场DCE（目前只有郑州交易条件单合约代码需要带交易所）
            var cfClose = new Jalsavan.Sdk.Code_F(req.instrument_id_close);
            // Both instrument codes must parse. Only the check is used; the exchange ids sent are
            // the request's own.
            if (cfClose.IsBad)
            {
                return new ResultInfo<RepositionRspInfo>(-1, "平仓合约转换失败", null);
            }
            var cfOpen = new Jalsavan.Sdk.Code_F(req.instrument_id_open);
            if (cfOpen.IsBad)
            {
                return new ResultInfo<RepositionRspInfo>(-1, "开仓合约转换失败", null);
            }

            var ret = ConditionDllImport.InsertRepositionOrder(
                reqID, 
                investorKey,
                req.investor_id,
                (uint)req.reposition_type,
                req.fixed_price_spread,
                (uint)req.order_interval,
                (uint)req.condition_type,
                req.condition,
                req.specify_start_date,
                req.specify_start_time,
                req.instrument_id_close,
                req.instrument_id_open,
                (uint)req.instrument_type,
                req.exchange_id_close,
                req.exchange_id_open,
                (uint)req.order_price_type,
                (uint)req.direction,
                (uint)req.time_volume_condition_close,
                (uint)req.time_volume_condition_open,
                req.comb_hedge_flag_close,
                req.comb_hedge_flag_open,
                (uint)req.volume_total_original,
                (uint)req.volume_limit,
                (uint)req.order_chase_points,
                (uint)req.order_chase_count_limit,
                (uint)req.offset_flag_close,
                (uint)req.order_chase_interval,
                req.trade_token
                );
            if (ret != 0)
            {
                return new ResultInfo<RepositionRspInfo>(-1, "调用创建移仓单接口失败，请重新登录", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<RepositionRspInfo>(resp.ErrorNo, resp.ErrorMsg, resp.Data as RepositionRspInfo);
        }

        /// <summary>
        /// 取消移仓单
        /// </summary>
        public async Task<ResultInfo<CancelRepositionOrderRsp>> CancelRepositionOrderAsync(CancelRepositionOrderReq req)
        {
            // The cancel reply is posted by OnRspMethod straight from its result text, so the
            // outcome is carried by ErrorNo and ErrorMsg.
            if (investorKey == 0)
            {
                return new ResultInfo<CancelRepositionOrderRsp>(-1, "移仓单初始化失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
            var ret = ConditionDllImport.CancelRepositionOrder(
                reqID,
                investorKey,
                req.reposition_order_no
                );
            if (ret != 0)
            {
                return new ResultInfo<CancelRepositionOrderRsp>(-1, "调用取消移仓单接口失败，请重新登录", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<CancelRepositionOrderRsp>(resp.ErrorNo, resp.ErrorMsg, resp.Data as CancelRepositionOrderRsp);
        }

        /// <summary>
        /// 查询移仓单
        /// </summary>
        public async Task<ResultInfo<List<RepositionRspInfo>>> QueryRepositionOrderAsync(QueryRepositionOrderReq req)
        {
            // Rows arrive through OnRepositionRspQuery and are posted as List<RepositionRspInfo>
            // when the part flagged is_last comes in. status is cast to uint like the other
            // numeric fields.
            if (investorKey == 0)
            {
                return new ResultInfo<List<RepositionRspInfo>>(-1, "查询移仓单失败，请重新登录", null);
            }
            var reqID = Interlocked.Increment(ref _requestID);
           
            var ret = ConditionDllImport.QueryRepositionOrder(
                reqID,
                investorKey,
                req.reposition_order_no,
                req.start_time,
                req.end_time,
                (uint)req.status
                );
            if (ret != 0)
            {
                return new ResultInfo<List<RepositionRspInfo>>(-1, "调用查询移仓单接口失败，请重新登录", null);
            }

            var resp = await WaitResponse(reqID).ConfigureAwait(false);
            return new ResultInfo<List<RepositionRspInfo>>(resp.ErrorNo, resp.ErrorMsg, resp.Data as List<RepositionRspInfo>);
        }
    }
}
