/*
 * Manages one conditional-order connection per broker account and passes every order operation
 * through it with timing and failure metrics. Init builds a RequestSdkCondition from the address
 * list, subscribes to its events and stores it in _condiRequests only when its Init returns an
 * empty string. Every later operation looks up the connection with the dictionary indexer, so
 * calling one before a successful Init throws KeyNotFoundException from the public method itself.
 * Most operations run through a CommonCallSerivce overload, which raises Requested and Responsed
 * under one shared capture ID and turns any exception into a logged default result. Connection
 * events are re-raised on this class's own events, and Dispose removes an account and releases its
 * connection.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk.CapturePackage;
using Flight.TradeCenter;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Util;
using Product.Base;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Flight.API;
using System.Diagnostics;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// 条件单连接
    /// </summary>
    class CondiRequest : IConditionRequestService
    {
        /// <summary>
        /// Holds one live connection per account; a key is added only after a successful Init and
        /// removed only by Dispose. Every operation method reads this with the indexer rather than
        /// TryGetValue.
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, ICondiRequest> _condiRequests = new ConcurrentDictionary<BrokerAccount, ICondiRequest>();
        /// <summary>
        /// 已初始化的账户
        /// </summary>
        private List<BrokerAccount> InitedAccounts { get; set; } = new List<BrokerAccount>();

        /// <summary>
        /// Keyed by account and cleared together with the other per-account state in
        /// Dispose(BrokerAccount).
        /// </summary>
        private Dictionary<BrokerAccount, List<string>> _errorMsgList = new Dictionary<BrokerAccount, List<string>>();

        /// <summary>
        /// Re-raised from the connection's own event by CondiRequest_ConditionChanged, after any
        /// binding step in that handler has run.
        /// </summary>
        public event Action<BrokerAccount, CondiRespOrder> ConditionOrderChanged;
        /// <summary>
        /// 改单委托返回
        /// </summary>
        public event Action<BrokerAccount, RepositionRspInfo> RePostionOrderChanged;
        public event Action<BrokerAccount, string, double> TriggerPriceChanged;
        public event Action<BrokerAccount, CondiQryNestOrdersResult> OrderRelativeConditionCreated;

        /// <summary>
        /// Raised on a thread-pool task at the end of Init, after both a successful and a failed
        /// login.
        /// </summary>
        public event Action<BrokerAccount, bool> Inited;
        /// <summary>
        /// Requested and Responsed are raised by CommonCallSerivce and carry the same ID for one
        /// call, which lets a listener pair each outgoing request with its response.
        /// </summary>
        public event Action<RequestArg> Requested;
        public event Action<ResponseArg> Responsed;

        /// <summary>
        /// 登录条件单连接
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="addressList"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<string> Init(CondiLoginReq loginInfo, List<string> addressList, BrokerAccount account)
        {
            // A second Init for an account that is already connected returns the same empty string
            // as a new success. The existing connection is kept and its LoginInfo is not replaced.
            if (_condiRequests.ContainsKey(account))
            {
                return string.Empty;
            }

            // The address list is checked only when is_need_init is set; otherwise a null or empty
            // list is passed straight to RequestSdkCondition.
            if (loginInfo.is_need_init)
            {
                if (addressList == null || addressList.Count == 0)
                {
                    return "条件单地址为空";
                }
            }

            // Handlers are attached before request.Init is awaited, so events the connection
            // raises during its login already reach this class.
            ICondiRequest request = new RequestSdkCondition(addressList);
            request.RePostionOrderChanged += Request_RePostionOrderChanged;
            request.ConditionOrderChanged += CondiRequest_ConditionChanged;
            request.TriggerPriceChanged += CondiRequest_TriggerPriceChanged;
            request.OrderRelativeConditionCreated += CondiRequest_OrderRelativeConditionCreated;
            request.LoginInfo = loginInfo;

            // Counts the attempt before the timed login. A failed login also adds a failure record
            // with code -1 in the else branch.
            APMTradeBusiness.AddCount(account, BusinessType.InitCondition);
            // 计算init函数耗时
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The connection's Init reports success as a null or empty string and failure as an
            // error message, and that string is returned unchanged to the caller.
            string ret = await request.Init();
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.InitCondition);
            if (string.IsNullOrEmpty(ret))
            {
                // Both collections are updated only on success, so a failed account can be passed
                // to Init again and a new connection will be built.
                _condiRequests.TryAdd(account, request);
                InitedAccounts.Add(account);
            }
            else
            {
                APMTradeBusiness.AddFailed(account, BusinessType.InitCondition, -1, ret);
                // On failure the connection is unsubscribed and disposed here and never stored, so
                // nothing for this account is left in _condiRequests.
                Release(request);
            }
            // 异步触发初始化完成后回调,防止调用方竞态访问导致死锁
            System.Threading.Tasks.Task.Run(() => { Inited?.Invoke(account, true); });
            return ret;
        }

        /// <summary>
        /// 改单通知
        /// </summary>
        /// <param name="account"></param>
        /// <param name="repositionRspInfo"></param>
        private void Request_RePostionOrderChanged(BrokerAccount account, RepositionRspInfo repositionRspInfo)
        {
            RePostionOrderChanged?.Invoke(account, repositionRspInfo);
        }

        /// <summary>
        /// 创建条件单(不支持批量创建)
        /// </summary>
        /// <param name="account"></param>
        /// <param name="req"></param>
        /// <param name="parentOrder">父订单：parentOrder.DisableCount所有下单个数，parentOrder.DisableCount：剩余下单个数</param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> CreateAsync(BrokerAccount account, CondiCreateReq req, ParentOrder parentOrder)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The request is passed in both argument slots because the connection's CreateAsync
            // takes that three-argument shape, so the captured Args list reads account, req, req.
            // The stopwatch wraps the whole helper call, so the measured time also includes the
            // awaited Requested and Responsed handlers.
            ResultInfo<CondiRespOrder> result = await CommonCallSerivce<ResultInfo<CondiRespOrder>, BrokerAccount, CondiCreateReq, CondiCreateReq>(BusinessType.Create, _condiRequests[account].CreateAsync, account, req, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Create);

            // Only a Succeed code counts as success. The connection's order payload is dropped,
            // and the caller receives just the message or the code and message.
            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return ResultInfo.Success(result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Create, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }


        /// <summary>
        /// 创建嵌套条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="listReq"></param>
        /// <param name="parentOrder">父订单：parentOrder.DisableCount所有下单个数，parentOrder.DisableCount：剩余下单个数</param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo<string>> CreateNestAsync(BrokerAccount account, List<CondiCreateReq> listReq, ParentOrder parentOrder)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Unlike CreateAsync, this passes parentOrder to the connection as the third argument.
            // The timing and failure metrics are recorded under the same BusinessType.Create as
            // single creation.
            ResultInfo<string> result = await CommonCallSerivce<ResultInfo<string>, BrokerAccount, List<CondiCreateReq>, ParentOrder>(BusinessType.Create, _condiRequests[account].CreateNestAsync, account, listReq, parentOrder).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Create);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    // The string payload in result.Data is not passed on; callers always get an
                    // empty string with the message.
                    return ResultInfo<string>.Success("", result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Create, result.Code, result.Message);
                    return ResultInfo<string>.Fail(result.Code, result.Message, "");
            }
        }

        /// <summary>
        /// 查询条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="req"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(BrokerAccount account, CondiQueryReq req)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The result is returned unchanged on both branches. The switch below only decides
            // whether a failure metric is recorded.
            ResultInfo<List<CondiRespOrder>> result = await CommonCallSerivce<ResultInfo<List<CondiRespOrder>>, BrokerAccount, CondiQueryReq, CondiQueryReq>(BusinessType.Query, _condiRequests[account].QueryAsync, account, req, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Query);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return result;
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Query, result.Code, result.Message);
                    return result;
            }
        }

        /// <summary>
        /// 撤销条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> CancelAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The order number fills both trailing argument slots to fit the three-argument
            // helper. parentOrder is not sent to the connection.
            ResultInfo<CondiRespOrder> result = await CommonCallSerivce<ResultInfo<CondiRespOrder>, BrokerAccount, string, string>(BusinessType.Cancel, _condiRequests[account].CancelAsync, account, orderNo, orderNo).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Cancel);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return ResultInfo.Success(result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Cancel, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }

        /// <summary>
        /// 删除条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> DeleteAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Same shape as CancelAsync, but the result is a plain ResultInfo with no order
            // payload.
            ResultInfo result = await CommonCallSerivce<ResultInfo, BrokerAccount, string, string>(BusinessType.Delete, _condiRequests[account].DeleteAsync, account, orderNo, orderNo).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Delete);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return ResultInfo.Success(result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Delete, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }

        /// <summary>
        /// 修改条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="req"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> ModifyAsync(BrokerAccount account, CondiModifyReq req, ParentOrder parentOrder = null)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The modify request is passed in both trailing slots, so capture listeners see it
            // twice in Args.
            ResultInfo<CondiRespOrder> result = await CommonCallSerivce<ResultInfo<CondiRespOrder>, BrokerAccount, CondiModifyReq, CondiModifyReq>(BusinessType.Modify, _condiRequests[account].ModifyAsync, account, req, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Modify);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return ResultInfo.Success(result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Modify, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }


        /// <summary>
        /// 修改嵌套条件单
        /// </summary>
        /// <param name="account"></param>
        /// <parm name="listReq">新建的条件单</parm>
        /// <parm name="orderNo">原始挂单订单号</parm>
        /// <parm name="preOrderNo">原始订单号</parm>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> ModifyNestAsync(BrokerAccount account, List<CondiCreateReq> listReq, string orderNo, string preOrderNo, ParentOrder parentOrder = null)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // This calls the connection directly instead of going through CommonCallSerivce. No
            // Requested or Responsed event is raised, and an exception from the connection
            // propagates to the caller instead of being logged and turned into a default result.
            ResultInfo<string> result = await _condiRequests[account].ModifyNestAsync(account, listReq, orderNo, preOrderNo, parentOrder).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Modify);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return ResultInfo.Success(result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Modify, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }

        /// <summary>
        /// 暂停条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> PauseAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Pause, and Start below, follow the cancel pattern: the order number is passed twice,
            // and only a non-Succeed code records a failure.
            ResultInfo<CondiRespOrder> result = await CommonCallSerivce<ResultInfo<CondiRespOrder>, BrokerAccount, string, string>(BusinessType.Pause, _condiRequests[account].PauseAsync, account, orderNo, orderNo).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Pause);
            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return ResultInfo.Success(result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Pause, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }

        /// <summary>
        /// 启动条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> StartAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            ResultInfo<CondiRespOrder> result = await CommonCallSerivce<ResultInfo<CondiRespOrder>, BrokerAccount, string, string>(BusinessType.Start, _condiRequests[account].StartAsync, account, orderNo, orderNo).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.Start);
            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return ResultInfo.Success(result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.Start, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }

        /// <summary>
        /// 条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="req"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo<RepositionRspInfo>> CreateRepositionAsync(BrokerAccount account, RepositionOrderCreateReq req)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The full result, including its RepositionRspInfo, goes back to the caller on both
            // branches.
            ResultInfo<RepositionRspInfo> result = await CommonCallSerivce<ResultInfo<RepositionRspInfo>, BrokerAccount, RepositionOrderCreateReq, RepositionOrderCreateReq>(BusinessType.CreateRepositionOrder, _condiRequests[account].CreateRepositionAsync, account, req, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.CreateRepositionOrder);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return result;
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.CreateRepositionOrder, result.Code, result.Message);
                    return result;
            }
        }

        /// <summary>
        /// 撤销条件单
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> CancelRepositionAsync(CancelRepositionOrderReq req)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Uses the single-argument helper overload. The account is read from the request
            // itself, both to choose the connection and for the metrics.
            ResultInfo<CancelRepositionOrderRsp> result = await CommonCallSerivce<ResultInfo<CancelRepositionOrderRsp>, CancelRepositionOrderReq>(BusinessType.CancelRepositionOrder, _condiRequests[req.account].CancelRepositionAsync, req).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, req.account, BusinessType.CancelRepositionOrder);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return ResultInfo.Success(result.Message);
                default:
                    APMTradeBusiness.AddFailed(req.account, BusinessType.CancelRepositionOrder, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }

        /// <summary>
        /// 查询改单参数
        /// </summary>
        /// <param name="account"></param>
        /// <param name="req"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo<List<RepositionRspInfo>>> QueryRepositionOrderAsync(BrokerAccount account, QueryRepositionOrderReq req)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The list of reposition records is returned as is. A failure only adds a metric.
            ResultInfo<List<RepositionRspInfo>> result = await CommonCallSerivce<ResultInfo<List<RepositionRspInfo>>, BrokerAccount, QueryRepositionOrderReq, QueryRepositionOrderReq >(BusinessType.QueryRepositionOrder, _condiRequests[account].QueryRepositionOrderAsync, account, req, req ).ConfigureAwait(false);
            stopWatch.Stop();
            APMTradeBusiness.AddTimeCost((int)stopWatch.ElapsedMilliseconds, account, BusinessType.QueryRepositionOrder);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return result;
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.QueryRepositionOrder, result.Code, result.Message);
                    return result;
            }
        }

        /// <summary>
        /// 查嵌套单关联条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="req"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo<List<CondiQryNestOrdersResult>>> QueryNestRelativeOrdersAsync(BrokerAccount account, CondiNestOrdersQueryReq req)
        {
            // No stopwatch is used here, so this query adds a failure record on a bad code but
            // never a time-cost entry.
            ResultInfo<List<CondiQryNestOrdersResult>> result = await CommonCallSerivce<ResultInfo<List<CondiQryNestOrdersResult>>, BrokerAccount, CondiNestOrdersQueryReq, CondiNestOrdersQueryReq>(BusinessType.QueryNestOrders, _condiRequests[account].QueryNestRelativeOrdersAsync, account, req, req).ConfigureAwait(false);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    return result;
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.QueryNestOrders, result.Code, result.Message);
                    return result;
            }
        }


        /// <summary>
        /// 嵌套条件单 挂单改单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="preOrderNo"></param>
        /// <param name="listReq"></param>
        /// <param name="orderCancelReq"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<ResultInfo> NestRelativeOrderAlterPriceAsync(BrokerAccount account, string preOrderNo, List<CondiCreateReq> listReq, OrderCancelReq orderCancelReq, ParentOrder parentOrder = null)
        {
            // Called directly on the connection with parentOrder, which bypasses request capture
            // and exception handling just like ModifyNestAsync. No time cost is recorded.
            ResultInfo<string> result = await _condiRequests[account].NestRelativeOrderAlterPriceAsync(account, preOrderNo, listReq, orderCancelReq, parentOrder).ConfigureAwait(false);

            switch (result.Code)
            {
                case (int)CodeType.Succeed:
                    // Unlike the other success paths, this one keeps the connection's code in the
                    // returned result.
                    return ResultInfo.Success(result.Code, result.Message);
                default:
                    APMTradeBusiness.AddFailed(account, BusinessType.NestOrderAlterPrice, result.Code, result.Message);
                    return ResultInfo.Fail(result.Code, result.Message);
            }
        }

        private void CondiRequest_ConditionChanged(BrokerAccount account, CondiRespOrder respOrder)
        {
            // Binding happens for status 10, or for status 0 when the order carries at least one
            // nested condition. For example, status 0 with an empty NestConditionInfos list is not
            // bound and is only forwarded.
            if (respOrder.condition_status == 10 || (respOrder.condition_status == 0 && respOrder.NestConditionInfos != null && respOrder.NestConditionInfos.Count > 0))
            {
                // 通知触发
                AppService.GetService<IMultiCondiOrderManagerService>().BindOrder(respOrder.ParentOrderID, account, respOrder.order_no, respOrder);
            }

            // Forwarded on whatever thread the connection raised its event on, and always after
            // any binding step above.
            ConditionOrderChanged?.Invoke(account, respOrder);
        }

        /// <summary>
        /// 改单触发事件通知
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderNo"></param>
        /// <param name="triggerPrice"></param>
        private void CondiRequest_TriggerPriceChanged(BrokerAccount account, string orderNo, double triggerPrice)
        {
            TriggerPriceChanged?.Invoke(account, orderNo, triggerPrice);
        }

        /// <summary>
        /// 嵌套条件单改单通知
        /// </summary>
        /// <param name="account"></param>
        /// <param name="nestResult"></param>
        private void CondiRequest_OrderRelativeConditionCreated(BrokerAccount account, CondiQryNestOrdersResult nestResult)
        {
            OrderRelativeConditionCreated?.Invoke(account, nestResult);
        }

        /// <summary>
        /// 释放指定账户
        /// </summary>
        /// <param name="account"></param>
        public void Dispose(BrokerAccount account)
        {
            ICondiRequest request;
            // Disposing an account that was never connected, or was already disposed, does
            // nothing.
            if (!_condiRequests.TryGetValue(account, out request))
            {
                return;
            }
            // The connection is taken out of every per-account collection before it is released,
            // so calls that start after this point fail the dictionary lookup instead of using a
            // disposed connection.
            _condiRequests.TryRemove(account, out _);
            InitedAccounts.Remove(account);
            _errorMsgList.Remove(account);

            Release(request);
        }

        private void Release(ICondiRequest request)
        {
            // Removes the handlers attached in Init and then disposes the connection. This runs
            // both for a failed login and for Dispose(BrokerAccount).
            request.ConditionOrderChanged -= CondiRequest_ConditionChanged;
            request.TriggerPriceChanged -= CondiRequest_TriggerPriceChanged;
            request.OrderRelativeConditionCreated -= CondiRequest_OrderRelativeConditionCreated;
            request.Dispose();
            request = null;
        }

        public void Dispose()
        {
            // Each entry is removed inside the loop. ConcurrentDictionary's enumerator allows that
            // without throwing, so every account present at the start is released.
            foreach (var kv in _condiRequests)
            {
                Dispose(kv.Key);
            }
        }


        /// <summary>
        /// 条件单服务通用调用方法
        /// </summary>
        /// <typeparam name="TResult">条件单服务方法返回值类型</typeparam>
        /// <typeparam name="TArg">条件单服务方法入参类型</typeparam>
        /// <param name="type">业务类型</param>
        /// <param name="callFunc">条件单服务方法</param>
        /// <param name="tArg">条件单服务方法入参</param>
        /// <returns>条件单服务方法返回值</returns>
        private async System.Threading.Tasks.Task<TResult> CommonCallSerivce<TResult, TArg>(BusinessType type, Func<TArg, System.Threading.Tasks.Task<TResult>> callFunc, TArg tArg)
        {
            // 捕获对外请求
            int id;
            try
            {
                // A single ID taken here tags both the request and the response event, so capture
                // listeners can match them.
                id = CapturePackageManager.GetUniqueId();

                // Requested handlers run on a thread-pool task, and the service call waits for
                // them to finish. An exception from a handler is caught below, just like a failed
                // call.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    Requested?.Invoke(new RequestArg
                    {
                        ID = id,
                        Type = type,
                        Args = new List<object> { tArg }
                    });
                });

                // 请求对外服务
                var result = await callFunc(tArg).ConfigureAwait(false); // 不要在线程池线程切换回调用方的 SynchronizationContext 上下文，以免死锁
                // 捕获对外响应
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // The raw service result is published before it is returned, so capture
                    // listeners see failed codes as well.
                    Responsed?.Invoke(new ResponseArg
                    {
                        ID = id,
                        Result = result
                    });
                });

                return result;
            }
            catch (Exception ex)
            {
                // Any exception from ID creation, either capture event or the service call is
                // logged here. The caller then receives default(TResult) instead of an exception.
                APMLogger.AddTradeExceptionAndLocal(ex, "AppService.GetService<IConditionService>().CommonCallSerivce", ex.ToString());
                return default(TResult);
            }
        }

        /// <summary>
        /// Same request, call and response sequence as the single-argument overload. All three
        /// arguments are captured in order in Args.
        /// </summary>
        private async System.Threading.Tasks.Task<TResult> CommonCallSerivce<TResult, TArg1, TArg2, TArg3>(BusinessType type, Func<TArg1, TArg2, TArg3, System.Threading.Tasks.Task<TResult>> callFunc, TArg1 tArg1, TArg2 tArg2, TArg3 tArg3)
        {
            // 捕获对外请求
            int id;
            try
            {
                id = CapturePackageManager.GetUniqueId();

                await System.Threading.Tasks.Task.Run(() =>
                {
                    // The Args list keeps the order of the connection method's parameters,
                    // including the duplicated request or order number that the public methods
                    // pass.
                    Requested?.Invoke(new RequestArg
                    {
                        ID = id,
                        Type = type,
                        Args = new List<object> { tArg1, tArg2, tArg3 }
                    });
                });

                // 请求对外服务
                var result = await callFunc(tArg1, tArg2, tArg3).ConfigureAwait(false);
                // 捕获对外响应
                await System.Threading.Tasks.Task.Run(() =>
                {
                    Responsed?.Invoke(new ResponseArg
                    {
                        ID = id,
                        Result = result
                    });
                });

                return result;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "AppService.GetService<IConditionService>().CommonCallSerivce", ex.ToString());
                return default(TResult);
            }
        }

        /// <summary>
        /// 获取已初始化账户
        /// </summary>
        /// <returns></returns>
        public List<BrokerAccount> GetInitedAccounts()
        {
            // Returns the live list rather than a copy, so the caller sees later Init and Dispose
            // changes, and any change the caller makes alters this class's own record.
            return InitedAccounts;
        }
    }
}
