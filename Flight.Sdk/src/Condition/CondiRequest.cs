/*
 * Keeps one ICondiRequest per BrokerAccount in a static registry that Init fills and Dispose
 * empties, and routes every condition-order and reposition-order operation through it. Each
 * operation looks up the account's request and returns a -101 result if none is registered. It
 * then stamps the login identity from that request onto the outgoing data and counts and times the
 * call through APMTradeBusiness. CommonCallSerivce makes the call, raising Requested and Responsed
 * around it and turning exceptions into an error result. On success the parent-order links are
 * updated in MultiCondiOrderManager, and events from each registered request are re-raised as
 * static events.
 */
using Flight.API;
using Flight.Base;
using Flight.Sdk.CapturePackage;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// All fields and events are static, so every instance shares one registry, and calling Dispose
    /// on any instance tears down every registered account.
    /// </summary>
    public class CondiRequest : IDisposable
    {
        /// <summary>
        /// Read only by CreateAsync; when set to anything other than SDK, a created order is
        /// returned without being bound to its parent order.
        /// </summary>
        public static CondiRequestType CondiRequestType { get; set; } = CondiRequestType.SDK;

        /// <summary>
        /// An account is a key here only between a successful Init and its Dispose. Every operation
        /// checks this dictionary first and refuses to run for an account that is missing.
        /// </summary>
        private static ConcurrentDictionary<BrokerAccount, ICondiRequest> _condiRequests = new ConcurrentDictionary<BrokerAccount, ICondiRequest>();
        private static readonly string _publicKeyFile = "rsa_public_key.pem";

        /// <summary>
        /// Mirrors the keys of _condiRequests. Init adds to it only on success and Dispose removes
        /// from it, but it is a plain List exposed with a public setter.
        /// </summary>
        public static List<BrokerAccount> InitedAccounts { get; set; } = new List<BrokerAccount>();
        /// <summary>
        /// These internal events relay the matching events of each registered request, with the
        /// account attached.
        /// </summary>
        internal static event Action<BrokerAccount, CondiRespOrder> ConditionOrderChanged;
        internal static event Action<BrokerAccount, RepositionRspInfo> RePostionOrderChanged;
        internal static event Action<BrokerAccount, string, double> TriggerPriceChanged;

        /// <summary>
        /// Relayed from the request's own event of the same name through
        /// CondiRequest_OrderRelativeConditionCreated.
        /// </summary>
        public static event Action<BrokerAccount, CondiQryNestOrdersResult> OrderRelativeConditionCreated;
        /// <summary>
        /// Raised on the thread pool after each Init that reaches the server, with true when the
        /// init returned an empty string; early returns in Init do not raise it.
        /// </summary>
        public static event Action<BrokerAccount, bool> Inited;
        /// <summary>
        /// Requested and Responsed are raised by CommonCallSerivce, and both carry the same ID so a
        /// listener can pair each request with its response.
        /// </summary>
        public static event Action<RequestArg> Requested;
        public static event Action<ResponseArg> Responsed;

        /// <summary>
        /// For each account, the distinct error messages already printed by QueryAsync or
        /// QueryRepositionOrderAsync. The two methods share one list, so a message printed by one
        /// is not printed again by either until Dispose removes the account.
        /// </summary>
        private static Dictionary<BrokerAccount, List<string>> _errorMsgList = new Dictionary<BrokerAccount, List<string>>();

        /// <summary>
        /// 条件单SDK初始化
        /// </summary>
        /// <param name="loginInfo">登录信息</param>
        /// <param name="addressList">web地址</param>
        /// <param name="account">账号数据</param>
        /// <returns></returns>
        public static async Task<string> Init(CondiLoginReq loginInfo, List<string> addressList, BrokerAccount account)
        {
            // An account that is already registered gets an empty string, the success value,
            // without a new server init and without an Inited event.
            if (_condiRequests.ContainsKey(account))
            {
                return string.Empty;
            }
            // The address list is checked only when is_need_init is set; otherwise a null or empty
            // list is passed through to RequestSdkCondition.
            if (loginInfo.is_need_init)
            {
                if (addressList == null || addressList.Count == 0)
                {
                    return "条件单地址为空";
                }
            }
            // Handlers are attached before Init is awaited, so any events the request raises
            // during init already reach the static relays.
            var request = new RequestSdkCondition(addressList);
            request.RePostionOrderChanged += Request_RePostionOrderChanged;
            request.ConditionOrderChanged += CondiRequest_ConditionChanged;
            request.TriggerPriceChanged += CondiRequest_TriggerPriceChanged;
            request.OrderRelativeConditionCreated += CondiRequest_OrderRelativeConditionCreated;
            // LoginInfo has to be set before Init because every later operation reads client_id,
            // qsid and wtid from it.
            request.LoginInfo = loginInfo;
            // The count is recorded before the timed call, so a failed init is still counted and
            // timed, and then also recorded as failed with code -1.
            APMTradeBusiness.AddCount(account, BusinessType.InitCondition);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await request.Init();
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.InitCondition);
            // Init reports success as null or empty text; any other text is an error message and
            // is returned unchanged to the caller.
            if (string.IsNullOrEmpty(rsp))
            {
                // Registering the request is what lets every other operation in this class run for
                // the account.
                _condiRequests.TryAdd(account, request);
                InitedAccounts.Add(account);
            }
            else
            {
                APMTradeBusiness.AddFailed(account, BusinessType.InitCondition, -1, rsp);
                // The failed request is detached from the static handlers and disposed, so it is
                // never registered.
                Release(request);
            }

            // Not awaited: Init returns without waiting for Inited subscribers, and an exception
            // thrown by a subscriber does not reach the caller.
            Task.Run(() =>
            {
                Inited?.Invoke(account, string.IsNullOrEmpty(rsp));
            });

            return rsp;
        }

        /// <summary>
        /// Passes the request's reposition-order change straight on to the static
        /// RePostionOrderChanged event.
        /// </summary>
        private static void Request_RePostionOrderChanged(BrokerAccount account, RepositionRspInfo repositionRspInfo)
        {
            RePostionOrderChanged?.Invoke(account, repositionRspInfo);
        }

        /// <summary>
        /// 创建条件单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="req">创建条件单请求数据</param>
        /// <param name="parentOrder">父订单数据，用于信号源类型的条件单</param>
        /// <returns></returns>
        public static async Task<ResultInfo> CreateAsync(BrokerAccount account, CondiCreateReq req, ParentOrder parentOrder)
        {
            // Every public operation starts with this lookup; an unknown account gets -101 with a
            // message asking the user to log in again.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<string>(-101, "条件单未初始化或已退出，请重新登录");
            }
            // Contracts that Code_F identifies as serial options or MaFutures are refused with -1
            // unless ConditionHelper reports support for this account. The check runs before
            // anything is stamped or counted.
            Code_F code = new Code_F(req.instrument_id);
            if (code.IsSerial() && !ConditionHelper.SupportSerialOption(account))
            {
                return new ResultInfo<string>(-1, "该合约暂不支持创建");
            }
            if (code.IsMaFutures() && !ConditionHelper.SupportMaFutures(account))
            {
                return new ResultInfo<string>(-1, "该合约暂不支持创建");
            }

            // The caller's req object is changed in place. The action, investor and login fields
            // all come from the LoginInfo captured at Init.
            req.action = "new";
            req.investor_id = request.LoginInfo.client_id;
            req.login_data = request.LoginInfo;
            req.qsid = request.LoginInfo.qsid;
            req.wtid = request.LoginInfo.wtid;
            // With no parent order, ParentOrderID is set to null.
            req.ParentOrderID = parentOrder?.ParentOrderID;
            // The parent is registered before the server call, and BindOrder below links the new
            // order_no to it once the call succeeds.
            MultiCondiOrderManager.AddParentOrder(parentOrder);

            APMTradeBusiness.AddCount(account, BusinessType.Create);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            // Exceptions from the request are caught inside CommonCallSerivce and come back as
            // ErrorNo -1, so this await returns an error result instead of throwing.
            var rsp = await CommonCallSerivce<ResultInfo<CondiRespOrder>, CondiCreateReq>(BusinessType.Create, request.CreateAsync, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Create);
            if (rsp.IsError)
            {
                APMTradeBusiness.AddFailed(account, BusinessType.Create, rsp.ErrorNo, rsp.ErrorMsg);
            }
            // Outside SDK mode the result is returned here, and the parent binding below is
            // skipped.
            if (CondiRequestType != CondiRequestType.SDK)
            {
                return rsp;
            }
            // Binding needs all three: a parent order, ErrorNo 0 and a non-null Data carrying the
            // new order number.
            if (parentOrder != null && rsp.ErrorNo == 0 && rsp.Data != null)
            {
                MultiCondiOrderManager.BindOrder(parentOrder.ParentOrderID, account, rsp.Data?.order_no, rsp.Data);
            }
            return rsp;
        }



        /// <summary>
        /// 创建嵌套条件单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="listReq">创建条件单请求数据集</param>
        /// <param name="parentOrder">父订单数据，用于信号源类型的条件单</param>
        /// <returns></returns>
        public static async Task<ResultInfo<string>> CreateNestAsync(BrokerAccount account, List<CondiCreateReq> listReq, ParentOrder parentOrder)
        {
            // A nested order is sent as one list. All items get the same identity and parent ID,
            // and they go out in a single call.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<string>(-101, "条件单未初始化或已退出，请重新登录");
            }

            // Stamping and contract checks share one loop. An unsupported contract at, say, the
            // third item returns -1 after the first two were already stamped, and nothing is sent.
            foreach (var req in listReq)
            {
                req.action = "new";
                req.investor_id = request.LoginInfo.client_id;
                req.login_data = request.LoginInfo;
                req.qsid = request.LoginInfo.qsid;
                req.wtid = request.LoginInfo.wtid;
                req.ParentOrderID = parentOrder?.ParentOrderID;
                var code = new Code_F(req.instrument_id);
                if (code.IsSerial() && !ConditionHelper.SupportSerialOption(account))
                {
                    return new ResultInfo<string>(-1, "该合约暂不支持创建");
                }
                if (code.IsMaFutures() && !ConditionHelper.SupportMaFutures(account))
                {
                    return new ResultInfo<string>(-1, "该合约暂不支持创建");
                }
            }

            // Registered only after every item has passed the contract check.
            MultiCondiOrderManager.AddParentOrder(parentOrder);

            APMTradeBusiness.AddCount(account, BusinessType.CreateNest);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            // Unlike CreateAsync, the result's Data is a string, and no parent binding is done
            // after a nested create.
            var rsp = await CommonCallSerivce<ResultInfo<string>, List<CondiCreateReq>>(BusinessType.CreateNest, request.CreateNestAsync, listReq).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.CreateNest);
            if (rsp.IsError)
            {
                APMTradeBusiness.AddFailed(account, BusinessType.CreateNest, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 查询条件单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="req">查询条件单请求数据</param>
        /// <returns></returns>
        public static async Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(BrokerAccount account, CondiQueryReq req)
        {
            // Query results come back as a list of orders in Data; on error Data is left as
            // constructed by the request or CommonCallSerivce.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<List<CondiRespOrder>>(-101, "条件单未初始化或已退出，请重新登录");
            }

            // The query carries login_data as well as the identity fields, like the create paths.
            req.action = "query";
            req.investor_id = request.LoginInfo.client_id;
            req.login_data = request.LoginInfo;
            req.qsid = request.LoginInfo.qsid;
            req.wtid = request.LoginInfo.wtid;
            APMTradeBusiness.AddCount(account, BusinessType.Query);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo<List<CondiRespOrder>>, CondiQueryReq>(BusinessType.Query, request.QueryAsync, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Query);
            // Repeated errors are printed once. For example, the first "X" for account A creates
            // the list ["X"] and prints it; a second "X" finds it and returns without printing; a
            // later "Y" is appended and printed. The caller gets the same rsp in every case.
            if (rsp.IsError)
            {
                APMTradeBusiness.AddFailed(account, BusinessType.Query, rsp.ErrorNo, rsp.ErrorMsg);
                if (_errorMsgList.TryGetValue(account,out List<string> values))
                {
                    if(values.Contains(rsp.ErrorMsg))
                    {
                        return rsp;
                    }
                    _errorMsgList[account].Add(rsp.ErrorMsg);
                }
                else
                {
                    _errorMsgList.Add(account,new List<string> { rsp.ErrorMsg});
                }
                NotifyCommands.Instance.InvokePrintLogMessage($"查询条件单出错：{rsp.ErrorMsg}", account);
            }
            return rsp;
        }


        /// <summary>
        /// 撤销条件单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="orderNo">订单编号</param>
        /// <param name="parentOrder">父订单数据，用于信号源类型的条件单</param>
        /// <returns></returns>
        public static async Task<ResultInfo> CancelAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null)
        {
            // Cancel, Delete, Pause and Start build a fresh CondiSetStatusReq that carries only
            // the action, the identity fields and the order number, without login_data.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo(-101, "条件单未初始化或已退出，请重新登录");
            }
            var reqOrder = new CondiSetStatusReq
            {
                action = "cancel",
                investor_id = request.LoginInfo.client_id,
                qsid = request.LoginInfo.qsid,
                wtid = request.LoginInfo.wtid,
                order_no = orderNo
            };
            APMTradeBusiness.AddCount(account, BusinessType.Cancel);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo<CondiRespOrder>, CondiSetStatusReq>(BusinessType.Cancel, request.CancelAsync, reqOrder).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Cancel);
            // Success here needs ErrorNo 0 and a non-null Data. An ErrorNo of 0 with null Data
            // falls to the else branch and is recorded as a failure.
            if (rsp.ErrorNo == 0 && rsp.Data != null)
            {
                // UpdateOrder gets the parentOrder argument as passed, which may be null for
                // orders without a parent.
                MultiCondiOrderManager.UpdateOrder(parentOrder, account, rsp.Data);
            }
            else
            {
                APMTradeBusiness.AddFailed(account, BusinessType.Cancel, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 删除条件单（已完成、已失效、已撤单）
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="orderNo">订单编号</param>
        /// <param name="parentOrder">父订单数据，用于信号源类型的条件单</param>
        /// <returns></returns>
        public static async Task<ResultInfo> DeleteAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null)
        {
            // The delete result is an untyped ResultInfo, so success is judged by ErrorNo alone.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo(-101, "条件单未初始化或已退出，请重新登录");
            }
            var reqOrder = new CondiSetStatusReq
            {
                action = "delete",
                investor_id = request.LoginInfo.client_id,
                qsid = request.LoginInfo.qsid,
                wtid = request.LoginInfo.wtid,
                order_no = orderNo
            };
            APMTradeBusiness.AddCount(account, BusinessType.Delete);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo, CondiSetStatusReq>(BusinessType.Delete, request.DeleteAsync, reqOrder).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Delete);
            if (rsp.ErrorNo == 0)
            {
                // The order is removed from MultiCondiOrderManager by the orderNo argument, since
                // the response carries no order data.
                MultiCondiOrderManager.DeleteOrder(parentOrder, account, orderNo);
            }
            else
            {
                APMTradeBusiness.AddFailed(account, BusinessType.Delete, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 修改条件单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="req">修改条件单请求数据</param>
        /// <param name="parentOrder">父订单数据，用于信号源类型的条件单</param>
        /// <returns></returns>
        public static async Task<ResultInfo> ModifyAsync(BrokerAccount account, CondiModifyReq req, ParentOrder parentOrder = null)
        {
            // Modify uses the same contract checks as create, but with a different refusal
            // message.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo(-101, "条件单未初始化或已退出，请重新登录");
            }
            Code_F code = new Code_F(req.instrument_id);
            if (code.IsSerial() && !ConditionHelper.SupportSerialOption(account))
            {
                return new ResultInfo<string>(-1, "该合约暂不支持修改");
            }
            if (code.IsMaFutures() && !ConditionHelper.SupportMaFutures(account))
            {
                return new ResultInfo<string>(-1, "该合约暂不支持修改");
            }
            // Unlike create, only action and the three identity fields are stamped; login_data and
            // ParentOrderID are left as the caller set them.
            req.action = "modify";
            req.investor_id = request.LoginInfo.client_id;
            req.qsid = request.LoginInfo.qsid;
            req.wtid = request.LoginInfo.wtid;
            APMTradeBusiness.AddCount(account, BusinessType.Modify);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo<CondiRespOrder>, CondiModifyReq>(BusinessType.Modify, request.ModifyAsync, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Modify);
            if (rsp.ErrorNo == 0 && rsp.Data != null)
            {
                MultiCondiOrderManager.UpdateOrder(parentOrder, account, rsp.Data);
            }
            else
            {
                APMTradeBusiness.AddFailed(account, BusinessType.Modify, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 修改条件嵌套单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="listReq">请求数据体</param>
        /// <param name="orderNo">订单编号</param>
        /// <param name="preOrderNo">前一个修改前的单号，删除旧单号的条件下需要的条件</param>
        /// <param name="parentOrder">父订单数据，用于信号源类型的条件单</param>
        /// <returns></returns>
        public static async Task<ResultInfo> ModifyNestAsync(BrokerAccount account, List<CondiCreateReq> listReq, string orderNo, string preOrderNo, ParentOrder parentOrder = null)
        {
            // A nested modify sends CondiCreateReq items with action "modify", together with the
            // current and previous order numbers.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo(-101, "条件单未初始化或已退出，请重新登录");
            }

            // As in CreateNestAsync, a refusal partway through the list leaves earlier items
            // already stamped, and nothing is sent.
            foreach (var req in listReq)
            {
                req.action = "modify";
                req.investor_id = request.LoginInfo.client_id;
                req.login_data = request.LoginInfo;
                req.qsid = request.LoginInfo.qsid;
                req.wtid = request.LoginInfo.wtid;
                req.ParentOrderID = parentOrder?.ParentOrderID;
                Code_F code = new Code_F(req.instrument_id);
                if (code.IsSerial() && !ConditionHelper.SupportSerialOption(account))
                {
                    return new ResultInfo<string>(-1, "该合约暂不支持修改");
                }
                if (code.IsMaFutures() && !ConditionHelper.SupportMaFutures(account))
                {
                    return new ResultInfo<string>(-1, "该合约暂不支持修改");
                }
            }

            MultiCondiOrderManager.AddParentOrder(parentOrder);

            APMTradeBusiness.AddCount(account, BusinessType.ModifyNest);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            // The three-argument CommonCallSerivce overload is used here, and all three values
            // appear in the Requested event's Args.
            var rsp = await CommonCallSerivce<ResultInfo<string>, List<CondiCreateReq>, string, string>(BusinessType.ModifyNest, request.ModifyNestAsync, listReq, orderNo, preOrderNo).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.ModifyNest);
            // Data is the order number returned as a string. It is bound to the parent with no
            // order object, and this runs independently of the failure recording below.
            if (parentOrder != null && rsp.ErrorNo == 0 && rsp.Data != null)
            {
                MultiCondiOrderManager.BindOrder(parentOrder.ParentOrderID, account, rsp.Data, null);
            }
            if (rsp.IsError)
            {
                APMTradeBusiness.AddFailed(account, BusinessType.ModifyNest, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 暂停条件单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="orderNo">订单编号</param>
        /// <param name="parentOrder">父订单数据，用于信号源类型的条件单</param>
        /// <returns></returns>
        public static async Task<ResultInfo> PauseAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null)
        {
            // Pause and Start differ only in the action string ("pause" or "activate") and the
            // BusinessType used for metrics.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<List<CondiRespOrder>>(-101, "条件单未初始化或已退出，请重新登录");
            }
            var reqOrder = new CondiSetStatusReq
            {
                action = "pause",
                investor_id = request.LoginInfo.client_id,
                qsid = request.LoginInfo.qsid,
                wtid = request.LoginInfo.wtid,
                order_no = orderNo
            };
            APMTradeBusiness.AddCount(account, BusinessType.Pause);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo<CondiRespOrder>, CondiSetStatusReq>(BusinessType.Pause, request.PauseAsync, reqOrder).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Pause);
            if (rsp.ErrorNo == 0 && rsp.Data != null)
            {
                MultiCondiOrderManager.UpdateOrder(parentOrder, account, rsp.Data);
            }
            else
            {
                APMTradeBusiness.AddFailed(account, BusinessType.Pause, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 启动条件单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="orderNo">订单编号</param>
        /// <param name="parentOrder">父订单数据，用于信号源类型的条件单</param>
        /// <returns></returns>
        public static async Task<ResultInfo> StartAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null)
        {
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<List<CondiRespOrder>>(-101, "条件单未初始化或已退出，请重新登录");
            }
            // Start sends the action "activate"; the response handling is the same as in
            // PauseAsync.
            var reqOrder = new CondiSetStatusReq
            {
                action = "activate",
                investor_id = request.LoginInfo.client_id,
                qsid = request.LoginInfo.qsid,
                wtid = request.LoginInfo.wtid,
                order_no = orderNo
            };
            APMTradeBusiness.AddCount(account, BusinessType.Start);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo<CondiRespOrder>, CondiSetStatusReq>(BusinessType.Start, request.StartAsync, reqOrder).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Start);
            if (rsp.ErrorNo == 0 && rsp.Data != null)
            {
                MultiCondiOrderManager.UpdateOrder(parentOrder, account, rsp.Data);
            }
            else
            {
                APMTradeBusiness.AddFailed(account, BusinessType.Start, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 创建移仓单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="req">移仓单创建请求数据</param>
        /// <returns></returns>
        public static async Task<ResultInfo<RepositionRspInfo>> CreateRepositionAsync(BrokerAccount account, RepositionOrderCreateReq req)
        {
            // Reposition orders get only investor_id stamped; no action, qsid, wtid or login_data
            // is set here.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<RepositionRspInfo>(-101, "条件单未初始化或已退出，请重新登录");
            }
            req.investor_id = request.LoginInfo.client_id;
            APMTradeBusiness.AddCount(account, BusinessType.CreateRepositionOrder);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo<RepositionRspInfo>, RepositionOrderCreateReq>(BusinessType.CreateRepositionOrder, request.CreateRepositionOrderAsync, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.CreateRepositionOrder);
            if (rsp.IsError)
            {
                APMTradeBusiness.AddFailed(account, BusinessType.CreateRepositionOrder, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 移仓单撤销
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="req">移仓单撤销请求数据</param>
        /// <returns></returns>
        public static async Task<ResultInfo> CancelRepositionAsync(BrokerAccount account, CancelRepositionOrderReq req)
        {
            // The cancel request is forwarded exactly as the caller built it, with no fields
            // stamped.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<string>(-101, "条件单未初始化或已退出，请重新登录");
            }
            APMTradeBusiness.AddCount(account, BusinessType.Cancel);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo<CancelRepositionOrderRsp>, CancelRepositionOrderReq>(BusinessType.CancelRepositionOrder, request.CancelRepositionOrderAsync, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Cancel);
            if (rsp.IsError)
            {
                APMTradeBusiness.AddFailed(account, BusinessType.CancelRepositionOrder, rsp.ErrorNo, rsp.ErrorMsg);
            }
            return rsp;
        }


        /// <summary>
        /// 查询移仓单
        /// </summary>
        /// <param name="account">账号数据</param>
        /// <param name="req">移仓单查询请求数据</param>
        /// <returns></returns>
        public static async Task<ResultInfo<List<RepositionRspInfo>>> QueryRepositionOrderAsync(BrokerAccount account, QueryRepositionOrderReq req)
        {
            // The same once-per-message logging as QueryAsync, sharing the same per-account list
            // but with its own log prefix.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<List<RepositionRspInfo>>(-101, "移仓单未初始化或已退出，请重新登录");
            }
            APMTradeBusiness.AddCount(account, BusinessType.QueryRepositionOrder);
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var rsp = await CommonCallSerivce<ResultInfo<List<RepositionRspInfo>>, QueryRepositionOrderReq>(BusinessType.QueryRepositionOrder, request.QueryRepositionOrderAsync, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.QueryRepositionOrder);
            if (rsp.IsError)
            {
                APMTradeBusiness.AddFailed(account, BusinessType.QueryRepositionOrder, rsp.ErrorNo, rsp.ErrorMsg);
                if (_errorMsgList.TryGetValue(account, out List<string> values))
                {
                    if (values.Contains(rsp.ErrorMsg))
                    {
                        return rsp;
                    }
                    _errorMsgList[account].Add(rsp.ErrorMsg);
                }
                else
                {
                    _errorMsgList.Add(account, new List<string> { rsp.ErrorMsg });
                }
                NotifyCommands.Instance.InvokePrintLogMessage($"查询移仓单出错：{rsp.ErrorMsg}", account);
            }
            return rsp;
        }


        /// <summary>
        /// 查询嵌套订单关联
        /// </summary>
        /// <param name="account"></param>
        /// <param name="req"></param>
        /// <returns></returns>
        public static async Task<ResultInfo<List<CondiQryNestOrdersResult>>> QueryNestRelativeOrdersAsync(BrokerAccount account, CondiNestOrdersQueryReq req)
        {
            // A thin pass-through with no field stamping and no APMTradeBusiness counting or
            // timing.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo<List<CondiQryNestOrdersResult>>(-101, "条件单未初始化或已退出，请重新登录");
            }
            return await CommonCallSerivce<ResultInfo<List<CondiQryNestOrdersResult>>, CondiNestOrdersQueryReq>(BusinessType.QueryNestOrders, request.QueryNestRelativeOrderAsync, req).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the previous order number, the replacement nested items and an order-cancel
        /// request in one call. The items get identity and parent ID but no action, and no metrics
        /// or MultiCondiOrderManager updates are made.
        /// </summary>
        public static async Task<ResultInfo> NestRelativeOrderAlterPriceAsync(BrokerAccount account, string preOrderNo, List<CondiCreateReq> listReq, OrderCancelReq orderCancelReq, ParentOrder parentOrder = null)
        {
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return new ResultInfo(-101, "条件单未初始化或已退出，请重新登录");
            }
            foreach (var req in listReq)
            {
                req.investor_id = request.LoginInfo.client_id;
                req.login_data = request.LoginInfo;
                req.qsid = request.LoginInfo.qsid;
                req.wtid = request.LoginInfo.wtid;
                req.ParentOrderID = parentOrder?.ParentOrderID;
            }

            // The argument order passed to the three-argument overload is preOrderNo, listReq,
            // orderCancelReq, which is also the order in the Requested event's Args.
            return await CommonCallSerivce<ResultInfo<string>, string, List<CondiCreateReq>, OrderCancelReq>(BusinessType.NestOrderAlterPrice, request.NestOrderAlterPriceAsync, preOrderNo, listReq, orderCancelReq).ConfigureAwait(false);
        }

        /// <summary>
        /// Binds the order to its parent in two cases: when the trigger failed, or when it is still
        /// INIT but carries at least one nested condition. It then always relays the change.
        /// </summary>
        private static void CondiRequest_ConditionChanged(BrokerAccount account, CondiRespOrder respOrder)
        {
            if (respOrder.condition_status == EnumConditionOrderStatus.CONDITION_TRIGGERING_FAILED
                || (respOrder.condition_status == EnumConditionOrderStatus.INIT && respOrder.NestConditionInfos != null && respOrder.NestConditionInfos.Count > 0))//条件触发失败的时候状态不会变 单独处理
            {
                MultiCondiOrderManager.BindOrder(respOrder.ParentOrderID, account, respOrder.order_no, respOrder);
            }
            ConditionOrderChanged?.Invoke(account, respOrder);
        }

        private static void CondiRequest_TriggerPriceChanged(BrokerAccount account, string orderNo, double triggerPrice)
        {
            TriggerPriceChanged?.Invoke(account, orderNo, triggerPrice);
        }

        private static void CondiRequest_OrderRelativeConditionCreated(BrokerAccount account, CondiQryNestOrdersResult nestResult)
        {
            OrderRelativeConditionCreated?.Invoke(account, nestResult);
        }

        /// <summary>
        /// Matches on the decimal text of the code, so any number whose digits end in one of the
        /// two suffixes qualifies. For example, 5102, 15102 and -5102 return true, while 51020
        /// returns false.
        /// </summary>
        public static bool CanSkipError(int errorNo)
        {
            string errorNoStr = errorNo.ToString();
            if (errorNoStr.EndsWith("32003") || errorNoStr.EndsWith("5102"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 销毁条件单SDK和数据
        /// </summary>
        /// <param name="account">账号数据</param>
        public static void Dispose(BrokerAccount account)
        {
            // Unknown accounts are ignored, so calling Dispose twice for one account is harmless.
            if (!_condiRequests.TryGetValue(account, out ICondiRequest request))
            {
                return;
            }
            // The account is removed from the registry first, so new operations for it fail with
            // -101 while the request is being released.
            _condiRequests.TryRemove(account, out ICondiRequest _);
            InitedAccounts.Remove(account);
            // Clearing the printed-error list means query errors already seen are printed again
            // after the next Init.
            _errorMsgList.Remove(account);
            Release(request);
        }

        /// <summary>
        /// Detaches the static relays from the request and then disposes it. Used both for a failed
        /// Init and for Dispose.
        /// </summary>
        private static void Release(ICondiRequest request)
        {
            request.ConditionOrderChanged -= CondiRequest_ConditionChanged;
            request.TriggerPriceChanged -= CondiRequest_TriggerPriceChanged;
            request.OrderRelativeConditionCreated -= CondiRequest_OrderRelativeConditionCreated;
            request.Dispose();
            request = null;
        }


        /// <summary>
        /// 销毁条件单SDK和数据
        /// </summary>
        public void Dispose()
        {
            // Enumerating a ConcurrentDictionary while Dispose(account) removes its entries does
            // not throw, so every account present at the start is released.
            foreach (var pair in _condiRequests)
            {
                Dispose(pair.Key);
            }
        }


        /// <summary>
        /// The order is fixed: Requested is raised and awaited, then the request call runs, then
        /// Responsed is raised and awaited. Because each handler runs inside the try, an exception
        /// from a handler or from the call ends up as a new TResult with ErrorNo -1 and the
        /// exception message. This is why TResult needs a parameterless constructor.
        /// </summary>
        private static async Task<TResult> CommonCallSerivce<TResult, TArg>(BusinessType type, Func<TArg, Task<TResult>> callFunc, TArg tArg) where TResult : ResultInfo, new()
        {
            try
            {
                // Each call gets one ID from CapturePackageManager, shared by its Requested and
                // Responsed events.
                var id = CapturePackageManager.GetUniqueId();
                await Task.Run(() =>
                {
                    Requested?.Invoke(new RequestArg() { ID = id, Type = type, Args = new List<object>() { tArg } });
                });
                // If the call throws, Responsed is not raised, so a Requested ID can go without a
                // matching response.
                var result = await callFunc(tArg).ConfigureAwait(false);
                await Task.Run(() =>
                {
                    Responsed?.Invoke(new ResponseArg() { ID = id, Result = result });
                });
                return result;
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "CondiRequest.CommonCallSerivce", $"{e}");
                return new TResult { ErrorNo = -1, ErrorMsg = e.Message };
            }
        }




        /// <summary>
        /// Same sequence as the single-argument overload, for request methods that take three
        /// arguments. All three are listed in Args in call order.
        /// </summary>
        private static async Task<TResult> CommonCallSerivce<TResult, TArg1, TArg2, TArg3>(BusinessType type, Func<TArg1, TArg2, TArg3, Task<TResult>> callFunc, TArg1 tArg1, TArg2 tArg2, TArg3 tArg3) where TResult : ResultInfo, new()
        {
            try
            {
                var id = CapturePackageManager.GetUniqueId();
                await Task.Run(() =>
                {
                    Requested?.Invoke(new RequestArg() { ID = id, Type = type, Args = new List<object>() { tArg1, tArg2, tArg3 } });
                });
                var result = await callFunc(tArg1, tArg2, tArg3).ConfigureAwait(false);
                await Task.Run(() =>
                {
                    Responsed?.Invoke(new ResponseArg() { ID = id, Result = result });
                });
                return result;
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "CondiRequest.CommonCallSerivce", $"{e}");
                return new TResult { ErrorNo = -1, ErrorMsg = e.Message };
            }

        }

    }
}
