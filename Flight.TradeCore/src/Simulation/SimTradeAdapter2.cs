/*
 * Adapts a native simulated-trading library, called through SimTradeImport, to the ITradeAdapter,
 * ITradeCache and IOptTradeAdapter interfaces. Each request method takes a fresh request ID from
 * Interlocked.Increment and calls a native function. It then blocks on a shared ResponseWaitFor,
 * keyed by that ID as a string, until the native callback OnRsp posts a result or the wait times
 * out. OnRsp dispatches on funcID: list queries collect rows through AddWaitFor until isLast,
 * single-answer requests post a whole result, and pushed order, trade and exercise updates are
 * raised as events. Init must run first: it registers the callbacks, starts the API and waits for
 * the login that OnFrontConnected performs; that login stores the investor key every later call
 * passes. Contract margins, commissions and bank names are cached in dictionaries and served from
 * them when present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Flight.TradeCore.Ctp;
using Privotec.Util;
using Flight.Base;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// Holds per-connection state shared between calling threads and the native callback: the
    /// request counter, the waiter, order and trade ID lists used to tag and de-duplicate pushes,
    /// and lookup caches.
    /// </summary>
    public class SimTradeAdapter2 : ITradeAdapter, IDisposable, ITradeCache, IOptTradeAdapter
    {
        #region 委托 声明

        /// <summary>
        /// Callback signatures handed to the native library; the Cdecl attribute makes the
        /// marshalled function pointers use the C calling convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FrontConnectedDel();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FrontDisConnectedDel(int code, string msg);

        /// <summary>
        /// CharSet.Ansi makes the msg and result strings marshal as narrow ANSI text rather than
        /// UTF-16.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void RspDel(int funcID, int code, string msg, string result, int requestID, bool isLast);

        #endregion

        public TradeAdapterCfg AdapterCfg { get; set; }
        /// <summary>
        /// Incremented with Interlocked before every request, so concurrent callers get distinct
        /// IDs; the first request gets 1. Its string form is the key under which OnRsp posts the
        /// answer.
        /// </summary>
        private int _requestID;

        /// <summary>
        /// Meeting point between the blocking request methods and OnRsp: a request method waits on
        /// its ID string, and the callback completes that key with a code, a message and optional
        /// data.
        /// </summary>
        private readonly ResponseWaitFor _waitFor = new ResponseWaitFor();

        public Dictionary<string, ContractInfo> ContractDict { get; set; } = new Dictionary<string, ContractInfo>();
        /// <summary>
        /// Order numbers returned for inserts made through this adapter; OnRtnOrder tags pushes
        /// whose OrderID is in this list as LtpOrder. Cleared on every reconnect.
        /// </summary>
        List<string> _orderList = new List<string>();
        /// <summary>
        /// Execution IDs already raised through OnTransactionChanged, so a trade pushed twice is
        /// reported once. Cleared on every reconnect.
        /// </summary>
        List<string> _tradeIDList = new List<string>();
        /// <summary>
        /// Request ID to parent order ID, filled by SendOrder. When funcID 37 returns the order
        /// number, OnRsp copies the link into _orderParentDict keyed by that number.
        /// </summary>
        private Dictionary<string, string> _parentOrderDict = new Dictionary<string, string>();
        private Dictionary<string, string> _orderParentDict = new Dictionary<string, string>();
        bool _disposed;
        /// <summary>
        /// Parsed from the second login response in Login and passed to every query, order and
        /// transfer call; zero makes Login fail.
        /// </summary>
        private ulong _investorKey;
        /// <summary>
        /// Symbol to margin. GetContractInfo seeds it with by-money ratios and GetContractMargin
        /// adds or overwrites entries; both touch it under objLockDic.
        /// </summary>
        private Dictionary<string, ContractMargin> _marginDict = new Dictionary<string, ContractMargin>();
        private Dictionary<string, ContractCommision> _commisionDict = new Dictionary<string, ContractCommision>();
        private readonly object objLockDic = new object();
        public bool IsInitContractInfos { get; set; } = true;
        /// <summary>
        /// Bank ID to bank name, filled by ReqQryContractBank and used by GetContractBanks to fill
        /// in names.
        /// </summary>
        Dictionary<string, string> bankDict = new Dictionary<string, string>();
        /// <summary>
        /// Starts at local time and is replaced by the trading day parsed at login; passed to
        /// ConvertToFourSymbol when symbols are rewritten for orders, margin and commission
        /// queries.
        /// </summary>
        private DateTime _exchangeTime = DateTime.Now;

        #region 回调方法

        public event Action<string> OnConnected;

        public event Action<string> OnDisConnected;

        public event Action<OrderInfo> OnOrderChanged;

        public event Action<TransactionInfo> OnTransactionChanged;

        public event Action<TradeErrorType, string> OnError;

        public event Action<bool> HasInited;

        public event Action OnBankBrokerChanged;

        public event Action<TradeMsg> Notify;
        #endregion

        #region 回调方法
        /// <summary>
        /// Kept in fields so the delegates stay reachable while the native library holds function
        /// pointers to them; a delegate collected by the GC would leave the native side calling
        /// freed memory.
        /// </summary>
        private FrontConnectedDel frontConnected;
        private FrontDisConnectedDel frontDisConnected;
        private RspDel onRsp;
        #endregion

        #region 前置断开次数
        /// <summary>
        /// Fixed key, far above the values the request counter reaches, under which
        /// OnFrontConnected posts the login outcome that Init waits for.
        /// </summary>
        private int _reqLoginID = int.MaxValue;
        /// <summary>
        /// DateTime.MaxValue means connected; OnFrontDisConnected stores the time of the break and
        /// OnFrontConnected resets it.
        /// </summary>
        DateTime _disConnectedTime = DateTime.MaxValue; 
        public bool IsDisConnected
        {
            // True only once a disconnect has lasted more than one minute. With a break at
            // 10:00:00, a call at 10:00:30 still goes to the native API, while one at 10:01:01
            // returns code 1 at once.
            get { return _disConnectedTime == DateTime.MaxValue ? false : DateTime.Now - _disConnectedTime > new TimeSpan(0, 1, 0); }
        }
        #endregion

        #region 实现 ITradeAdapter 接口

        /// <summary>
        /// Creates the native API under the broker account, sets heartbeat and front address,
        /// subscribes the three callbacks, starts the connection and then blocks until
        /// OnFrontConnected has logged in or 10 seconds pass.
        /// </summary>
        public ResultInfo Init()
        {
            // Both checks return -1 before any native call, so no API instance is created for an
            // empty address or account.
            if (AdapterCfg == null || string.IsNullOrWhiteSpace(AdapterCfg.Address)) return new ResultInfo(-1, "交易地址为空");
            if (string.IsNullOrWhiteSpace(AdapterCfg.BrokerAccount)) return new ResultInfo(-1, "交易账号为空");
            // While false, a login failure in OnFrontConnected is not raised as DisConnectExit; it
            // is posted to this Init call and returned to the caller instead.
            _hasLoginSuccess = false;
            bool isInner = AdapterCfg.IsInnerUser;
            SimTradeImport.CreateApi_C(AdapterCfg.BrokerAccount, "", isInner);
            SimTradeImport.SetSoftwareLicense_C(AdapterCfg.BrokerAccount, "YOUR_SOFTWARE_LICENSE");
            SimTradeImport.SetHeartBeatInterval_C(AdapterCfg.BrokerAccount, 5);
            SimTradeImport.RegisterFront_C(AdapterCfg.BrokerAccount, AdapterCfg.Address);
            // Assigned before SubRspMethod so the pointers handed to native code come from
            // delegates held in fields.
            frontConnected = OnFrontConnected;
            frontDisConnected = OnFrontDisConnected;
            onRsp = OnRsp;
            // The last argument picks the callback slot: 1 for connect, 2 for disconnect and 3 for
            // all responses, as subscribed here.
            SimTradeImport.SubRspMethod(AdapterCfg.BrokerAccount, frontConnected, 1);
            SimTradeImport.SubRspMethod(AdapterCfg.BrokerAccount, frontDisConnected, 2);
            SimTradeImport.SubRspMethod(AdapterCfg.BrokerAccount, onRsp, 3);
            // Starts the connection; on connect the native side calls OnFrontConnected, which logs
            // in on its own thread and posts the result under _reqLoginID.
            SimTradeImport.Init_C(AdapterCfg.BrokerAccount);

            //等待登录成功
            var resLogin = _waitFor.WaitFor<object>(_reqLoginID.ToString(), 10000);

            // ErrorNo -2 from the waiter is treated as the 10-second wait running out, and is
            // reported as a connect and login timeout.
            if (resLogin.ErrorNo == -2) return new ResultInfo(-1, "连接登录超时,请选择其他线路");
            // Server codes 131, 140 and 141 are passed back as result code 2 with the server
            // message, apart from the -1 used for other login errors.
            if (resLogin.ErrorNo == 131 || resLogin.ErrorNo == 140 || resLogin.ErrorNo == 141)
            {
                return new ResultInfo(2, resLogin.ErrorMsg); 
            }
            else if (resLogin.IsError)
            {
                return new ResultInfo(-1, resLogin.ErrorMsg);
            }

            // Set only after a successful first login, so a failed login after a later reconnect
            // raises OnError instead of going unnoticed.
            _hasLoginSuccess = true;

            // QryBrokerTradingParams answers locally with ProfitByEcach and makes no native call.
            AdapterCfg.ProfitAlgorithm = QryBrokerTradingParams().Data.ProfitAlgorithm;

            // The contract load runs in the background so Init returns without waiting up to 20
            // seconds; its result is discarded, and its effect is the margin seeding done inside
            // GetContractInfo.
            _ = Task.Run(() =>
              {
                  var result = GetContractInfo(new GetContractArg { ProductClass = ProductClass.All });
              });

            return new ResultInfo(ResultInfo.SuccessNo, "登录成功");
        }

        /// <summary>
        /// Called by the native library on every connect, including reconnects: clears the
        /// disconnect time and the per-connection lists, then logs in.
        /// </summary>
        private void OnFrontConnected()
        {
            _disConnectedTime = DateTime.MaxValue;
            LogInfo(string.Format("SimTrade connected...{0} {1}", AdapterCfg.Address, AdapterCfg.BrokerAccount));
            ClearCache();
            // Login blocks on responses that arrive through OnRsp, for up to 5 seconds per step,
            // so it runs on a separate highest-priority thread rather than inside this callback.
            new Thread(() =>
             {
                 ResultInfo res = Login(); //用新线程处理登录请求
                 // A failure after an earlier successful login ends the session with
                 // DisConnectExit and posts nothing. During Init, a failure falls through and is
                 // posted below, so Init returns it.
                 if (res.IsError && _hasLoginSuccess)
                 {
                     LogHelper.Trade.LogError("SimTrade login failed after reconnected");
                     OnError?.Invoke(TradeErrorType.DisConnectExit, "交易断线重连后登录失败，请重新登录交易");
                     return;
                 }
                 OnConnected?.Invoke(AdapterCfg.Address);
                 // Completes the key Init waits on with the login code and message.
                 _waitFor.AddWhole<object>(_reqLoginID.ToString(), res.ErrorNo, res.ErrorMsg);
            })
            { Priority = ThreadPriority.Highest }.Start();
        }

        /// <summary>
        /// Records the break time that starts the one-minute grace period for IsDisConnected.
        /// Reason 5004 is reported as an authentication error, and OnDisConnected is not raised.
        /// </summary>
        private void OnFrontDisConnected(int reason, string msg)
        {
            _disConnectedTime = DateTime.Now;
            LogInfo($"simtrade disconnected...{AdapterCfg.Address} {AdapterCfg.BrokerAccount} {reason} {msg}");
            if (reason == 5004)
            {
                OnError?.Invoke(TradeErrorType.DisConnectExit, "交易认证错误，请重新登录交易");
                return;
            }
            OnDisConnected?.Invoke(AdapterCfg.Address);
        }

        /// <summary>
        /// Central native callback, run once per response row. Errors complete the request at once;
        /// otherwise funcID selects the parser and how the row is posted. Pushed updates (34, 35,
        /// 54) are raised as events rather than posted.
        /// </summary>
        private void OnRsp(int funcID, int code, string msg, string result, int requestID, bool isLast)
        {
            if (code != 0)
            {
                // Code 9999 completes the request as a success with a "query returned no content"
                // message and no data, so list callers see Data null instead of waiting for a
                // timeout.
                if (code == 9999)
                {
                    _waitFor.AddWhole<object>(requestID.ToString(), ResultInfo.SuccessNo, "查询返回无内容");
                    return;
                }
                // Any other error strips the "柜台：" prefix from the message and completes the
                // request with the server code, whether or not isLast is set.
                var s = msg.Replace("柜台：", "");
                _waitFor.AddWhole<object>(requestID.ToString(), code, s);
                LogHelper.Trade.LogError($"SimTrade OnError ,code:{code} ,msg:{msg} ,funcID:{funcID} ,ID：{requestID}");
                return;
            }
            try
            {
                // Funcs 36 to 39 are acknowledgements that complete their request with "ok"; 37
                // also carries the new order's number, which becomes the data SendOrder returns.
                if (funcID == 36 || funcID == 37 || funcID == 38 || funcID == 39)
                {
                    if (funcID == 37)
                    {
                        // Read from order.order_no in the result JSON and recorded so later pushes
                        // for this order are tagged LtpOrder.
                        var orderNo = JsonHelper.GetJObjectByString(result)["order"]["order_no"].ToString();
                        
                        _orderList.Add(orderNo);
                        // Links the order number to the parent that SendOrder stored under this
                        // request ID, so OnRtnOrder can set ParentOrderID.
                        if (_parentOrderDict.TryGetValue(requestID.ToString(), out var parentOrderNo))
                        {
                            _orderParentDict.Add(orderNo, parentOrderNo);
                        }
                        _waitFor.AddWhole<string>(requestID.ToString(), ResultInfo.SuccessNo, "ok", orderNo);
                        return;
                    }
                    _waitFor.AddWhole<string>(requestID.ToString(), ResultInfo.SuccessNo, "ok");
                    return;
                }
                // Past this point an empty result posts nothing, so the caller waits until its own
                // timeout.
                if (string.IsNullOrWhiteSpace(result)) return;
                if (funcID == 3)
                {
                    // Funcs 3 posts the callback code, which is 0 here, and message with no data.
                    _waitFor.AddWhole<string>(requestID.ToString(), code, msg);
                }
                else if (funcID == 4)
                {
                    OnRspLogin(code, msg, result, requestID);
                }
                else if (funcID == 5)
                {
                    OnRspLogout(result);
                }
                else if (funcID == 27)
                {
                    // Each contract arrives as its own row and is added to the request's list;
                    // isLast completes it.
                    ContractInfo contract = SimTradeConvert.GetContractInfo(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(contract, requestID, isLast);
                }
                else if (funcID == 20)
                {
                    AssetInfo asset = SimTradeConvert.GetAssetInfo(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    // Asset data comes as one row and completes the request directly rather than
                    // through AddWaitFor.
                    _waitFor.AddWhole<AssetInfo>(requestID.ToString(), ResultInfo.SuccessNo, "OK", asset);
                }
                else if (funcID == 21)
                {
                    OrderInfo order = SimTradeConvert.GetOrderInfo(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(order, requestID, isLast);
                }
                else if (funcID == 23)
                {
                    PositionInfo position = SimTradeConvert.GetPosition(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    // Rows with Position 0 are passed as null, which AddWaitFor skips, so only
                    // open positions reach GetPositionInfo. A null last row still completes the
                    // list.
                    AddWaitFor(position.Position > 0 ? position : null, requestID, isLast);
                }
                else if (funcID == 24)
                {
                    PositionDetail posDetail = SimTradeConvert.GetPositionDetail(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    // Same filter as positions: detail rows with Volume 0 are skipped, but the
                    // last row still completes the request.
                    if (posDetail.Volume > 0) 
                    {
                        AddWaitFor(posDetail, requestID, isLast);
                    }
                    else
                    {
                        AddWaitFor<PositionDetail>(null, requestID, isLast);
                    }
                }
                else if (funcID == 22)
                {
                    TransactionInfo trade = SimTradeConvert.GetTradeInfo(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(trade, requestID, isLast);
                }
                else if (funcID == 25)
                {
                    var data = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false);

                    // Commission rows without an exchange take it from ContractDict, looked up by
                    // the symbol built with Exchange_F.NONE. If there is no match the field
                    // stays empty.
                    if (string.IsNullOrEmpty(data["exchange_id"]))
                    {
                        var symbol = SimTradeConvert.GetSymbol(data["instrument_id"], Exchange_F.NONE);
                        if (ContractDict.TryGetValue(symbol, out var contractInfo))
                        {
                            data["exchange_id"] = contractInfo.Exchange.ToString();
                        }
                    }

                    var commision = SimTradeConvert.GetContractCommision(data);
                    AddWaitFor(commision, requestID, isLast);
                }
                else if (funcID == 30)
                {
                    var transfer = SimTradeConvert.GetTransfer(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(transfer, requestID, isLast);
                }
                else if (funcID == 31)
                {
                    var data = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false);
                    // The balance field is parsed with a 0 fallback, and listeners are told that
                    // bank or broker funds may have changed.
                    var bankBalance = data["bank_fetch_amount"].ToDouble(0);
                    _waitFor.AddWhole<double>(requestID.ToString(), ResultInfo.SuccessNo, "ok", bankBalance);
                    OnBankBrokerChanged?.Invoke();
                }
                else if (funcID == 28)
                {
                    // Funcs 28 and 29 both yield ContractBank rows; ReqQryAccountregister and
                    // ReqQryContractBank each collect them as a list under their own request ID.
                    var bank = SimTradeConvert.GetContractBank(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(bank, requestID, isLast);
                }
                else if (funcID == 29)
                {
                    var bank = SimTradeConvert.GetContractBank(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(bank, requestID, isLast);
                }
                else if (funcID == 32)
                {
                    var res = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false);
                    // The transfer outcome is carried inside the result as error_id and a base64
                    // error_msg. These become the posted code and message, so a rejected transfer
                    // reaches the caller as an error even though the callback code was 0.
                    var resCode = res["error_id"].ToInt();
                    var resMsg = SimTradeConvert.DecodeBase64(res["error_msg"]);
                    _waitFor.AddWhole<object>(requestID.ToString(), resCode, resMsg);//模拟银转期
                }
                else if (funcID == 33)
                {
                    var res = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false);
                    var resCode = res["error_id"].ToInt();
                    var resMsg = SimTradeConvert.DecodeBase64(res["error_msg"]);
                    _waitFor.AddWhole<object>(requestID.ToString(), resCode, resMsg);//模拟期转银
                }
                else if (funcID == 41)
                {
                    var res = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false);
                    // The posted data is -1 unless confirm_date or confirm_time is non-empty, in
                    // which case it is 0; the response itself is always posted as a success. With
                    // both fields empty, GetSettlementInfoConfirm returns data -1.
                    var resCode = -1;
                    var confirm_date = res["confirm_date"];
                    var confirm_time = res["confirm_time"];
                    if (!string.IsNullOrEmpty(confirm_date) || !string.IsNullOrEmpty(confirm_time))
                    {
                        resCode = 0;
                    }
                    _waitFor.AddWhole<int>(requestID.ToString(), ResultInfo.SuccessNo, "ok", resCode);
                }
                else if (funcID == 40)
                {
                    // Each row carries a base64 chunk of settlement text; the decoded chunks are
                    // collected in order and joined by GetSettlementInfo.
                    var content = SimTradeConvert.DecodeBase64(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false)["content"]);
                    AddWaitFor(content, requestID, isLast);
                }
                else if (funcID == 34)
                {
                    OnRtnOrder(result);
                }
                else if (funcID == 35)
                {
                    OnRtnTrade(result);
                }
                // Starts a second chain. Its funcIDs do not overlap those tested above, so at most
                // one branch runs per row.
                if (funcID == 26)
                {
                    var margin = SimTradeConvert.GetContractMargin(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(margin, requestID, isLast);
                }
                else if (funcID == 52 || funcID == 53)
                {
                    // Funcs 52 and 53 are acknowledgements that complete their request with "ok"
                    // and no data.
                    _waitFor.AddWhole<string>(requestID.ToString(), ResultInfo.SuccessNo, "ok");
                }
                else if (funcID == 51)
                {
                    // Exercise-order rows are collected for GetExecOrder; funcID 50 below collects
                    // option cost rows the same way.
                    var order = SimTradeConvert.GetExecOrderInfo(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(order, requestID, isLast);
                }
                else if (funcID == 50)
                {
                    var order = SimTradeConvert.GetOptionTradeCost(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
                    AddWaitFor(order, requestID, isLast);
                }
                else if (funcID == 54)
                {
                    OnRtnExecOrder(result);
                }
            }
            catch (Exception ex)
            {
                // Parse failures, including a missing key in a result dictionary, are logged and
                // swallowed. If this happens before a result is posted, the waiting caller gets a
                // timeout.
                LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Raises a trade push once per ExecutionID. The check scans a list that grows until the
        /// next reconnect clears it.
        /// </summary>
        private void OnRtnTrade(string result)
        {
            var trade = SimTradeConvert.GetTradeInfo(JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false));
            if (_tradeIDList.Contains(trade.ExecutionID)) return;
            _tradeIDList.Add(trade.ExecutionID);
            OnTransactionChanged?.Invoke(trade);
        }

        /// <summary>
        /// Converts a pushed order, marks it LtpOrder when its number came from an insert made
        /// through this adapter, and restores its parent order link.
        /// </summary>
        private void OnRtnOrder(string result)
        {
            var data = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false);
            var order = SimTradeConvert.GetOrderInfo(data);
            order.OrderSource = _orderList.Contains(order.OrderID) ? OrderSource.LtpOrder : OrderSource.Unknown;

            if (_orderParentDict.TryGetValue(order.OrderID, out var parentOrderNo))
            {
                order.ParentOrderID = parentOrderNo;
            }

            // A non-empty message field overrides the converted status with Rejected and keeps the
            // text as Note.
            if (!string.IsNullOrEmpty(data["message"]))
            {
                order.Status = OrderStatus.Rejected;
                order.Note = data["message"];
            }
            OnOrderChanged?.Invoke(order);
        }

        /// <summary>
        /// A forced logout is always raised as DisConnectExit; the decoded server message and
        /// investor details are logged only for inner users.
        /// </summary>
        private void OnRspLogout(string result)
        {
            var res = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false);
            ulong.TryParse(res["investor_key"], out var investor_key);
            var investor_id = res["investor_id"];
            var message = SimTradeConvert.DecodeBase64(res["message"]);

            if (InnerUser.IsInner())
            {
                LogHelper.Trade.LogError(string.Format("SimTrade OnRspLogout，investor_key：{0}，investor_id:{1}，message：{2}", investor_key, investor_id, message));
            }
            OnError?.Invoke(TradeErrorType.DisConnectExit, "交易账号被登出，请重新登录交易");
        }
        /// <summary>
        /// Replaced on each login response, so GetTradeLoginInfo reports the latest session.
        /// </summary>
        public TradeLoginInfo LoginInfo { get; set; } = new TradeLoginInfo();
        private bool _hasLoginSuccess;
        /// <summary>
        /// Parses the "login" object. The code it posts comes from the object's own code field, not
        /// from the callback code, and the investor_key text is posted as data for Login to parse.
        /// </summary>
        private void OnRspLogin(int code, string msg, string result, int requestID)
        {
            var data = JsonHelper.GetJObjectByString(result)["login"];
            int.TryParse(data["code"].ToString(), out var loginCode);
            var loginMessage = SimTradeConvert.DecodeBase64(data["message"].ToString());
            var loginSession = data["investor_key"].ToString();
            // Posted before LoginInfo is rebuilt, so the thread waiting in Login can continue
            // while the fields below are still being set.
            _waitFor.AddWhole<string>(requestID.ToString(), loginCode, loginMessage, loginSession);
            if (code != 0) LogHelper.Trade.LogError($"SimTrade OnRspLogin Error，code:{code}，message:{msg}");
            LoginInfo = new TradeLoginInfo()
            {
                SessionID = loginSession
            };
            // Login time and trading day are set only when they parse in their exact formats.
            // Otherwise LoginInfo keeps default values and _exchangeTime keeps its previous value.
            if (DateTime.TryParseExact(data["login_time"].ToString(), "yyyy.MM.dd HH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out var loginTime))
            {
                LoginInfo.LoginTime = loginTime;
            }

            if (DateTime.TryParseExact(data["trading_day"].ToString(), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var tradingDay))
            {
                _exchangeTime = tradingDay;
                LoginInfo.TradingDay = tradingDay;
            }
        }

        /// <summary>
        /// Streams list rows into the waiter. Null rows are dropped but still let isLast complete
        /// the request, so a query whose rows are all filtered out still completes instead of
        /// timing out.
        /// </summary>
        private void AddWaitFor<T>(T obj, int requestID, bool isLast) where T : class
        {
            if (obj != null) 
            { 
                _waitFor.StepAdd(requestID.ToString(), obj);
            }

            if (isLast)
            {
                // Completes the request as a list of T; callers wait on List<T> under the same
                // key.
                _waitFor.ComplateStepAdd<T>(requestID.ToString(), ResultInfo.SuccessNo, "OK");
            }
        }

        /// <summary>
        /// Raises OnConnected asynchronously with the configured address; it makes no native call.
        /// </summary>
        public void Connect()
        {
            if (OnConnected != null)
                OnConnected.BeginInvoke(AdapterCfg.Address, null, null);
        }

        /// <summary>
        /// Two-step login, each step waiting up to 5 seconds. Login_C sends the user ID.
        /// LoginAccount_C then sends the broker account and password, and its response carries the
        /// investor key.
        /// </summary>
        ResultInfo Login()
        {
            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.Login_C(AdapterCfg.BrokerAccount, requestID, InnerUser.GetUserId() ?? "", "", "", "", "");
            // Only the first native call's return code is checked; the second step is judged by
            // its response alone.
            if (iResult != 0)
                return new ResultInfo(-1, "接口请求失败");
            var resFirstLogin = _waitFor.WaitFor<string>(requestID.ToString(), 5000);
            if (resFirstLogin.IsError)
            {
                return new ResultInfo(resFirstLogin.ErrorNo, resFirstLogin.ErrorMsg);
            }
            requestID = Interlocked.Increment(ref _requestID);

            // A six-character account, such as "123456", is sent with type 5 and sets isCTP; any
            // other length is sent with type 12. isCTP later switches on price scaling in position
            // queries and the settlement calls.
            if (AdapterCfg.BrokerAccount.Length == 6)
            {
                isCTP = true;
                SimTradeImport.LoginAccount_C(AdapterCfg.BrokerAccount, requestID, "", "", InnerUser.GetUserId() ?? "", AdapterCfg.BrokerAccount, AdapterCfg.Password, 5, "", "", "3", false, false, "", "", "", "", "");
            }
            else
            {
                isCTP = false;
                SimTradeImport.LoginAccount_C(AdapterCfg.BrokerAccount, requestID, "", "", InnerUser.GetUserId() ?? "", AdapterCfg.BrokerAccount, AdapterCfg.Password, 12, "", "", "3", false, false, "", "", "", "", "");
            }
            

            var resSecondLogin = _waitFor.WaitFor<string>(requestID.ToString(), 5000);
            if (resSecondLogin.IsError)
            {
                return new ResultInfo(resSecondLogin.ErrorNo, resSecondLogin.ErrorMsg);
            }
            ulong.TryParse(resSecondLogin.Data, out _investorKey);

            // An unparseable or missing key leaves _investorKey at 0, and the login is reported as
            // failed.
            if (_investorKey == 0) return new ResultInfo(-1, "获取投资者唯一编号失败");
            return new ResultInfo();
        }

        /// <summary>
        /// Serves contracts from ContractDict when it can: with no symbol and a non-empty cache it
        /// returns all values, and with a cached symbol it returns that one. Otherwise it queries
        /// all instruments, waiting up to 20 seconds. ContractDict is read here but not written.
        /// </summary>
        public ResultInfo<List<ContractInfo>> GetContractInfo(GetContractArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<List<ContractInfo>>(1, "连接已断开", null);
            int requestID;
            if (string.IsNullOrWhiteSpace(arg.Symbol) && ContractDict.Count > 0)
            {
                return new ResultInfo<List<ContractInfo>>(0, "OK", ContractDict.Values.ToList());
            }
            if (!string.IsNullOrWhiteSpace(arg.Symbol) && ContractDict.TryGetValue(arg.Symbol, out var contractInfo))
            {
                return new ResultInfo<List<ContractInfo>>(0, "OK", new List<ContractInfo> { contractInfo });
            }
            
            requestID = Interlocked.Increment(ref _requestID);
       
            // The symbol is not passed to the native query, so a miss for one symbol fetches and
            // returns the whole list.
            int iResult = SimTradeImport.QueryInstrument_C(requestID, _investorKey, "", "");

            if (iResult != 0)
                return ReqError<List<ContractInfo>>(iResult, "查询合约失败");
            var res = _waitFor.WaitFor<List<ContractInfo>>(requestID.ToString(), 20000);

            if (res.IsError || res.Data == null)
            {
                LogHelper.Trade.LogError("SimTrade getContract error:" + res.ErrorMsg);
                return new ResultInfo<List<ContractInfo>>(res.ErrorNo, res.ErrorMsg);
            }

            // Seeds margins only for symbols not yet present, so ratios already loaded by
            // GetContractMargin are kept.
            lock (objLockDic)
            {
                foreach (var ci in res.Data)
                {
                    if (!_marginDict.ContainsKey(ci.Symbol))
                    {
                        var margin = new ContractMargin()
                        {
                            Symbol = ci.Symbol,
                            Exchange = ci.Exchange,
                            LongMarginRatioByMoney = ci.LongMarginRatio,
                            ShortMarginRatioByMoney = ci.ShortMarginRatio,
                        };
                        _marginDict.Add(ci.Symbol, margin);
                    }
                }
            }
            return new ResultInfo<List<ContractInfo>>(ResultInfo.SuccessNo, "OK", res.Data);
        }

        /// <summary>
        /// Same one-minute rule as IsDisConnected; while _disConnectedTime is MaxValue the
        /// difference is negative and the result is false.
        /// </summary>
        private bool IsDiconnected()
        {
            return DateTime.Now - _disConnectedTime > new TimeSpan(0, 1, 0);
        }

        /// <summary>
        /// 查询资金账户
        /// </summary>
        /// <returns></returns>
        public ResultInfo<AssetInfo> GetAssestInfo()
        {
            if (IsDiconnected())
                return new ResultInfo<AssetInfo>(1, "连接已断开", null);
            // Waits with the waiter's default timeout for the single AssetInfo that funcID 20
            // posts.
            int requestID = Interlocked.Increment(ref _requestID);
       
            int iResult = SimTradeImport.QueryAsset_C(requestID, _investorKey);
            if (iResult != 0)
                return ReqError<AssetInfo>(iResult, "查询资金失败");
            return _waitFor.WaitFor<AssetInfo>(requestID.ToString());
        }

        public ResultInfo<List<OrderInfo>> GetOrderInfo()
        {
            if (IsDisConnected)
                return new ResultInfo<List<OrderInfo>>(1, "连接已断开", null);
            // Queries every order with empty filters; rows come from funcID 21 and do not pass
            // through OnRtnOrder tagging.
            int requestID = Interlocked.Increment(ref _requestID);
       
            int iResult = SimTradeImport.QueryOrders_C(requestID, _investorKey, "", "", "", "");
            if (iResult != 0)
                return ReqError<List<OrderInfo>>(iResult, "查询委托失败");
            return _waitFor.WaitFor<List<OrderInfo>>(requestID.ToString());
        }

        public ResultInfo<List<PositionInfo>> GetPositionInfo(bool isNeedArbitrage)
        {
            if (IsDisConnected)
                return new ResultInfo<List<PositionInfo>>(1, "连接已断开", null);
            // The positions returned have already lost their zero rows in OnRsp, so Position is
            // above zero in the divisions below.
            var requestID = Interlocked.Increment(ref _requestID);
       
            int iResult = SimTradeImport.QueryPosition_C(requestID, _investorKey, "", "", "");
            if (iResult != 0)
                return this.ReqError<List<PositionInfo>>(iResult, "查询持仓失败");
            ResultInfo<List<PositionInfo>> res = _waitFor.WaitFor<List<PositionInfo>>(requestID.ToString());
            if (res.IsError || res.Data == null)
                return res;
            foreach (var pi in res.Data)
            {
                // Only symbols found in ContractDict are recalculated; other rows keep the values
                // delivered.
                if (ContractDict.TryGetValue(pi.Symbol, out var contract))
                {
                    // Under isCTP the average prices are divided by Lots times Position. With
                    // OpenAvgPrice 70000, Lots 10 and Position 2, the result is 3500.
                    if (isCTP)
                    {
                        pi.OpenAvgPrice /= contract.Lots * pi.Position;
                        pi.HoldAvgPrice /= contract.Lots * pi.Position;
                    }
                    // With HoldAvgPrice 3600, OpenAvgPrice 3500, Lots 10, Position 2 and
                    // DropIncome 0, MarketValue is 72000 and DropIncomeFloat is 2000. A short
                    // position flips that to -2000, and a short option also flips MarketValue to
                    // -72000.
                    pi.MarketValue = pi.HoldAvgPrice * contract.Lots * pi.Position + pi.DropIncome;
                    pi.DropIncomeFloat = pi.MarketValue - pi.OpenAvgPrice * contract.Lots * pi.Position;
                    if (pi.PosSide == PosSide.Short)
                    {
                        pi.DropIncomeFloat *= -1;
                        if (contract.ProductClass == ProductClass.Options) 
                        {
                            pi.MarketValue *= -1;
                        }
                    }

                }
            }
            return res;
        }




        public ResultInfo<List<PositionDetail>> GetPositionDetail(bool isNeedArbitrage)
        {
            if (IsDisConnected)
                return new ResultInfo<List<PositionDetail>>(1, "连接已断开", null);
            int requestID = Interlocked.Increment(ref _requestID);
            // Asks for detail from 30 days before today, formatted yyyyMMdd, and waits up to 5
            // seconds instead of the default.
            int n = SimTradeImport.QueryPositionDetail_C(requestID, _investorKey, DateTime.Now.AddDays(-30).ToString("yyyyMMdd"), "", "");
            if (n != 0)
                return this.ReqError<List<PositionDetail>>(n, "查询持仓明细失败");
            var resPosDetail = _waitFor.WaitFor<List<PositionDetail>>(requestID.ToString(), 5000);
            if (resPosDetail.IsError || resPosDetail.Data == null)
                return resPosDetail;
            foreach (var pi in resPosDetail.Data)
            {
                if (ContractDict.TryGetValue(pi.Symbol, out var contract))
                {
                    if (isCTP)
                    {
                        // Under isCTP OpenPrice is divided by Lots times Volume; Volume is above
                        // zero because OnRsp dropped zero rows.
                        pi.OpenPrice /= contract.Lots * pi.Volume;
                    }

                    // Both lines use OpenPrice, so DropIncomeFloat ends up equal to DropIncome
                    // before the sign flip. With OpenPrice 3500, Lots 10, Volume 1 and DropIncome
                    // 200, MarketValue is 35200 and DropIncomeFloat is 200, or -200 when short.
                    pi.MarketValue = pi.OpenPrice * contract.Lots * pi.Volume + pi.DropIncome;
                    pi.DropIncomeFloat = pi.MarketValue - pi.OpenPrice * contract.Lots * pi.Volume;
                    if (pi.PosSide == PosSide.Short)
                    {
                        pi.DropIncomeFloat *= -1;
                        if (contract.ProductClass == ProductClass.Options) 
                        {
                            pi.MarketValue *= -1;
                        }
                    }
                }
            }
            return resPosDetail;
        }



        public ResultInfo<List<TransactionInfo>> GetTransactionInfo()
        {
            if (IsDisConnected)
                return new ResultInfo<List<TransactionInfo>>(1, "连接已断开", null);
            // Returns every trade from funcID 22 rows, without the de-duplication that pushed
            // trades get.
            int requestID = Interlocked.Increment(ref _requestID);
       
            int iResult = SimTradeImport.QueryTrades_C(requestID, _investorKey, "", "", "", "");
            if (iResult != 0)
                return ReqError<List<TransactionInfo>>(iResult, "查询成交失败");
            return _waitFor.WaitFor<List<TransactionInfo>>(requestID.ToString());
        }

        public ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<List<ContractCommision>>(1, "连接已断开", null);
            // Cache checks use the symbol as given. With no symbol and an empty cache, it returns
            // success with null data and makes no native query.
            if (string.IsNullOrWhiteSpace(arg.Symbol) && _commisionDict.Count > 0)
            {
                return new ResultInfo<List<ContractCommision>>(0, "OK", _commisionDict.Values.ToList());
            }

            if (!string.IsNullOrWhiteSpace(arg.Symbol) && _commisionDict.TryGetValue(arg.Symbol, out var contractCommision))
            {
                return new ResultInfo<List<ContractCommision>>(0, "OK", new List<ContractCommision> { contractCommision });
            }
            

            if (string.IsNullOrWhiteSpace(arg.Symbol))
            {
                return new ResultInfo<List<ContractCommision>>(0, "OK", null);
            }

            if (!string.IsNullOrEmpty(arg.Symbol))
            {
                // The symbol is rewritten before the query, and that rewritten form is the cache
                // key.
                arg.Symbol = arg.Symbol.ConvertToFourSymbol(arg.Exchange, _exchangeTime);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.QueryCommissionRate_C(requestID, _investorKey, arg.Symbol ?? "", arg.Exchange.ToString());

            if (iResult != 0)
                return ReqError<List<ContractCommision>>(iResult, "查询手续费失败");

            var res = _waitFor.WaitFor<List<ContractCommision>>(requestID.ToString());
            if (res.IsError || res.Data == null)
            {
                return new ResultInfo<List<ContractCommision>>(res.ErrorNo, res.ErrorMsg, null);
            }

            foreach (var ci in res.Data)
            {
                // Under isCTP each returned row is relabelled with the requested symbol.
                if (isCTP)
                {
                    ci.Symbol = arg.Symbol;
                }

                // Only the first row for a symbol is cached; later rows for the same key are
                // returned but not stored.
                if (!_commisionDict.ContainsKey(arg.Symbol))
                {
                    _commisionDict.Add(arg.Symbol, ci);
                }
            }
            return new ResultInfo<List<ContractCommision>>(ResultInfo.SuccessNo, "OK", res.Data);
        }

        public ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<List<ContractMargin>>(1, "连接已断开", null);
            // The whole method, including the native wait, runs under objLockDic, so concurrent
            // margin queries and GetContractInfo's seeding wait for each other.
            lock (objLockDic)
            {
                if (string.IsNullOrWhiteSpace(arg.Symbol) && _marginDict.Count > 0)
                {
                    return new ResultInfo<List<ContractMargin>>(0, "OK", _marginDict.Values.ToList());
                }
                if (!string.IsNullOrWhiteSpace(arg.Symbol) && _marginDict.TryGetValue(arg.Symbol, out var contractMargin))
                {
                    return new ResultInfo<List<ContractMargin>>(0, "OK", new List<ContractMargin> { contractMargin });
                }
                int requestID = Interlocked.Increment(ref _requestID);
                arg.Symbol = arg.Symbol.ConvertToFourSymbol(arg.Exchange, _exchangeTime);
                int iResult = SimTradeImport.QueryMarginRate_C(requestID, _investorKey, arg.Symbol ?? "", arg.Exchange.ToString());

                if (iResult != 0)
                    return ReqError<List<ContractMargin>>(iResult, "查询合约保证金率失败");
                var res = _waitFor.WaitFor<List<ContractMargin>>(requestID.ToString());

                if (res.IsError || res.Data == null)
                {
                    return new ResultInfo<List<ContractMargin>>(res.ErrorNo, res.ErrorMsg, null);
                }

                // Query results replace any seeded by-money entry for the same symbol.
                foreach (var ci in res.Data)
                {
                    if (!_marginDict.ContainsKey(ci.Symbol))
                    {
                        _marginDict.Add(ci.Symbol, ci);
                    }
                    else
                    {
                        _marginDict[ci.Symbol] = ci;
                    }
                }
                return res;
            }
           
        }

        public ResultInfo<List<string>> GetNoticeInfo()
        {
            if (IsDisConnected)
                return new ResultInfo<List<string>>(1, "连接已断开", null);
            // Notices are not queried; the result is success with null data.
            return new ResultInfo<List<string>>(ResultInfo.SuccessNo, "OK", null);
        }

        #region 交易操作
        public ResultInfo<string> SendOrder(SendOrderArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<string>(1, "连接已断开", null);
            // Symbol, side and offset are mapped to the native forms; channel and speculation
            // flags are fixed to "1".
            var symbol = arg.Symbol.ConvertToFourSymbol(arg.Exchange, _exchangeTime);
            string orderSide = SimTradeConvert.ToOrderSide(arg.OrderSide);
            int offset = SimTradeConvert.ToOffset(arg.Offset);
            int requestID = Interlocked.Increment(ref _requestID);


            int iResult = SimTradeImport.InsertOrder_C(requestID, _investorKey, symbol, arg.Exchange.ToString(), "1"/*channel*/, orderSide, offset.ToString(), "1"/*speculation*/, arg.Price, arg.Quantity);

            // Only a negative native return counts as a send failure here, whereas the queries
            // treat any non-zero value as one.
            if (iResult < 0)
                return new ResultInfo<string>(-1, "模拟交易-报单异常");

            if (!string.IsNullOrEmpty(arg.ParentOrderID))
            {
                _parentOrderDict.Add(requestID.ToString(), arg.ParentOrderID);
            }

            // Waits with the default timeout for the funcID 37 acknowledgement, whose data is the
            // new order number. Server errors are recoded to -1 and keep the server message.
            var res = _waitFor.WaitFor<string>(requestID.ToString());
            if (res.IsError)
            {
                return new ResultInfo<string>(-1, res.ErrorMsg);
            }
            return res;
        }

        public ResultInfo CancelOrder(CancelOrderArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo(1, "连接已断开");
            // The disconnect check runs first, so a null argument while disconnected gets code 1
            // rather than the parameter error.
            if (arg == null)
                return new ResultInfo(-1, "参数不能为空");
            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.CancelOrder_C(requestID, _investorKey, AdapterCfg.BrokerAccount, arg.Exchange.ToString(), arg.OrderID, arg.Symbol ?? "");
            if (iResult < 0)
                return new ResultInfo(-1, "模拟交易-撤单异常");

            var res = _waitFor.WaitFor<object>(requestID.ToString());
            if (res.IsError)
                return new ResultInfo(-1, res.ErrorMsg);
            return res;
        }

        public ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<List<TransferSerial>>(1, "连接已断开", null);
            int requestID = Interlocked.Increment(ref _requestID);
            // A null BankID is sent as an empty string; rows arrive through funcID 30 and a
            // missing list becomes an error result.
            int iResult = SimTradeImport.QueryTransferSerial_C(requestID, _investorKey, arg.BankID??"", 1, "", "");
            if (iResult < 0)
                return new ResultInfo<List<TransferSerial>>(-1, "模拟交易-查询流水异常");
            var res = _waitFor.WaitFor<List<TransferSerial>>(requestID.ToString());
            if (res.IsError || res.Data == null)
            {
                return new ResultInfo<List<TransferSerial>>(res.ErrorNo, res.ErrorMsg, null);
            }
            return new ResultInfo<List<TransferSerial>>(ResultInfo.SuccessNo, "ok", res.Data);
        }

        #endregion

        #region 期货合约银行相关
        /// <summary>
        /// 查询账户在期货公司签约的银行
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<ContractBank>> GetContractBanks()
        {
            if (IsDisConnected)
                return new ResultInfo<List<ContractBank>>(1, "连接已断开", null);
            // Builds the bound-bank list from the account's registrations and fills names from
            // bankDict where the bank ID is known; unknown IDs keep the name they arrived with.
            var res = ReqQryAccountregister();
            if (res.IsError)
            {
                return new ResultInfo<List<ContractBank>>(res.ErrorNo, res.ErrorMsg, null);
            }
            if (res.Data == null || res.Data.Count == 0)
            {
                // No registrations, or a null list, is reported as -1 with "no bank card bound".
                return new ResultInfo<List<ContractBank>>(-1, "未绑定银行卡", null);
            }

            if (bankDict.Count == 0) //没有银行字典时，查询一次
            {
                // A failed fetch leaves bankDict empty, so the next call tries again.
                var bankResult = ReqQryContractBank();
                if (bankResult.IsError)
                {
                    return new ResultInfo<List<ContractBank>>(bankResult.ErrorNo, bankResult.ErrorMsg, null);
                }
            }
            var list = new List<ContractBank>();

            foreach (var queryItem in res.Data)
            {
                if (bankDict.ContainsKey(queryItem.BankID))
                {
                    queryItem.BankName = bankDict[queryItem.BankID];
                }
                list.Add(queryItem);
            }

            return new ResultInfo<List<ContractBank>>(ResultInfo.SuccessNo, "OK", list);
        }

        private ResultInfo<List<ContractBank>> ReqQryAccountregister()
        {
            if (IsDisConnected)
                return new ResultInfo<List<ContractBank>>(1, "连接已断开", null);
            // Returns the registration rows as received, possibly null, and lets GetContractBanks
            // decide what empty means.
            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.QueryAccountregister_C(requestID, _investorKey);
            if (iResult < 0)
                return new ResultInfo<List<ContractBank>>(-1, "模拟交易-查询账号银期签约异常");
            var res = _waitFor.WaitFor<List<ContractBank>>(requestID.ToString());
            if (res.IsError)
            {
                return new ResultInfo<List<ContractBank>>(res.ErrorNo, res.ErrorMsg, null);
            }
            else
            {
                return new ResultInfo<List<ContractBank>>(ResultInfo.SuccessNo, "ok", res.Data);
            }
        }

        private ResultInfo ReqQryContractBank()
        {
            if (IsDisConnected)
                return new ResultInfo(1, "连接已断开");
            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.QueryContractBank_C(requestID, _investorKey);
            if (iResult < 0)
                return new ResultInfo(-1, "模拟交易-查询期货公司签约银行异常");
            var res = _waitFor.WaitFor<List<ContractBank>>(requestID.ToString());
            if (res.IsError || res.Data == null)
            {
                return new ResultInfo(res.ErrorNo, res.ErrorMsg);
            }

            // The first name seen for a bank ID is kept; later duplicates are ignored.
            foreach (var item in res.Data)
            {
                if (!bankDict.ContainsKey(item.BankID))
                {
                    bankDict.Add(item.BankID, item.BankName);
                }
            }
            return new ResultInfo(ResultInfo.SuccessNo, "ok");
        }

        /// <summary>
        /// 查询银期转账银行余额
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<double> GetBankBalance(GetBankBalanceArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<double>(1, "连接已断开", 0);
           
            // The balance is posted by funcID 31 from bank_fetch_amount; that same response also
            // raises OnBankBrokerChanged.
            int requestID = Interlocked.Increment(ref _requestID);
       
            int iResult = SimTradeImport.QueryBankAccountMoney_C(requestID, _investorKey, arg.BankID, 1/*银行币种类型*/, arg.FundPassword, arg.BankPassword);
            if (iResult < 0)
                return new ResultInfo<double>(-1, "模拟交易-查询银行余额异常", 0);
            var res = _waitFor.WaitFor<double>(requestID.ToString());
            if (res.IsError)
            {
                return new ResultInfo<double>(res.ErrorNo, res.ErrorMsg, 0);
            }
            return new ResultInfo<double>(ResultInfo.SuccessNo, "ok", res.Data);
        }

        /// <summary>
        /// 银行转账到期货账户
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo ReqBankToBroker(BankBrokerTransferArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo(1, "连接已断开");
            // The finally block raises OnBankBrokerChanged on every path past the disconnect
            // check, including failed sends, so listeners refresh either way.
            try
            {
            
                int requestID = Interlocked.Increment(ref _requestID);                
                int iResult = SimTradeImport.FromBankToFuture_C(requestID, _investorKey, arg.BankID, 1, arg.FundPassword, arg.BankPassword, arg.TradeAmount);
                if (iResult != 0)
                    return new ResultInfo(-1, "模拟交易-银转期异常");
                // The code and message come from error_id and error_msg in the funcID 32 result,
                // not from the callback code.
                return _waitFor.WaitFor<object>(requestID.ToString());
            }
            finally
            {
                OnBankBrokerChanged?.Invoke();
            }
            
        }

        /// <summary>
        /// 期货账户转账到银行
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo(1, "连接已断开");
            try
            {
            
                int requestID = Interlocked.Increment(ref _requestID);
                int iResult = SimTradeImport.FromFutureToBank_C(requestID, _investorKey, arg.BankID, 1, arg.FundPassword, arg.BankPassword, arg.TradeAmount);
                if (iResult != 0)
                    return new ResultInfo(-1, "模拟交易-期转银异常");
                // The outcome is taken from error_id and error_msg of the funcID 33 result, as for
                // bank-to-broker.
                return _waitFor.WaitFor<object>(requestID.ToString());
            }
            finally
            {
                OnBankBrokerChanged?.Invoke();
            }
            
        }

        #endregion

        #region 结算单
        /// <summary>
        /// 查询结算单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<string>(1, "连接已断开", null);
            // Only isCTP sessions query the server; others get a fixed "no settlement statement in
            // simulated trading" text as success.
            if (isCTP)
            {
                int requestID = Interlocked.Increment(ref _requestID);
                int iResult = SimTradeImport.QuerySettlementInfo_C(requestID, _investorKey, AdapterCfg.BrokerID??"", AdapterCfg.BrokerAccount, arg.TradingDay.ToString());
                if (iResult != 0)
                    return new ResultInfo<string>(-1, "新版SDK-查询结算单异常", null);
                ResultInfo<List<string>> resQuerySettlement = _waitFor.WaitFor<List<string>>(requestID.ToString());
                if (resQuerySettlement.IsError)
                {
                    return new ResultInfo<string>(resQuerySettlement.ErrorNo, resQuerySettlement.ErrorMsg, null);
                }

                string strText = string.Empty;
                if (resQuerySettlement.Data != null)
                {
                    foreach (var item in resQuerySettlement.Data)
                    {
                        // Chunks are joined in the order the rows arrived, with no separator.
                        strText += item;
                    }
                }
                return new ResultInfo<string>(ResultInfo.SuccessNo, "ok", strText);
            }

            return new ResultInfo<string>(ResultInfo.SuccessNo, "OK", "模拟交易无结算单");
        }
        /// <summary>
        /// 查询是否有新的结算单
        /// </summary>
        /// <returns></returns>
        public ResultInfo<int> GetSettlementInfoConfirm()
        {
            if (IsDisConnected)
                return new ResultInfo<int>(1, "连接已断开", 0);
            if (isCTP)
            {
                int requestID = Interlocked.Increment(ref _requestID);
                int iResult = SimTradeImport.QuerySettlementInfoConfirm_C(requestID, _investorKey, AdapterCfg.BrokerID??"", AdapterCfg.BrokerAccount);
                if (iResult != 0)
                    return new ResultInfo<int>(-1, "新版SDK-查询结算单是否确认异常", 0);
                // The data is 0 when the server reports a confirmation time or date, and -1
                // otherwise. Non-CTP sessions get 0 without querying.
                return _waitFor.WaitFor<int>(requestID.ToString());
            }
            else
            {
                return new ResultInfo<int>(ResultInfo.SuccessNo, "OK", 0);
            }
        }
        /// <summary>
        /// 确认结算单
        /// </summary>
        /// <returns></returns>
        public ResultInfo SettlementInfoConfirm()
        {
            if (IsDisConnected)
                return new ResultInfo(1, "连接已断开");
            if (isCTP)
            {
                int requestID = Interlocked.Increment(ref _requestID);
                int iResult = SimTradeImport.ConfirmSettlementInfo_C(requestID, _investorKey, AdapterCfg.BrokerID??"", AdapterCfg.BrokerAccount);
                if (iResult != 0)
                    return new ResultInfo<int>(-1, "新版SDK-确认结算单异常", 0);
                // Returns the typed result as a plain ResultInfo; non-CTP sessions return an empty
                // ResultInfo without a native call.
                return _waitFor.WaitFor<int>(requestID.ToString());
            }
            else
            {
                return new ResultInfo();
            }
        }
        #endregion

        #region 资金账户密码修改

        public ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken()
        {
            // Returns an empty result with no native call.
            return new ResultInfo<CFMMCTradingAccount>();
        }

        public ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            return new ResultInfo(-1, "模拟交易不支持修改密码");
        }

        public ResultInfo ModifyUserPassword(ModifyPasswordArg arg)
        {
            return new ResultInfo(-1, "模拟交易不支持修改密码");
        }
        #endregion


        public ResultInfo<BrokerTradingParams> QryBrokerTradingParams()
        {
            // Fixed answer with no native call; Init copies its ProfitAlgorithm into AdapterCfg.
            return new ResultInfo<BrokerTradingParams>(0, "OK", new BrokerTradingParams() { ProfitAlgorithm = ProfitAlgorithm.ProfitByEcach });
        }

        #endregion
        public ResultInfo<TradeLoginInfo> GetTradeLoginInfo()
        {
            // Returns whatever OnRspLogin last stored, or an empty TradeLoginInfo before any
            // login.
            return new ResultInfo<TradeLoginInfo>(ResultInfo.SuccessNo, "ok", LoginInfo);
        }
        public void Stop()
        {
            // Does nothing; the native API is released only by Dispose.
            return;
        }

        /// <summary>
        /// Clears per-connection order and trade tracking only; contract, margin, commission and
        /// bank caches survive reconnects.
        /// </summary>
        private void ClearCache()
        {
            _orderList.Clear();
            _tradeIDList.Clear();
            _orderParentDict.Clear();
            _parentOrderDict.Clear();
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls release the native API at most once; with an
            // empty account nothing is released.
            if (_disposed || string.IsNullOrEmpty(AdapterCfg.BrokerAccount)) return;
            _disposed = true;
            SimTradeImport.Release_C(AdapterCfg.BrokerAccount);
        }
        public void LogInfo(string msg)
        {
            LogHelper.Trade.LogInfo(msg);
        }
        public void LogError(string msg)
        {
            LogHelper.Trade.LogError(msg);
        }

        ResultInfo ReqError(int iResult, string errMsg)
        {
            return ReqError<object>(iResult, errMsg);
        }

        /// <summary>
        /// Maps native return codes to results. 0 is success with default data; -1, -2 and -3 get
        /// fixed network, too-many-pending and too-frequent messages. Any other value becomes -1
        /// with the caller's message, so -7 with "查询合约失败" yields (-1, "查询合约失败").
        /// </summary>
        ResultInfo<T> ReqError<T>(int iResult, string errMsg)
        {
            if (iResult == 0)
                return new ResultInfo<T>(ResultInfo.SuccessNo, "OK", default(T));

            if (iResult == -1)
                return new ResultInfo<T>(-1, "网络连接失败", default(T));

            if (iResult == -2)
                return new ResultInfo<T>(-2, "未处理请求超过许可数", default(T));

            if (iResult == -3)
                return new ResultInfo<T>(-3, "请求太频繁，请稍后再试", default(T));

            return new ResultInfo<T>(-1, errMsg, default(T));
        }

        public ResultInfo<InvestorInfo> GetInvestorInfo()
        {
            // Returns null rather than a ResultInfo, so callers must check for null.
            return null;
        }
        /// <summary>
        /// Set by Login from the account length; it controls price scaling in position queries,
        /// commission symbol relabelling and the settlement calls.
        /// </summary>
        bool isCTP; //是否为CTP签名
        #region Option
        public event Action<ExecOrderInfo> OnExecOrderChanged;
        public ResultInfo<string> SendExecOrder(SendExecOrderArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<string>(1, "连接已断开", null);
            var symbol = arg.Symbol.ConvertToFourSymbol(arg.Exchange, _exchangeTime);
            int offset = SimTradeConvert.ToOffset(arg.Offset);
            // ActionType.Execute maps to 6 and any other value to 7; AutoClose is passed through
            // unchanged.
            int actionType = arg.ActionType == ActionType.Execute ? 6 : 7; //模拟行权只有开平标识，执行方式为：0 全部行权 6 对冲行权 7 放弃行权
            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.ExecOrderInsert_C(requestID, _investorKey, symbol, arg.Exchange.ToString(), offset.ToString(), arg.Quantity, arg.AutoClose, actionType);
            if (iResult != 0)
                return ReqError<string>(iResult, "模拟交易-行权异常");
            // Unlike SendOrder, the waiter's result is returned as is, keeping the server's error
            // code.
            var insertRes = _waitFor.WaitFor<string>(requestID.ToString());
            return insertRes;
        }

        public ResultInfo CancelExecOrder(CancelExecOrderArg arg)
        {
            // The disconnect result is a typed ResultInfo<string> returned as a plain ResultInfo.
            if (IsDisConnected)
                return new ResultInfo<string>(1, "连接已断开", null);
            var symbol = arg.Symbol.ConvertToFourSymbol(arg.Exchange, _exchangeTime);
            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.ExecOrderCancel_C(requestID, _investorKey, symbol, arg.Exchange.ToString(), arg.OrderID);
            if (iResult != 0)
                return ReqError<string>(iResult, "模拟交易-行权撤单异常");
            var cancelRes = _waitFor.WaitFor<string>(requestID.ToString());
            return cancelRes;
        }

        public ResultInfo<List<ExecOrderInfo>> GetExecOrder()
        {
            if (IsDisConnected)
                return new ResultInfo<List<ExecOrderInfo>>(1, "连接已断开", null);
            int requestID = Interlocked.Increment(ref _requestID);
            // Queries all exercise orders with empty filters; rows come from funcID 51.
            int iResult = SimTradeImport.QueryExecOrder_C(requestID, _investorKey, "", "");
            if (iResult != 0)
                return ReqError<List<ExecOrderInfo>>(iResult, "模拟交易-查询行权异常");
            var execRes = _waitFor.WaitFor<List<ExecOrderInfo>>(requestID.ToString());
            return execRes;

        }

        public ResultInfo<List<OptionTradeCost>> GetOptionTradeCost(GetOptionTradeCostArg arg)
        {
            if (IsDisConnected)
                return new ResultInfo<List<OptionTradeCost>>(1, "连接已断开", null);
            // After the disconnect check it always refuses; funcID 50 rows are never requested
            // here.
            return new ResultInfo<List<OptionTradeCost>>(-1, "模拟交易暂不支持查询期权费用", null);
        }

        public ResultInfo<List<ForQuoteInfo>> GetForQuote()
        {
            // Returns an empty result with no native call.
            return new ResultInfo<List<ForQuoteInfo>>();
        }

        public ResultInfo SendForQuote(SymbolInfo symbol)
        {
            //Not Support
            return new ResultInfo(-1, "模拟交易不支持询价");
        }

        /// <summary>
        /// Applies the same non-empty-message rule as OnRtnOrder, marking the exercise order
        /// Rejected with the text as Note, but without source tagging or de-duplication.
        /// </summary>
        private void OnRtnExecOrder(string result)
        {
            var data = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(result, false);
            var execOrder = SimTradeConvert.GetExecOrderInfo(data);

            if (!string.IsNullOrEmpty(data["message"]))
            {
                execOrder.Status = ExecOrderStatus.Rejected;
                execOrder.Note = data["message"];
            }
            OnExecOrderChanged?.Invoke(execOrder);
        }
        #endregion
    }
}
