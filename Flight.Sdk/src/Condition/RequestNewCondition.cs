/*
 * Wraps a native conditional-order API in async request methods, each of which makes a native call
 * and then waits for its reply. Every outgoing call takes a fresh id from _requestId. The native
 * layer later calls OnRspMethod, which stores the outcome in _messageDict through AddRsp, while
 * WaitResponse polls that dictionary for the same id and removes the entry it returns. Multi-part
 * query replies are first gathered per id in stepResponseDict and then posted as one list once the
 * last part arrives. Init must run first: it either creates and connects the native API, whose
 * connect callback logs in and sets ui_investor_key, or reuses an already initialized API and
 * reads the key from it. Each public operation refuses to run while that key is 0.
 */
using Flight.Base;
using Flight.Sdk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// 下单请求对象
    /// </summary>
    internal class RequestNewCondition : ICondiRequest, IDisposable
    {
        /// <summary>
        /// 请求ID
        /// </summary>
        private int _requestId = 0;
        /// <summary>
        /// Investor key taken from the account login reply, or read from an API that was
        /// initialized elsewhere. A value of 0 means there is no usable session, and each public
        /// request method then returns an error without calling the native layer.
        /// </summary>
        private ulong ui_investor_key = 0;

        /// <summary>
        /// Finished replies keyed by request id. AddRsp writes them from native callbacks and
        /// WaitResponse consumes them; access is guarded by objLock.
        /// </summary>
        private Dictionary<int, ResultInfo> _messageDict = new Dictionary<int, ResultInfo>();
        /// <summary>
        /// Partial rows of multi-part query replies, keyed by request id. StepAdd collects them
        /// until ComplateStepAdd posts them; access is guarded by partLocker.
        /// </summary>
        private readonly Dictionary<int, List<object>> stepResponseDict = new Dictionary<int, List<object>>();
        private readonly object objLock = new object();
        private readonly object partLocker = new object();

        /// <summary>
        /// Raised synchronously from inside OnRspMethod, so handlers run on whatever thread the
        /// native layer uses for its callbacks.
        /// </summary>
        public event Action<TriggerOrderInfo> ConditionTriggered;
        public event Action<ChangedOrderInfo> ConditionChanged;

        public CondiRequestType RequestType { get; set; } = CondiRequestType.SDK;

        private CondiLoginReq _loginInfo;

        /// <summary>
        /// Fixed id under which the login outcome is posted, both when Init waits for it and when a
        /// reconnect runs Login. Using int.MaxValue keeps it apart from the counter ids, which
        /// start at 1.
        /// </summary>
        private int reqLoginID = int.MaxValue;

        /// <summary>
        /// The callback delegates are kept in fields so they stay referenced for as long as this
        /// object lives, because the native side holds only function pointers, which the garbage
        /// collector does not track.
        /// </summary>
        private ConditionDllImport.FrontConnected frontConnected;
        private ConditionDllImport.RspWithCodeAndMessage frontDisConnected;
        private ConditionDllImport.RspCommonMethod rspMethod;

        private string _gatewayAddress= null;

        /// <summary>
        /// Set only after the login awaited by Init succeeds. OnFrontConnected uses it to tell a
        /// failed reconnect apart from a failed first connect.
        /// </summary>
        private bool _hasLoginSuccess = false;

        /// <summary>
        /// Copied from is_need_init. Dispose uses it to decide whether to release the whole native
        /// API or only this object's reply callback.
        /// </summary>
        private bool _isNeedDispose = true;

        public RequestNewCondition(string address)
        {
            // Only stores the address; nothing native happens until Init is called.
            _gatewayAddress = address;            
        }

        #region Init
        /// <summary>
        /// Guards the second check in Dispose, so the native release runs once even if Dispose and
        /// the finalizer overlap.
        /// </summary>
        private readonly object disposeLock = new object();
        private bool isDisposed = false;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="loginInfo">登录信息</param>
        /// <param name="isTest">是否测试</param>
        public async Task<string> Init(CondiLoginReq loginInfo, bool isTest = false)
        {
            // Reset first, so that a login failing during this Init is reported by Init itself
            // rather than by the reconnect message in OnFrontConnected.
            _hasLoginSuccess = false;
            _loginInfo = loginInfo;
            _isNeedDispose = _loginInfo.is_need_init;
            //条件单是外部变量时需要初始化，内部变量已经初始化不需要再再次初始化
            if (_loginInfo.is_need_init)
            {
                // An empty address is the only case in which Init returns a non-empty message.
                // Login failures further down are only logged, and the method still returns an
                // empty string.
                if (string.IsNullOrEmpty(_gatewayAddress))
                {
                    return "条件单网关地址为空";
                }

                bool isinner = Flight.Util.InnerUser.IsInner();

                ConditionDllImport.CreateApi_C("", isinner);
                ConditionDllImport.SetSoftwareLicense("SOFTWARE_LICENSE_PLACEHOLDER");
                ConditionDllImport.SetHeartBeatInterval(5);
                ConditionDllImport.RegisterFront(_gatewayAddress);

                // The callbacks are subscribed before ConditionDllImport.Init, so the connect
                // callback that starts Login is already registered when the connection comes up.
                frontConnected = new ConditionDllImport.FrontConnected(OnFrontConnected);
                ConditionDllImport.SubRspMethod(frontConnected, (int)RspMethodType.CB_FRONT_CONNECTED);

                frontDisConnected = new ConditionDllImport.RspWithCodeAndMessage(OnFrontDisConnected);
                ConditionDllImport.SubRspMethod(frontDisConnected, (int)RspMethodType.CB_FRONT_DISCONNECTED);

                rspMethod = new ConditionDllImport.RspCommonMethod(OnRspMethod);
                ConditionDllImport.SubRspMethod(rspMethod, (int)RspMethodType.CALL_API_RSP);

                ConditionDllImport.Init();

                // Login runs on a separate thread started by OnFrontConnected and posts its
                // outcome under reqLoginID. If nothing arrives within the roughly 8 seconds of
                // WaitResponse, the message is a timeout error.
                var message = await this.WaitResponse(reqLoginID);
                if (message.IsError)
                {
                    NotifyCommands.Instance.InvokePrintLogMessage("条件单初始化失败" + message.ErrorMsg);
                    LogMsg("条件单初始化失败" + message.ErrorMsg);
                }
                else
                {
                    // Only the flag is set here, because ui_investor_key was already filled in by
                    // the LOGIN_ACCOUNT reply during Login.
                    _hasLoginSuccess = true;
                }


            }
            else
            {
                // This branch reuses an API initialized elsewhere: only the reply callback is
                // hooked in, and the investor key is read from the existing session instead of
                // logging in again.
                rspMethod = new ConditionDllImport.RspCommonMethod(OnRspMethod);
                ConditionDllImport.SubRspMethod(rspMethod, (int)RspMethodType.CALL_API_RSP);
                ui_investor_key = ConditionDllImport.GetInvestorKey();
                // A key of 0 is only reported to the user, and it leaves each public request
                // method refusing to run.
                if (ui_investor_key==0)
                {
                    NotifyCommands.Instance.InvokePrintLogMessage("条件单获取投资者唯一编号失败");
                }
                LogMsg(string.Format("条件单获取投资者唯一编号:{0}", ui_investor_key));
            }
            return string.Empty; 
        }

        /// <summary>
        /// Called by the native layer whenever the gateway connection is made, on the first start
        /// and after reconnects. Login is moved to a new highest-priority thread so this callback
        /// returns at once.
        /// </summary>
        private void OnFrontConnected()
        {

            Flight.Base.Logger.LogInfo("条件单建立连接");

            Thread t = new Thread(new ThreadStart(async () =>
            {
                var res = await this.Login();
                // After an earlier successful login, a failed re-login means the session is lost.
                // On the first connect the flag is still false, so Init reports the failure
                // instead.
                if (!res && _hasLoginSuccess)
                {
                    NotifyCommands.Instance.InvokePrintLogMessage("断线重连后条件单初始化失败，需要重新登录交易才能正常使用条件单");
                }
            }));
            t.Priority = ThreadPriority.Highest;
            t.Start();
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Login()
        {
            // Both login steps use fresh counter ids for their own replies, but the overall
            // outcome is posted under reqLoginID, which is the id Init waits on.
            int connId = Interlocked.Increment(ref _requestId);

            //取条件单用户信息
            var userId = Util.InnerUser.GetUserId();
            // Only the user id is supplied; the remaining string arguments are passed as empty
            // strings.
            int httpLogin = ConditionDllImport.Login(connId,
                        userId ?? "",
                        "",
                        "",
                        "",
                        "");
            // A non-zero return is treated as the call not having been made, so no reply is
            // awaited and the error is posted straight away.
            if (httpLogin != 0)
            {
                AddRsp(reqLoginID, (int)CondiError.ERROR, "调用Login方法错误", null);
                return false;
            }

            // The LOGIN branch of OnRspMethod posts this reply. An error code from the native
            // layer arrives through its code != 0 branch instead.
            var loginUserResp = await this.WaitResponse(connId);
            if (loginUserResp.IsError)
            {
                AddRsp(reqLoginID, loginUserResp.ErrorNo, loginUserResp.ErrorMsg, null);
                return false;
            }

            //登入成功，查询条件单账户，这时需要使用资金账户
            int connAccount = Interlocked.Increment(ref _requestId);
            // For example, a client_info of "A" becomes "A|clientver=" followed by the executable
            // version.
            var _client_info = this._loginInfo.client_info + "|clientver=" + Helpers.GetExeVersion();
            //v2.18使用资金账户生成条件单投资者，使用交易终端的value值
            int converterType = NewConditionConverter.ConverterCounterTypeToInterfaceType(_loginInfo.counter_type);

            ConditionDllImport.LoginAccount(connAccount, _loginInfo.qsid, _loginInfo.wtid, userId ?? "",
                                            _loginInfo.client_id, _loginInfo.trade_password, converterType,
                                            _loginInfo.hardware_info, _client_info, "3", true, true, "", "", "", "", "");
            // Success is judged only from this awaited reply. The LOGIN_ACCOUNT branch of
            // OnRspMethod stores ui_investor_key from it before posting the code.
            var accountResp = await this.WaitResponse(connAccount);
            if (accountResp.IsError)
            {
                AddRsp(reqLoginID, accountResp.ErrorNo, accountResp.ErrorMsg, null);
                return false;
            }
            // Posting code 0 under reqLoginID ends Init's wait with a success result.
            AddRsp(reqLoginID, 0, "ok", null);
            return true;
        }

        /// <summary>
        /// Logs every disconnect; only reason 5004 also prints the re-login prompt to the user.
        /// </summary>
        private void OnFrontDisConnected(int reason, string msg)
        {

            Flight.Base.Logger.LogInfo(string.Format("条件单断开连接，状态码：{0},原因：{1}",reason, msg));
            if (reason==5004)
            {
                NotifyCommands.Instance.InvokePrintLogMessage("条件单认证错误，需要重新登录交易才能正常使用条件单");
            }
        }


        /// <summary>
        /// Single entry point for native replies and pushes, dispatched on method_type, with
        /// request_id linking a reply to the caller waiting in WaitResponse. The whole body is
        /// inside a catch, so a parse failure is logged rather than thrown back into the native
        /// caller; in that case nothing is posted and the waiter times out.
        /// </summary>
        private void OnRspMethod(int method_type, int code, string msg, string result, int request_id, bool is_last)
        {
            try
            {
                // Any non-zero code is handled here before method_type is looked at, so the
                // branches below only see replies with code 0.
                if (code != 0)
                {
                    // Code 9999 is posted with error number 0 and no data. Callers that require
                    // Data see null and return (0, this message); QueryAsync returns the same with
                    // a null list.
                    if (code == 9999)
                    {
                        AddRsp(request_id, 0, "查询返回无内容",null);
                        return;
                    }
                    // Other codes are passed through unchanged as the caller's error number.
                    AddRsp(request_id, code, msg, null);
                    LogMsg(string.Format("条件单回报错误，错误码：{0}，错误信息：{1}，回报类型：{2}，回报ID：{3}", code, msg,
                        method_type, request_id));
                    return;
                }

                RspMethodType rspType = (RspMethodType)method_type;
                switch (rspType)
                {
                    case RspMethodType.LOGIN:
                        {
                            AddRsp(request_id, code, msg, result);
                            break;
                        }
                    case RspMethodType.LOGIN_ACCOUNT:
                        {
                            // The account reply carries its own code inside "login". A non-zero
                            // code is posted as the error, and only a zero code updates
                            // ui_investor_key.
                            var obj = JObject.Parse(result);

                            var login = obj["login"];
                            int queryCode = 0;
                            int.TryParse(login["code"].ToString(), out queryCode);
                            if (queryCode == 0)
                            {
                                // If investor_key does not parse, TryParse writes 0 into the
                                // field, which makes every later request method refuse to run.
                                ulong.TryParse(login["investor_key"].ToString(), out ui_investor_key);
                                if (ui_investor_key == 0)
                                {
                                    NotifyCommands.Instance.InvokePrintLogMessage("条件单获取投资者唯一编号失败");
                                    LogMsg("条件单获取投资者唯一编号失败");
                                }
                            }
                            
                            // The message in the reply is Base64 encoded and is decoded before it
                            // becomes the posted message text.
                            string queryMsg = NewConditionConverter.DecodeBase64(login["message"].ToString());
                            AddRsp(request_id, queryCode, queryMsg, null);
                            break;
                        }

                    case RspMethodType.CLIENT_ACCOUNT_KILLED:
                        {
                            // Server-side logout push. No caller is waiting for it, so it is only
                            // reported to the user and logged; a missing key in the reply throws
                            // into the outer catch.
                            var replyObj = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                            ulong investor_key = 0;
                            ulong.TryParse(replyObj["investor_key"], out investor_key);
                            string investor_id = replyObj["investor_id"];
                            var message = NewConditionConverter.DecodeBase64(replyObj["message"]);
                            NotifyCommands.Instance.InvokePrintLogMessage("条件单被登出，请重新登录");
                            LogMsg(string.Format("条件单账户被踢出，investor_key：{0}，investor_id:{1}，信息：{2}",
                                investor_key, investor_id, message));
                            break;
                        }
                    case RspMethodType.CONDITION_INSERT_ORDER:
                    case RspMethodType.CONDITION_PAUSE_ORDER:
                    case RspMethodType.CONDITION_MODIFY_ORDER:
                    case RspMethodType.CONDITION_ACTIVE_ORDER:
                    case RspMethodType.CONDITION_DELETE_ORDER:
                    case RspMethodType.CONDITION_CANCEL_ORDER:
                        {
                            // For these calls the raw result string becomes Data. The caller
                            // treats a null Data as failure even when the code is 0.
                            AddRsp(request_id, code, msg, result);
                            break;
                        }
                    case RspMethodType.CONDITION_MULTI_QUERY_ORDER:
                        {
                            
                            // Each part of a multi-part query is appended under the same request
                            // id. Only the part flagged is_last posts the collected rows, so the
                            // waiter gets either the whole list or, after about 8 seconds, a
                            // timeout.
                            var orderList = ParseConditionOrderList(result);
                            if (orderList != null && orderList.Any())
                            {
                                orderList.ForEach(r =>
                                {
                                    StepAdd(request_id, r);
                                });
                            }                            
                            if (is_last)
                            {
                                // If no part contained any rows, nothing was stored for this id
                                // and the posted Data is null.
                                this.ComplateStepAdd<CondiRespOrder>(request_id, 0, "ok");
                            }
                            break;
                        }
                    case RspMethodType.COMPLEX_CONDITION_INSERT:
                        {
                            // The complex insert reply is handled like the single-order replies:
                            // the raw result string becomes Data for CreateMultipleAsync.
                            AddRsp(request_id, code, msg, result);
                            break;
                        }
                    case RspMethodType.CONDITION_TRIGGER_EVENT:
                        {
                            // Pushed events have no waiter. They are converted and raised as
                            // events instead of going through AddRsp.
                            OnRtnConditionTriggered(code, msg, result, request_id, is_last);
                            break;
                        }
                    case RspMethodType.CONDITION_CHANGED_EVENT:
                        {
                            OnRtnConditionChanged(code, msg, result);
                            break;
                        }

                    // These reply types are received but take no action.
                    case RspMethodType.CONDITION_QUERY_ORDER:

                        break;
                    case RspMethodType.CONDITION_ORDER_EVENT:
                        break;
                    case RspMethodType.CONDITION_TRADE_EVENT:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogFatal(ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// 创建条件单
        /// </summary>
        /// <param name="req">下单参数</param>
        public async Task<ResultInfo> CreateAsync(CondiCreateReq req)
        {
            // This key check comes before an id is taken, so a refused call does not use up a
            // request id.
            if (this.ui_investor_key == 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "条件单初始化失败，请重新登录");
            }
            // Each call takes the next counter id, which is also the key its reply is posted
            // under.
            int requestId = Interlocked.Increment(ref _requestId);

            // Code_F resolves the exchange from the instrument id, and the exchange is passed to
            // the native call as a string.
            Code_F code = new Code_F(req.instrument_id);
            if (code.IsBad)
            {
                return new ResultInfo((int)CondiError.ERROR, "合约转换失败");
            }
            uint valumeTotalOriginal = (uint)req.volume_total_original;
            uint validPeriodCount = (uint)req.valid_period_count;
            uint condidtion_type = (uint)req.condition_type;
            int ret = ConditionDllImport.ConditionInsertOrder(requestId, this.ui_investor_key, req.investor_id, req.instrument_id,
                code.Exchange.ToString(), req.direction, req.comb_offset_flag, req.order_price_type,
                req.limit_price, valumeTotalOriginal, validPeriodCount, req.condition, req.init_flag, condidtion_type, "", "");
            if (ret != 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "调用创建条件单接口失败");
            }

            // Success needs both a non-error reply and a non-null result string; the result itself
            // is not returned to the caller.
            var resp = await this.WaitResponse(requestId);

            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo(resp.ErrorNo, resp.ErrorMsg);
            }

            return new ResultInfo((int)CondiError.SUCCESS, "ok");
        }


        /// <summary>
        /// 创建复式条件单
        /// </summary>
        /// <param name="reqList">下单参数</param>
        public async Task<ResultInfo> CreateMultipleAsync(List<CondiCreateReq> reqList)
        {
            if (this.ui_investor_key == 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "条件单初始化失败，请重新登录");
            }
            int requestId = Interlocked.Increment(ref _requestId);

            // Each item gets its exchange_id filled in from its instrument. investor_id ends up as
            // that of the last item, and an empty list leaves it empty. A bad instrument anywhere
            // returns before anything is sent.
            string investor_id = string.Empty;
            foreach(var req in reqList)
            {
                investor_id = req.investor_id;
                Code_F code = new Code_F(req.instrument_id);
                if (code.IsBad)
                {
                    return new ResultInfo((int)CondiError.ERROR, "合约转换失败");
                }
                req.exchange_id = code.Exchange.ToString();
            }

            // All items go out as one JSON request with a fixed nest type, and the reply comes
            // back through the COMPLEX_CONDITION_INSERT branch.
            string strJson = JsonConvert.SerializeObject(new MultipleInsertReq()
            {
                investor_key = this.ui_investor_key,
                investor_id = investor_id,
                condition_items= reqList,
                nest_type="NestConditionType_OpenAndStop"
            });
               
            int ret = ConditionDllImport.ComplexConditionInsert(requestId, strJson);
            if (ret != 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "调用创建条件单接口失败");
            }

            var resp = await this.WaitResponse(requestId);

            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo(resp.ErrorNo, resp.ErrorMsg);
            }

            return new ResultInfo((int)CondiError.SUCCESS, "ok");
        }


        /// <summary>
        /// 删除条件单
        /// </summary>
        /// <param name="req">请求参数</param>
        public async Task<ResultInfo> DeleteAsync(CondiSetStatusReq req)
        {
            if (this.ui_investor_key == 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "条件单初始化失败，请重新登录");
            }
            int requestId = Interlocked.Increment(ref _requestId);
            // Delete, pause, activate and cancel all follow the same pattern: check the key, send
            // with a fresh id and order_no, then wait up to about 8 seconds for the matching
            // branch of OnRspMethod.
            int ret = ConditionDllImport.ConditionDeleteOrder(requestId, req.investor_id, req.order_no, this.ui_investor_key);
            if (ret != 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "调用删除条件单接口失败");
            }

            var resp = await this.WaitResponse(requestId);

            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo(resp.ErrorNo, resp.ErrorMsg);
            }
            return new ResultInfo((int)CondiError.SUCCESS, "ok");
        }


        /// <summary>
        /// 修改条件单
        /// </summary>
        /// <param name="req">请求参数</param>
        public async Task<ResultInfo> ModifyAsync(CondiModifyReq req)
        {
            if (this.ui_investor_key == 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "条件单初始化失败，请重新登录");
            }
            int requestId = Interlocked.Increment(ref _requestId);
            uint valumeTotalOriginal = (uint)req.volume_total_original;
            uint validPeriodCount = (uint)req.valid_period_count;
            // No instrument lookup is done here; the order is addressed by order_no, and the
            // counts are cast to unsigned to fit the native signature.
            int ret = ConditionDllImport.ConditionModifyOrder(requestId, req.investor_id, this.ui_investor_key, req.order_no,
                req.init_flag, req.order_price_type, valumeTotalOriginal, req.condition, req.limit_price,
                validPeriodCount, req.direction, req.comb_offset_flag);
            if (ret != 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "调用修改条件单接口失败");
            }

            var resp = await this.WaitResponse(requestId);

            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo(resp.ErrorNo, resp.ErrorMsg);
            }
            return new ResultInfo((int)CondiError.SUCCESS, "ok");
        }


        /// <summary>
        /// 查询条件单
        /// </summary>
        /// <param name="req">请求参数</param>
        public async Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(CondiQueryReq req)
        {
            if (this.ui_investor_key == 0)
            {
                return new ResultInfo<List<CondiRespOrder>>((int)CondiError.ERROR, "条件单初始化失败，请重新登录", null);
            }
            int requestId = Interlocked.Increment(ref _requestId);

            DateTime tempBeginTime;
            // Times must be in yyyy-MM-dd HH:mm:ss format. Only the date part is sent, as yyyyMMdd
            // digits parsed into a uint, and a missing or unparseable time is sent as 0.
            bool isBegin = DateTime.TryParseExact(req.begin_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture,
                                                    System.Globalization.DateTimeStyles.None, out tempBeginTime);
            DateTime tempEndTime;
            bool isEnd = DateTime.TryParseExact(req.end_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture,
                                                    System.Globalization.DateTimeStyles.None, out tempEndTime);
            string strBeginTime = "";
            string strEndTime = "";
            if (isBegin)
            {
                strBeginTime = tempBeginTime.ToString("yyyyMMdd");
            }
            if (isEnd)
            {
                strEndTime = tempEndTime.ToString("yyyyMMdd");
            }
            uint intBeginTIme = 0;
            uint.TryParse(strBeginTime, out intBeginTIme);
            uint intEndTime = 0;
            uint.TryParse(strEndTime, out intEndTime);

            int ret = ConditionDllImport.ConditionMultiQueryOrder(requestId, req.investor_id, this.ui_investor_key, "",
                intBeginTIme, intEndTime, req.condition_status, (uint)req.condition_type);
            if (ret != 0)
            {
                return new ResultInfo<List<CondiRespOrder>>((int)CondiError.ERROR, "调用查询条件单接口错误", null);
            }

            // Rows for this id arrive in one or more CONDITION_MULTI_QUERY_ORDER parts and are
            // posted together when the last part comes in.
            var resp = await this.WaitResponse(requestId);

            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo<List<CondiRespOrder>>(resp.ErrorNo, resp.ErrorMsg, null);
            }

            // Data is the List<CondiRespOrder> built by ComplateStepAdd, and it is returned
            // together with the reply's error number and message.
            var orderList = resp.Data as List<CondiRespOrder>;
            return new ResultInfo<List<CondiRespOrder>>(resp.ErrorNo, resp.ErrorMsg, orderList);
        }


        /// <summary>
        /// 暂停条件单
        /// </summary>
        /// <param name="req">请求参数</param>
        public async Task<ResultInfo> PauseAsync(CondiSetStatusReq req)
        {
            if (this.ui_investor_key == 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "条件单初始化失败，请重新登录");
            }
            int requestId = Interlocked.Increment(ref _requestId);

            // Same flow as DeleteAsync; the reply is posted by the CONDITION_PAUSE_ORDER branch.
            int ret = ConditionDllImport.ConditionPauseOrder(requestId,req.investor_id, req.order_no, this.ui_investor_key);
            if (ret != 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "调用暂停条件单接口失败");
            }

            var resp = await this.WaitResponse(requestId);

            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo(resp.ErrorNo, resp.ErrorMsg);
            }
            return new ResultInfo((int)CondiError.SUCCESS, "ok");
        }

        /// <summary>
        /// 激活条件单
        /// </summary>
        /// <param name="req">请求参数</param>
        /// <returns></returns>
        public async Task<ResultInfo> StartAsync(CondiSetStatusReq req)
        {
            if (this.ui_investor_key == 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "条件单初始化失败，请重新登录");
            }
            int requestId = Interlocked.Increment(ref _requestId);
            // Same flow as DeleteAsync; the reply is posted by the CONDITION_ACTIVE_ORDER branch.
            int ret = ConditionDllImport.ConditionActivateOrder(requestId, req.investor_id, req.order_no, this.ui_investor_key);
            if (ret != 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "调用激活条件单接口失败");
            }

            var resp = await this.WaitResponse(requestId);

            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo(resp.ErrorNo, resp.ErrorMsg);
            }

            return new ResultInfo((int)CondiError.SUCCESS, "ok");
        }


        /// <summary>
        /// 取消条件单
        /// </summary>
        /// <param name="req">请求参数</param>
        /// <returns></returns>
        public async Task<ResultInfo> CancelAsync(CondiSetStatusReq req)
        {
            if (this.ui_investor_key == 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "条件单初始化失败，请重新登录");
            }
            int requestId = Interlocked.Increment(ref _requestId);
            // Same flow as DeleteAsync; the reply is posted by the CONDITION_CANCEL_ORDER branch.
            int ret = ConditionDllImport.ConditionCancelOrder(requestId, req.investor_id, req.order_no, this.ui_investor_key);
            if (ret != 0)
            {
                return new ResultInfo((int)CondiError.ERROR, "调用取消条件单接口失败");
            }
            var resp = await this.WaitResponse(requestId);

            if (resp.IsError || resp.Data == null)
            {
                return new ResultInfo(resp.ErrorNo, resp.ErrorMsg);
            }

            return new ResultInfo((int)CondiError.SUCCESS, "ok");
        }






        /// <summary>
        /// Turns a trigger push into a TriggerOrderInfo. A result that is empty or yields no order
        /// raises nothing. Parse errors and exceptions thrown by event handlers are caught here and
        /// logged.
        /// </summary>
        private void OnRtnConditionTriggered(int code, string msg, string result, int requestId, bool is_last)
        {
            try
            {
                var order = ParseConditionOrder(result);
                if (order == null)
                {
                    return;
                }

                TriggerOrderInfo triggerInfo = new TriggerOrderInfo();
                triggerInfo.Symbol = order.instrument_id;
                // The symbol is rewritten only when the exchange is CZCE; other exchanges keep the
                // raw instrument_id.
                if(order.exchange_id == (Exchange_F.CZCE).ToString()) //郑州8个数字转换成3个+4个数字
                {
                    Code_F c = new Code_F(order.instrument_id);
                    triggerInfo.Symbol = c.InstrumentId;
                }            
                
                triggerInfo.BrokerAccount = order.investor_id;
                triggerInfo.Offset = CondiConvert.GetOffset(order.comb_offset_flag);
                triggerInfo.OrderMsg = order.message;
                // OrderNo is -1 when condition_status is 6 and 0 otherwise; no real order number
                // is taken from the push.
                triggerInfo.OrderNo = order.condition_status == 6 ? -1 : 0;
                triggerInfo.OrderSide = CondiConvert.GetOrderSide(order.direction);
                // GetOrderType is given the side that was already converted, so the side must be
                // set before this line.
                triggerInfo.OrderType = CondiConvert.GetOrderType(order.order_price_type, triggerInfo.OrderSide, order.limit_price);
                triggerInfo.OrderID = order.order_no;
                triggerInfo.Status = CondiConvert.GetStatus(order.condition_status);
                triggerInfo.ConditionType = order.condition_type;
                triggerInfo.Volume = order.volume_total_original;
                //发送通知
                ConditionTriggered?.Invoke(triggerInfo);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
        }

        private void OnRtnConditionChanged(int code, string msg, string result)
        {
            try
            {
                // Uses the same conversion as OnRtnConditionTriggered, with Source added, so field
                // changes need to be made in both places.
                var order = ParseConditionOrder(result);
                if (order==null)
                {
                    return;
                }                
                ChangedOrderInfo changeInfo = new ChangedOrderInfo();
                changeInfo.Symbol = order.instrument_id;
                if (order.exchange_id == (Exchange_F.CZCE).ToString()) //郑州8个数字转换成3个+4个数字
                {
                    Code_F c = new Code_F(order.instrument_id);
                    changeInfo.Symbol = c.InstrumentId;
                }
                changeInfo.BrokerAccount = order.investor_id;
                changeInfo.Offset = CondiConvert.GetOffset(order.comb_offset_flag);
                changeInfo.OrderMsg = order.message;
                changeInfo.OrderNo = order.condition_status == 6 ? -1 : 0;
                changeInfo.OrderSide = CondiConvert.GetOrderSide(order.direction);
                changeInfo.OrderType = CondiConvert.GetOrderType(order.order_price_type, changeInfo.OrderSide, order.limit_price);
                changeInfo.OrderID = order.order_no;
                changeInfo.Status = CondiConvert.GetStatus(order.condition_status);
                changeInfo.ConditionType = order.condition_type;
                changeInfo.Volume = order.volume_total_original;
                changeInfo.Source = CondiConvert.GetSourceType(order.source);
                //发送通知
                ConditionChanged?.Invoke(changeInfo);

            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 条件单列表解析
        /// </summary>
        /// <param name="result"></param>
        private List<CondiRespOrder> ParseConditionOrderList(string result)
        {
            // Returns null for an empty result, which OnRspMethod treats like a part with no rows.
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            List<CondiRespOrder> orderList = new List<CondiRespOrder>();
            // Parsing happens outside the per-row try, so malformed JSON or a missing "results"
            // array throws into OnRspMethod's catch, and the is_last step for that part is
            // skipped.
            var obj = JObject.Parse(result);
            var array = obj["results"] as JArray;
            foreach (var child in array.Children())
            {
                // A bad row is logged and skipped, and the other rows are still kept.
                try
                {
                    CondiRespOrder order = JTokenToCondiRespOrder(child);
                    if (order != null)
                    {
                        orderList.Add(order);
                    }
                }
                catch (Exception ex)
                {
                    Flight.Base.Logger.LogError("条件单查询解析异常："+ex.Message);
                }
            }
            return orderList;
        }

        /// <summary>
        /// 条件单单个结果解析
        /// </summary>
        /// <param name="result"></param>
        private CondiRespOrder ParseConditionOrder(string result)
        {
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            // JToken.Parse is outside the try, so malformed JSON throws to the caller, whose own
            // catch logs it.
            JToken token = JToken.Parse(result);
            CondiRespOrder order = null;
            try
            {
                order = JTokenToCondiRespOrder(token);
              
            }
            catch (Exception ex)
            {
                Flight.Base.Logger.LogError("条件单查询解析异常：" + ex.Message);
            }
            return order;
        }


        /// <summary>
        /// 条件单结果解析
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        private CondiRespOrder JTokenToCondiRespOrder(JToken child)
        {
            // Each field read here must be present: a missing one makes child[...] null, ToString
            // throws, and the row is logged and returned as null. Numeric fields that fail to
            // parse keep their default value instead.
            CondiRespOrder order = new CondiRespOrder();
            try
            {         
                order.order_no = child["order_no"].ToString();
                order.instrument_id = child["instrument_id"].ToString();
                order.exchange_id = child["exchange_id"].ToString();
                order.comb_offset_flag = child["comb_offset_flag"].ToString();
                double limitPrice;
                if (double.TryParse(child["limit_price"].ToString(), out limitPrice))
                {
                    order.limit_price = limitPrice;
                }
                int volumeTotalOriginal;
                if (int.TryParse(child["volume_total_original"].ToString(), out volumeTotalOriginal))
                {
                    order.volume_total_original = volumeTotalOriginal;
                }
                int validPeriodCount;
                if (int.TryParse(child["valid_period_count"].ToString(), out validPeriodCount))
                {
                    order.valid_period_count = validPeriodCount;
                }
                order.condition = child["condition"].ToString();
                int condiType;
                if (int.TryParse(child["condition_type"].ToString(), out condiType))
                {
                    order.condition_type = condiType;
                }
                order.insert_time = child["insert_time"].ToString();
                order.end_time = child["end_time"].ToString();
                order.modify_time = child["modify_time"].ToString();
                order.trigger_time = child["trigger_time"].ToString();
                order.trigger_tips = child["trigger_tips"].ToString();
                //防止不在UTF8范围内的字符转换成乱码有问题
                order.message = NewConditionConverter.DecodeBase64(child["message"].ToString());
                int expireDate;
                if (int.TryParse(child["expire_date"].ToString(), out expireDate))
                {
                    order.expire_date = expireDate;
                }
                order.direction = NewConditionConverter.ConvertDirectionEnumToInt(child["direction"].ToString());
                order.order_price_type = NewConditionConverter.ConvertOrderPriceTypeEnumToInt(child["order_price_type"].ToString());
                order.condition_status = NewConditionConverter.ConvertStatusEnumToInt(child["condition_status"].ToString());
                order.source= child["source"].ToString();

                //条件单日志，内部使用
                if (Flight.Util.InnerUser.IsInner())
                {
                    LogOrder(order);
                }
                return order;
            }
            catch(Exception ex)
            {
                Flight.Base.Logger.LogError("条件单查询解析异常：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Writes the parsed fields on one log line; it is only called for inner users.
        /// </summary>
        private void LogOrder(CondiRespOrder order)
        {
            Logger.LogInfo(string.Format("条件单信息，编号：{0},合约号：{1},condition:{2},市场：{3},状态：{4},",
                order.order_no, order.instrument_id, order.condition, order.exchange_id, order.condition_status)+
              string.Format("comb_offset_flag:{0},limit_price:{1},volume_total_original:{2},",
                order.comb_offset_flag, order.limit_price, order.volume_total_original)+
              string.Format("valid_period_count:{0},condition_type:{1},insert_time:{2},",
                order.valid_period_count, order.condition_type, order.insert_time)+
              string.Format("end_time:{0},modify_time:{1},trigger_time:{2},trigger_tips:{3},expire_date:{4},",
                order.end_time, order.modify_time, order.trigger_time, order.trigger_tips, order.expire_date )+
              string.Format("direction:{0},order_price_type:{1}",
                order.direction, order.order_price_type));                
        }


        #region 自定义方法

        /// <summary>
        /// 等待订单响应
        /// </summary>
        private async Task<ResultInfo> WaitResponse(int requestID)
        {
            // Polls instead of waiting on a signal: the lambda sleeps 80 ms and then checks the
            // dictionary, up to 100 times. A reply is therefore noticed up to 80 ms late, the wait
            // ends after about 8 seconds, and a thread-pool thread is occupied the whole time.
            return await Task.Run(() =>
            {
                //8秒超时
                for (var i = 0; i < 100; i++)
                {
                    Thread.Sleep(80);
                    lock (objLock)
                    {
                        // A reply posted before the wait began is still found, because it stays in
                        // the dictionary until taken. Removing it means each reply is consumed
                        // only once.
                        if (_messageDict.ContainsKey(requestID))
                        {
                            var res = _messageDict[requestID];
                            _messageDict.Remove(requestID);
                            return res;
                        }
                    }
                }

                LogMsg(string.Format("请求条件单超时，请求ID:{0}", requestID));

                return new ResultInfo((int)CondiError.ERROR_TIMEOUT, "请求条件单超时");
            });

        }

        /// <summary>
        /// 增加条件单结果
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool StepAdd(int id, object value)
        {
            // Null values are dropped and reported by returning false. Otherwise the value is
            // appended to the list for id, and the list is created on first use.
            if (value == null)
            {
                return false;
            }
            lock (partLocker)
            {
                if (this.stepResponseDict.ContainsKey(id))
                {
                    this.stepResponseDict[id].Add(value);
                }
                else
                {
                    var tempList = new List<object>();
                    tempList.Add(value);
                    this.stepResponseDict.Add(id, tempList);
                }
            }
            return true;
        }

        /// <summary>
        /// 完成条件单处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <param name="errorNo"></param>
        /// <param name="errorMsg"></param>
        public void ComplateStepAdd<T>(int id, int errorNo, string errorMsg)
            where T : class
        {
            // The list is taken out and removed under partLocker, then posted through AddRsp
            // outside that lock, so partLocker and objLock are never held together here.
            List<Object> valList = null;
            lock (partLocker)
            {
                if (this.stepResponseDict.ContainsKey(id))
                {
                    valList = this.stepResponseDict[id];
                    this.stepResponseDict.Remove(id);
                }
            }

            List<T> rspDic = null;
            if (valList != null)
            {
                // Each item is cast with "as", so an item that is not a T becomes a null entry
                // rather than throwing.
                rspDic = valList.Select(s => s as T).ToList();
            }
            AddRsp(id, errorNo, errorMsg, rspDic);
        }

        /// <summary>
        /// 添加请求结果
        /// </summary>
        private void AddRsp(int requestId, int errorNo, string errorMsg, object value = null)
        {
            lock (objLock)
            {
                var rspMsg = new ResultInfo(errorNo, errorMsg)
                {
                    Data = value
                };

                // A second reply for the same id replaces the first, so for reqLoginID the latest
                // login outcome is the one kept.
                if (!_messageDict.ContainsKey(requestId))
                {
                    _messageDict.Add(requestId, rspMsg);
                }
                else
                {
                    _messageDict[requestId] = rspMsg;
                }
            }
        }
        #endregion

        #region 析构函数 Dispose

        /// <summary>
        /// The finalizer path releases native resources only and leaves the dictionaries alone.
        /// </summary>
        ~RequestNewCondition()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The first check skips the lock on repeated calls, and the second check inside the
            // lock makes sure only one caller performs the release.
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
                // The whole native API is released only when this object created it in Init.
                // Otherwise only the reply callback it subscribed is dropped, and the shared
                // instance keeps running.
                if (_isNeedDispose)
                {
                    ConditionDllImport.Release();
                }
                else
                {
                    ConditionDllImport.ReleaseCallBack((UInt32)RspMethodType.CALL_API_RSP);
                }
            }

            // The managed dictionaries are cleared only on an explicit Dispose, not from the
            // finalizer.
            if (disposing)
            {
                lock (partLocker)
                {
                    if (this.stepResponseDict.Count > 0)
                        this.stepResponseDict.Clear();
                    if (this._messageDict.Count > 0)
                        this._messageDict.Clear();
                }
            }

        }
        #endregion
        /// <summary>
        /// Output from this helper is only written for inner users; messages meant for the user go
        /// through NotifyCommands separately.
        /// </summary>
        private void LogMsg(string msg)
        {
            if (Util.InnerUser.IsInner())
            {
                Logger.LogInfo(msg);
            }
        }
    }
}
