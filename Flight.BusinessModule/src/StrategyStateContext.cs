/*
 * Runs one arbitrage strategy's state machine and tracks how far each leg has been ordered and
 * filled. ExecuteForward loops on a background task, calling EnterState, MoveNext and ExitState on
 * the current state until the state becomes null or a step returns an error; ChangeState swaps the
 * state that the loop picks up next, and End clears it. While the loop runs, the context listens
 * to the order manager's order-change, order-error and transaction events and updates leg totals
 * under a shared lock. From those totals it decides whether to send passive orders, return to
 * condition triggering, or finish. Helpers cancel and resend orders at new prices, ending the
 * machine when a cancel or chase fails for an order that is not fully dealt.
 */
namespace Flight.BusinessModule
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Flight.Base;
    using Privotec.Util;
    using Jalsavan.Sdk;
    using static Flight.BusinessModule.DiyArbitrageTrade.DiyArbiTradeHelper;

    /// <summary>
    /// StrategyStateContext
    /// 主要维护状态机的状态、成交数量、追单，是单一策略内部的状态管理。
    /// </summary>
    public class StrategyStateContext
    {
        // 撤单时需要等待1.5秒，防止撤单的时候，行情已经发生了变化
        private const int CANCEL_WAIT_MILSECONDS = 1500;

        /// <summary>
        /// 状态字典
        /// </summary>
        private Dictionary<StrategyStateType, IStrategyState> _dicStates = new Dictionary<StrategyStateType, IStrategyState>();

        /// <summary>
        /// 状态机的状态
        /// </summary>
        private IStrategyState _currentState;

        /// <summary>
        /// 避免重复启动状态机
        /// </summary>
        private bool _isExecuteForward;

        /// <summary>
        /// 记录是否开始下单
        /// </summary>
        private bool _isStartOrder;

        /// <summary>
        /// Initiative-leg fills already seen by HandleInitiativeTransactionChanged, deduplicated by
        /// ExecutionID. The Volume of the first entry is used as a running pool of initiative
        /// volume that passive orders have not yet matched.
        /// </summary>
        private List<TransactionInfo> _listInitiativeTransaction = new List<TransactionInfo>();

        /// <summary>
        /// Serialises HandleInitiativeTransactionChanged across concurrent transaction callbacks,
        /// so only one handler at a time reads and consumes the pooled initiative volume.
        /// </summary>
        private AsyncLock _asyncLock = new AsyncLock();

        /// <summary>
        /// 避免重复结束状态机
        /// </summary>
        private bool _isAlreadyInvokeEnd;

        /// <summary>
        /// 当前折算数量
        /// </summary>
        /// <value>The init order quantity.</value>
        public int InitiativeOrderQuantity { get; set; }

        /// <summary>
        /// Sets the strategy.
        /// </summary>
        /// <value>The strategy.</value>
        public DiyArbiStrategy Strategy { get; set; }

        /// <summary>
        /// Sets the cfg config.
        /// </summary>
        /// <value>The cfg config.</value>
        public DiyArbitrageSettingConfig SettingConfig { get; set; }

        /// <summary>
        /// Sets a value indicating whether this <see cref="T:Flight.BusinessModule.StrategyStateContext"/> can forward.
        /// </summary>
        /// <value><c>true</c> if can forward; otherwise, <c>false</c>.</value>
        public bool CanForward
        {
            // True only while a state is set, that state is not a PauseState, and the context is
            // not finished. The event handlers and the follow helpers check it so that callbacks
            // arriving after a pause or an end are ignored.
            get
            {
                return this._currentState != null && !(this._currentState is PauseState) && !this._isFinished;
            }
        }

        /// <summary>
        /// 完成类型
        /// </summary>
        private StrategyFinishedType _finishedType;

        /// <summary>
        /// The started.
        /// </summary>
        public event Action<DiyArbiStrategy> OnStarted;

        /// <summary>
        /// The finish.
        /// </summary>
        public event Action<DiyArbiStrategy, StrategyFinishedType, string> OnFinished;

        /// <summary>
        /// The running.
        /// </summary>
        public event Action<DiyArbiStrategy> OnRunning;

        /// <summary>
        /// The progress lock.
        /// </summary>
        private object _progressLock = new object();

        /// <summary>
        /// The dic order infos.
        /// </summary>
        private Dictionary<Code_F, List<OrderInfo>> _dicOrderInfoList = new Dictionary<Code_F, List<OrderInfo>>();

        /// <summary>
        /// Fills already counted into leg progress.
        /// </summary>
        private List<TransactionInfo> _listLegTransaction = new List<TransactionInfo>();

        /// <summary>
        /// Set by End and when ExecuteForward's loop exits. Once it is true, ChangeState and End do
        /// nothing and CanForward is false, so late callbacks cannot move a finished machine.
        /// </summary>
        private bool _isFinished = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Flight.BusinessModule.StrategyStateContext"/> class.
        /// </summary>
        /// <param name="strategy">Strategy.</param>
        public StrategyStateContext(DiyArbiStrategy strategy)
        {
            // States are added afterwards through RegisterState. SettingConfig must be assigned
            // before SendKeepFollow is used, because that method reads KeepFollowSeconds from it.
            this.Strategy = strategy;
        }

        /// <summary>
        /// Register the specified state.
        /// </summary>
        /// <param name="state">State.</param>
        public void RegisterState(StrategyStateType type, IStrategyState state)
        {
            // Registering a type that is already present replaces its state. ChangeState ignores
            // types that were never registered.
            this._dicStates[type] = state;
        }

        /// <summary>
        /// Changes the state.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="type">State type.</param>
        public void ChangeState(string source, StrategyStateType type)
        {
            LogHelper.Trade.LogInfo($"{this.Strategy.Contract.Name} {source} ChangeState to {type}");

            // After the machine has finished, transitions are rejected and logged, so a late event
            // cannot put a state back into the ended loop.
            if (this._isFinished)
            {
                LogHelper.Trade.LogError($"{this.Strategy.Contract.Name} already finished. {source} to {type}");
                return;
            }

            // 状态变更为null，则将策略状态机置为空
            if (type == StrategyStateType.None)
            {
                // A null state makes ExecuteForward's while loop exit once the current state's
                // step sequence returns.
                this._currentState = null;
                return;
            }

            // An unregistered type leaves the current state unchanged and writes no log entry.
            if (this._dicStates.TryGetValue(type, out var state))
            {
                // Switching to the state that is already current is skipped, so that state is not
                // paused.
                if (state == this._currentState)
                {
                    LogHelper.Trade.LogError($"{this.Strategy.Contract.Name} {source} already in {type}, skip");
                    return;
                }

                // The new state is installed before the old one is paused. As a result, when the
                // old state's awaited step returns, the loop's next check already sees the new
                // state.
                var oldState = this._currentState;
                this._currentState = state;
                oldState?.Pause();
            }
        }

        /// <summary>
        /// The start of the state machine.
        /// </summary>
        public async Task ExecuteForward()
        {
            // Only the first call runs the loop. Later calls return at once, even after the loop
            // has finished.
            if (this._isExecuteForward)
            {
                return;
            }

            this._isExecuteForward = true;
            ApmDiyArbi.AddCount(DiyArbiBusinessType.StateMachine, this.Strategy.Contract.Name, this.Strategy.GetApmJson());

            // The loop runs on a thread-pool task. Callers that await ExecuteForward resume only
            // after the machine has ended.
            await Task.Run(async () =>
            {
                try
                {
                    // Event handlers are attached only when the loop starts, so order and fill
                    // events raised before this point are not seen. Both exit paths below detach
                    // them.
                    this.RegisterEvents();

                    ResultInfo ret = new ResultInfo();

                    // Each pass runs the full Enter, MoveNext and Exit sequence of the state
                    // captured in curState. A ChangeState call in the middle of a pass takes
                    // effect at the next pass.
                    while (this._currentState != null)
                    {
                        // OnStarted is raised, and the order time stored, the first time the loop
                        // reaches InitiativeSendOrderState. _isStartOrder stops this from
                        // happening again on later passes.
                        if (this._currentState is InitiativeSendOrderState && !this._isStartOrder)
                        {
                            this._isStartOrder = true;
                            DiyArbiStrategyDbManager.Instance.UpdateOrderTime(this.Strategy.ID, DateTimeService.ServerTime);
                            this.OnStarted?.Invoke(this.Strategy);
                        }

                        // The state is captured so that all three calls and their log lines refer
                        // to the same state, even if _currentState changes while a step is
                        // awaited.
                        var curState = this._currentState;

                        LogHelper.Trade.LogInfo($"{this.Strategy.BrokerAccount} {this.Strategy.Contract.Name} {this.Strategy.ID} {curState.Name} begin EnterState");
                        // An error from any of the three steps breaks out of the loop with ret
                        // holding that error, so the final status check below sees it.
                        ret = await curState.EnterState();
                        if (ret.IsError)
                        {
                            LogHelper.Trade.LogError($"{this.Strategy.BrokerAccount} {this.Strategy.Contract.Name} {this.Strategy.ID} {curState.Name} EnterState error: {ret.ErrorMsg}");
                            break;
                        }

                        LogHelper.Trade.LogInfo($"{this.Strategy.BrokerAccount} {this.Strategy.Contract.Name} {this.Strategy.ID} {curState.Name} begin MoveNext");
                        ret = await curState.MoveNext();
                        if (ret.IsError)
                        {
                            LogHelper.Trade.LogError($"{this.Strategy.BrokerAccount} {this.Strategy.Contract.Name} {this.Strategy.ID} {curState.Name} movenext error: {ret.ErrorMsg}");
                            break;
                        }

                        LogHelper.Trade.LogInfo($"{this.Strategy.BrokerAccount} {this.Strategy.Contract.Name} {this.Strategy.ID} {curState.Name} begin ExitState");
                        ret = await curState.ExitState();
                        if (ret.IsError)
                        {
                            LogHelper.Trade.LogError($"{this.Strategy.BrokerAccount} {this.Strategy.Contract.Name} {this.Strategy.ID} {curState.Name} ExitState error: {ret.ErrorMsg}");
                            break;
                        }
                    }

                    // Only an error result sets the finish type here. Otherwise the type set
                    // earlier by EndStateMachine is kept, for example Successed after every part
                    // has filled.
                    if (ret.IsError)
                    {
                        this._finishedType = StrategyFinishedType.Error;
                        ApmDiyArbi.AddError(DiyArbiBusinessType.StateMachine, this.Strategy.Contract.Name, this.Strategy.GetApmJson(), ret.ErrorMsg, nameof(this.ExecuteForward));
                    }

                    // If End has already raised OnFinished with an error message, this call does
                    // nothing because of the _isAlreadyInvokeEnd flag.
                    this.InvokeEndEvent(ret);
                    this.UnRegisterEvents();
                    this._isFinished = true;
                }
                catch (Exception e)
                {
                    // An unexpected exception is reported as an error finish with code -1 and the
                    // exception message, and the handlers are still detached.
                    APMLogger.AddTradeExceptionAndLocal(e, "StrategyStateContext.ExecuteForward", "");
                    this._isFinished = true;
                    this._finishedType = StrategyFinishedType.Error;
                    this.InvokeEndEvent(new ResultInfo(-1, e.Message));
                    this.UnRegisterEvents();
                }
            });
        }

        /// <summary>
        /// 结束状态机
        /// </summary>
        /// <param name="finishedType">Finished type.</param>
        public void EndStateMachine(string source, StrategyFinishedType finishedType)
        {
            // End is called with an empty message, so OnFinished is not raised here. The finish
            // type is reported when ExecuteForward's loop sees the null state and calls
            // InvokeEndEvent.
            this._finishedType = finishedType;
            this.End(source);
        }

        public void EndStateMachine(string source, string errorMsg)
        {
            // This overload raises OnFinished at once with the message. The APM error record is
            // written even if the context had already finished.
            this._finishedType = StrategyFinishedType.Error;
            this.End(source, errorMsg);
            ApmDiyArbi.AddError(DiyArbiBusinessType.StateMachine, this.Strategy.Contract.Name, this.Strategy.GetApmJson(), errorMsg, source);
        }

        /// <summary>
        /// Marks the context finished, clears the state and pauses the old state, so that its
        /// pending step can return and the loop can exit.
        /// </summary>
        private void End(string source, string errorMsg = "")
        {
            LogHelper.Trade.LogInfo($"{this.Strategy.Contract.Name} {this.Strategy.ID} {source} EndStateMachine {errorMsg}");
            if (this._isFinished)
            {
                LogHelper.Trade.LogError(this.Strategy.Contract.Name + " " + this.Strategy.ID + " already finished.");
                return;
            }
            this._isFinished = true;
            // Only a non-empty message raises the end event here. Otherwise the event is left to
            // ExecuteForward.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                this.InvokeEndEvent(new ResultInfo(-1, errorMsg));
            }
            var curState = this._currentState;
            this._currentState = null;
            curState?.Pause();
        }

        /// <summary>
        /// 计算当前还需要下几份
        /// </summary>
        /// <returns></returns>
        public int GetLeftParts()
        {
            lock (this._progressLock)
            {
                // Each leg's completed parts are subtracted from Parts, and the smallest remainder
                // wins, so the leg that has progressed furthest decides the result. Example: Parts
                // 5, leg A has Quantity 2 and 4 filled (2 parts), leaving 3; leg B has Quantity 1
                // and 1 filled, leaving 4. The result is 3.
                int parts = this.Strategy.Parts;
                foreach (var leg in this.Strategy.OrderList)
                {
                    var part = leg.TotalFilled.Divide(leg.Quantity);
                    parts = Math.Min(parts, this.Strategy.Parts - part);
                }

                return parts;
            }
        }

        /// <summary>
        /// 计算当前主动腿超发的手数
        /// </summary>
        /// <returns></returns>
        public int GetInitiativeOverQuantity()
        {
            // Without an initiative leg there is nothing to over-send, so the result is 0.
            var initiativeLeg = this.Strategy.OrderList.Find(r => r.OrderCode == this.Strategy.InitiativeCode);
            if (initiativeLeg == null)
            {
                return 0;
            }

            lock (this._progressLock)
            {
                double diffProgress = 0;
                double temp = 0;
                // temp holds the progress of the last initiative leg seen before the first passive
                // leg, in GetOrderedList's order. The loop stops at that passive leg. If there is
                // no passive leg, diffProgress stays 0.
                foreach (var leg in this.Strategy.GetOrderedList())
                {
                    var progress = (double)leg.TotalFilled / leg.Quantity;
                    if (leg.IsInitiative)
                    {
                        temp = progress;
                    }
                    else
                    {
                        diffProgress = temp - progress;
                        break;
                    }
                }

                // Progress is filled divided by per-part quantity. Example: initiative Quantity 2
                // with 6 filled gives 3.0, and passive Quantity 1 with 2 filled gives 2.0. The
                // difference of 1.0 times 2 means 2 lots over-sent. A negative difference is
                // clamped to 0.
                return Math.Max(0, (int)Math.Round(diffProgress * initiativeLeg.Quantity));
            }
        }

        /// <summary>
        /// The start order quantity.
        /// </summary>
        /// <param name="orderQuantity">Order quantity.</param>
        /// <param name="canceledQuantity">Canceled quantity.</param>
        public void UpdateInitiativeOrderQuantity(int orderQuantity = 0, int canceledQuantity = 0)
        {
            // The counter tracks initiative quantity ordered minus quantity cancelled. A negative
            // result is only logged, not corrected.
            lock (this._progressLock)
            {
                this.InitiativeOrderQuantity += orderQuantity;
                this.InitiativeOrderQuantity -= canceledQuantity;

                if (this.InitiativeOrderQuantity < 0)
                {
                    LogHelper.Trade.LogError($"{this.Strategy.Contract.Name} {this.Strategy.BrokerAccount}" +
                        $" InitiativeOrderQuantity < 0 {this.InitiativeOrderQuantity} {orderQuantity} {canceledQuantity}");
                }
            }
        }

        /// <summary>
        /// 追单
        /// </summary>
        /// <param name="source"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task<ResultInfo> SendKeepFollow(string source, OrderInfo order)
        {
            LogHelper.Trade.LogInfo(this.Strategy.Contract.Name + " " + source + " SendKeepFollow");
            // The first wait uses KeepFollowSeconds, and a negative setting is treated as zero.
            int timeOut = this.SettingConfig.KeepFollowSeconds;

            await Task.Delay(Math.Max(timeOut * 1000, 0));

            var orderCenter = AppService.TradeDataCenter.GetOrderInfos(this.Strategy.BrokerAccount).Find(r => r.OrderID == order.OrderID);
            // A regular order that is no longer open needs no chasing. Orders with any other
            // command always go on to the chase.
            if (orderCenter != null && !orderCenter.IsOpen() && orderCenter.Command == OrderCommand.Order)
            {
                return new ResultInfo(0, "ok");
            }

            int followCount = this.Strategy.Contract.FollowCount;
            int followTickAmount = this.Strategy.Contract.FollowTickAmount;
            // ExecuteKeepFollow is passed as the callback that cancels and resends at each chase
            // price. It reports back through its bool return value and keepFollowArg.Result.
            var ret = await OrderOperation.SendFollowOrder(order, timeOut, followCount, followTickAmount, ExecuteKeepFollow);

            if (ret.IsError)
            {
                LogHelper.Trade.LogError($"{this.Strategy.BrokerAccount} {ret.Data} {order.Symbol} {source} SendKeepFollow error: {ret.ErrorMsg}");
                // After a failed chase, the method waits and then looks up the order whose ID is
                // in ret.Data. The machine is ended only if that order exists and is not fully
                // dealt; otherwise the error is just returned.
                await Task.Delay(CANCEL_WAIT_MILSECONDS);
                orderCenter = AppService.TradeDataCenter.GetOrderInfos(this.Strategy.BrokerAccount).Find(r => r.OrderID == ret.Data);
                if (orderCenter != null && orderCenter.Status != OrderStatus.AllDealed)
                {
                    this.EndStateMachine(source, order.Symbol + " 追单失败：" + ret.ErrorMsg);
                }
            }

            return ret;
        }

        /// <summary>
        /// 主动腿撤单
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="order">Order.</param>
        public async Task<ResultInfo> InitiativeCancelOrder(string source, OrderInfo order)
        {
            // A paused or finished strategy refuses the cancel and returns -1.
            if (!this.CanForward)
            {
                return new ResultInfo(-1, "策略已暂停或结束");
            }

            // Regular orders are cancelled and then waited on. For other commands only the wait is
            // applied. A cancel error ends the machine unless the order is fully dealt or cannot
            // be found.
            if (order.Command == OrderCommand.Order)
            {
                var cancelArg = new CancelOrderArg
                {
                    OrderID = order.OrderID
                };
                var retCancel = await DiyArbiOrderManager.Instance.CancelOrder(this.Strategy.BrokerAccount, cancelArg);
                await Task.Delay(CANCEL_WAIT_MILSECONDS);
                if (retCancel.IsError)
                {
                    LogHelper.Trade.LogError($"{this.Strategy.BrokerAccount} {order.OrderID} {order.Symbol} {source} cancel order error: {retCancel.ErrorMsg}");
                    var orderCenter = AppService.TradeDataCenter.GetOrderInfos(this.Strategy.BrokerAccount).Find(r => r.OrderID == order.OrderID);
                    if (orderCenter != null && orderCenter.Status != OrderStatus.AllDealed)
                    {
                        this.EndStateMachine(source, order.Symbol + " 撤单失败：" + retCancel.ErrorMsg);
                    }
                    return retCancel;
                }
            }
            else
            {
                await Task.Delay(CANCEL_WAIT_MILSECONDS);
            }
            var initLeg = this.Strategy.OrderList.Find(r => r.OrderCode == this.Strategy.InitiativeCode);
            if (initLeg == null)
            {
                return new ResultInfo(-1, "主动腿下单参数不存在");
            }

            // 主动腿报单回报发送完之后，在计算主动腿的折算量
            var orderInfoCenter = AppService.TradeDataCenter.GetOrderInfos(this.Strategy.BrokerAccount).Find(r => r.OrderID == order.OrderID);
            if (orderInfoCenter == null)
            {
                return new ResultInfo(-1, "委托不存在");
            }

            // The order's unfilled remainder is removed from the initiative counter. Example:
            // Quantity 5 with 2 filled subtracts 3, so the counter keeps only what traded.
            this.UpdateInitiativeOrderQuantity(0, orderInfoCenter.Quantity - orderInfoCenter.Filled);

            // The over-sent lots are converted into initiative parts to decide whether a whole
            // extra part went out.
            var initiativeOverQuantity = this.GetInitiativeOverQuantity();
            var initiativeOverParts = initiativeOverQuantity.Divide(initLeg.Quantity);

            // 如果没有超发数量，则切换状态
            if (initiativeOverQuantity == 0 || (initiativeOverQuantity > 0 && initiativeOverParts < 1))
            {
                this.ChangeState(source, StrategyStateType.TriggerCondition);
            }
            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// 撤单后按指定价格重新报单
        /// </summary>
        /// <param name="strategyID">Strategy ID.</param>
        /// <param name="order">Order.</param>
        /// <param name="openPrice">Order price.</param>
        /// <returns></returns>
        public async Task<ResultInfo<string>> FollowOrder(string strategyID, OrderInfo order, double openPrice)
        {
            // For a regular order, a cancel error returns ok with null data when the order is gone
            // or fully dealt, meaning nothing was resent. Otherwise the cancel's error code is
            // returned.
            if (order.Command == OrderCommand.Order)
            {
                var cancelArg = new CancelOrderArg
                {
                    OrderID = order.OrderID
                };
                var retCancel = await DiyArbiOrderManager.Instance.CancelOrder(order.BrokerAccount, cancelArg);
                await Task.Delay(CANCEL_WAIT_MILSECONDS);
                if (retCancel.IsError)
                {
                    LogHelper.Trade.LogError($"{this.Strategy.BrokerAccount} {order.OrderID} {order.Symbol} cancel order error: {retCancel.ErrorMsg}");
                    var orderCenter = AppService.TradeDataCenter.GetOrderInfos(this.Strategy.BrokerAccount).Find(r => r.OrderID == order.OrderID);
                    if (orderCenter != null && orderCenter.Status != OrderStatus.AllDealed)
                    {
                        return new ResultInfo<string>(retCancel.ErrorNo, retCancel.ErrorMsg, null);
                    }
                    return new ResultInfo<string>(0, "ok", null);
                }
            }
            else
            {
                await Task.Delay(CANCEL_WAIT_MILSECONDS);
            }

            var code = new Code_F(order.Symbol);
            var varietyCode = code.GetVarietyCode();
            // The symbol's variety must be known to VarietyManager before an order is resent.
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return new ResultInfo<string>(-1, "品种代码：" + varietyCode + "不存在", null);
            }

            var orderInfo = AppService.TradeDataCenter.GetOrderInfos(order.BrokerAccount).Find(r => r.OrderID == order.OrderID);
            if (orderInfo == null)
            {
                return new ResultInfo<string>(-1, "委托不存在：" + order.OrderID, null);
            }

            // If the order became fully dealt during the cancel wait, there is nothing to resend,
            // so the method returns ok with null data.
            if (orderInfo.Status == OrderStatus.AllDealed)
            {
                return new ResultInfo<string>(0, "ok", null);
            }

            // The order is resent as a limit order at openPrice for the quantity still unfilled,
            // keeping the original symbol, exchange, offset, side and command.
            var orderArg = new SendOrderArg
            {
                Symbol = orderInfo.Symbol,
                Exchange = orderInfo.Exchange,
                Offset = orderInfo.Offset,
                OrderSide = orderInfo.OrderSide,
                Quantity = orderInfo.Quantity - orderInfo.Filled,
                OrderType = OrderType.LMT,
                Price = openPrice,
                OrderCommand = orderInfo.Command
            };

            // On success the SendOrder result is returned unchanged. On error the code is
            // normalised to -1 and a null message becomes empty.
            var sendResult = await DiyArbiOrderManager.Instance.SendOrder(orderInfo.BrokerAccount, strategyID, orderArg);
            if (sendResult.IsError)
            {
                return new ResultInfo<string>(-1, sendResult.ErrorMsg ?? "", null);
            }

            return sendResult;
        }

        /// <summary>
        /// 添加成交信息
        /// </summary>
        /// <param name="info">Info.</param>
        private async void OrderCenter_TransactionChanged(BrokerAccount account, TransactionInfo info)
        {
            // The handler ignores callbacks when the machine cannot move forward, when the fill
            // has no order ID or belongs to another account, or when the order manager does not
            // list the order under this strategy.
            if (!this.CanForward)
            {
                return;
            }

            if (info is null
                || string.IsNullOrEmpty(info.OrderID)
                || this.Strategy.BrokerAccount != account)
            {
                return;
            }

            bool result = await DiyArbiOrderManager.Instance.Contains(account, this.Strategy.ID, info.OrderID);
            if (!result)
            {
                return;
            }

            // Leg progress is updated before the completion checks, so those checks see this fill.
            var code = new Code_F(info.Symbol);
            this.UpdateLegProgress(code, info);

            // In Concurrent mode every leg is traded together, and the machine finishes once every
            // leg has filled Quantity × Parts. Other modes route by whether the fill is on the
            // initiative symbol.
            if (this.Strategy.Contract.TradeStrategy == ArbitrageTradeStrategy.Concurrent)
            {
                if (this.IsAllPartsFilled())
                {
                    this.EndStateMachine("Concurrent.AllPartsFilled", StrategyFinishedType.Successed);
                }
            }
            else
            {
                if (info.Symbol == this.Strategy.InitiativeCode.InstrumentId)
                {
                    // This call is not awaited. The handler orders itself through _asyncLock.
                    this.HandleInitiativeTransactionChanged(info);
                }
                else
                {
                    this.HandleUnInitiativeTransactionChanged();
                }
            }
        }

        /// <summary>
        /// 当策略委托信息发生变化时，更新委托成交合约的缓存
        /// </summary>
        /// <param name="order"></param>
        private async void Instance_OrderDataChanged(BrokerAccount account, string strategyId, OrderInfo order)
        {
            if (!this.CanForward)
            {
                return;
            }

            if (strategyId != this.Strategy.ID)
            {
                return;
            }
            if (account != this.Strategy.BrokerAccount)
            {
                return;
            }

            // 有可能报再多次报单回报的时候，第一个报单回报还没有赋值到订单结果变量中去，导致出现订单找不到的情况
            // 导致手数计算有问题，这里用etf期权来解决。
            // 后面如果期权和股票出现同样问题，则需要进一步解决该问题
            if (!await DiyArbiOrderManager.Instance.Contains(account, strategyId, order.OrderID))
            {
                return;
            }

            // Refreshes the leg's TotalOrdered from the latest order snapshot before the status
            // checks below.
            this.UpdateLegProgress(new Code_F(order.Symbol), order);

            if (order.Status == OrderStatus.CancelFailed)
            {
                LogHelper.Trade.LogError($"{this.Strategy.Contract.Name} {this.Strategy.BrokerAccount} {order.OrderID} {order.Symbol} cancel failed:{order.Note}");
            }

            // A full cancel that the order manager did not request counts as abnormal. It ends the
            // machine when the leg uses a regular order command or FAK/FOK is not enabled for the
            // account, so an expiring FAK/FOK order on an enabled account is tolerated.
            if (order.Status == OrderStatus.AllCancelled && !DiyArbiOrderManager.Instance.CancelOrderIds.Contains(order.OrderID))
            {
                var leg = this.Strategy.OrderList.Find(r => r.OrderCode.InstrumentId == order.Symbol);

                if (leg?.OrderCommand == OrderCommand.Order
                        || !DiyArbitrageTrade.DiyArbiTradeHelper.IsFakFokEnable(account))
                {
                    this.EndStateMachine("UnNormalCancel", $"{order.Symbol}被异常撤单");
                }
            }
        }

        /// <summary>
        /// 交易发生错误时
        /// </summary>
        /// <param name="account"></param>
        /// <param name="strategyId"></param>
        /// <param name="order"></param>
        private void Instance_ArbitrageOrderError(BrokerAccount account, string strategyId, OrderInfo order)
        {
            if (strategyId != this.Strategy.ID || account != this.Strategy.BrokerAccount)
            {
                return;
            }
            // Only a Rejected status ends the machine; other error callbacks are ignored.
            if (order.Status == OrderStatus.Rejected)
            {
                this.EndStateMachine("OrderError", order.Note);
            }
        }

        private void RegisterEvents()
        {
            // These three subscriptions are the only inputs for leg progress while the loop runs.
            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged += this.Instance_OrderDataChanged;
            DiyArbiOrderManager.Instance.ArbitrageOrderError += this.Instance_ArbitrageOrderError;
            DiyArbiOrderManager.Instance.TransactionChanged += this.OrderCenter_TransactionChanged;
        }

        private void UnRegisterEvents()
        {
            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged -= this.Instance_OrderDataChanged;
            DiyArbiOrderManager.Instance.ArbitrageOrderError -= this.Instance_ArbitrageOrderError;
            DiyArbiOrderManager.Instance.TransactionChanged -= this.OrderCenter_TransactionChanged;
            // Every registered state that implements IDisposable is disposed, so the states are
            // not reused after the machine ends.
            foreach (var item in this._dicStates)
            {
                (item.Value as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// 主动腿成交后，按成交份数发送被动腿委托
        /// </summary>
        /// <param name="info">Transaction info.</param>
        private async Task HandleInitiativeTransactionChanged(TransactionInfo info)
        {
            try
            {
                using (await this._asyncLock.LockAsync())
                {
                    // The Volume edits below are made on the value returned by DeepCopy, not on
                    // the event argument.
                    info = info.DeepCopy();
                    if (this._listInitiativeTransaction.Find(r => r.ExecutionID == info.ExecutionID) != null)
                    {
                        return;
                    }
                    this._listInitiativeTransaction.Add(info);

                    // The first stored fill acts as a pool: each later fill adds its volume to it
                    // and keeps zero itself. Example: per-part Quantity 3, with fills of 2 and
                    // then 2. The pool reaches 2 (no send), then 4, so one part is sent and 1 lot
                    // stays pooled.
                    var firstTrade = this._listInitiativeTransaction[0];
                    if (this._listInitiativeTransaction.Count > 1)
                    {
                        firstTrade.Volume = firstTrade.Volume + info.Volume;
                        info.Volume = 0;
                    }
                    if (firstTrade.Volume <= 0)
                    {
                        return;
                    }

                    var legArg = this.Strategy.OrderList.Find(r => r.OrderCode == this.Strategy.InitiativeCode);

                    // Each pass sends every whole part in the pool with one SendOrderList call and
                    // then subtracts them. After that the remainder is below Quantity, so the loop
                    // normally runs once.
                    while (this._listInitiativeTransaction[0].Volume >= legArg.Quantity)
                    {
                        int volume = firstTrade.Volume / legArg.Quantity;
                        if (volume <= 0)
                        {
                            break;
                        }
                        firstTrade.Volume = firstTrade.Volume - legArg.Quantity * volume;
                        // This cast requires a registered UnInitiativeSendOrder state of type
                        // UnInitiativeSendOrderState.
                        var retIoc = await (this._dicStates[StrategyStateType.UnInitiativeSendOrder] as UnInitiativeSendOrderState).SendOrderList(volume);
                        if (retIoc.IsError)
                        {
                            // A failed passive send ends the machine with the error. The loop then
                            // exits, because the pool is already below one part.
                            this.EndStateMachine("UnInitiativeSendOrderError", retIoc.ErrorMsg);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                APMLogger.AddTradeExceptionAndLocal(error, "StrategyStateContext.HandleInitiativeTransactionChanged", "");
            }
        }

        private void HandleUnInitiativeTransactionChanged()
        {
            try
            {
                // When a passive fill completes the current parts, the machine either finishes
                // with success or goes back to TriggerCondition for the next part.
                if (this.IsCurrentPartsComplete())
                {
                    if (this.IsAllPartsFilled())
                    {
                        this.EndStateMachine("Initiative.AllPartsFilled", StrategyFinishedType.Successed);
                    }
                    else
                    {
                        this.ChangeState("CurrentPartsCompleted", StrategyStateType.TriggerCondition);
                    }
                }
            }
            catch (Exception error)
            {
                APMLogger.AddTradeExceptionAndLocal(error, "StrategyStateContext.HandleUnInitiativeTransactionChanged", "");
            }
        }

        private async Task<bool> ExecuteKeepFollow(OrderInfo baseOrder, double price, int timeOut, KeepFollowArg keepFollowArg)
        {
            // Returning true stops the chase, with Result giving the outcome. Returning false
            // leaves Result at its default and asks for another step.
            keepFollowArg.Result = new ResultInfo();

            if (!this.CanForward)
            {
                // A paused or finished strategy stops the chase with code 0 rather than as a
                // failure.
                keepFollowArg.Result = new ResultInfo(0, "策略已暂停或结束");
                return true;
            }

            // For a regular order, the previous chase order is cancelled first. A cancel error
            // stops the chase, since that order may already have traded.
            if (baseOrder.Command == OrderCommand.Order)
            {
                var cancel = new CancelOrderArg
                {
                    OrderID = keepFollowArg.CancelOrderID
                };
                var retCancel = await DiyArbiOrderManager.Instance.CancelOrder(baseOrder.BrokerAccount, cancel);
                if (retCancel.IsError)
                {
                    //跟单撤单失败，有可能是这个单被成交了
                    keepFollowArg.Result = new ResultInfo(-1, "撤单失败，追价停止 \r\n原因：" + retCancel.ErrorMsg);
                    return true;
                }
                await Task.Delay(CANCEL_WAIT_MILSECONDS);
            }

            // 得到原来的下单的单子
            var order = AppService.TradeDataCenter.GetOrderInfos(baseOrder.BrokerAccount).Find(x => x.OrderID == keepFollowArg.CancelOrderID);
            if (order == null)
            {
                keepFollowArg.Result = new ResultInfo(-1, "撤单失败，查询已撤单委托失败");
                return true;
            }

            // A regular order that is still open after the cancel wait means the cancel is
            // unconfirmed, so the chase stops rather than sending a duplicate.
            if (baseOrder.Command == OrderCommand.Order && order.IsOpen())
            {
                keepFollowArg.Result = new ResultInfo(-1, "撤单未确认，追价停止");
                return true;
            }

            // The remaining unfilled quantity of the previous order is resent at the new price,
            // using the base order's type and command.
            var orderArg = new SendOrderArg
            {
                Symbol = baseOrder.Symbol,
                Exchange = baseOrder.Exchange,
                Offset = baseOrder.Offset,
                OrderSide = baseOrder.OrderSide,
                OrderType = baseOrder.OrderType,
                Price = price,
                Quantity = order.Quantity - order.Filled,
                OrderCommand = baseOrder.Command
            };

            var sendResult = await DiyArbiOrderManager.Instance.SendOrder(this.Strategy.BrokerAccount, this.Strategy.ID, orderArg);

            if (sendResult.IsError)
            {
                keepFollowArg.Result = new ResultInfo(-1, "委托失败，追价停止 \r\n原因：" + sendResult.ErrorMsg);
                return true;
            }

            // Waits timeOut seconds, with negative values treated as zero, before checking whether
            // the new order traded.
            await Task.Run(async () =>
            {
                await Task.Delay(Math.Max(timeOut * 1000, 0));
            });

            // 查询委托
            var orders = AppService.TradeDataCenter.GetOrderInfos(baseOrder.BrokerAccount);
            if (orders.Count == 0)
            {
                keepFollowArg.Result = new ResultInfo(-1, "查询委托失败，追价停止");
                return true;
            }

            // 更新委托号
            OrderInfo orderResult = null;

            // 跟单成功之后。
            if (!string.IsNullOrEmpty(sendResult.Data))
            {
                // The order ID returned by the send is tried first. If it is not found, the code
                // falls back to the newest order by OrderTime whose symbol, offset, side, price
                // and quantity match.
                orderResult = orders.Find(x => x.OrderID == sendResult.Data);
            }

            // 如果上面没有查询到委托号，则需要再把下单的查询一遍。
            if (orderResult == null)
            {
                var lstOrderId = orders.FindAll(x =>
                {
                    return x.Symbol == orderArg.Symbol
                        && x.Offset == orderArg.Offset
                        && x.OrderSide == orderArg.OrderSide
                        && x.Price == orderArg.Price
                        && x.Quantity == orderArg.Quantity;
                });

                if (lstOrderId != null)
                {
                    orderResult = lstOrderId.OrderByDescending(a => a.OrderTime).FirstOrDefault();
                }
            }

            // 如果还没有查询到委托号，则需要把上面的结果进行输出。
            if (orderResult == null)
            {
                keepFollowArg.Result = new ResultInfo(-1, "委托失败，追价停止 \r\n原因：未找到委托");
                return true;
            }

            // CancelOrderID moves to the newest order so that the next step cancels that order.
            keepFollowArg.CancelOrderID = orderResult.OrderID;
            // Any fill, partial or full, stops the chase as a success. An order with no fill
            // returns false so the chase can continue.
            if (orderResult.Status == OrderStatus.AllDealed || orderResult.Status == OrderStatus.PartialDealed)
            {
                var temp = string.Format("{0}委托报价{1}已成交", orderArg.Symbol, price);
                keepFollowArg.Result = new ResultInfo(0, "追价成功：\r\n" + temp);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 各腿成交进度，基于OrderCenter的报单状态的变化
        /// </summary>
        /// <param name="leg">Leg.</param>
        /// <param name="order">Order.</param>
        private void UpdateLegProgress(Code_F leg, OrderInfo order)
        {
            lock (this._progressLock)
            {
                // Only legs in OrderList are tracked. Each leg keeps its own list of order
                // snapshots in _dicOrderInfoList.
                var legArg = this.Strategy.OrderList.Find(r => r.OrderCode == leg);
                if (legArg != null)
                {
                    if (!this._dicOrderInfoList.TryGetValue(leg, out var orderInfos))
                    {
                        orderInfos = new List<OrderInfo>();
                        this._dicOrderInfoList[leg] = orderInfos;
                    }

                    var orders = AppService.TradeDataCenter.GetOrderInfos(this.Strategy.BrokerAccount);
                    var orderCenter = orders.Find(r => r.OrderID == order.OrderID);
                    // The trade data center's copy is stored instead of the event argument. If
                    // that copy is missing, the method returns before OnRunning is raised.
                    if (orderCenter == null)
                    {
                        return;
                    }

                    var orderInAll = orderInfos.Find(r => r.OrderID == orderCenter.OrderID);
                    if (orderInAll != null)
                    {
                        orderInfos.Remove(orderInAll);
                    }
                    // An older snapshot with the same ID is replaced first, so each order is
                    // counted once. TotalOrdered then sums New, PartialDealed, AllDealed and
                    // AllCancelled quantities minus the unfilled part of cancelled orders.
                    // Example: New 5 plus cancelled 4 with 1 filled gives 9 − 3 = 6.
                    orderInfos.Add(orderCenter);

                    // 先 计算取消的合同数量
                    var canCanceledAmount = orderInfos.Where(r => r.Status == OrderStatus.AllCancelled).Sum(r => r.Quantity - r.Filled);

                    // 计算所有未取消的合同数量
                    legArg.TotalOrdered = orderInfos.Where(r => r.Status == OrderStatus.New
                    || r.Status == OrderStatus.PartialDealed
                    || r.Status == OrderStatus.AllDealed
                    || r.Status == OrderStatus.AllCancelled).Sum(r => r.Quantity) - canCanceledAmount;

                    // OrderTime is set only once, when the leg first shows a non-zero ordered
                    // quantity.
                    if (legArg.OrderTime == DateTime.MinValue && legArg.TotalOrdered > 0)
                    {
                        legArg.OrderTime = DateTimeService.ServerTime;
                    }
                }
            }

            this.OnRunning?.Invoke(this.Strategy);
        }

        /// <summary>
        /// 各腿成交进度，基于OrderCenter的成交状态的变化
        /// </summary>
        /// <param name="leg">Leg.</param>
        /// <param name="tranInfo">Tran info.</param>
        private void UpdateLegProgress(Code_F leg, TransactionInfo tranInfo)
        {
            lock (this._progressLock)
            {
                var legArg = this.Strategy.OrderList.Find(r => r.OrderCode == leg);
                if (legArg != null)
                {
                    // A fill is counted once per OrderID and ExecutionID pair. The average price
                    // is weighted by volume. Example: average 100 over 2 lots plus 3 lots at 105
                    // gives (200 + 315) / 5 = 103.
                    if (this._listLegTransaction.Exists(r => r.OrderID == tranInfo.OrderID && r.ExecutionID == tranInfo.ExecutionID))
                    {
                        return;
                    }
                    this._listLegTransaction.Add(tranInfo);
                    legArg.FilledAvgPrice = (legArg.FilledAvgPrice * legArg.TotalFilled + tranInfo.Price * tranInfo.Volume) / (legArg.TotalFilled + tranInfo.Volume);
                    legArg.TotalFilled += tranInfo.Volume;
                }
            }

            this.OnRunning?.Invoke(this.Strategy);
        }

        private bool IsCurrentPartsComplete()
        {
            var initiativeLeg = this.Strategy.OrderList.Find(r => r.OrderCode == this.Strategy.InitiativeCode);
            if (initiativeLeg == null)
            {
                LogHelper.Trade.LogError(this.Strategy.Contract.Name + " " + this.Strategy.ID + " OrderList can not find InitiativeCode");
                return false;
            }

            lock (this._progressLock)
            {
                // The current parts are complete only when the initiative fill equals the net
                // initiative order quantity and is a whole number of parts. Each passive leg must
                // also have filled exactly that many parts. Example: initiative Quantity 2 with 4
                // filled is 2 parts, so a passive leg with Quantity 3 needs 6 filled.
                if (this.InitiativeOrderQuantity != initiativeLeg.TotalFilled || initiativeLeg.TotalFilled % initiativeLeg.Quantity != 0)
                {
                    return false;
                }

                var part = initiativeLeg.TotalFilled / initiativeLeg.Quantity;

                foreach (var leg in this.Strategy.OrderList)
                {
                    if (leg.IsInitiative)
                    {
                        continue;
                    }

                    if (part * leg.Quantity != leg.TotalFilled)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        private bool IsAllPartsFilled()
        {
            lock (this._progressLock)
            {
                bool isAllFilled = true;
                foreach (var leg in this.Strategy.OrderList)
                {
                    // Every leg must have filled exactly Quantity × Parts. A leg that has filled
                    // more than that also counts as not filled.
                    if (leg.TotalFilled != leg.Quantity * this.Strategy.Parts)
                    {
                        isAllFilled = false;
                        break;
                    }
                }

                if (isAllFilled)
                {
                    LogHelper.Trade.LogInfo(this.Strategy.Contract.Name + " " + this.Strategy.ID + " AllPartsFilled");
                }

                return isAllFilled;
            }
        }

        private void InvokeEndEvent(ResultInfo ret)
        {
            // Only the first call raises OnFinished. Later calls from End, the loop exit or the
            // exception path do nothing.
            if (this._isAlreadyInvokeEnd)
            {
                return;
            }

            this._isAlreadyInvokeEnd = true;
            this.OnFinished?.Invoke(this.Strategy, this._finishedType, ret.ErrorMsg);
        }
    }
}
