/*
 * Wraps a native condition-order library in async request methods. Each call takes a fresh request
 * ID, invokes a native function, then polls _messageDict until the native response callback posts
 * a ResultInfo under that ID or about five seconds pass. OnRspMethod receives every native
 * response and routes it by method type to JSON parsers. Those parsers post results with AddRsp,
 * gather multi-part query rows through StepAdd and ComplateStepAdd, or raise the public events for
 * pushed changes. Init must succeed first, since request methods refuse to send while investorKey
 * is 0. Dispose releases either the native instance or only its response callback, matching the
 * path Init took.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Util;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using Flight.Base;
using Flight.TradeCenter;
using static Flight.Sdk.Condition.ConditionDllImport;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using static Jalsavan.Sdk.NewProtocol;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// 条件单请求
    /// </summary>
    internal class RequestSdkCondition : ICondiRequest, IDisposable
    {
        #region 变量
        ///// <summary>
        ///// 交易请求ID
        ///// </summary>
        private int _requestID = 0;

        /// <summary>
        /// Finished responses keyed by request ID. AddRsp writes them from callback threads and
        /// WaitResponse removes one when it picks it up, both under objLock. Only one result is
        /// held per ID: a second post for the same ID replaces an unread first one.
        /// </summary>
        private readonly Dictionary<int, ResultInfo> _messageDict = new Dictionary<int, ResultInfo>();

        ///// <summary>
        ///// 当前投资者唯一编号
        ///// </summary>
        private ulong investorKey = 0;

        /// <summary>
        /// 交易Token
        /// </summary>
        private string _tradeToken = "";

        /// <summary>
        /// 分段返回存储ID对应返回结果的字典
        /// </summary>
        private readonly Dictionary<int, List<object>> stepResponseDict = new Dictionary<int, List<object>>();

        /// <summary>
        /// 对象锁
        /// </summary>
        private readonly object objLock = new object();

        /// <summary>
        /// 分段返回锁
        /// </summary>
        private readonly object partLocker = new object();

        /// <summary>
        /// The three callback delegates are held in fields so they stay referenced while the native
        /// library holds pointers to them. A delegate passed only as a local could be garbage
        /// collected while native code can still call it.
        /// </summary>
        private ConditionDllImport.FrontConnected frontConnected;

        private ConditionDllImport.RspWithCodeAndMessage frontDisConnected;

        /// <summary>
        /// Assigned in both Init paths, because even an attached instance needs its responses
        /// routed to OnRspMethod.
        /// </summary>
        private RspCommonMethod rspMethod;

        public CondiRequestType RequestType { get; set; } = CondiRequestType.SDK;

        /// <summary>
        /// 登录账户信息
        /// </summary>
        public CondiLoginReq LoginInfo { get; set; } = new CondiLoginReq();

        /// <summary>
        /// 初始化登录结果对应的请求ID
        /// </summary>
        private int _reqLoginID = int.MaxValue;

        /// <summary>
        /// Candidate gateway addresses as "ip:port" strings. TestAndConnect replaces this field
        /// with a shuffled copy and drops entries that fail to parse or throw while being tried, so
        /// the list can shrink across calls.
        /// </summary>
        private List<string> _gatewayAddressList;

        /// <summary>
        /// Maps a request ID, as a string, to the parent order ID given with a create request. It
        /// is filled after the native call and before the wait, so the response handler can look it
        /// up.
        /// </summary>
        private Dictionary<string, string> _parentOrderDict = new Dictionary<string, string>();
        /// <summary>
        /// Maps a condition order number to its parent order ID. It is filled from _parentOrderDict
        /// when a create response reports the new number, and change pushes read it to set
        /// ParentOrderID. Entries leave only through ClearCache.
        /// </summary>
        private Dictionary<string, string> _orderParentDict = new Dictionary<string, string>();

        #endregion

        /// <summary>
        /// These events are raised on native callback threads, not on the caller's thread.
        /// ConditionOrderChanged serves trigger pushes, simple change pushes and complex change
        /// pushes alike.
        /// </summary>
        public event Action<BrokerAccount, CondiRespOrder>? ConditionOrderChanged;
        public event Action<BrokerAccount, RepositionRspInfo>? RePostionOrderChanged;
        public event Action<BrokerAccount, bool> Inited;
        /// <summary>
        /// Carries the order number and the parsed price. A price that does not parse as a double
        /// raises nothing.
        /// </summary>
        public event Action<BrokerAccount, string, double>? TriggerPriceChanged;
        public event Action<BrokerAccount, CondiQryNestOrdersResult>? OrderRelativeConditionCreated;


        public RequestSdkCondition(List<string> addressList)
        {
            // The list is not copied: the first shuffle in TestAndConnect removes every element
            // from the list passed in here.
            _gatewayAddressList = addressList;
        }

        /// <summary>
        /// Returns an empty string on success and an error message otherwise. With is_need_init it
        /// builds and logs in its own API instance. Without it, it attaches to an instance already
        /// created under the same API ID, subscribes only the response callback, and reads the
        /// investor key and trade token from that instance.
        /// </summary>
        public async Task<string> Init()
        {
            // Cleared first so that a login failure during this attempt is not reported by
            // OnFrontConnected as a reconnect failure.
            _hasLoginSuccess = false;
            if (LoginInfo.is_need_init)
            {
                ResultInfo rs = await TestAndConnect();
                if (rs.IsError)
                {
                    NotifyCommands.Instance.InvokePrintLogMessage($"条件单初始化失败：{rs.ErrorMsg}，使用条件单需重新登录", LoginInfo.Account);
                    return rs.ErrorMsg;
                }
                // From here on, a failed login after a reconnect prints a message telling the user
                // to log in again.
                _hasLoginSuccess = true;
            }
            else
            {
                // Connect and disconnect callbacks are not subscribed on this path, so
                // OnFrontConnected and OnFrontDisConnected never run for an attached instance.
                rspMethod = OnRspMethod;
                SubRspMethod(GetApiID(), rspMethod, (int)CallBackMethodType.RSP);
                investorKey = GetInvestorKey(GetApiID());
                // Reads the returned pointer as an ANSI string. A zero pointer yields null, which
                // CreateRepositionOrderAsync later rejects the same way as an empty token.
                string token = Marshal.PtrToStringAnsi(GetTradeToken(GetApiID()))!;
                _tradeToken = token;
                // A key of 0 is returned as an error and leaves investorKey at 0, so every request
                // method refuses to send.
                if (investorKey == 0)
                {
                    NotifyCommands.Instance.InvokePrintLogMessage($"条件单：获取投资者唯一编号失败，使用条件单需重新登录", LoginInfo.Account);
                    return $"条件单：获取投资者唯一编号失败";
                }
                LogHelper.Trade.LogInfo($"{LoginInfo.Account.AccountID} 条件单获取投资者唯一编号:{investorKey}");
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the name of the native API instance used in every ConditionDllImport call. For
        /// the 项目方柜台 counter type it is client_id alone; for any other type wtid is appended, e.g.
        /// client_id "A1" and wtid "07" give "A107". The name is recomputed on each call, so
        /// LoginInfo must keep the same values from Init through Dispose.
        /// </summary>
        private string GetApiID()
        {
            if (LoginInfo.counter_type == CounterType.项目方柜台)
            {
                return LoginInfo.client_id;
            }
            return LoginInfo.client_id + LoginInfo.wtid;
        }

        /// <summary>
        /// 测试当前列表中地址连通性并连接，如果连接成功返回地址
        /// </summary>
        private async Task<ResultInfo> TestAndConnect()
        {

            LogHelper.Trade.LogWhenInnerUser($"Condition gateway address list: {string.Join(",", _gatewayAddressList)}");
            // Reorders the addresses so the probing order varies between calls. RandomSort empties
            // the old list and returns a new one, which is why the field is reassigned.
            _gatewayAddressList = RandomSort(_gatewayAddressList);
            // Entries are removed inside the loop, so i is decremented after each removal to
            // revisit the index the next entry slid into. Addresses that only time out or fail
            // Init(address) stay in the list for later attempts.
            for (int i = 0; i < _gatewayAddressList.Count; i++)
            {
                string address = _gatewayAddressList[i];
                try
                {
                    // Expects "ip:port". An entry without a colon makes arr[1] throw, and the
                    // catch below then removes the entry just as a bad format would be removed.
                    string[] arr = address.Split(':');
                    //校验格式
                    if (!IPAddress.TryParse(arr[0], out var ipAddr) || !int.TryParse(arr[1], out var port))
                    {
                        _gatewayAddressList.Remove(address);
                        i--;
                        continue;
                    }
                    var point = new IPEndPoint(ipAddr, port);
                    using (Socket tmpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                    {
                        // This connect is only a reachability probe. The socket is closed either
                        // way, and the real session is opened later by the native library in
                        // Init(address).
                        var ar = tmpSocket.BeginConnect(point, null, null);
                        // WaitOne returns after one second or as soon as the connect attempt
                        // completes, whichever comes first.
                        ar.AsyncWaitHandle.WaitOne(1000);//等待单个网关相应1s
                        // An address that did not finish within the second is skipped for this
                        // call but kept in the list.
                        if (!ar.IsCompleted)
                        {
                            LogHelper.Trade.LogError($"Condition gateway connect failed: {address.Substring(6)}");
                            tmpSocket.Close();
                            continue;
                        }
                        tmpSocket.Close();
                    }
                    // -2 is the timeout code of WaitResponse, so a gateway that accepted TCP but
                    // did not finish logging in within the wait is skipped. Any other result,
                    // whether success or a login error, ends the search and is returned to Init().
                    ResultInfo ri = await Init(address);
                    if (ri.ErrorNo == -2)
                    {
                        continue;
                    }
                    LogHelper.Trade.LogInfo($"Condition gateway address selected: {address.Substring(3)}");
                    return ri;
                }
                catch (Exception ex)
                {
                    // Any exception while handling an address, including one from Init(address),
                    // drops that address from the list for this call and for later calls.
                    APMLogger.AddTradeExceptionAndLocal(ex, $"RequestSdkCondition.TestAndConnect", ex.ToString() ?? "");
                    _gatewayAddressList.Remove(address);
                    i--;
                    continue;
                }
            }
            // Reached when the list is empty or every address was skipped. Init() shows this
            // message to the user.
            return new ResultInfo(-1, "所有地址不可用");
        }

        /// <summary>
        /// Creates the native API instance, subscribes the callbacks, registers the front address
        /// and starts the library, then waits for the login outcome. Login runs from
        /// OnFrontConnected once the library reports the connection. It posts its final result to
        /// the fixed _reqLoginID, so this method can wait without knowing which request IDs the
        /// login steps use.
        /// </summary>
        private async Task<ResultInfo> Init(string address)
        {

            // Removes results and parent links from any earlier attempt, so a stale entry under
            // _reqLoginID cannot satisfy the wait below.
            ClearCache();
            bool inner = InnerUser.IsInner();
            CreateApi_C(GetApiID(), "", inner);
            SetSoftwareLicense(GetApiID(), "YOUR_SOFTWARE_LICENSE");
            SetHeartBeatInterval(GetApiID(), 5u);
            //OnFrontConnected
            frontConnected = OnFrontConnected;
            // All subscriptions come before the library is started, so OnFrontConnected is already
            // in place for the first connect event.
            SubRspMethod(GetApiID(), frontConnected, (int)CallBackMethodType.FRONTCONNECTED);
            //OnFrontDisConnected
            frontDisConnected = OnFrontDisConnected;
            SubRspMethod(GetApiID(), frontDisConnected, (int)CallBackMethodType.FRONTDISCONNECTED);
            rspMethod = OnRspMethod;
            SubRspMethod(GetApiID(), rspMethod, (int)CallBackMethodType.RSP);
            RegisterFront(GetApiID(), address);
            ConditionDllImport.Init(GetApiID());
            // _reqLoginID is int.MaxValue. The request counter reaches that value only after
            // int.MaxValue increments, so it does not clash with the IDs given to Login and
            // LoginAccount. WaitResponse gives up after about five seconds and returns -2.
            ResultInfo ri = await WaitResponse(_reqLoginID).ConfigureAwait(false);
            if (ri.IsError)
            {
                // On failure the instance is released, so the next address creates a fresh
                // instance under the same API ID.
                LogHelper.Trade.LogError($"{LoginInfo.Account.AccountID} 条件单初始化失败 {ri.ErrorMsg}:{address.Split(':')[1]}");
                Release(GetApiID());
            }
            return ri;
        }

        //OnFrontConnected callback
        private void OnFrontConnected()
        {
            // Runs on the first connection and again each time the library reports a connection.
            // Each run repeats the two-step login and posts a new result under _reqLoginID.
            LogHelper.Trade.LogInfo("条件单建立连接");
            // Login waits on responses for up to several seconds, so it runs on its own thread and
            // the native callback returns at once. The thread itself ends at Login's first await,
            // and the rest continues on the thread pool.
            var thread = new Thread(async () =>
            {
                bool sucess = await Login();
                // Reported only after an earlier Init succeeded. During the first connection,
                // Init() reports the failure itself.
                if (!sucess && _hasLoginSuccess)
                {
                    NotifyCommands.Instance.InvokePrintLogMessage($"断线重连后条件单初始化失败，需要重新登录交易才能正常使用条件单", LoginInfo.Account);
                }
            });
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }

        /// <summary>
        /// Logs in two steps, each waited on separately: first a user login with the token's
        /// UserID, then an account login. Every outcome is also posted under _reqLoginID, where
        /// Init(address) waits. The bool return serves only OnFrontConnected.
        /// </summary>
        private async Task<bool> Login()
        {
            // Interlocked keeps request IDs unique between concurrent callers and this login
            // thread.
            int requestId = Interlocked.Increment(ref _requestID);
            // A nonzero return means the request was not sent and no response will come. The error
            // is therefore posted at once instead of letting Init(address) time out.
            if (ConditionDllImport.Login(GetApiID(), requestId, CurrentToken.Info.UserID ?? "", "", "", "", "") != 0)
            {
                AddRsp(_reqLoginID, -1, "调用Login方法错误");
                return false;
            }
            // The LOGIN response is posted by OnRspMethod under requestId. A nonzero code arrives
            // here as an error result.
            ResultInfo ri = await WaitResponse(requestId).ConfigureAwait(false);
            if (ri.IsError)
            {
                AddRsp(_reqLoginID, ri.ErrorNo, ri.ErrorMsg);
                return false;
            }
            //登录账户
            int id = Interlocked.Increment(ref _requestID);
            string version = ApplicationHelper.GetExeVersion();
            // Appends the client version and OS, e.g. client_info "x" and version "1.0" give
            // "x|clientver=PC1.0|osv=Windows".
            string client_info = LoginInfo.client_info + $"|clientver=PC{version}" + "|osv=Windows";
            int counterType = NewConditionConverter.ConverterCounterTypeToInterfaceType(LoginInfo.counter_type);
            string tradetool = "JalsavanWin";
            // OnRspLoginAccount handles the response to this call. It stores the trade token and
            // investor key before posting the result, so investorKey is already set when the wait
            // below reports success.
            LoginAccount(GetApiID(),
                id,
                LoginInfo.qsid ?? "",
                LoginInfo.wtid ?? "",
                CurrentToken.Info.UserID ?? "",
                LoginInfo.client_id,
                LoginInfo.trade_password,
                counterType,
                LoginInfo.hardware_info,
                client_info,
                "3",
                true,
                true,
                "",
                "",
                "",
                "",
                tradetool);
            ResultInfo rRslt = await WaitResponse(id);
            if (rRslt.IsError)
            {
                AddRsp(_reqLoginID, rRslt.ErrorNo, rRslt.ErrorMsg);
                return false;
            }
            else
            {
                // Success is posted as code 0 with no data. Init(address) hands this ResultInfo
                // back to Init().
                AddRsp(_reqLoginID, 0, "ok");
            }
            return true;
        }

        //断开连接
        private void OnFrontDisConnected(int reason, string msg)
        {
            // Only logs the disconnect. investorKey and the token keep their values, so request
            // methods still pass their checks while disconnected, and the native calls decide the
            // outcome.
            LogHelper.Trade.LogInfo($"{LoginInfo.Account.AccountID} 条件单断开连接，状态码：{reason},原因：{msg}");
            //认证错误，需要提示客户
            if (reason == 5004)
            {
                NotifyCommands.Instance.InvokePrintLogMessage($"条件单认证错误，需要重新登录交易才能正常使用条件单", LoginInfo.Account);
            }
        }

        //OnRspMethod
        private void OnRspMethod(int method_type, int code, string msg, string result, int request_id, bool is_last)
        {
            // Entry point for every native response and push. Any nonzero code is posted as an
            // error under request_id and returns before the switch, so the handlers below only
            // ever see code 0. Types with no case, and the three marked as needing nothing, post
            // nothing, so a request waiting on them ends with the timeout result. Exceptions from
            // handlers are logged here; if one is thrown before the handler posts, the waiting
            // request also times out.
            try
            {
                if (code != 0)
                {
                    //未找到记录时，Hevo会回调CODE为9999的内容，其他处理为以最初状态返回（当成功处理）
                    if (code == 9999)
                    {
                        AddRsp(request_id, 0, "查询返回无内容");
                        return;
                    }

                    AddRsp(request_id, code, msg);
                    LogHelper.Trade.LogError($"{LoginInfo.Account.AccountID} 条件单回报错误，错误码：{code}，错误信息：{msg}，回报类型：{method_type}，回报ID：{request_id}");
                    return;
                }
                RspMethodType rspType = (RspMethodType)method_type;
                switch (rspType)
                {
                    case RspMethodType.LOGIN:
                        // Posts the raw result text as Data. Login only looks at the error code.
                        AddRsp(request_id, code, msg, result);
                        break;
                    case RspMethodType.LOGIN_ACCOUNT:
                        OnRspLoginAccount(request_id, result);
                        break;
                    //被迫退出事件，在result中获取UserID
                    case RspMethodType.CLIENT_ACCOUNT_KILLED:
                        OnRspExit(result);
                        break;
                    case RspMethodType.CONDITION_INSERT_ORDER:
                    case RspMethodType.CONDITION_PAUSE_ORDER:
                    case RspMethodType.CONDITION_MODIFY_ORDER:
                    case RspMethodType.CONDITION_ACTIVE_ORDER:
                    case RspMethodType.CONDITION_DELETE_ORDER:
                    case RspMethodType.CONDITION_CANCEL_ORDER:
                        // The six status-changing responses share one parser. rspType lets
                        // AddRspOrder record parent links only for inserts.
                        AddRspOrder(request_id, code, msg, result, rspType);
                        break;
                    case RspMethodType.CONDITION_QUERY_ORDER:
                    case RspMethodType.CONDITION_MULTI_QUERY_ORDER:
                    case RspMethodType.COMPLEX_CONDITION_QUERY:
                        OnRspQuery(result, request_id, is_last, rspType);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_INSERT:
                        // Posts only the new order number string, which CreateNestAsync returns as
                        // Data.
                        AddRspComplexOrder(request_id, code, msg, result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_MODIFY:
                        // Posts the raw JSON text, from which ModifyNestAsync reads order_no.
                        AddRsp(request_id, code, msg, result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_ORDER_QUERY:
                        AddRspComplexReleativeOrder(request_id, code, msg, result);
                        break;
                    case RspMethodType.COMPLEX_CONDITION_ALTER_PRICE:
                        // Posts the raw text; NestOrderAlterPriceAsync only checks the code.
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

                    //无需实现
                    case RspMethodType.CONDITION_ORDER_EVENT:
                    case RspMethodType.CONDITION_TRADE_EVENT:
                    case RspMethodType.COMPLEX_CONDITION_FAILED_EVENT:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogFatal(ex.ToString());
            }
        }

        /// <summary>
        /// Handles a pushed reposition order change. If the body lacks any field that
        /// JTokenToRePositionOrder reads, the conversion yields null and no event is raised.
        /// </summary>
        private void OnRtnRepositionTriggered(string result)
        {
            try
            {
                if (InnerUser.IsInner())
                {
                    LogHelper.Trade.LogInfo($"移仓单推送：{result}");
                }
                JsonNode child = JsonNode.Parse(result);
                var resp = JTokenToRePositionOrder(child);
                if (resp == null)
                {
                    return;
                }
                RePostionOrderChanged?.Invoke(LoginInfo.Account, resp);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.OnRtnRepositionTriggered");
            }
        }

        /// <summary>
        /// Handles the create-reposition response. If a field is missing, resp is null, and the
        /// waiting CreateRepositionOrderAsync gets code 0 with no data.
        /// </summary>
        private void OnRepositionRspCreate(int requestID, int errorNo, string errorMsg, string result)
        {
            if (InnerUser.IsInner())
            {
                LogHelper.Trade.LogInfo($"创建移仓单响应：{result}");
            }
            JsonObject jsonObject = JsonHelper.GetJObjectByString(result);
            RepositionRspInfo resp = JTokenToRePositionOrder(jsonObject);
            AddRsp(requestID, errorNo, errorMsg, resp);
        }

        /// <summary>
        /// One query's rows may arrive in several callbacks with the same request_id, so rows are
        /// buffered per ID until is_last.
        /// </summary>
        private void OnRepositionRspQuery(string result, int request_id, bool is_last)
        {
            if (InnerUser.IsInner())
            {
                LogHelper.Trade.LogInfo($"查询移仓单响应：{result}");
            }
            // Returns null for an empty body and skips rows that fail to convert, so a single part
            // can add nothing.
            List<RepositionRspInfo> resp = ParseRePositionOrderList(result);
            if (resp != null && resp.Any())
            {
                resp.ForEach(r => { StepAdd(request_id, r); });
            }
            // Completed on the is_last callback, so the rows of every part are published together.
            if (is_last)
            {
                ComplateStepAdd<RepositionRspInfo>(request_id, 0, "ok");
            }
        }

        /// <summary>
        /// Uses the same buffering as OnRepositionRspQuery, but for condition orders. A
        /// single-order query carries one object under "result". The list queries carry "results",
        /// and for COMPLEX_CONDITION_QUERY each row wraps its order in condition_order_info next to
        /// its nest items.
        /// </summary>
        private void OnRspQuery(string result, int request_id, bool is_last, RspMethodType rspMethdoType)
        {
            List<CondiRespOrder> resp;
            if (rspMethdoType == RspMethodType.CONDITION_QUERY_ORDER)
            {
                resp = ParseSingleConditionOrder(result);
            }
            else
            {
                resp = ParseConditionOrderList(result, rspMethdoType == RspMethodType.COMPLEX_CONDITION_QUERY);
            }
            if (resp != null && resp.Any())
            {
                resp.ForEach(r => { StepAdd(request_id, r); });
            }
            if (is_last)
            {
                // If no part produced a row, nothing was buffered and null is posted as Data.
                // QueryAsync then returns without a list.
                ComplateStepAdd<CondiRespOrder>(request_id, 0, "ok");
            }
        }

        /// <summary>
        /// 被迫退出事件
        /// </summary>
        private void OnRspExit(string result)
        {
            //解析result
            Dictionary<string, string> dict = JsonParser.Instanse.DeserializeToStr<Dictionary<string, string>>(result);
            // The dictionary indexer throws if a key is missing, and OnRspMethod's handler logs
            // the exception. This push is only logged, and investorKey stays set.
            ulong.TryParse(dict["investor_key"], out var investor_key);
            string investor_id = dict["investor_id"];
            string message = NewConditionConverter.DecodeBase64(dict["message"]);
            LogHelper.Trade.LogError($"条件单账户被登出，investor_key:{investor_key}, investor_id:{investor_id}, message:{message}");
        }

        /// <summary>
        /// Handles the LOGIN_ACCOUNT response that Login waits on. OnRspMethod routes here only
        /// when the outer code is 0, so the real outcome is read from login.code inside the body.
        /// On success it stores the trade token and investor key that request methods depend on,
        /// then posts the code and the decoded message.
        /// </summary>
        private void OnRspLoginAccount(int request_id, string result)
        {
            JsonNode data = JsonHelper.GetJObjectByString(result);
            JsonNode login = data["login"];
            int.TryParse(login["code"].ToString(), out var code);
            if (code == 0)
            {
                _tradeToken = login["trade_token"]?.ToString()!;
                // A value that does not parse resets investorKey to 0, which is the state every
                // request method rejects.
                ulong.TryParse(login["investor_key"].ToString(), out investorKey);
                if (investorKey == 0)
                {
                    NotifyCommands.Instance.InvokePrintLogMessage($"条件单获取投资者编号失败，使用条件单需重新登录", LoginInfo.Account);
                    LogHelper.Trade.LogError($"{LoginInfo.Account.AccountID} 条件单获取投资者唯一编号失败");
                }
            }
            string message = NewConditionConverter.DecodeBase64(login["message"].ToString());
            // A nonzero login.code is posted as an error, so Login reports failure even though the
            // outer response code was 0.
            AddRsp(request_id, code, message);
        }


        #region --对外接口--

        /// <summary>
        /// 创建/买回条件单
        /// </summary>
        /// <param name="req">创建条件单的请求对象</param>
        /// <returns>请求结果?</returns>
        public async Task<ResultInfo<CondiRespOrder>> CreateAsync(CondiCreateReq req)
        {
            // 0 means no investor key has been obtained yet, so nothing is sent. Every other
            // request method starts with the same guard.
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            // Code_F validates instrument_id and supplies the exchange sent along with it.
            Code_F code = new Code_F(req.instrument_id);
            if (code.IsBad)
            {
                return new ResultInfo<CondiRespOrder>(-1, "合约转换失败");
            }
            // These casts do not check the sign, so callers must pass non-negative counts. In an
            // unchecked context -1 would arrive as 4294967295.
            uint volume_total_original = (uint)req.volume_total_original;
            uint valid_period_count = (uint)req.valid_period_count;
            uint condition_type = (uint)req.condition_type;
            int ret = ConditionInsertOrder(requestID, investorKey, req.investor_id, req.instrument_id, req.instrument_type, code.Exchange.ToString(), req.direction, req.comb_offset_flag, req.order_price_type, req.limit_price, volume_total_original,
                valid_period_count, req.condition, req.init_flag, condition_type, "", "", req.slideprice_type, req.slide_value
                );
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用创建条件单接口失败，请重新登录");
            }
            // The parent link is stored after the native call returns and before the wait. When
            // the insert response arrives, AddRspOrder moves it to _orderParentDict under the new
            // order number.
            if (!string.IsNullOrEmpty(req.ParentOrderID))
            {
                _parentOrderDict.Add(requestID.ToString(), req.ParentOrderID);
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            // Data is null if the response could not be parsed into a CondiRespOrder or the wait
            // timed out.
            return new ResultInfo<CondiRespOrder>(ri.ErrorNo, ri.ErrorMsg, ri.Data as CondiRespOrder);
        }

        /// <summary>
        /// 创建关联委托的条件单
        /// </summary>
        public async Task<ResultInfo<string>> CreateNestAsync(List<CondiCreateReq> listReq)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<string>(-1, "条件单初始化失败，请重新登录");
            }
            // The ID is taken before validation, so a rejected list still uses up one ID. IDs only
            // need to be unique.
            int requestID = Interlocked.Increment(ref _requestID);
            string id = string.Empty;
            // Each item is validated and its exchange_id is filled in place, so the caller's
            // objects are modified. investor_id is taken from the last item. Any bad instrument
            // aborts the call before anything is sent.
            foreach (var req in listReq)
            {
                id = req.investor_id;
                Code_F code = new Code_F(req.instrument_id);
                if (code.IsBad)
                {
                    return new ResultInfo<string>(-1, "合约转换失败");
                }
                req.exchange_id = code.Exchange.ToString();
            }
            // All items go out as one JSON request with nest type NestConditionType_OpenAndStop.
            MultipleInsertReq info = new();
            info.investor_key = investorKey;
            info.investor_id = id;
            info.condition_items = listReq;
            info.nest_type = "NestConditionType_OpenAndStop";
            string reqJson = JsonParser.Instanse.Serialize(info);
            int ret = ComplexConditionInsert(GetApiID(), requestID, reqJson);
            if (ret != 0)
            {
                return new ResultInfo<string>(-1, "调用创建条件单接口失败，请重新登录");
            }
            // listReq must hold at least one item, because First() is called here after the native
            // call. Only the first item's ParentOrderID is recorded, and it covers the whole
            // group.
            if (!string.IsNullOrEmpty(listReq.First().ParentOrderID))
            {
                _parentOrderDict.Add(requestID.ToString(), listReq.First().ParentOrderID);
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            if (ri.IsError || ri.Data == null)
            {
                return new ResultInfo<string>(ri.ErrorNo, ri.ErrorMsg);
            }
            else
            {
                // Data is the order number string posted by AddRspComplexOrder.
                return new ResultInfo<string>(0, "ok", ri.Data.ToString()!);
            }
        }

        /// <summary>
        /// 删除条件单
        /// </summary>
        /// <param name="req">请求对象</param>
        /// <returns>请求结果</returns>
        public async Task<ResultInfo> DeleteAsync(CondiSetStatusReq req)
        {
            // Returns only the code and message. The order parsed from the delete response is not
            // passed on.
            if (investorKey == 0)
            {
                return new ResultInfo(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            int ret = ConditionDeleteOrder(requestID, req.investor_id, req.order_no, investorKey);
            if (ret != 0)
            {
                return new ResultInfo(-1, "调用删除条件单接口失败");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(ri.ErrorNo, ri.ErrorMsg);
        }

        /// <summary>
        /// 修改条件单
        /// </summary>
        /// <param name="req">请求对象</param>
        /// <returns>请求结果</returns>
        public async Task<ResultInfo<CondiRespOrder>> ModifyAsync(CondiModifyReq req)
        {
            // Follows the same send-then-wait pattern as CreateAsync, but without instrument
            // validation and without touching the parent maps. A modified order keeps whatever
            // parent link it already had.
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            uint volume_total_original = (uint)req.volume_total_original;
            uint valid_period_count = (uint)req.valid_period_count;
            int ret = ConditionModifyOrder(requestID, req.investor_id, investorKey, req.order_no, req.init_flag, req.order_price_type, volume_total_original,
                req.condition, req.limit_price, valid_period_count, req.direction, req.comb_offset_flag, req.condition_type, req.slideprice_type, req.slide_value
                );
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用修改条件单接口失败");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(ri.ErrorNo, ri.ErrorMsg, ri.Data as CondiRespOrder);
        }

        /// <summary>
        /// 修改关联委托条件单
        /// </summary>
        public async Task<ResultInfo<string>> ModifyNestAsync(List<CondiCreateReq> reqList, string orderNo, string preOrderNo)
        {
            // Validates the items and fills their exchange_id in place, as CreateNestAsync does.
            // orderNo is sent as condition_order_no and preOrderNo as order_no.
            if (investorKey == 0)
            {
                return new ResultInfo<string>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            string id = string.Empty;
            foreach (var req in reqList)
            {
                id = req.investor_id;
                Code_F code = new Code_F(req.instrument_id);
                if (code.IsBad)
                {
                    return new ResultInfo<string>(-1, "合约转换失败");
                }
                req.exchange_id = code.Exchange.ToString();
            }
            MultipleModifyReq info = new();
            info.investor_key = investorKey;
            info.investor_id = id;
            info.condition_items = reqList;
            info.nest_type = "NestConditionType_OpenAndStop";
            info.order_no = preOrderNo;
            info.condition_order_no = orderNo;
            var reqJson = JsonParser.Instanse.Serialize(info);
            int ret = ComplexConditionModify(GetApiID(), requestID, reqJson);
            if (ret != 0)
            {
                return new ResultInfo<string>(-1, "调用修改条件单接口失败，请重新登录");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            if (ri.IsError || ri.Data == null)
            {
                return new ResultInfo<string>(ri.ErrorNo, ri.ErrorMsg);
            }
            else
            {
                // The COMPLEX_CONDITION_MODIFY response is posted as raw JSON text, so the new
                // order number is read from it here.
                var message = System.Text.Json.Nodes.JsonNode.Parse(ri.Data.ToString()!)["order_no"].SafeToString();
                return new ResultInfo<string>(0, "ok", message!);
            }
        }

        /// <summary>
        /// 暂停条件单
        /// </summary>
        /// <param name="req">请求对象</param>
        /// <returns>请求结果</returns>
        public async Task<ResultInfo<CondiRespOrder>> PauseAsync(CondiSetStatusReq req)
        {
            // PauseAsync, StartAsync and CancelAsync differ only in the native function they call.
            // AddRspOrder parses each response, and Data is null if that parsing failed.
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            int ret = ConditionPauseOrder(requestID, req.investor_id, req.order_no, investorKey);
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用暂停条件单接口失败");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(ri.ErrorNo, ri.ErrorMsg, ri.Data as CondiRespOrder);
        }

        /// <summary>
        /// 启动条件单/ 重新激活条件单
        /// </summary>
        /// <param name="req">请求对象</param>
        public async Task<ResultInfo<CondiRespOrder>> StartAsync(CondiSetStatusReq req)
        {
            // A timeout comes back with code -2 and no data, the same as for pause.
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            int ret = ConditionActivateOrder(requestID, req.investor_id, req.order_no, investorKey);
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用激活条件单接口失败");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(ri.ErrorNo, ri.ErrorMsg, ri.Data as CondiRespOrder);
        }

        /// <summary>
        /// 取消条件单（将条件状态置为已撤销）
        /// </summary>
        public async Task<ResultInfo<CondiRespOrder>> CancelAsync(CondiSetStatusReq req)
        {
            // Unlike DeleteAsync, this returns the updated order as Data.
            if (investorKey == 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            int ret = ConditionCancelOrder(requestID, req.investor_id, req.order_no, investorKey);
            if (ret != 0)
            {
                return new ResultInfo<CondiRespOrder>(-1, "调用取消条件单接口失败", null);
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            return new ResultInfo<CondiRespOrder>(ri.ErrorNo, ri.ErrorMsg, ri.Data as CondiRespOrder);
        }

        /// <summary>
        /// 查询条件单
        /// </summary>
        /// <param name="req">请求对象</param>
        public async Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(CondiQueryReq req)
        {
            // Both times are expected in "yyyy-MM-dd HH:mm:ss" form. Each is reduced to its date
            // as a yyyyMMdd number, so year Y, month M and day D become Y*10000 + M*100 + D.
            if (investorKey == 0)
            {
                return new ResultInfo<List<CondiRespOrder>>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            bool succParseBeginTime = DateTime.TryParseExact(req.begin_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime beginTime);
            bool succParseEndTime = DateTime.TryParseExact(req.end_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime endTime);

            string local_time_begin = "";
            string local_time_end = "";

            if (succParseBeginTime == true) { local_time_begin = beginTime.ToString("yyyyMMdd"); }
            if (succParseEndTime == true) { local_time_end = endTime.ToString("yyyyMMdd"); }

            // A time that failed to parse leaves an empty string, and parsing that gives 0, so a
            // missing begin or end time is sent as 0.
            UInt32.TryParse(local_time_begin, out uint time_start);
            UInt32.TryParse(local_time_end, out uint time_end);

            int ret = ComplexConditionQuery(requestID,
                                            req.investor_id,
                                            investorKey,
                                            "",
                                            time_start,
                                            time_end,
                                            req.condition_status,
                                            (uint)req.condition_type,
                                            req.order_no,
                                            req.instrument_type);
            if (ret != 0)
            {
                return new ResultInfo<List<CondiRespOrder>>(-1, "调用查询条件单接口错误");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            // A successful query with no rows arrives here with null Data and returns code 0 with
            // no list. Callers must therefore handle null Data on success.
            if (ri.IsError || ri.Data == null)
            {
                return new ResultInfo<List<CondiRespOrder>>(ri.ErrorNo, ri.ErrorMsg);
            }
            List<CondiRespOrder> list = ri.Data as List<CondiRespOrder>;
            return new ResultInfo<List<CondiRespOrder>>(ri.ErrorNo, ri.ErrorMsg, list);
        }

        /// <summary>
        /// Looks up the nest condition orders tied to an exchange order, sending null fields as
        /// empty strings. AddRspComplexReleativeOrder turns the response into one entry per row
        /// that has at least one nest item.
        /// </summary>
        public async Task<ResultInfo<List<CondiQryNestOrdersResult>>> QueryNestRelativeOrderAsync(CondiNestOrdersQueryReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<List<CondiQryNestOrdersResult>>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);

            int ret = ComplexConditionOrderQuery(requestID,
                investorKey,
                req.order_sys_id ?? "",
                req.exchange_id ?? "",
                req.trading_day ?? "");
            if (ret != 0)
            {
                return new ResultInfo<List<CondiQryNestOrdersResult>>(-1, "调用查询条件单关联委托接口错误");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            // Any error, including the -2 timeout, is returned as -1 with its message.
            if (ri.IsError)
            {
                return new ResultInfo<List<CondiQryNestOrdersResult>>(-1, ri.ErrorMsg);
            }
            List<CondiQryNestOrdersResult> list = ri.Data as List<CondiQryNestOrdersResult>;
            return new ResultInfo<List<CondiQryNestOrdersResult>>(ri.ErrorNo, ri.ErrorMsg, list);
        }

        /// <summary>
        /// Replaces the nest conditions tied to preOrderNo and cancels the order described by
        /// cancelReq in one native call. cancelReq is modified in place with is_change_order, the
        /// investor key and client_id. Success returns code 0 without data. Later pushes of type
        /// COMPLEX_CONDITION_ALTER_PRICE_CANCEL_ERROR_EVENT are only logged.
        /// </summary>
        public async Task<ResultInfo<string>> NestOrderAlterPriceAsync(string preOrderNo, List<CondiCreateReq> reqList, OrderCancelReq cancelReq)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<string>(-1, "条件单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            // The items are sent as given. Unlike CreateNestAsync, their exchange_id is not filled
            // in, and investor_id comes from LoginInfo.client_id.
            MultipleInsertReq info = new();
            info.investor_key = investorKey;
            info.investor_id = LoginInfo.client_id;
            info.condition_items = reqList;
            info.nest_type = "NestConditionType_OpenAndStop";
            string reqJson = JsonParser.Instanse.Serialize(info);
            cancelReq.is_change_order = true;
            cancelReq.investor_key = investorKey;
            cancelReq.investor_id = LoginInfo.client_id;
            string cancelJson = JsonParser.Instanse.Serialize(cancelReq);
            int ret = ComplexConditionAlterPrice(requestID, investorKey, preOrderNo, reqJson ?? "", cancelJson ?? "");
            if (ret != 0)
            {
                return new ResultInfo<string>(-1, "调用条件单关联委托改价接口错误");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            if (ri.IsError)
            {
                return new ResultInfo<string>(-1, ri.ErrorMsg);
            }
            return new ResultInfo<string>(0, "ok");
        }

        #endregion

        #region --条件单通知--
        /// <summary>
        /// 条件单触发通知
        /// </summary>
        /// <param name="result"></param>
        private void OnRtnConditionTriggered(string result)
        {
            // Raises trigger pushes as ConditionOrderChanged without the parent lookup that
            // OnRtnConditionChanged performs, so ParentOrderID stays unset.
            try
            {
                var resp = ParseConditionOrder(result);
                if (resp == null)
                {
                    return;
                }
                ConditionOrderChanged?.Invoke(LoginInfo.Account, resp);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.OnRtnConditionTriggered");
            }
        }

        /// <summary>
        /// 条件单改变通知
        /// </summary>
        /// <param name="result"></param>
        private void OnRtnConditionChanged(string result)
        {
            try
            {
                // Returns null for an empty body or one missing a field, and such pushes are
                // dropped.
                var resp = ParseConditionOrder(result);
                if (resp == null)
                {
                    return;
                }
                // Parent links exist only for orders created through this instance since the last
                // ClearCache.
                if (_orderParentDict.TryGetValue(resp.order_no, out string? orderID))
                {
                    resp.ParentOrderID = orderID;
                }
                ConditionOrderChanged?.Invoke(LoginInfo.Account, resp);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.OnRtnConditionChanged");
            }
        }

        /// <summary>
        /// Complex pushes wrap the order in condition_order_info and may carry nest items. If the
        /// conversion returns null, the next lines throw; the exception is logged and no event is
        /// raised. The parent is looked up by pre_order_no, not by order_no.
        /// </summary>
        private void OnRtnComplexConditionChanged(int code, string msg, string result)
        {
            try
            {
                JsonNode child = JsonNode.Parse(result);
                CondiRespOrder respondCondiOrder = JTokenToCondiRespOrder(child["condition_order_info"]);
                if (child["nest_condition_info"] != null)
                {
                    // Uses the default filterOpen of true, so items with comb_offset_flag "0" are
                    // left out.
                    respondCondiOrder.NestConditionInfos = ParseNestConditionItems(child["nest_condition_info"]);
                }
                if (_orderParentDict.TryGetValue(respondCondiOrder.pre_order_no, out string? orderID))
                {
                    respondCondiOrder.ParentOrderID = orderID;
                }
                ConditionOrderChanged?.Invoke(LoginInfo.Account, respondCondiOrder);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.OnRtnComplexConditionChanged");
            }
        }

        /// <summary>
        /// code is always 0 here because OnRspMethod handles nonzero codes itself. order_no must be
        /// present: a missing key throws and the exception is logged.
        /// </summary>
        private void OnRtnTriggerPriceChanged(int code, string msg, string result)
        {
            try
            {
                JsonNode child = JsonNode.Parse(result);
                string order_no = child["order_no"].ToString();
                string? trigger_price_str = child["trigger_price"].SafeToString();
                if (double.TryParse(trigger_price_str ?? "", out var trigger_price))
                {
                    TriggerPriceChanged?.Invoke(LoginInfo.Account, order_no, trigger_price);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.OnRtnTriggerPriceChanged");
            }
        }

        /// <summary>
        /// Raises OrderRelativeConditionCreated only when at least one nest item parses. filterOpen
        /// false keeps items whose comb_offset_flag is "0".
        /// </summary>
        private void OnRtnOrderRelativeComplexCondition(string result)
        {
            try
            {
                JsonNode child = JsonNode.Parse(result);
                var nestConditionItems = ParseNestConditionItems(child["nest_condition_info"], false);
                if (nestConditionItems != null && nestConditionItems.Any())
                {
                    CondiQryNestOrdersResult conditionOrder = new CondiQryNestOrdersResult();
                    conditionOrder.order_sys_id = child["order_sys_id"].ToString();
                    conditionOrder.pre_order_no = child["pre_order_no"].ToString();
                    conditionOrder.orders = nestConditionItems;
                    OrderRelativeConditionCreated?.Invoke(LoginInfo.Account, conditionOrder);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.OnRtnOrderRelativeComplexCondition");
            }
        }

        /// <summary>
        /// 条件单委托改价撤单错误消息
        /// </summary>
        /// <param name="result"></param>
        private void OnRtnAlterPriceError(string result)
        {
            // Only logs the error. Nothing is posted and no event is raised, so these errors
            // appear only in the log. The code is compared as the string "0".
            try
            {
                JsonNode child = JsonNode.Parse(result);
                string? code_str = child["code"].ToString();
                if (code_str != "0")
                {
                    string msg = NewConditionConverter.DecodeBase64(child["message"].ToString());
                    LogHelper.Trade.LogError($"AlterPrice error: {msg}");
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.OnRtnNestAlterPrice");
            }
        }

        #endregion

        #region --对象转换工具--
        /// <summary>
        /// Returns null for an empty body; otherwise it returns a list, which may be empty. A row
        /// whose conversion throws is logged and skipped, so one bad row does not lose the others.
        /// A body without a results array throws outside the per-row catch and reaches the caller's
        /// handler.
        /// </summary>
        private List<CondiRespOrder>? ParseConditionOrderList(string result, bool isNest)
        {
            if (string.IsNullOrEmpty(result)) { return null; }
            List<CondiRespOrder> respList = new List<CondiRespOrder>();

            //解析数组为列表
            JsonNode data = JsonHelper.GetJObjectByString(result);
            var jsonList = data["results"].AsArray();

            foreach (var child in jsonList)
            {
                try
                {
                    // With isNest, each row wraps its order in condition_order_info. If the
                    // conversion returns null and nest_condition_info is present, the assignment
                    // below throws and the catch skips the row. Without nest info, the null check
                    // drops the row instead.
                    CondiRespOrder order = isNest ? JTokenToCondiRespOrder(child["condition_order_info"]) : JTokenToCondiRespOrder(child);
                    if (child["nest_condition_info"] != null)
                    {
                        order.NestConditionInfos = ParseNestConditionItems(child["nest_condition_info"], true);
                    }
                    if (order != null)
                    {
                        respList.Add(order);
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.ParseConditionOrderList");
                    continue;
                }
            }
            return respList;
        }

        /// <summary>
        /// Same shape as ParseConditionOrderList, but for reposition rows, which are each converted
        /// directly.
        /// </summary>
        private List<RepositionRspInfo> ParseRePositionOrderList(string result, bool isNest = false)
        {
            if (string.IsNullOrEmpty(result)) { return null; }
            List<RepositionRspInfo> respList = new List<RepositionRspInfo>();

            //解析数组为列表
            JsonNode data = JsonHelper.GetJObjectByString(result);
            var jsonList = data["results"].AsArray();

            foreach (var child in jsonList)
            {
                try
                {
                    var order = JTokenToRePositionOrder(child);

                    if (order != null)
                    {
                        respList.Add(order);
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.ParseRePositionOrderList");
                    continue;
                }
            }
            return respList;
        }

        /// <summary>
        /// Returns a list of zero or one order. It returns null rather than an empty list when the
        /// text cannot be parsed, and OnRspQuery treats that null the same as no rows.
        /// </summary>
        private List<CondiRespOrder> ParseSingleConditionOrder(string result)
        {
            List<CondiRespOrder> respList = new();
            try
            {
                JsonNode js = System.Text.Json.Nodes.JsonNode.Parse(result);
                var order = JTokenToCondiRespOrder(js["result"]);
                if (order != null)
                {
                    respList.Add(order);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.ParseSingleConditionOrder");
                return null;
            }
            return respList;
        }
        /// <summary>
        /// JsonNode.Parse sits outside the try, so malformed text throws to the caller, whose own
        /// handler logs it.
        /// </summary>
        private CondiRespOrder? ParseConditionOrder(string result)
        {
            if (string.IsNullOrEmpty(result)) { return null; }
            JsonNode child = JsonNode.Parse(result);
            //虚拟合约信息
            CondiRespOrder? respCondiOrder = null;
            try
            {
                //此时的result返回的是一个object
                respCondiOrder = JTokenToCondiRespOrder(child);
            }
            catch (System.Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "RequestSdkCondition.ParseConditionOrder");
            }
            return respCondiOrder;
        }

        /// <summary>
        /// Every key read with ToString must be present. A missing key gives a null node and a
        /// NullReferenceException, caught below, so the whole order becomes null. Numeric fields
        /// that are present but do not parse keep their defaults. Enum-like strings are mapped to
        /// ints by NewConditionConverter.
        /// </summary>
        private RepositionRspInfo JTokenToRePositionOrder(JsonNode child)
        {
            RepositionRspInfo respOrder = new();
            try
            {
                respOrder.reposition_order_no = child["reposition_order_no"].ToString();
                respOrder.reposition_type = NewConditionConverter.ConvertRepositionTypeEnumToInt(child["reposition_type"].ToString());
                if (double.TryParse(child["fixed_price_spread"].ToString(), out var fixed_price_spread))
                {
                    respOrder.fixed_price_spread = fixed_price_spread;
                }
                if (int.TryParse(child["order_interval"].ToString(), out int order_interval))
                {
                    respOrder.order_interval = order_interval;
                }
                respOrder.condition_type = NewConditionConverter.ConvertConditionTypeEnumToInt(child["condition_type"].ToString());
                respOrder.condition = child["condition"].ToString();
                respOrder.specify_start_date = child["specify_start_date"].ToString();
                respOrder.specify_start_time = child["specify_start_time"].ToString();
                respOrder.instrument_id_close = child["instrument_id_close"].ToString();
                respOrder.instrument_id_open = child["instrument_id_open"].ToString();
                respOrder.instrument_type = NewConditionConverter.ConvertInstrumentTypeEnumToUInt(child["instrument_type"].ToString());
                respOrder.exchange_id_close = child["exchange_id_close"].ToString();
                respOrder.exchange_id_open = child["exchange_id_open"].ToString();
                respOrder.order_price_type = NewConditionConverter.ConvertOrderPriceTypeEnumToInt(child["order_price_type"].ToString());
                respOrder.direction = NewConditionConverter.ConvertDirectionEnumToInt(child["direction"].ToString());
                respOrder.time_volume_condition_close = NewConditionConverter.ConvertTimeVolumeConditionEnumToInt(child["time_volume_condition_close"].ToString());
                respOrder.time_volume_condition_open = NewConditionConverter.ConvertTimeVolumeConditionEnumToInt(child["time_volume_condition_open"].ToString());
                respOrder.comb_hedge_flag_close = child["comb_hedge_flag_close"].ToString();
                respOrder.comb_hedge_flag_open = child["comb_hedge_flag_open"].ToString();
                if (int.TryParse(child["volume_total_original"].ToString(), out int volume_total_original))
                {
                    respOrder.volume_total_original = volume_total_original;
                }
                if (int.TryParse(child["volume_limit"].ToString(), out int volume_limit))
                {
                    respOrder.volume_limit = volume_limit;
                }
                if (int.TryParse(child["order_chase_points"].ToString(), out int order_chase_points))
                {
                    respOrder.order_chase_points = order_chase_points;
                }
                if (int.TryParse(child["order_chase_count_limit"].ToString(), out int order_chase_count_limit))
                {
                    respOrder.order_chase_count_limit = order_chase_count_limit;
                }
                respOrder.trade_token = child["trade_token"].ToString();
                if (int.TryParse(child["volume_executed"].ToString(), out int volume_executed))
                {
                    respOrder.volume_executed = volume_executed;
                }
                if (int.TryParse(child["volume_reposition_open"].ToString(), out int volume_reposition_open))
                {
                    respOrder.volume_reposition_open = volume_reposition_open;
                }
                respOrder.insert_time = child["insert_time"].ToString();
                respOrder.start_time = child["start_time"].ToString();
                respOrder.end_time = child["end_time"].ToString();
                respOrder.reposition_status = NewConditionConverter.ConvertRepositionStatusEnumToInt(child["reposition_status"].ToString());
                respOrder.message = child["message"].ToString();
                return respOrder;
            }
            catch (System.Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "RequestSdkCondition.JTokenToRepositionRespOrder");
                return null;
            }
        }

        /// <summary>
        /// Every key read with ToString must be present, or the caught exception turns the whole
        /// result into null. Numbers that do not parse keep their defaults, and message is
        /// Base64-decoded. For inner users each converted order is logged.
        /// </summary>
        private CondiRespOrder JTokenToCondiRespOrder(JsonNode child)
        {
            CondiRespOrder respOrder = new();
            try
            {
                respOrder.order_no = child["order_no"].ToString();
                respOrder.pre_order_no = child["pre_order_no"].ToString();
                respOrder.instrument_id = child["instrument_id"].ToString();
                respOrder.exchange_id = child["exchange_id"].ToString();
                respOrder.comb_offset_flag = child["comb_offset_flag"].ToString();
                if (double.TryParse(child["limit_price"].ToString(), out double limit_price))
                {
                    respOrder.limit_price = limit_price;
                }
                if (int.TryParse(child["volume_total_original"].ToString(), out int volume_total_original))
                {
                    respOrder.volume_total_original = volume_total_original;
                }
                if (int.TryParse(child["valid_period_count"].ToString(), out int valid_period_count))
                {
                    respOrder.valid_period_count = valid_period_count;
                }
                respOrder.condition = child["condition"].ToString();
                if (int.TryParse(child["condition_type"].ToString(), out int condition_type))
                {
                    respOrder.condition_type = condition_type;
                }
                respOrder.insert_time = child["insert_time"].ToString();
                respOrder.end_time = child["end_time"].ToString();
                respOrder.modify_time = child["modify_time"].ToString();
                respOrder.trigger_time = child["trigger_time"].ToString();
                respOrder.trigger_tips = child["trigger_tips"].ToString();
                respOrder.message = NewConditionConverter.DecodeBase64(child["message"].ToString());
                if (int.TryParse(child["expire_date"].ToString(), out int expire_date))
                {
                    respOrder.expire_date = expire_date;
                }
                respOrder.direction = NewConditionConverter.ConvertDirectionEnumToInt(child["direction"].ToString());
                respOrder.order_price_type = NewConditionConverter.ConvertOrderPriceTypeEnumToInt(child["order_price_type"].ToString());
                if (double.TryParse(child["slide_value"].ToString() ?? "", out var slide_value))
                {
                    respOrder.slide_value = slide_value;
                }
                // slide_value is read first because the converter takes it as input. If it did not
                // parse, the converter sees 0.
                respOrder.slideprice_type = NewConditionConverter.ConvertOrderSlidePriceTypeEnumToInt(child["slideprice_type"].ToString(), respOrder.slide_value);
                respOrder.condition_status = NewConditionConverter.ConvertStatusEnumToInt(child["condition_status"].ToString());
                respOrder.source = child["source"].ToString();
                if (double.TryParse(child["trigger_price"].ToString() ?? "", out double trigger_price))
                {
                    respOrder.trigger_price = trigger_price;
                }
                respOrder.instrument_type = NewConditionConverter.ConvertInstrumentTypeEnumToUInt(child["instrument_type"].ToString());
                if (InnerUser.IsInner())
                {
                    LogOrder(respOrder);
                }
                return respOrder;
            }
            catch (System.Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "RequestSdkCondition.JTokenToCondiRespOrder");
                return null;
            }
        }

        /// <summary>
        /// 解析条件项目
        /// </summary>
        private List<CondiRespOrder> ParseNestConditionItems(JsonNode json, bool filterOpen = true)
        {
            // Returns null when the node or its condition_items is absent, and an empty list when
            // no item survives. With filterOpen, items whose comb_offset_flag is "0" are dropped.
            // Any item that throws is logged and skipped.
            if (json == null || json["condition_items"] == null)
            {
                return null;
            }
            var list = new List<CondiRespOrder>();
            var jsonList = json["condition_items"].AsArray();
            foreach (var item in jsonList)
            {
                try
                {
                    CondiRespOrder conditionOrderItem = ParseNestConditionItem(item, filterOpen);
                    if (conditionOrderItem != null)
                    {
                        list.Add(conditionOrderItem);
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, "RequestSdkCondition.ParseNestConditionItems");
                }
            }
            return list;
        }

        /// <summary>
        /// Has no try of its own, so a missing key throws to the loop in ParseNestConditionItems.
        /// The open-flag filter runs after only three fields are read, so a filtered item is
        /// rejected before its other keys are required.
        /// </summary>
        private CondiRespOrder ParseNestConditionItem(JsonNode child, bool filterOpen)
        {
            CondiRespOrder conditionOrderItem = new CondiRespOrder();
            conditionOrderItem.instrument_id = child["instrument_id"].ToString();
            conditionOrderItem.exchange_id = child["exchange_id"].ToString();
            conditionOrderItem.comb_offset_flag = child["comb_offset_flag"].ToString();
            if (conditionOrderItem.comb_offset_flag == "0" && filterOpen)
            {
                return null;
            }
            if (double.TryParse(child["limit_price"].ToString(), out double limit_price))
            {
                conditionOrderItem.limit_price = limit_price;
            }
            if (int.TryParse(child["volume_total_original"].ToString(), out int volume_total_original))
            {
                conditionOrderItem.volume_total_original = volume_total_original;
            }
            if (int.TryParse(child["valid_period_count"].ToString(), out int valid_period_count))
            {
                conditionOrderItem.valid_period_count = valid_period_count;
            }
            conditionOrderItem.condition = child["condition"].ToString();
            if (int.TryParse(child["condition_type"].ToString(), out int condition_type))
            {
                conditionOrderItem.condition_type = condition_type;
            }
            conditionOrderItem.direction = NewConditionConverter.ConvertDirectionEnumToInt(child["direction"].ToString());
            if (double.TryParse(child["slide_value"].ToString() ?? "", out var slide_value))
            {
                conditionOrderItem.slide_value = slide_value;
            }
            conditionOrderItem.order_price_type = NewConditionConverter.ConvertOrderPriceTypeEnumToInt(child["order_price_type"].ToString());
            conditionOrderItem.slideprice_type = NewConditionConverter.ConvertOrderSlidePriceTypeEnumToInt(child["slideprice_type"].ToString(), conditionOrderItem.slide_value);
            if (int.TryParse(child["stop_loss_type"].ToString(), out int stop_loss_type))
            {
                conditionOrderItem.stop_loss_type = stop_loss_type;
            }
            if (int.TryParse(child["base_price_type"].ToString(), out int base_price_type))
            {
                conditionOrderItem.base_price_type = base_price_type;
            }
            if (double.TryParse(child["price_difference"].ToString(), out double price_difference))
            {
                conditionOrderItem.price_difference = price_difference;
            }
            return conditionOrderItem;
        }

        /// <summary>
        /// The slide fields are added only when slideprice_type is not -1. Otherwise both messages
        /// list the same fields.
        /// </summary>
        private void LogOrder(CondiRespOrder order)
        {
            string message = $"条件单信息，编号：{order.order_no}," +
                    $"合约号：{order.instrument_id}," +
                    $"condition:{order.condition}," +
                    $"市场：{order.exchange_id}," +
                    $"状态：{order.condition_status}," +
                    $"comb_offset_flag:{order.comb_offset_flag}," +
                    $"limit_price:{order.limit_price}," +
                    $"volume_total_original:{order.volume_total_original}," +
                    $"valid_period_count:{order.valid_period_count}," +
                    $"condition_type:{order.condition_type}," +
                    $"insert_time:{order.insert_time}," +
                    $"end_time:{order.end_time}," +
                    $"modify_time:{order.modify_time}," +
                    $"trigger_time:{order.trigger_time}," +
                    $"trigger_tips:{order.trigger_tips}," +
                    $"expire_date:{order.expire_date}," +
                    $"direction:{order.direction}," +
                    $"order_price_type:{order.order_price_type}";
            if (order.slideprice_type != -1)
            {
                message = $"条件单信息，编号：{order.order_no}," +
                    $"合约号：{order.instrument_id}," +
                    $"condition:{order.condition}," +
                    $"市场：{order.exchange_id}," +
                    $"状态：{order.condition_status}," +
                    $"comb_offset_flag:{order.comb_offset_flag}," +
                    $"limit_price:{order.limit_price}," +
                    $"volume_total_original:{order.volume_total_original}," +
                    $"valid_period_count:{order.valid_period_count}," +
                    $"condition_type:{order.condition_type}," +
                    $"insert_time:{order.insert_time}," +
                    $"end_time:{order.end_time}," +
                    $"modify_time:{order.modify_time}," +
                    $"trigger_time:{order.trigger_time}," +
                    $"trigger_tips:{order.trigger_tips}," +
                    $"expire_date:{order.expire_date}," +
                    $"direction:{order.direction}," +
                    $"order_price_type:{order.order_price_type}," +
                    $"slideprice_type:{order.slideprice_type}," +
                    $"slide_value:{order.slide_value}";

            }
            LogHelper.Trade.LogInfo(message);
        }
        #endregion

        #region --请求响应处理--
        /// <summary>
        /// 等待方法回调完成处理
        /// </summary>
        /// <param name="requestID">请求ID</param>
        private async Task<ResultInfo> WaitResponse(int requestID)
        {
            // Polls up to 100 times with a 50 ms sleep, so it gives up after at least 100 × 50 ms
            // = 5 s and returns code -2, which TestAndConnect treats as a timeout. The blocking
            // sleep runs inside Task.Run and holds a pool thread for the whole wait. Reading
            // removes the entry, so each result reaches only one waiter.
            return await Task.Run(() =>
            {
                for (int i = 0; i < 100; i++)
                {
                    Thread.Sleep(50);
                    // objLock is the same lock AddRsp takes, so the check and the removal cannot
                    // interleave with a post.
                    lock (objLock)
                    {
                        if (_messageDict.ContainsKey(requestID))
                        {
                            ResultInfo ri = _messageDict[requestID];
                            _messageDict.Remove(requestID);
                            return ri;
                        }
                    }
                }
                LogHelper.Trade.LogError($"请求条件单超时，请求ID:{requestID}");
                return new ResultInfo(-2, "请求条件单超时");
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 将返回结果添加到对应存储ID的分部列表中,执行添加操作之前检查添加的对象是否为空
        /// </summary>
        public bool StepAdd(int id, object value)
        {
            // Buffers one row of a multi-part response under its request ID and creates the list
            // on first use. A null row is refused with false. partLocker is shared with
            // ComplateStepAdd and Dispose, which also touch the dictionary.
            if (value == null)
            {
                return false;
            }
            lock (partLocker)
            {
                if (stepResponseDict.ContainsKey(id))
                {
                    stepResponseDict[id].Add(value);
                    return true;
                }
                var item = new List<object>();
                item.Add(value);
                stepResponseDict.Add(id, item);
            }
            return true;
        }

        /// <summary>
        /// 将ID对应分部列表中的数据添加到返回结果中
        /// </summary>
        public void ComplateStepAdd<T>(int id, int errorNo, string errorMsg) where T : class
        {
            // Takes and removes the buffered rows under partLocker, then casts them to T outside
            // the lock and posts the list as Data under the same ID. Rows that are not a T become
            // null entries. If nothing was buffered, null is posted instead of an empty list.
            List<object>? list = null;
            lock (partLocker)
            {
                if (stepResponseDict.ContainsKey(id))
                {
                    list = stepResponseDict[id];
                    stepResponseDict.Remove(id);
                }
            }
            List<T>? tlist = null;
            if (list != null)
            {
                tlist = list.Select(s => s as T).ToList();
            }
            AddRsp(id, errorNo, errorMsg, tlist);
        }
        /// <summary>
        /// 下单回调处理
        /// </summary>
        /// <param name="requestID"></param>
        /// <param name="errorNo"></param>
        /// <param name="errorMsg"></param>
        /// <param name="value"></param>
        private void AddRspOrder(int requestID, int errorNo, string errorMsg, object value, RspMethodType methodType)
        {
            // Parses the "result" object of a status-changing response. For inserts, a parent ID
            // stored under this request ID is copied to _orderParentDict under the new order
            // number, unless that number already has one. If anything throws, including a null
            // result meeting result.order_no, the raw text is posted instead, and callers casting
            // Data to CondiRespOrder get null.
            try
            {
                JsonNode child = JsonNode.Parse(value.ToString());
                var result = JTokenToCondiRespOrder(child["result"]);
                string? orderID;
                if (methodType == RspMethodType.CONDITION_INSERT_ORDER && _parentOrderDict.TryGetValue(requestID.ToString(), out orderID) && !_orderParentDict.ContainsKey(result.order_no))
                {
                    _orderParentDict.Add(result.order_no, orderID);
                }
                AddRsp(requestID, errorNo, errorMsg, result);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString()!);
                AddRsp(requestID, errorNo, errorMsg, value);
            }
        }

        /// <summary>
        /// Has no try, so an exception reaches OnRspMethod's handler, nothing is posted, and
        /// CreateNestAsync ends with the timeout result. The posted Data is the order number string
        /// only.
        /// </summary>
        private void AddRspComplexOrder(int requestID, int errorNo, string errorMsg, string result)
        {
            string order_no = System.Text.Json.Nodes.JsonNode.Parse(result)["order_no"].SafeToString();
            if (_parentOrderDict.TryGetValue(requestID.ToString(), out string? orderID) && !_orderParentDict.ContainsKey(order_no))
            {
                _orderParentDict.Add(order_no, orderID);
            }
            AddRsp(requestID, errorNo, errorMsg, order_no);
        }

        /// <summary>
        /// Builds one entry per row that has at least one nest item, keeping open items because
        /// filterOpen is false. Rows without items are left out, and the list is posted even when
        /// it is empty.
        /// </summary>
        private void AddRspComplexReleativeOrder(int requestID, int errorNo, string errorMsg, string result)
        {
            var data = System.Text.Json.Nodes.JsonNode.Parse(result)["results"];
            var jsonList = data.AsArray();
            var ret = new List<CondiQryNestOrdersResult>();
            foreach (var item in jsonList)
            {
                var nestConditionItems = ParseNestConditionItems(item["nest_condition_info"], false);
                if (nestConditionItems != null && nestConditionItems.Any())
                {
                    CondiQryNestOrdersResult conditionOrder = new CondiQryNestOrdersResult();
                    conditionOrder.order_sys_id = item["order_sys_id"].ToString();
                    conditionOrder.pre_order_no = item["pre_order_no"].ToString();
                    conditionOrder.orders = nestConditionItems;
                    ret.Add(conditionOrder);
                }
            }
            AddRsp(requestID, errorNo, errorMsg, ret);
        }

        /// <summary>
        /// 返回结果添加到容器中
        /// </summary>
        private void AddRsp(int requestID, int errorNo, string errorMsg, object value = null)
        {
            // Stores a result for its waiter under objLock. A later post for the same ID replaces
            // an unread one, so when logins repeat on reconnect only the latest outcome stays
            // under _reqLoginID.
            lock (objLock)
            {
                ResultInfo ri = new ResultInfo(errorNo, errorMsg)
                {
                    Data = value
                };

                if (!_messageDict.ContainsKey(requestID))
                {
                    _messageDict.Add(requestID, ri);
                    return;
                }

                _messageDict[requestID] = ri;
            }
        }

        #endregion

        #region --dispose method--

        /// <summary>
        /// The finalizer releases the native side but skips clearing the managed caches.
        /// </summary>
        ~RequestSdkCondition()
        {
            Dispose(false);
        }

        private readonly object disposeLock = new object();
        /// <summary>
        /// Set by Init() and read by the reconnect login thread. It stays true after a successful
        /// init until the next Init call clears it.
        /// </summary>
        private bool _hasLoginSuccess;

        /// <summary>
        /// After an explicit Dispose the finalizer is suppressed, so the native release is not
        /// attempted again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool isDisposed = false;

        /// <summary>
        /// isDisposed is checked before and again inside disposeLock, so only the first caller
        /// releases the native side. is_need_init chooses between Release and ReleaseCallBack to
        /// match the path Init took. The managed caches are cleared only on explicit disposal.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (isDisposed) return;
            lock (disposeLock)
            {
                if (isDisposed) return;
                isDisposed = true;
                if (LoginInfo.is_need_init)
                {
                    //删除接口实例
                    Release(GetApiID());
                }
                else
                {
                    ReleaseCallBack(GetApiID(), (int)CallBackMethodType.RSP);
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
        /// Empties pending results, buffered parts and both parent maps, so pending waiters can
        /// only time out and parent links are lost. It takes no lock itself: Dispose wraps it in
        /// partLocker, while Init(address) calls it bare.
        /// </summary>
        private void ClearCache()
        {
            stepResponseDict.Clear();
            _messageDict.Clear();
            _parentOrderDict.Clear();
            _orderParentDict.Clear();
        }

        #endregion

        /// <summary>
        /// Moves elements one at a time from list to a new list in random order, so the result is a
        /// shuffle and the input ends up empty. Remove deletes the first equal element, so
        /// duplicate addresses still appear as many times as in the input.
        /// </summary>
        private List<T> RandomSort<T>(List<T> list)
        {
            //新的列表  
            Random random = new Random();
            var newList = new List<T>();
            var count = list.Count;
            for (int i = 0; i < count; i++)
            {
                T d = list[random.Next(list.Count)];
                newList.Add(d);
                list.Remove(d);
            }
            return newList;
        }

        #region --移仓单接口--

        /// <summary>
        /// Needs both an investor key and a trade token, which OnRspLoginAccount or the attach path
        /// of Init() provides. Both are written into req before the instruments are checked, so req
        /// is modified even if validation then fails. Code_F only validates the two instruments
        /// here; the exchange IDs come from req as given.
        /// </summary>
        public async Task<ResultInfo<RepositionRspInfo>> CreateRepositionOrderAsync(RepositionOrderCreateReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<RepositionRspInfo>(-1, "创建移仓单失败，请重新登录");
            }
            if (string.IsNullOrEmpty(_tradeToken))
            {
                return new ResultInfo<RepositionRspInfo>(-1, "TradeToken获取失败，请重新登录");
            }
            req.investor_key = investorKey;
            req.trade_token = _tradeToken;
            int requestID = Interlocked.Increment(ref _requestID);
            Code_F code_close = new Code_F(req.instrument_id_close);
            if (code_close.IsBad)
            {
                return new ResultInfo<RepositionRspInfo>(-1, "平仓合约转换失败");
            }
            Code_F code_open = new Code_F(req.instrument_id_open);
            if (code_open.IsBad)
            {
                return new ResultInfo<RepositionRspInfo>(-1, "开仓合约转换失败");
            }
            int ret = InsertRepositionOrder(
                requestID,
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
                return new ResultInfo<RepositionRspInfo>(-1, "调用创建移仓单接口失败，请重新登录");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            // Data is the RepositionRspInfo built by OnRepositionRspCreate, or null if it could
            // not be built.
            return new ResultInfo<RepositionRspInfo>(ri.ErrorNo, ri.ErrorMsg, ri.Data as RepositionRspInfo);
        }


        public async Task<ResultInfo<CancelRepositionOrderRsp>> CancelRepositionOrderAsync(CancelRepositionOrderReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<CancelRepositionOrderRsp>(-1, "移仓单初始化失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            // Sends only the investor key and the reposition order number.
            int ret = CancelRepositionOrder(requestID, investorKey, req.reposition_order_no);
            if (ret != 0)
            {
                return new ResultInfo<CancelRepositionOrderRsp>(-1, "调用取消移仓单接口失败，请重新登录");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            return new ResultInfo<CancelRepositionOrderRsp>(ri.ErrorNo, ri.ErrorMsg, ri.Data as CancelRepositionOrderRsp);
        }

        /// <summary>
        /// Rows arrive through OnRepositionRspQuery and are posted together on the last part. Data
        /// is null when no row came back.
        /// </summary>
        public async Task<ResultInfo<List<RepositionRspInfo>>> QueryRepositionOrderAsync(QueryRepositionOrderReq req)
        {
            if (investorKey == 0)
            {
                return new ResultInfo<List<RepositionRspInfo>>(-1, "查询移仓单失败，请重新登录");
            }
            int requestID = Interlocked.Increment(ref _requestID);
            // start_time and end_time go out as given, unlike QueryAsync, which converts its times
            // to yyyyMMdd numbers.
            int ret = QueryRepositionOrder(requestID, investorKey, req.reposition_order_no, req.start_time, req.end_time, (uint)req.status);
            if (ret != 0)
            {
                return new ResultInfo<List<RepositionRspInfo>>(-1, "调用查询移仓单接口失败，请重新登录");
            }
            ResultInfo ri = await WaitResponse(requestID).ConfigureAwait(false);
            return new ResultInfo<List<RepositionRspInfo>>(ri.ErrorNo, ri.ErrorMsg, ri.Data as List<RepositionRspInfo>);
        }
        #endregion
    }
}
