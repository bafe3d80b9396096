/*
 * Handles the passive (non-initiative) legs of a custom arbitrage strategy. SendOrderList sends
 * their orders and records the returned IDs. Under automatic offset it then waits until the
 * order-change handler reports each one fully dealt. For a matched order of this strategy, the
 * handler starts risk monitoring chosen by follow type: a keep-follow request for price follow, a
 * no-fill timer and/or a tick-offset price check for leg risk attach, or a per-contract tick
 * offset for conditional follow. Per-order trigger flags live in _dicOrderRiskAtch, and
 * ProcessRiskAthtachTrigger acts once per order through IsExecute. The order event is attached in
 * the constructor and detached in Dispose, while leg quote subscriptions follow EnterState and
 * ExitState.
 */
using System.Collections.Concurrent;
using Flight.Base;
using Flight.Quote;
using Privotec.Core;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    internal class UnInitiativeSendOrderState : IStrategyState, IDisposable
    {
        public DiyArbiStrategy Strategy { get; set; }
        public StrategyStateContext Context { get; set; }
        public string Name { get; set; } = "UnInitiativeSendOrderState";
        /// <summary>
        /// Starts at zero, so MoveNext blocks until Pause releases it.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(0);
        /// <summary>
        /// Orders under price-offset monitoring. Added by StartRiskAttachMonitor, searched by
        /// symbol on each quote push, and removed once an order is no longer open.
        /// </summary>
        private List<OrderInfo> _orderList = new List<OrderInfo>();
        /// <summary>
        /// Time and offset trigger flags plus the IsExecute marker, keyed by OrderID.
        /// </summary>
        private ConcurrentDictionary<string, RiskAttachStatus> _dicOrderRiskAtch = new ConcurrentDictionary<string, RiskAttachStatus>();
        /// <summary>
        /// IDs returned by SendOrder. They are matched either as a plain order ID or as a
        /// "FrontID|SessionID|OrderRef" key.
        /// </summary>
        private List<string> _orderIDList = new List<string>();
        /// <summary>
        /// Serialises sending, which appends to _orderIDList, with the order handler, which scans
        /// it.
        /// </summary>
        private AsyncLock _asyncLock = new AsyncLock();

        //保证响应先后顺序
        private AsyncLock _asyncLockRtnOrder = new AsyncLock();
        /// <summary>
        /// Passive-leg orders that reported fully dealt. WaitOrderCallBack looks for sent IDs here.
        /// </summary>
        private List<OrderInfo> _rtnOrderList = new List<OrderInfo>();
        /// <summary>
        /// Taken from QuoteManager.InstanceID when legs are subscribed, and passed back on
        /// unsubscribe.
        /// </summary>
        private int _legSubID;
        public UnInitiativeSendOrderState()
        {
            // Attached at construction, so order events arrive even when this state is not
            // entered. The handler filters them by CanForward and by strategy.
            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged += Instance_OrderDataChanged;

        }
        public async Task<ResultInfo> MoveNext()
        {
            await _semaphoreSlim.WaitAsync();
            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");

        }

        //下一个状态
        public async Task<ResultInfo> EnterState()
        {
            // Leg quotes reach OnQuotationPushed both through the subscription callback and
            // through the ReadyDataed event.
            SubLegsQuotation();
            QuoteManager.Instance.ReadyDataed += OnQuotationPushed;

            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        //退出状态
        public async Task<ResultInfo> ExitState()
        {
            // Uses the ID stored by SubLegsQuotation, so EnterState must have run first.
            QuoteManager.Instance.QuoteRequestUnSub(_legSubID);

            QuoteManager.Instance.ReadyDataed -= OnQuotationPushed;
            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        public async Task<ResultInfo> Pause()
        {
            await ExitState();

            _semaphoreSlim.Release();

            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        /// <summary>
        /// For each leg that is neither the initiative code nor calculated, quantity = leg Quantity
        /// × parts, e.g. 2 × 3 = 6 lots. All order args are built before anything is sent, so a
        /// pricing or argument failure returns with no order sent. A send failure, however, returns
        /// after the earlier orders have already gone out.
        /// </summary>
        public async Task<ResultInfo> SendOrderList(int parts)
        {
            List<SendOrderArg> OrderArgsToBeSend = new List<SendOrderArg>();
            foreach (DiyArbitrageLegOrderArg? legArg in Strategy.OrderList)
            {
                if (legArg.OrderCode == Strategy.InitiativeCode || legArg.IsCalculate == true)
                {
                    continue;
                }
                var legQuantity = legArg.Quantity * parts;
                // Catches zero or negative quantities, e.g. parts = 0.
                if (legQuantity < 1)
                {
                    return new ResultInfo(ResultErrorCode.FAILED, $"{Strategy.Contract.Name} {legArg.OrderCode.InstrumentId}下单手数不足1手");
                }
                // The counterparty limit quote is requested even when the leg has a fixed price. A
                // non-NaN OrderPrice overrides it.
                var price = await QuoteManager.Instance.RequestOrderQuote(legArg.OrderCode.InstrumentId, OrderType.LMT, legArg.OrderSide);
                if (!double.IsNaN(legArg.OrderPrice))
                {
                    price = legArg.OrderPrice;
                }
                if (double.IsNaN(price))
                {
                    return new ResultInfo(ResultErrorCode.FAILED, $"{Strategy.Contract.Name} {legArg.OrderCode.InstrumentId}获取对手价失败");
                }

                var orderArgs = await DiyArbiOrderManager.GetSendOrderArgList(Strategy, legArg, legQuantity, price);
                if (orderArgs.IsError || !orderArgs.Data.Any())
                {
                    return orderArgs;
                }
                OrderArgsToBeSend.AddRange(orderArgs.Data);
            }

            // Each send and its ID append run under _asyncLock, so the order handler never scans
            // _orderIDList mid-update.
            foreach (var arg in OrderArgsToBeSend)
            {
                using (await _asyncLock.LockAsync())
                {
                    var rsp_order = await DiyArbiOrderManager.Instance.SendOrder(Strategy.BrokerAccount, Strategy.ID, arg);
                    if (rsp_order.IsError)
                    {
                        return rsp_order;
                    }
                    _orderIDList.Add(rsp_order.Data);
                }
            }

            // Only automatic offset waits for fills. Each ID gets WaitOrderCallBack's default 2000
            // ms, checked in send order.
            if (Strategy.Offset == DiyArbitrageOffset.Auto)
            {
                foreach (var orderId in _orderIDList)
                {
                    if (!await WaitOrderCallBack(orderId))
                    {
                        return new ResultInfo(ResultErrorCode.FAILED, $"{Strategy.Contract.Name} 等待下单结果超时 {orderId}");
                    }
                }
            }

            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        #region 本状态业务处理

        /// <summary>
        /// Event handler for every arbitrage order change. It continues only while the context can
        /// forward, for this strategy's account and ID, under SIDEWAY_FILL, and for non-initiative
        /// symbols.
        /// </summary>
        private async void Instance_OrderDataChanged(BrokerAccount account, string strategyId, OrderInfo order)
        {

            if (!Context.CanForward)
            {
                return;
            }

            if (strategyId != Strategy.ID || account != Strategy.BrokerAccount)
            {
                return;
            }

            if (Strategy.Contract.TradeStrategy != ArbitrageTradeStrategy.SIDEWAY_FILL)
            {
                return;
            }
            if (Strategy.InitiativeCode.InstrumentId == order.Symbol)
            {
                return;
            }

            // Only fully dealt orders are recorded and matched against the sent IDs.
            if (order.Status == OrderStatus.AllDealed)
            {
                // Recorded before matching so that a concurrent WaitOrderCallBack can see the
                // fill.
                using (await _asyncLockRtnOrder.LockAsync())
                {
                    _rtnOrderList.Add(order);
                }
                int currIdx = -1;
                using (await _asyncLock.LockAsync())
                {
                    foreach (var localID in _orderIDList)
                    {
                        string[] keyarr = localID.Split('|');
                        // keyarr.Length > 2 guards the three-part key comparison against plain IDs
                        // that contain no '|'.
                        if (localID == order.OrderID || (keyarr.Length > 2 && order.FrontID.ToString() == keyarr[0] && order.SessionID == keyarr[1] && order.OrderRef == keyarr[2]))
                        {
                            currIdx = _orderIDList.IndexOf(localID);
                            break;
                        }
                    }
                }
                // Only orders sent by this state (found in _orderIDList) start monitoring or price
                // follow.
                if (currIdx >= 0)
                {
                    //开启风控触发监听
                    StartRiskAttachMonitor(order);

                    // Price follow sends a keep-follow request here, because
                    // StartRiskAttachMonitor returns immediately for PRICE_FOLLOW.
                    if (Strategy.Contract.UnInitiativeFollowType == UnInitiativeFollowType.PRICE_FOLLOW)
                    {
                        Context.SendKeepFollow("UnInitiativeFollow", order);
                    }
                }
            }

            //平仓完成后移除
            if (!order.IsOpen())
            {
                // Runs for every order that passed the filters, not only fully dealt ones, so any
                // order that stops being open leaves the monitored list.
                _orderList.Remove(order);
            }

        }
        /// <summary>
        /// Re-evaluates every monitored order for the pushed symbol with the same check
        /// StartOffsetMonitor uses.
        /// </summary>
        private void OnQuotationPushed(string symbol, QuoteInfo quote)
        {
            var orderList = _orderList.FindAll(r => r.Symbol == symbol);
            if (!orderList.Any())
                return;
            foreach (var order in orderList)
                HandleQuotation(order, quote);
        }
        private void SubLegsQuotation()
        {

            _legSubID = QuoteManager.Instance.InstanceID;
            List<Code_F> legContracts = new List<Code_F>();
            foreach (var order in Strategy.OrderList)
            {
                // Calculated legs are not traded, so they are not subscribed.
                if (order.IsCalculate == false)
                {
                    legContracts.Add(order.OrderCode);
                }
            }

            QuoteManager.Instance.QuoteRequestSub(_legSubID, legContracts, OnQuotationPushed);
        }

        #endregion


        #region 被动腿风控
        /// <summary>
        /// 等待报单结果
        /// </summary>
        /// <param name="sendOrderID"></param>
        ///  <param name="timeout"> 超时时间 </param>
        /// <returns></returns>
        private async Task<bool> WaitOrderCallBack(string sendOrderID, int timeout = 2000)
        {
            // Polls every 20 ms for timeout/interval + 1 rounds (default 2000/20 + 1 = 101 checks,
            // about 2 s). Returns true as soon as _rtnOrderList holds an order matching the ID by
            // plain ID or by three-part key.
            return await Task.Run(async () =>
            {
                const int interval = 20;
                for (var i = 0; i <= timeout / interval; i++)
                {
                    await Task.Delay(interval);
                    using (await _asyncLockRtnOrder.LockAsync())
                    {
                        foreach (var order in _rtnOrderList)
                        {
                            string[] keyarr = sendOrderID.Split('|');
                            if (sendOrderID == order.OrderID || (keyarr.Length > 2 && order.FrontID.ToString() == keyarr[0] && order.SessionID == keyarr[1] && order.OrderRef == keyarr[2]))
                                return true;
                        }
                    }
                }

                return false;
            });
        }

        #endregion

        #region 风控

        /// <summary>
        /// PRICE_FOLLOW does nothing here. LEG_RISK_ATTACH needs IsRiskAttach; it runs the time
        /// monitor for time-based types, then goes on to offset monitoring only for tick-based
        /// types with a positive TickOffset. CONDITIONALLY_ADVANCED_FOLLOW needs a positive
        /// per-contract offset. Any other follow type goes straight to offset monitoring.
        /// </summary>
        private async Task StartRiskAttachMonitor(OrderInfo order)
        {
            if (Strategy.Contract.UnInitiativeFollowType == UnInitiativeFollowType.PRICE_FOLLOW)
            {
                return;
            }
            if (Strategy.Contract.UnInitiativeFollowType == UnInitiativeFollowType.LEG_RISK_ATTACH)
            {
                if (!Strategy.IsRiskAttach)
                {
                    return;
                }


                //不成交时间匹配
                if (Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType == UnInitiativeLegRiskAttachType.TIME_OR_TICK_OFFSET ||
                Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType == UnInitiativeLegRiskAttachType.TIME_AND_TICK_OFFSET ||
                 Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType == UnInitiativeLegRiskAttachType.TIME)
                {
                    // Awaited, so for TIME_OR_TICK_OFFSET and TIME_AND_TICK_OFFSET the offset
                    // monitor starts only after OrderNotFilledSeconds has passed. For TIME alone
                    // the method then returns at the tick check.
                    var resultTimeStart = await StartTimeMonitor(order);
                    if (resultTimeStart.IsError)
                    {
                        LogHelper.Trade.LogError(resultTimeStart.ErrorMsg);
                    }
                }


                //tick匹配
                if (Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType != UnInitiativeLegRiskAttachType.TICK_OFFSET &&
                    Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType != UnInitiativeLegRiskAttachType.TIME_OR_TICK_OFFSET &&
                    Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType != UnInitiativeLegRiskAttachType.TIME_AND_TICK_OFFSET)
                {
                    return;
                }
                if (Context.SettingConfig.UnInitiativeRiskAttach.TickOffset <= 0)
                {
                    return;
                }
            }
            if (Strategy.Contract.UnInitiativeFollowType == UnInitiativeFollowType.CONDITIONALLY_ADVANCED_FOLLOW)
            {
                var tickOffsetInfo = Context.SettingConfig.TickOffsetList.Find(r => r.ContractCode == Strategy.Contract.Code);
                if(tickOffsetInfo == null || tickOffsetInfo.Offset <= 0)
                {
                    return;
                }
            }
            // Once added, later pushes for this symbol re-run HandleQuotation through
            // OnQuotationPushed.
            _orderList.Add(order);
            //价格条件匹配
            var resultOffsetStart = await StartOffsetMonitor(order);
            if (resultOffsetStart.IsError)
            {
                LogHelper.Trade.LogError(resultOffsetStart.ErrorMsg);
            }
        }
        private async Task<ResultInfo> StartTimeMonitor(OrderInfo order)
        {

            //不满足条件类型
            if (Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType != UnInitiativeLegRiskAttachType.TIME_OR_TICK_OFFSET &&
            Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType != UnInitiativeLegRiskAttachType.TIME_AND_TICK_OFFSET &&
            Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType != UnInitiativeLegRiskAttachType.TIME)
            {
                //不满足匹配条件类型
                return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
            }

            if (Context.SettingConfig.UnInitiativeRiskAttach.OrderNotFilledSeconds <= 0)
            {
                LogHelper.Trade.LogError($"{Strategy.Contract.Name} UnInitiativeRiskAttach.OrderNotFilledSeconds <= 0 ,actual value: {Context.SettingConfig.UnInitiativeRiskAttach.OrderNotFilledSeconds}");
                return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
            }

            // Seconds converted to milliseconds, e.g. 5 gives a 5000 ms wait.
            await Task.Delay(Context.SettingConfig.UnInitiativeRiskAttach.OrderNotFilledSeconds * 1000);
            if (!Context.CanForward)
            {
                return new ResultInfo(ResultErrorCode.FAILED, $"{Strategy.Contract.Name} strategy already stop or end");
            }

            // After the wait, the time flag is set only if the order is still open in the
            // strategy's order list.
            var orderList = DiyArbiOrderManager.Instance.GetOrderInfoList(Strategy.BrokerAccount, Strategy.ID);
            foreach (var tmpOrder in orderList)
            {
                if (order.OrderID == tmpOrder.OrderID && tmpOrder.IsOpen())
                {
                    SetTimeTriggerStatus(order);
                    // SetTimeTriggerStatus has just ensured an entry exists, so both flags can be
                    // read by OrderID.
                    ProcessRiskAthtachTrigger(order, _dicOrderRiskAtch[order.OrderID].TimeTrigger, _dicOrderRiskAtch[order.OrderID].OffsetTrigger);

                }
            }

            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }
        private async Task<ResultInfo> StartOffsetMonitor(OrderInfo order)
        {
            // Initial check against the current quote, before any push arrives.
            var quote =await QuoteManager.Instance.GetRealTimeQuote(order.Symbol);
            return HandleQuotation(order, quote);
        }

        /// <summary>
        /// The threshold is tickOffset × PriceStep. A buy triggers when LastPrice − order price
        /// reaches it; a sell mirrors this. Example: price 100, step 0.5, offset 2 gives threshold
        /// 1.0, so last 101 sets the offset flag and 100.5 clears it.
        /// </summary>
        private ResultInfo HandleQuotation(OrderInfo order, QuoteInfo quote)
        {
            if(order == null || quote == null)
            {
                return new ResultInfo(ResultErrorCode.FAILED, "参数错误");

            }
            var code = new Code_F(order.Symbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyInfo))
            {
                return new ResultInfo(ResultErrorCode.FAILED, $"{Strategy.Contract.Name} {code.InstrumentId} 获取品种失败");
            }

            // Defaults to the leg risk-attach offset. Conditional follow replaces it with the
            // contract's own entry.
            int tickOffset = Context.SettingConfig.UnInitiativeRiskAttach.TickOffset;

            if (Strategy.Contract.UnInitiativeFollowType == UnInitiativeFollowType.CONDITIONALLY_ADVANCED_FOLLOW)
            {
                var tickOffsetInfo = Context.SettingConfig.TickOffsetList.Find(r => r.ContractCode == Strategy.Contract.Code);
                if (tickOffsetInfo == null)
                {
                    return new ResultInfo(ResultErrorCode.FAILED, $"{Strategy.Contract.Name} {code.InstrumentId} 条件追单获取TickOffset失败");
                }
                tickOffset = tickOffsetInfo.Offset;
            }

            if (tickOffset <= 0)
            {
                return new ResultInfo(ResultErrorCode.FAILED, $"{Strategy.Contract.Name} {code.InstrumentId} 获取TickOffset值错误");
            }

            if (order.OrderSide == OrderSide.Buy)
            {
                if (quote.LastPrice - order.Price >= tickOffset * varietyInfo.PriceStep)
                {
                    //判断是否还满足条件下单
                    var orderList = DiyArbiOrderManager.Instance.GetOrderInfoList(Strategy.BrokerAccount, Strategy.ID);
                    var tempOrder = orderList.Find(r => r.OrderID == order.OrderID);
                    // The trigger is applied only while the order is still found and open in the
                    // strategy's order list.
                    if (tempOrder != null)
                    {
                        if (tempOrder.IsOpen())
                        {
                            SetOffsetTriggerStatus(order, true);
                            ProcessRiskAthtachTrigger(order, _dicOrderRiskAtch[order.OrderID].TimeTrigger, _dicOrderRiskAtch[order.OrderID].OffsetTrigger);
                        }
                    }
                }
                else
                {
                    // Falling back under the threshold clears the flag, so TIME_AND_TICK_OFFSET
                    // needs the offset to hold when the time check fires.
                    SetOffsetTriggerStatus(order, false);
                }

            }
            else
            {
                if (order.Price - quote.LastPrice >= tickOffset * varietyInfo.PriceStep)
                {
                    //判断是否还满足条件下单
                    var orderList = DiyArbiOrderManager.Instance.GetOrderInfoList(Strategy.BrokerAccount, Strategy.ID);
                    var tempOrder = orderList.Find(r => r.OrderID == order.OrderID);
                    if (tempOrder != null)
                    {
                        if (tempOrder.IsOpen())
                        {
                            SetOffsetTriggerStatus(order, true);
                            ProcessRiskAthtachTrigger(order, _dicOrderRiskAtch[order.OrderID].TimeTrigger, _dicOrderRiskAtch[order.OrderID].OffsetTrigger);
                        }
                    }
                }
                else
                {
                    SetOffsetTriggerStatus(order, false);
                }
            }
            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        /// <summary>
        /// Creates the entry with OffsetTrigger false when missing, otherwise sets only
        /// TimeTrigger.
        /// </summary>
        private void SetTimeTriggerStatus(OrderInfo order)
        {
            if (!_dicOrderRiskAtch.TryGetValue(order.OrderID, out RiskAttachStatus? status))
            {
                _dicOrderRiskAtch[order.OrderID] = new RiskAttachStatus { TimeTrigger = true, OffsetTrigger = false };
            }
            else
            {
                _dicOrderRiskAtch[order.OrderID].TimeTrigger = true;
            }
        }
        /// <summary>
        /// Creates the entry with TimeTrigger false when missing, otherwise updates only
        /// OffsetTrigger.
        /// </summary>
        private void SetOffsetTriggerStatus(OrderInfo order, bool isTrigger)
        {
            if (!_dicOrderRiskAtch.TryGetValue(order.OrderID, out RiskAttachStatus? status))
            {
                _dicOrderRiskAtch[order.OrderID] = new RiskAttachStatus { TimeTrigger = false, OffsetTrigger = isTrigger };
            }
            else
            {
                _dicOrderRiskAtch[order.OrderID].OffsetTrigger = isTrigger;
            }
        }

        /// <summary>
        /// Either path acts at most once per order, through IsExecute.
        /// </summary>
        private async Task ProcessRiskAthtachTrigger(OrderInfo order, bool timeTrigger, bool offsetTrigger)
        {


            if (!Context.CanForward)
            {
                return;
            }
            //关联委托追价触发
            if (Strategy.Contract.UnInitiativeFollowType == UnInitiativeFollowType.CONDITIONALLY_ADVANCED_FOLLOW)
            {
                if (!offsetTrigger)
                {
                    return;
                }
                if (_dicOrderRiskAtch[order.OrderID].IsExecute)
                {
                    return;
                }

                // IsExecute is set before the open-order check, so an order found closed is not
                // processed again.
                _dicOrderRiskAtch[order.OrderID].IsExecute = true;

                if (AppService.TradeDataCenter.GetOrderInfos(Strategy.BrokerAccount).Find(r => r.IsOpen() && r.OrderID == order.OrderID) == null)
                {
                    return;
                }

                ApmDiyArbi.AddCount(Privotec.Util.DiyArbiBusinessType.Order, Strategy.Contract.Name, Strategy.GetApmJson());
                var resultFollow = await Context.SendKeepFollow("UnInitiativeFollowConditionallyTrigger", order);
                if (resultFollow.IsError)
                {
                    ApmDiyArbi.AddError(Privotec.Util.DiyArbiBusinessType.Order, Strategy.Contract.Name, Strategy.GetApmJson(), resultFollow.ErrorMsg, "UnInitiativeFollowConditionallyTrigger");
                }
            }
            else
            {//风控触发转 被动腿插针
                // Combines the flags by type. Example: TIME_AND_TICK_OFFSET with time true and
                // offset false gives no trigger, while TIME_OR_TICK_OFFSET does trigger. Unknown
                // types never trigger.
                bool isTriggerRiskAttach = false;
                //确定是否要插针
                switch (Context.SettingConfig.UnInitiativeRiskAttach.RiskAttachType)
                {
                    case UnInitiativeLegRiskAttachType.TIME:
                        isTriggerRiskAttach = timeTrigger;
                        break;
                    case UnInitiativeLegRiskAttachType.TICK_OFFSET:
                        isTriggerRiskAttach = offsetTrigger;
                        break;
                    case UnInitiativeLegRiskAttachType.TIME_AND_TICK_OFFSET:
                        isTriggerRiskAttach = timeTrigger && offsetTrigger;
                        break;
                    case UnInitiativeLegRiskAttachType.TIME_OR_TICK_OFFSET:
                        isTriggerRiskAttach = timeTrigger || offsetTrigger;
                        break;
                    default:
                        break;
                }

                if (isTriggerRiskAttach)
                {
                    if (_dicOrderRiskAtch[order.OrderID].IsExecute)
                    {
                        return;
                    }

                    _dicOrderRiskAtch[order.OrderID].IsExecute = true;

                    // A risk trigger hands the strategy over to the clean state.
                    Context.ChangeState("UnInitiativeRisk", StrategyStateType.Clean);
                }
            }


        }

        #endregion


        /// <summary>
        /// Also detaches the order event attached in the constructor.
        /// </summary>
        public void Dispose()
        {
            _semaphoreSlim.Dispose();

            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged -= Instance_OrderDataChanged;
        }
    }

    #region 被动腿风控
    /// <summary>
    /// Per-order risk state. The two trigger flags are combined by type, and IsExecute blocks
    /// repeat actions.
    /// </summary>
    internal class RiskAttachStatus
    {
        public bool TimeTrigger { get; set; }
        public bool OffsetTrigger { get; set; }
        public bool IsExecute { get; set; }
    }
    internal class BackHandArg
    {
        internal string OrderID { get; set; }
        internal double Price { get; set; }
        internal string Symbol { get; set; }
    }
    #endregion
}
