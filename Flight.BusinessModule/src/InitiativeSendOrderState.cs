/*
 * Runs the initiative leg of a combination arbitrage order as one state of the strategy state
 * machine. On entry it subscribes quotes for every leg that is not calculated. For synchronous
 * contracts, MoveNext sends all legs at once and then parks on a semaphore. Otherwise it sizes the
 * initiative leg from top-of-book volume, sends it, and hands over to UnInitiativeSendOrder.
 * Order-change events for sequential contracts track the sent ids, start delayed risk-control
 * cancels, and follow or cancel partially filled orders. Unfilled FOK and FAK cancellations return
 * the machine to TriggerCondition, and Pause unsubscribes quotes and releases any waiting
 * MoveNext.
 */
using Flight.Base;
using Flight.Quote;
using Flight.TradeCenter;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 套利-组合单：主动腿下单状态
    /// </summary>
    internal class InitiativeSendOrderState : IStrategyState, IDisposable
    {
        public DiyArbiStrategy Strategy { get; set; }

        public StrategyStateContext Context { get; set; }
        public string Name { get; set; } = "InitiativeSendOrderState";

        private Security _security;
        /// <summary>
        /// These are the two level-one volume fields GetParts requests: ask count for buy
        /// strategies and bid count for sell strategies.
        /// </summary>
        private List<QuoteField> _fields = new List<QuoteField>()
        {
            QuoteFields.bid_count_1,
            QuoteFields.ask_count_1,
        };

        /// <summary>
        /// Starts with zero permits, so a MoveNext waiting here stays parked until Pause releases
        /// one.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(0);
        /// <summary>
        /// Serialises the sending loop and the order-change handler, which both read and write
        /// _followOrderIdList.
        /// </summary>
        private AsyncLock _asyncLockInitiativeOrderIds = new AsyncLock();
        /// <summary>
        /// Holds the ids returned by SendOrder. An entry is replaced by the order's OrderID when a
        /// matching FrontID|SessionID|OrderRef update arrives, and removed on its first partial
        /// fill.
        /// </summary>
        private List<string> _followOrderIdList = new List<string>();
        /// <summary>
        /// Records the orders that already have risk control started, so each order id starts it at
        /// most once.
        /// </summary>
        private List<string> _riskAttachOrderIdList = new List<string>();
        /// <summary>
        /// Taken in SubLegsQuotation and used by ExitState to drop the same subscription.
        /// </summary>
        private int _legSubID;

        public InitiativeSendOrderState()
        {
            // Subscribes on construction to a singleton's event, so Dispose is needed to detach
            // this handler again.
            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged += Instance_OrderDataChanged;
        }

        public async Task<ResultInfo> MoveNext()
        {
            // Strategy must be assigned before the first call, and Context must be set as well.
            if (Strategy == null) return new ResultInfo(-1, "Property can not be null:Strategy");

            if (!Context.CanForward)
            {
                // Sends nothing when the context cannot go forward. The call waits until Pause
                // releases the semaphore, then reports success.
                await _semaphoreSlim.WaitAsync();
                return new ResultInfo(0, "ok");
            }

            // Resolved on every forward call; GetParts uses it for the realtime volume request.
            _security = DiyArbitrageHelper.GetSecurity(Strategy.Contract.Code);
            //高级策略--并发
            if (Strategy.Contract.TradeStrategy == ArbitrageTradeStrategy.Synchronous)
            {
                // Synchronous contracts send every leg for all remaining parts, then stay parked
                // on the semaphore instead of changing state. Only Pause releases them.
                var leftParts = Context.GetLeftParts();
                if(leftParts <= 0) return new ResultInfo(-1, "下单份数不足");

                var ret = await SendOrderInConcurrent(leftParts);
                if(ret.IsError) return ret;

                await _semaphoreSlim.WaitAsync();
                return ret;
            }

            //普通策略
            var retParts = await GetParts();
            // A parts request that fails or yields zero gives the same "not enough parts" result.
            if (retParts.IsError || retParts.Data <= 0) return new ResultInfo(-1, "下单份数不足");

            var legRet = await SendOrderInitiative(retParts.Data);
            if(legRet.IsError) return legRet;

            // Control passes to the passive-leg state only after the initiative orders were sent
            // without error.
            Context.ChangeState(nameof(InitiativeSendOrderState), StrategyStateType.UnInitiativeSendOrder);
            return new ResultInfo(0, "ok");
        }

        public async Task<ResultInfo> EnterState()
        {
            // This subscription pairs with the unsubscribe in ExitState through _legSubID.
            SubLegsQuotation();
            return new ResultInfo(0, "ok");
        }

        public async Task<ResultInfo> ExitState()
        {
            QuoteManager.Instance.QuoteRequestUnSub(_legSubID);
            return new ResultInfo(0, "ok");
        }

        public async Task<ResultInfo> Pause()
        {
            // Unsubscribes quotes first, then releases one permit so a MoveNext waiting on the
            // semaphore returns.
            await ExitState();
            _semaphoreSlim.Release();
            return new ResultInfo(0, "ok");
        }



        private async Task<ResultInfo> SendOrderInConcurrent(int leftParts)
        {
            // Builds every leg's order arguments before anything is sent, so a missing price on
            // any leg returns before a single order goes out. For example, 3 remaining parts and a
            // leg quantity of 2 give a volume of 6.
            var orderArgs = new List<SendOrderArg>();
            foreach (var legArg in Strategy.OrderList)
            {
                if (legArg.IsCalculate) continue;
                var volume = leftParts * legArg.Quantity;
                var price = await QuoteManager.Instance.RequestOrderQuote(legArg.OrderCode.InstrumentId, Strategy.Contract.AllOrderType, legArg.OrderSide);
                // An explicit leg price overrides the quote, although the quote request has
                // already run.
                if (!double.IsNaN(legArg.OrderPrice)) price = legArg.OrderPrice;
                if (double.IsNaN(price)) return new ResultInfo(-1, $"无法获取{legArg.OrderCode.InstrumentId} {Strategy.Contract.AllOrderType}价格");

                var retOrder = await DiyArbiOrderManager.GetSendOrderArgList(Strategy, legArg, volume, price);
                // A failed or empty argument list ends the method and returns that result
                // unchanged.
                if (retOrder.IsError || !retOrder.Data.Any()) return retOrder;

                orderArgs.AddRange(retOrder.Data);
            }

            // Orders are sent one at a time. The first send error stops the loop, and orders
            // already sent stay out.
            foreach (var orderArg in orderArgs)
            {
                var retSendOrder = await DiyArbiOrderManager.Instance.SendOrder(Strategy.BrokerAccount, Strategy.ID, orderArg);
                if (retSendOrder.IsError) return retSendOrder;
            }

            return new ResultInfo(0, "ok");
        }

        private async Task<ResultInfo> SendOrderInitiative(int parts)
        {
            
            // The initiative leg is the entry whose OrderCode equals Strategy.InitiativeCode.
            var legArg = Strategy.OrderList.Find(r => r.OrderCode == Strategy.InitiativeCode);
            if (legArg == null) return new ResultInfo(-1, Strategy.Contract.Name + "无法获取主动腿");
            var price = double.NaN;
            // A fixed leg price skips the quote request. Otherwise the quote for the contract's
            // initiative order type is used, and NaN means no price is available.
            if (!double.IsNaN(legArg.OrderPrice))
            {
                price = legArg.OrderPrice;
            }
            else
            {
                price = await QuoteManager.Instance.RequestOrderQuote(Strategy.InitiativeCode.InstrumentId, Strategy.Contract.InitiativeOrderType, legArg.OrderSide);
                if (double.IsNaN(price)) return new ResultInfo(-1, $"{Strategy.Contract.Name}无法获取{Strategy.InitiativeCode.InstrumentId} {Strategy.Contract.InitiativeOrderType}价格");
            }
            //跟随委托量
            var followOrder = Context.GetInitiativeOverQuantity();

            //(已进入策略状态机的)剩余份数
            var volume = parts * legArg.Quantity - followOrder;
            // Quantity the context already counts as over-sent on the initiative leg is
            // subtracted. For example, 4 parts × quantity 2 with 3 over gives 5 lots. With 1 part
            // × 1 and 1 over, the volume is 0 and the method fails.
            if (volume <= 0)
            {
                LogHelper.Trade.LogError($"{Strategy.Contract.Name} {Strategy.InitiativeCode.InstrumentId} SendOrder volume <= 0 {parts} {legArg.Quantity} {followOrder}");
                return new ResultInfo(-1, Strategy.Contract.Name + "获取主动腿下单手数异常");
            }

            var orderArgs = new List<SendOrderArg>();
            var retOrder = await DiyArbiOrderManager.GetSendOrderArgList(Strategy, legArg, volume, price);
            if (retOrder.IsError || !retOrder.Data.Any()) return retOrder;

            orderArgs.AddRange(retOrder.Data);
            if (!orderArgs.Any()) return new ResultInfo(-1, Strategy.Contract.Name + "获取下单参数失败，检查持仓手数");

            foreach (var baseOrderArg in orderArgs)
            {
                // The lock is held across each send, so the change handler cannot scan
                // _followOrderIdList before the new id is in it.
                using (await _asyncLockInitiativeOrderIds.LockAsync())
                {
                    var retSendOrder = await DiyArbiOrderManager.Instance.SendOrder(Strategy.BrokerAccount, Strategy.ID, baseOrderArg);
                    if (retSendOrder.IsError) return retSendOrder;

                    // Each successful send adds its quantity to the context's initiative order
                    // quantity before its id is recorded.
                    Context.UpdateInitiativeOrderQuantity(baseOrderArg.Quantity, 0);

                    // Skips an id that is already listed, so each id appears once.
                    if (!_followOrderIdList.Contains(retSendOrder.Data))
                    {
                        _followOrderIdList.Add(retSendOrder.Data);
                    }
                }
            }

            return new ResultInfo(0, "ok");
        }

        private async Task<ResultInfo<int>> GetParts()
        {
            var leftParts = Context.GetLeftParts();
            // Without IsTakeParts, the remaining parts are used as they are.
            if (!Strategy.IsTakeParts) return new ResultInfo<int>(0, "ok", leftParts);

            var data = await DataCenterWrap.RequestRealtimeV2(_security, _fields);
            var replyData = new RealtimeReplyData(data, _fields);

            var kv = replyData.data.FirstOrDefault();
            // A reply that lacks the requested security is treated as failure before kv is used.
            if (replyData.data.Count == 0 || !replyData.data.ContainsKey(_security))
            {
                LogHelper.Trade.LogError(Strategy.Contract.Name + " request bid1 ask1 failed");
                return new ResultInfo<int>(-1, Strategy.Contract.Name + "请求买卖量失败");
            }

            // Buy strategies are capped by ask volume and sell strategies by bid volume. For
            // example, 10 parts left and an ask count of 3 give 3 parts for a buy.
            if (Strategy.OrderSide == OrderSide.Buy && kv.Value.TryGetValue(QuoteFields.ask_count_1, out var ask1))
            {
                int askCount1 = ask1.ValueAsInt32New();
                return new ResultInfo<int>(0, "ok", Math.Min(leftParts, askCount1));
            }
            else if (Strategy.OrderSide == OrderSide.Sell && kv.Value.TryGetValue(QuoteFields.bid_count_1, out var bid1))
            {
                int bidCount1 = bid1.ValueAsInt32New();
                return new ResultInfo<int>(0, "ok", Math.Min(leftParts, bidCount1));
            }

            // Reached when the side's volume field is missing from the reply, or the side is
            // neither Buy nor Sell.
            return new ResultInfo<int>(-1, Strategy.Contract.Name + "获取买卖量失败");
        }

        private void SubLegsQuotation()
        {
            // Uses the quote manager's current InstanceID as this state's subscription id.
            // Calculated legs are not subscribed.
            _legSubID = QuoteManager.Instance.InstanceID;
            var legCodes = new List<Code_F>();
            foreach (var leg in Strategy.OrderList)
            {
                if (leg.IsCalculate) continue;
                legCodes.Add(leg.OrderCode);
            }

            QuoteManager.Instance.QuoteRequestSub(_legSubID, legCodes, null);
        }

        private async Task StartInitiativeRiskControl(OrderInfo info)
        {
            // Runs only for limit initiative orders with risk attach enabled, and only for orders
            // that carry no command.
            if (Strategy.Contract.InitiativeOrderType != OrderType.LMT || !Context.SettingConfig.InitiativeRiskAttach.IsOpen) return;
            if (info.Command != OrderCommand.None) return;

            //等待
            await Task.Delay(Context.SettingConfig.InitiativeRiskAttach.WaitForCancelSeconds * 1000);

            // After the configured wait (seconds × 1000, so 5 seconds becomes 5000 ms), the order
            // is looked up again in the account's order list. The cancel decision therefore uses
            // its latest status.
            var orderList = Jalsavan.Sdk.AppService.TradeDataCenter.GetOrderInfos(Strategy.BrokerAccount);
            if (!orderList.Any())
            {
                LogHelper.Trade.LogError(Strategy.Contract.Name + " riskattach can not find orderList");
                return;
            }

            var order = orderList.Find(r => r.OrderID == info.OrderID);
            if (order == null)
            {
                LogHelper.Trade.LogError(Strategy.Contract.Name + " riskattach can not find order:" + Strategy.InitiativeCode.InstrumentId + " " + info.OrderID);
                return;
            }
            // Only an order that is still open and not fully filled is cancelled through the
            // context. The attempt is counted, and a failed cancel is recorded as an error.
            if (order.IsOpen() && order.Status != OrderStatus.AllDealed)
            {
                ApmDiyArbi.AddCount(DiyArbiBusinessType.Order, Strategy.Contract.Name, Strategy.GetApmJson());
                var ret = await Context.InitiativeCancelOrder("InitiativeRiskControl", order);
                if (ret.IsError)
                    ApmDiyArbi.AddError(DiyArbiBusinessType.Order, Strategy.Contract.Name, Strategy.GetApmJson(), ret.ErrorMsg);
            }
        }

        public void Dispose()
        {
            _semaphoreSlim.Dispose();
            // Detaches from the singleton's event, so the manager stops calling into this state.
            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged -= Instance_OrderDataChanged;
        }

        private async void Instance_OrderDataChanged(BrokerAccount account, string strategyId, OrderInfo order)
        {
            try
            {
                // Ignores events while the context cannot go forward, events for another strategy
                // or account, and orders the manager does not hold for this strategy.
                if (!Context.CanForward) return;

                if (strategyId != Strategy.ID || account != Strategy.BrokerAccount)
                    return;
                if (!await DiyArbiOrderManager.Instance.Contains(account, strategyId, order.OrderID))
                    return;

                // Only sequential contracts react here, and only to orders on the initiative
                // instrument.
                if (Strategy.Contract.TradeStrategy == ArbitrageTradeStrategy.Sequential && order.Symbol == Strategy.InitiativeCode.InstrumentId)
                {
                    HandleInitiativeOrderChanged(order);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(InitiativeSendOrderState) + ".Instance_OrderDataChanged");
            }
        }

        private async Task HandleInitiativeOrderChanged(OrderInfo order)
        {
            try
            {
                // Shares its lock with SendOrderInitiative, so list updates and the sending loop
                // never interleave.
                using (await _asyncLockInitiativeOrderIds.LockAsync())
                {
                    //刷新旧的（跟单）id
                    var keyIndex = -1;
                    // Each stored key of the form FrontID|SessionID|OrderRef is compared with the
                    // update's fields. The first match is replaced by the OrderID so later updates
                    // find it by id, and keys with fewer than three parts are skipped.
                    foreach (var key in _followOrderIdList)
                    {

                        var splitKey = key.Split('|');
                        if (splitKey.Length >= 3)
                        {
                            //FrontID|SessionID|OrderRef
                            if (order.FrontID.ToString() == splitKey[0] && order.SessionID == splitKey[1] && order.OrderRef == splitKey[2])
                            {
                                keyIndex = _followOrderIdList.IndexOf(key);
                                break;
                            }
                        }
                    }
                    if (keyIndex >= 0)
                    {
                        _followOrderIdList[keyIndex] = order.OrderID;
                    }
                    //可撤单
                    if (order.Status == OrderStatus.New || order.Status == OrderStatus.PartialDealed)
                    {
                        //发起风控
                        if (!_riskAttachOrderIdList.Contains(order.OrderID))
                        {
                            // Each cancellable order starts risk control once. The delayed check
                            // runs outside this lock, because it is not awaited here.
                            _riskAttachOrderIdList.Add(order.OrderID);
                            StartInitiativeRiskControl(order);
                        }
                    }
                    // A partial fill is handled once per id. Removing the id means later
                    // partial-fill updates of the same order return early.
                    if (order.Status == OrderStatus.PartialDealed)
                    {
                        //有成交
                        if (!_followOrderIdList.Contains(order.OrderID))
                        {
                            return;
                        }
                        _followOrderIdList.Remove(order.OrderID); //有成交就剔除

                        // For limit orders with the Stop follow type, a plain or FAK order is
                        // cancelled for its remainder instead of being followed at the same price.
                        if (Strategy.Contract.InitiativeOrderType == OrderType.LMT && Strategy.Contract.InitiativeFollowType == InitiativeFollowType.Stop)     //跟随策略参数：不以同价格补充跟单
                        {
                            if (order.Command == OrderCommand.None || order.Command == OrderCommand.FAK)
                            {
                                //撤单
                                Context.InitiativeCancelOrder("PartialFillNoFollowCancelOrder", order);
                            }
                        }
                        // LINE and queue-plus types re-send at the current LINE quote. A failed
                        // follow ends the state machine with the error.
                        if (Strategy.Contract.InitiativeOrderType == OrderType.LINE || Strategy.Contract.InitiativeOrderType == OrderType.PARTICIPATE_IN_THE_QUEUE_PLUS)
                        {
                            if (order.Command == OrderCommand.None || order.Command == OrderCommand.FAK)
                            {
                                // If no LINE price is found no follow order is sent.
                                if (!QuoteManager.Instance.GetOrderQuote(order.Symbol, OrderType.LINE, order.OrderSide,
                                        out var followPrice))
                                {
                                    //对侧价格不可用
                                    LogHelper.Trade.LogError(Strategy.Contract.Name + " " + order.Symbol +
                                                             " can not get LINE price");
                                    return;
                                }

                                var ret = await Context.FollowOrder(Strategy.ID, order, followPrice);
                                if (ret.IsError)
                                {
                                    Context.EndStateMachine("InitiativeFollowError", order.Symbol+ " 跟单失败：" + ret.ErrorMsg);
                                }
                            }
                        }

                        //FAK停
                        if (Strategy.Contract.InitiativeOrderType == OrderType.LMT && Strategy.Contract.InitiativeFollowType == InitiativeFollowType.None)
                        {
                            // For limit orders with follow type None, the context is asked to keep
                            // following the partially filled order.
                            if (order.Command == OrderCommand.None || order.Command == OrderCommand.FAK)
                            {
                                Context.SendKeepFollow("InitiativeKeepFollow", order);
                            }
                        }
                    }
                    // A fully cancelled FOK order, or a FAK order cancelled with nothing filled,
                    // passes its quantity to the context's initiative quantity update. It then
                    // moves back to TriggerCondition.
                    if (order.Status == OrderStatus.AllCancelled)
                    {
                        //以下FOK单逻辑
                        if (order.Command == OrderCommand.FOK)
                        {
                            //FOK取消整个任务
                            Context.UpdateInitiativeOrderQuantity(0, order.Quantity);
                            Context.ChangeState("CancelledByFOK", StrategyStateType.TriggerCondition);
                        }

                        if (order.Command == OrderCommand.FAK && order.Filled == 0)
                        {
                            Context.UpdateInitiativeOrderQuantity(0, order.Quantity);
                            Context.ChangeState("CancelledByFAK", StrategyStateType.TriggerCondition);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(InitiativeSendOrderState) + ".HandleInitiativeOrderChanged");
            }
        }
    }
}
