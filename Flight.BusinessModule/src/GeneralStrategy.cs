/*
 * Runs a futures trading strategy for one symbol on one broker account. It subscribes to
 * connection, order, fill, quote and condition/stop-order events, and keeps local copies of
 * orders, per-fill position details and per-side aggregate positions. From these it recomputes
 * closed and floating profit as fills and quotes arrive. Start checks the variety and registers
 * the strategy; Stop cancels open orders and can close positions, then StrategyEnd marks it
 * Closed, unregisters it and unsubscribes. Orders from other sources, failed orders, a running
 * condition or stop order, a 15-second disconnection, or a reached stop threshold all end the run,
 * and listener events are raised on thread-pool tasks.
 */
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using VarietyInfo = Flight.Base.VarietyInfo;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 通用策略
    /// </summary>
    public class GeneralStrategy : ITradeStrategy
    {
        /// <summary>
        /// 策略运行信息
        /// </summary>
        public StrategyRunningInfo RunningInfo;
        /// <summary>
        /// Set by Start from the variety lookup and passed to every profit calculation, so the
        /// profit paths depend on Start having succeeded.
        /// </summary>
        protected VarietyInfo VarietyInfo;
        /// <summary>
        /// Last non-NaN price seen for Symbol, kept current even while stopping; used to recompute
        /// floating profit when a closing fill arrives.
        /// </summary>
        private double _lastPrice;
        /// <summary>
        /// Raised on a thread-pool task, and the lambda reads RunningInfo.ProfitInfo only when it
        /// runs, so a listener can see values written after the raise.
        /// </summary>
        public event Action<StrategyProfitInfo> OnProfitChanged;
        public event Action<StopStrategyMode, string> OnStrategyStoped;
        public event Action<StopStrategyMode> OnStrategyClosed;
        /// <summary>
        /// Raised synchronously inside InvokeOrderChanged when an order reaches AllDealed, giving
        /// subclasses a hook on full fills.
        /// </summary>
        protected event Action<OrderInfo> OnOrderFilled;

        /// <summary>
        /// One local record per OrderID, added or updated under _updateOrderLock; records for which
        /// IsOpen is false are not changed again.
        /// </summary>
        protected ConcurrentBag<OrderInfo> OrderInfos = new();
        /// <summary>
        /// Fills for Symbol on this account, appended in arrival order until the strategy is
        /// stopped.
        /// </summary>
        protected ConcurrentBag<TransactionInfo> TradeInfos = new();
        /// <summary>
        /// One entry per opening fill; closing fills reduce Volume in list order (first in, first
        /// out), and entries left at zero stay in the list.
        /// </summary>
        protected List<PositionDetail> PositionDetails = new();
        /// <summary>
        /// At most one aggregate per (Symbol, PosSide), rebuilt from PositionDetails by
        /// UpdatePositionInfo after each fill.
        /// </summary>
        public List<PositionInfo> PositionInfos = new();

        /// <summary>
        /// A fresh GUID per instance; the manage service receives it through ToGridStrategyInfo on
        /// both register and remove.
        /// </summary>
        public string ID { get; set; } = Guid.NewGuid().ToString();
        public StrategyType StrategyType { get; set; }
        public BrokerAccount BrokerAccount { get; set; }
        public StrategyState State { get; set; }
        public string Symbol { get; set; }
        public int Volume { get; set; }
        /// <summary>
        /// Read on every quote by CanTriggerStopOrder; null, or both values zero, disables the stop
        /// checks.
        /// </summary>
        public StrategyStopConfig StopConfig { get; set; }

        /// <summary>
        /// Subscribes to the services as soon as the object is built, so Dispose has to run to
        /// detach the handlers; Start's failure paths and StrategyEnd both call it.
        /// </summary>
        public GeneralStrategy(BrokerAccount account, StrategyType strategyType, string symbol)
        {
            StrategyType = strategyType;
            Symbol = symbol;
            BrokerAccount = account;

            // Every trade handler filters by BrokerAccount, because these services raise events
            // for all accounts.
            AppService.GetService<ITradeCallerService>().OnDisConnected += Trade_OnDisConnected;
            AppService.GetService<ITradeCallerService>().OnConnected += Trader_OnConnected;
            AppService.GetService<ITradeCallerService>().OnOrderChanged += Trade_OnOrderChanged;
            AppService.GetService<ITradeCallerService>().OnTransactionChanged += Trade_OnTradeChanged;

            // The quote event carries every symbol; Instance_ReadyDataed drops the ones that are
            // not Symbol.
            QuoteManager.Instance.ReadyDataed += Instance_ReadyDataed;

            AppService.GetService<IStopOrderOpService>().StopOrderChanged += StopOrderOp_StopOrderChanged;
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged += CondiOrderOp_CondiOrderChanged;
        }

        /// <summary>
        /// Detaches exactly the handlers the constructor attached, in the same services.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<ITradeCallerService>().OnDisConnected -= Trade_OnDisConnected;
            AppService.GetService<ITradeCallerService>().OnConnected -= Trader_OnConnected;
            AppService.GetService<ITradeCallerService>().OnOrderChanged -= Trade_OnOrderChanged;
            AppService.GetService<ITradeCallerService>().OnTransactionChanged -= Trade_OnTradeChanged;

            QuoteManager.Instance.ReadyDataed -= Instance_ReadyDataed;

            AppService.GetService<IStopOrderOpService>().StopOrderChanged -= StopOrderOp_StopOrderChanged;
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged -= CondiOrderOp_CondiOrderChanged;
        }

        /// <summary>
        /// Builds a new snapshot each call; the manage service gets separate objects for add and
        /// remove that share the same ID.
        /// </summary>
        public GridStrategyInfo ToGridStrategyInfo()
        {
            return new GridStrategyInfo
            {
                ID = ID,
                BrokerAccount = BrokerAccount,
                StrategyType = StrategyType,
                Symbol = Symbol,
                State = State
            };
        }

        /// <summary>
        /// Notifies listeners asynchronously, then starts Stop without closing positions; Stop is
        /// not awaited, so this returns once Stop reaches its first await.
        /// </summary>
        protected void TriggerStop(StopStrategyMode mode, string message)
        {
            Task.Run(() =>
            {
                OnStrategyStoped?.Invoke(mode, message);
            });

            Stop(mode, false, message);
        }

        /// <summary>
        /// Fails with -1 and unsubscribes when the variety code of Symbol is unknown or is not a
        /// plain futures product; on success sets Running, registers the strategy and creates
        /// RunningInfo with the start time.
        /// </summary>
        protected ResultInfo Start()
        {
            Code_F code = new Code_F(Symbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo))
            {
                Dispose();
                return new ResultInfo(-1, "不支持的期货品种");
            }

            if (VarietyInfo.ProductClass != ProductClass.Futures)
            {
                Dispose();
                return new ResultInfo(-1, "策略仅支持期货普通合约");
            }
            State = StrategyState.Running;

            AppService.GetService<IGridStrategyManageService>().AddRunningStrategy(ToGridStrategyInfo());

            RunningInfo = new StrategyRunningInfo { StartTime = DateTime.Now };
            return new ResultInfo(0, "策略开始运行");
        }

        /// <summary>
        /// 停止策略
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="isClosePosition">是否清楚持仓</param>
        /// <param name="note"></param>
        public async Task Stop(StopStrategyMode mode, bool isClosePosition, string note = "")
        {
            // Returning here makes a second Stop a no-op; State changes before the first await, so
            // a concurrent trigger from a quote or order event sees WaitingForClosed at once.
            if (State == StrategyState.WaitingForClosed || State == StrategyState.Closed)
                return;

            State = StrategyState.WaitingForClosed;
            // Running time is measured when the stop is requested, before cancellations finish.
            RunningInfo.RunningTime = DateTime.Now - RunningInfo.StartTime;
            try
            {
                LogInfo($"stopping by {mode.GetEnumDescription()}, isClose:{isClosePosition}, {note}");
                // ToList snapshots the bag so events adding orders during the awaits don't affect
                // the loop; orders are cancelled one at a time, and a failed cancel is logged
                // while the loop continues.
                List<OrderInfo> openOrders = OrderInfos.ToList().FindAll(x => x.Symbol == Symbol && x.IsOpen());
                foreach (var item in openOrders)
                {
                    ResultInfo result = await AppService.GetService<ITradeCallerService>().CancelOrder(new CancelOrderArg
                    {
                        OrderID = item.OrderID,
                        SourceType = TradeType.List,
                        Symbol = item.Symbol,
                        BrokerAccount = BrokerAccount,
                    }).ConfigureAwait(false);

                    if (result.IsError)
                        LogError(item.Symbol + " orderID:" + item.OrderID + $" cancelOrder:{result.ErrorMsg}");
                }

                // Set only after the cancels complete: fills and order updates arriving during the
                // cancel awaits are still tracked, later ones (including fills of closing orders)
                // are ignored, and the disconnection watcher stands down.
                _isStoped = true;

                // Floating profit is zeroed only when some aggregate still holds volume; quote
                // handling no longer runs in this state, so the zero is not overwritten.
                if (PositionInfos.Find(x => x.Position > 0) != null)
                {
                    //停止后，盈亏清0
                    lock (_updatePosLock)
                    {
                        RunningInfo.ProfitInfo.PositionProfit = 0;
                        RunningInfo.ProfitInfo.PositionProfitUnit = 0;
                    }
                    Task.Run(() =>
                    {
                        OnProfitChanged?.Invoke(RunningInfo.ProfitInfo);
                    });
                }

                // Closing uses the broker's reported positions, not the local aggregates.
                if (isClosePosition)
                {
                    await ClearPosition();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
            finally
            {
                LogInfo("stoped");
                // In finally, so the strategy reaches Closed even when a cancel or close throws.
                StrategyEnd(mode);
            }
        }

        /// <summary>
        /// Marks the strategy Closed, removes it from the manage service, detaches all handlers,
        /// then tells OnStrategyClosed listeners on a thread-pool task.
        /// </summary>
        private void StrategyEnd(StopStrategyMode mode)
        {
            State = StrategyState.Closed;
            AppService.GetService<IGridStrategyManageService>().RemoveStrategy(ToGridStrategyInfo());

            Dispose();
            Task.Run(() =>
            {
                OnStrategyClosed?.Invoke(mode);
            });
        }

        /// <summary>
        /// 清空持仓,通过市价平仓
        /// </summary>
        public async Task ClearPosition()
        {
            // Traffic control is turned off for this query; on error nothing is closed and the
            // method just logs and returns.
            var posRet = await AppService.GetService<ITradeCallerService>().GetPositionInfo(new GetPositionInfoArg()
            {
                UseTrafficControl = false,
                BrokerAccount = BrokerAccount
            }).ConfigureAwait(false);

            if (posRet.IsError)
            {
                LogError("ClearPosition, " + posRet.ErrorMsg);
                return;
            }
            // The virtual close type picks which quote supplies the closing order price; by
            // default that is the market quote.
            var closeOrderType = GetOrderTypeWhenClose();
            // Every broker position on Symbol for this account, long and short, is closed, whether
            // or not this strategy opened it.
            var posInfos = posRet.Data.FindAll(x => x.Symbol == Symbol);
            foreach (var pos in posInfos)
            {
                // Long positions are closed by selling, short ones by buying.
                OrderSide orderSide = pos.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;

                // Without a quote for the chosen close type this position is skipped.
                if (!QuoteManager.Instance.GetOrderQuote(pos.Symbol, closeOrderType, orderSide, out double closePrice))
                {
                    LogError("ClearPosition, " + pos.Symbol + closeOrderType.GetEnumDescription() + " GetOrderQuote is false");
                    continue;
                }
                // The booked profit uses the market quote rather than closePrice and is added
                // before the order is sent, so it stays in CloseProfit even if the close order
                // fails.
                QuoteManager.Instance.GetOrderQuote(pos.Symbol, OrderType.MKT, orderSide, out double marketPrice);
                double closeProfit = StrategyHelper.CalProfit(new(pos.Symbol), marketPrice, pos.OpenAvgPrice, pos.PosSide, pos.Position, VarietyInfo);
                lock (_updatePosLock)
                {
                    RunningInfo.ProfitInfo.CloseProfit += closeProfit;
                    // The unit value is recomputed from the running CloseProfit total, not only
                    // this position's part.
                    RunningInfo.ProfitInfo.CloseProfitUnit = StrategyHelper.GetProfitUnit(new(pos.Symbol), RunningInfo.ProfitInfo.CloseProfit, Volume, VarietyInfo);
                }
                Task.Run(() =>
                {
                    OnProfitChanged?.Invoke(RunningInfo.ProfitInfo);
                });

                // Positions are closed one after another; each call may send up to two orders.
                await ClearPosition(pos, closePrice);
            }
        }

        /// <summary>
        /// 平仓使用的订单类型
        /// </summary>
        /// <returns></returns>
        protected virtual OrderType GetOrderTypeWhenClose()
        {
            // Subclasses override this to close with another order type's quote as the limit
            // price.
            return OrderType.MKT;
        }

        /// <summary>
        /// 清空持仓
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="price">平仓价格</param>
        protected async Task ClearPosition(PositionInfo pos, double price)
        {
            OrderSide orderSide = pos.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;
            // Volume that can be closed now: total position less the frozen part.
            var p = pos.Position - pos.Frozen;
            // SHFE and INE need separate today and yesterday closes. Example: Position 10, Frozen
            // 2, TodayEnablePosition 3 gives p = 8, a CloseToday order for 3 and a CloseYesterday
            // order for 5; on other exchanges all 8 go as CloseYesterday.
            var closeVol = pos.Exchange == Exchange_F.SHFE || pos.Exchange == Exchange_F.INE ? p - pos.TodayEnablePosition : p;
            if (pos.Exchange == Exchange_F.SHFE || pos.Exchange == Exchange_F.INE)
            {
                if (pos.TodayEnablePosition > 0)
                    await SendOrder(pos.Symbol, pos.Exchange, orderSide, Offset.CloseToday, price, pos.TodayEnablePosition, true);
            }
            // Skipped when nothing remains, including when today's volume exceeds p and closeVol
            // goes negative. Both orders pass ignoreError, so a failure returns without retry or
            // stop.
            if (closeVol > 0)
                await SendOrder(pos.Symbol, pos.Exchange, orderSide, Offset.CloseYesterday, price, closeVol, true);
        }

        #region 事件响应

        /// <summary>
        /// 行情推送
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="quote"></param>
        private void Instance_ReadyDataed(string symbol, QuoteInfo quote)
        {
            // Other symbols, null quotes and NaN prices are dropped; the price is stored before
            // the state check so _lastPrice keeps moving during a stop.
            if (symbol != Symbol || quote is null || double.IsNaN(quote.LastPrice))
                return;
            _lastPrice = quote.LastPrice;
            // After a stop begins, floating profit and stop checks are no longer updated from
            // quotes.
            if (State == StrategyState.WaitingForClosed || State == StrategyState.Closed)
                return;

            lock (_updatePosLock)
            {
                // Floating profit over all aggregate positions at this price, plus its unit value,
                // written together under the position lock.
                RunningInfo.ProfitInfo.PositionProfit = UpdatePositionProfit(quote.LastPrice);
                RunningInfo.ProfitInfo.PositionProfitUnit = StrategyHelper.GetProfitUnit(new(symbol), RunningInfo.ProfitInfo.PositionProfit, Volume, VarietyInfo);
            }
            Task.Run(() =>
            {
                OnProfitChanged?.Invoke(RunningInfo.ProfitInfo);
            });

            // Runs after the profit update so the Amount and Unit checks see the new floating
            // value; the result is not used here.
            CanTriggerStopOrder(quote);
        }

        /// <summary>
        /// Sums CalProfit of each aggregate at the given price and writes each position's share
        /// into DropIncomeFloat; NaN yields 0. Both callers hold _updatePosLock.
        /// </summary>
        private double UpdatePositionProfit(double lastPrice)
        {
            if (double.IsNaN(lastPrice))
                return 0;
            double profit = 0;
            foreach (var item in PositionInfos)
            {
                double closeprofit = StrategyHelper.CalProfit(new(item.Symbol), lastPrice, item.OpenAvgPrice, item.PosSide, item.Position, VarietyInfo);
                item.DropIncomeFloat = closeprofit;
                profit += closeprofit;
            }
            return profit;
        }

        /// <summary>
        /// Starts as connected; only connect and disconnect events for this account change it.
        /// </summary>
        private bool _isConnected = true;

        private void Trader_OnConnected(BrokerAccount account, string address)
        {
            if (account != BrokerAccount)
                return;
            _isConnected = true;
        }

        /// <summary>
        /// A disconnection starts the 15-second watcher unless Stop has already passed its
        /// cancellations.
        /// </summary>
        private void Trade_OnDisConnected(BrokerAccount account, string address)
        {
            if (account != BrokerAccount)
                return;
            _isConnected = false;
            if (_isStoped)
                return;
            OnDisConnected();
        }

        /// <summary>
        /// Blocks a pool thread for 15 seconds; if the account reconnected or Stop ran meanwhile it
        /// does nothing, else it notifies and calls StrategyEnd directly, so open orders are not
        /// cancelled and profit is not zeroed.
        /// </summary>
        private void OnDisConnected()
        {
            Task.Run(() =>
            {
                Thread.Sleep((int)TimeSpan.FromSeconds(15).TotalMilliseconds);
                if (_isConnected || _isStoped)
                    return;
                LogError("交易断线结束");

                Task.Run(() =>
                {
                    OnStrategyStoped?.Invoke(StopStrategyMode.DisConnected, "交易网络已断开，已结束运行" + StrategyType.GetEnumDescription() + "，请检查您网络和持仓");
                });
                StrategyEnd(StopStrategyMode.DisConnected);
            });
        }

        /// <summary>
        /// Set by Stop after its cancellations; gates the order and fill handlers and the
        /// disconnection watcher.
        /// </summary>
        private bool _isStoped;

        private void CondiOrderOp_CondiOrderChanged(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            if (account != BrokerAccount)
                return;
            // The third argument is a source label that only appears in the stop message.
            ConditionOrderChanged(condiOrder.Symbol, condiOrder.CondiOrderStatus, "条件单");
        }

        private void StopOrderOp_StopOrderChanged(BrokerAccount account, StopOrderInfo stopOrder)
        {
            if (account != BrokerAccount)
                return;
            ConditionOrderChanged(stopOrder.Symbol, stopOrder.StopOrderStatus, "损盈单");
        }

        /// <summary>
        /// Any condition or stop order that becomes Running on Symbol counts as outside trading and
        /// stops the strategy without closing positions; ignored once a stop has begun.
        /// </summary>
        private void ConditionOrderChanged(string symbol, ConditionStatus status, string source)
        {
            if (State == StrategyState.WaitingForClosed || State == StrategyState.Closed)
                return;

            if (symbol == Symbol && status == ConditionStatus.Running)
            {
                Task.Run(() =>
                {
                    OnStrategyStoped?.Invoke(StopStrategyMode.MeiTraderHand, Symbol + "有其他来源(" + source + ")的报单");
                });
                Stop(StopStrategyMode.MeiTraderHand, false, Symbol + "有其他来源(" + source + ")的报单");
            }
        }

        /// <summary>
        /// 成交事件
        /// </summary>
        /// <param name="info"></param>
        private void Trade_OnTradeChanged(BrokerAccount account, TransactionInfo info)
        {
            if (account != BrokerAccount)
                return;
            if (info.Symbol != Symbol || _isStoped)
                return;
            // Open fills add a detail; any other offset (close, close today, close yesterday)
            // reduces details.
            TradeInfos.Add(info);
            if (info.Offset == Offset.Open)
            {
                AddPositionDeatil(info);
            }
            else
            {
                UpdatePositionDeatil(info);
            }
        }

        /// <summary>
        /// Guards lookup-then-add or update on OrderInfos, so two events for one OrderID can't both
        /// add a record.
        /// </summary>
        private readonly object _updateOrderLock = new();
        /// <summary>
        /// Guards PositionDetails, PositionInfos and the profit fields, which quote and fill
        /// handlers write from different threads.
        /// </summary>
        private readonly object _updatePosLock = new();

        /// <summary>
        /// 报单事件
        /// </summary>
        /// <param name="OrderInfo"></param>
        private void Trade_OnOrderChanged(BrokerAccount account, OrderInfo info)
        {
            if (account != BrokerAccount)
                return;
            if (info.Symbol != Symbol || _isStoped)
                return;
            // Checked before the OrderID test, so a full cancellation stops the strategy even when
            // the event has no OrderID; the order's note becomes the stop reason.
            if (info.Status == OrderStatus.AllCancelled)
            {
                Task.Run(() =>
                {
                    OnStrategyStoped?.Invoke(StopStrategyMode.MeiTraderHand, info.Note);
                });
                Stop(StopStrategyMode.MeiTraderHand, false, info.Note);
                return;
            }

            // Without an OrderID the event can't be matched to a stored order.
            if (string.IsNullOrWhiteSpace(info.OrderID))
                return;

            // An order on Symbol placed from another source stops the strategy without closing
            // positions.
            if (info.OrderSource == OrderSource.Others)
            {
                Task.Run(() =>
                {
                    OnStrategyStoped?.Invoke(StopStrategyMode.MeiTraderHand, Symbol + "有其他来源的报单");
                });
                Stop(StopStrategyMode.MeiTraderHand, false, "有其他来源的报单");
                return;
            }
            InvokeOrderChanged(info);
        }

        /// <summary>
        /// An event for a stored order whose IsOpen is false is dropped, so a late or repeated
        /// event after the final state neither updates the record nor counts a trade.
        /// </summary>
        private void InvokeOrderChanged(OrderInfo info)
        {
            lock (_updateOrderLock)
            {
                OrderInfo stored = OrderInfos.FirstOrDefault(x => x.OrderID == info.OrderID);
                if (stored != null && !stored.IsOpen())
                {
                    return;
                }
                // AddOrUpdateOrderInfo takes the same lock again; C# locks are re-entrant on the
                // same thread, so this does not block.
                AddOrUpdateOrderInfo(info);
            }
            if (info.Status == OrderStatus.AllDealed)
            {
                // Incremented outside the lock, after the stored record has taken the new status.
                RunningInfo.TradeCount++;
                OnOrderFilled?.Invoke(info);
            }
        }

        #endregion 事件响应

        #region 报单部分

        /// <summary>
        /// 报单
        /// </summary>
        /// <returns></returns>
        protected async Task<ResultInfo<string>> SendOrder(string symbol, Exchange_F exchange, OrderSide orderSide, Offset offset, double price, int volume, bool ignoreError = false)
        {
            // Order type is fixed to LMT here; callers choose the price, such as a market quote
            // used as the limit.
            SendOrderArg orderArg = new()
            {
                Symbol = symbol,
                Exchange = exchange,
                OrderSide = orderSide,
                Offset = offset,
                OrderType = OrderType.LMT,
                Price = price,
                Quantity = volume,
                SourceType = TradeType.List,
                BrokerAccount = BrokerAccount,
            };

            //需要传入账户Key
            var result = await AppService.GetService<ITradeCallerService>().SendOrder(orderArg).ConfigureAwait(false);
            // With ignoreError a failed first send is returned as is: no retry, no stop, no local
            // record.
            if (result.IsError && ignoreError)
                return result;

            // CheckResult may resend once and may stop the strategy; the final result is what the
            // caller sees.
            result = await CheckResult(orderArg, result).ConfigureAwait(false);
            // Only a successful result with a non-empty Data that has no '|' is recorded locally
            // under that ID.
            if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Data) && !result.Data.Contains('|'))
                AddLocalOrderInfo(orderArg, result.Data);

            return result;
        }

        /// <summary>
        /// 校验下单失败结果
        /// </summary>
        /// <param name="orderArg"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private async Task<ResultInfo<string>> CheckResult(SendOrderArg orderArg, ResultInfo<string> result)
        {
            // Closing orders are resent once after one second; opening orders are not. If the
            // result is still an error, listeners are told and Stop starts without closing
            // positions, unawaited.
            if (result.IsError)
            {
                if (orderArg.Offset == Offset.CloseYesterday || orderArg.Offset == Offset.CloseToday)
                {
                    //平仓单失败尝试再次报单
                    await Task.Delay(1000).ConfigureAwait(false);
                    LogWarn("SendOrder try again");
                    result = await AppService.GetService<ITradeCallerService>().SendOrder(orderArg).ConfigureAwait(false);
                }
            }

            if (result.IsError)
            {
                Task.Run(() =>
                {
                    OnStrategyStoped?.Invoke(StopStrategyMode.MeiTraderHand, " 报单失败：" + result.ErrorMsg);
                });
                Stop(StopStrategyMode.MeiTraderHand, false, "报单失败：" + result.ErrorMsg);
            }

            return result;
        }

        /// <summary>
        /// 添加本地报单
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="orderNo"></param>
        protected void AddLocalOrderInfo(SendOrderArg arg, string orderNo)
        {
            // Creates a local Inserted record so GetOpenOrder can find the order before the
            // broker's order event arrives.
            OrderInfo info = new()
            {
                Symbol = arg.Symbol,
                Exchange = arg.Exchange,
                OrderSide = arg.OrderSide,
                Offset = arg.Offset,
                OrderType = OrderType.LMT,
                Price = arg.Price,
                Quantity = arg.Quantity,
                OrderSource = OrderSource.List,
                OrderID = orderNo,
                Status = OrderStatus.Inserted
            };
            // onlyAdd keeps this placeholder from overwriting a record that the broker's event
            // already stored.
            AddOrUpdateOrderInfo(info, true);
        }

        /// <summary>
        /// 添加/更新报单
        /// </summary>
        /// <param name="orderInfo"></param>
        protected void AddOrUpdateOrderInfo(OrderInfo orderInfo, bool onlyAdd = false)
        {
            lock (_updateOrderLock)
            {
                OrderInfo info = OrderInfos.FirstOrDefault(x => x.OrderID == orderInfo.OrderID);
                // An existing record is left alone when onlyAdd is set or it is no longer open;
                // otherwise only Status, Filled and Note are copied in.
                if (info is not null)
                {
                    if (onlyAdd)
                        return;

                    if (!info.IsOpen())
                        return;

                    info.Status = orderInfo.Status;
                    info.Filled = orderInfo.Filled;
                    info.Note = orderInfo.Note;
                }
                else
                {
                    // A deep copy is stored, so later changes to the caller's object don't reach
                    // the stored record.
                    OrderInfo newInfo = orderInfo.DeepCopy();
                    OrderInfos.Add(newInfo);
                }
            }
        }

        /// <summary>
        /// 获取订单信息，有时会获取是失败，需要重试
        /// </summary>
        protected async Task<OrderInfo> FindFirstOpenOrder(string symbol, Offset offset = Offset.Open, int retryTimes = 2, int retryInterval = 100)
        {
            // Polls the local records when no open order is there yet. Example: on a Quick counter
            // with default arguments it tries 4 more times 150 ms apart (up to 600 ms), else 2
            // times 100 ms apart; returns null if none appears.
            var order = GetOpenOrder(symbol, offset);
            if (order is null)
            {
                if (BrokerAccount.GetCounterType() == CounterType.Quick && retryTimes == 2)
                {
                    retryTimes = 4;
                    retryInterval = 150;
                }
                for (int i = 1; i <= retryTimes; i++)
                {
                    await Task.Delay(retryInterval);
                    order = GetOpenOrder(symbol, offset);
                    if (order is not null)
                        break;
                }
            }
            return order;
        }

        public OrderInfo GetOpenOrder(string symbol, Offset offset)
        {
            // New orders are excluded; when several match, the first in bag enumeration is
            // returned, and ConcurrentBag gives no insertion order.
            var order = OrderInfos.FirstOrDefault(x => x.Symbol == symbol && x.Offset == offset
            && x.IsOpen() && x.Status != OrderStatus.New);
            return order;
        }

        /// <summary>
        /// 成交时开仓插入明细
        /// </summary>
        /// <param name="trade"></param>
        protected void AddPositionDeatil(TransactionInfo trade)
        {
            PositionDetail pos = new()
            {
                OrderID = trade.OrderID,
                Symbol = trade.Symbol,
                Exchange = trade.Exchange,
                OrderSide = trade.OrderSide,
                OpenPrice = trade.Price,
                Volume = trade.Volume,
            };
            // ExecutionID is copied only when the fill carries one.
            if (!string.IsNullOrEmpty(trade.ExecutionID))
                pos.ExecutionID = trade.ExecutionID;
            lock (_updatePosLock)
            {
                PositionDetails.Add(pos);
                // The aggregate is rebuilt under the same lock so details and aggregate change
                // together.
                UpdatePositionInfo(trade);
            }
        }

        /// <summary>
        /// 成交时平仓更新明细
        /// </summary>
        /// <param name="trade"></param>
        protected bool UpdatePositionDeatil(TransactionInfo trade)
        {
            // Opening fills are rejected; only closes reduce details.
            if (trade.Offset == Offset.Open)
                return false;

            lock (_updatePosLock)
            {
                //以相反的方向获取持仓，为了获取对手方
                //做多是卖出20手（持仓-20），则获取做多的持仓明细（持仓+20）
                //做空平仓是买入20手（持仓+20），则获取做空的持仓明细（持仓-20）
                var openOrderSide = trade.OrderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy;
                // FindAll keeps list order, so the oldest open details are reduced first.
                var positions = PositionDetails.FindAll(x => x.Symbol == trade.Symbol && x.OrderSide == openOrderSide && x.Volume > 0);
                if (positions.Count == 0)
                {
                    LogError("UpdatePositionDeatil error：" + trade.Symbol + " open trade is null");
                    return false;
                }
                var info = RunningInfo.ProfitInfo;
                int remaining = trade.Volume;
                foreach (var p in positions)
                {
                    // Example: details 5 @ 100 and 10 @ 102, closing 8: the first gives 5 and
                    // drops to 0, the second gives 3 and drops to 7, each chunk priced at the fill
                    // price.
                    var vol = Math.Min(p.Volume, remaining);
                    p.Volume -= vol;
                    p.CloseVolume += vol;
                    var profit = StrategyHelper.CalProfit(new Code_F(p.Symbol), trade.Price, p.OpenPrice, p.OrderSide, vol, VarietyInfo);

                    info.CloseProfit += profit;
                    remaining -= vol;
                    // Volume beyond the total open detail volume is left unmatched.
                    if (remaining <= 0)
                        break;
                }

                UpdatePositionInfo(trade);

                //计算浮动盈亏
                info.PositionProfit = UpdatePositionProfit(_lastPrice);

                Code_F code = new Code_F(trade.Symbol);
                info.CloseProfitUnit = StrategyHelper.GetProfitUnit(code, info.CloseProfit, Volume, VarietyInfo);
                info.PositionProfitUnit = StrategyHelper.GetProfitUnit(code, info.PositionProfit, Volume, VarietyInfo);
            }
            Task.Run(() =>
            {
                OnProfitChanged?.Invoke(RunningInfo.ProfitInfo);
            });

            return true;
        }

        private void UpdatePositionInfo(TransactionInfo trade)
        {
            // The position side is the fill side for opens and the reverse for closes, so a Sell
            // close updates the long side.
            OrderSide side = trade.Offset == Offset.Open ? trade.OrderSide : trade.OrderSide.Reverse();
            var positions = PositionDetails.FindAll(x => x.Symbol == Symbol && x.OrderSide == side && x.Volume > 0);

            double openAmount = 0;
            int pos = 0;

            foreach (var p in positions)
            {
                // Volume-weighted average over details still holding volume. Example: 5 @ 100 and
                // 7 @ 102 give 1214 / 12 ≈ 101.17.
                openAmount += p.OpenPrice * p.Volume;
                pos += p.Volume;
            }
            double averagePrice = openAmount.Divide(pos, 0);

            var posSide = side == OrderSide.Buy ? PosSide.Long : PosSide.Short;
            PositionInfo info = new()
            {
                Symbol = Symbol,
                Exchange = trade.Exchange,
                PosSide = posSide,
                OpenAvgPrice = averagePrice,
                Position = pos
            };
            LogInfo($"updatePosition {info.Symbol} {info.PosSide} {info.OpenAvgPrice} {info.Position}");

            // Replaces the existing aggregate for this side, keeping one per side; a side closed
            // out stays with Position 0.
            int existIndex = PositionInfos.FindIndex(x => x.Symbol == Symbol && x.PosSide == posSide);
            if (existIndex >= 0)
                PositionInfos[existIndex] = info;
            else
                PositionInfos.Add(info);
        }

        #endregion 报单部分

        /// <summary>
        /// Three stop types: MarginChange compares the last price with both values as price levels,
        /// Amount compares closed plus floating money, Unit compares closed plus floating units.
        /// Each hit starts Stop with position closing, unawaited, and returns true.
        /// </summary>
        protected bool CanTriggerStopOrder(QuoteInfo quote = null)
        {
            var stopConfig = StopConfig;
            if (stopConfig is null || (stopConfig.StopLossValue == 0 && stopConfig.StopProfitValue == 0))
                return false;

            //涨跌幅止盈止损
            if (stopConfig.StopType == StrategyStopType.MarginChange && quote is not null)
            {
                if (stopConfig.StopProfitValue > 0 && quote.LastPrice >= stopConfig.StopProfitValue)
                {
                    LogInfo($"triggerStopOrder LimitPrice upper:{stopConfig.StopProfitValue}");
                    Stop(StopStrategyMode.StopProfit, true);
                    return true;
                }

                if (stopConfig.StopLossValue > 0 && quote.LastPrice <= stopConfig.StopLossValue)
                {
                    LogInfo($"triggerStopOrder LimitPrice down:{stopConfig.StopLossValue}");
                    Stop(StopStrategyMode.StopProfit, true);
                    return true;
                }
            }

            //总计止盈止损金额
            if (stopConfig.StopType == StrategyStopType.Amount)
            {
                double total = RunningInfo.ProfitInfo.CloseProfit + RunningInfo.ProfitInfo.PositionProfit;
                if (stopConfig.StopProfitValue > 0 && total >= stopConfig.StopProfitValue)
                {
                    LogInfo($"triggerStopOrder TotalAmount profit:{stopConfig.StopProfitValue}");
                    Stop(StopStrategyMode.StopAllProfit, true);
                    return true;
                }

                // The loss test uses magnitudes, so StopLossValue -500 or 500 both trigger at a
                // total of -500 or lower.
                if (total < 0 && Math.Abs(stopConfig.StopLossValue) > 0 && Math.Abs(total) >= Math.Abs(stopConfig.StopLossValue))
                {
                    LogInfo($"triggerStopOrder TotalAmount loss:{stopConfig.StopLossValue}");
                    Stop(StopStrategyMode.StopLoss, true);
                    return true;
                }
            }

            //点差止损止盈
            if (stopConfig.StopType == StrategyStopType.Unit)
            {
                double total = RunningInfo.ProfitInfo.CloseProfitUnit + RunningInfo.ProfitInfo.PositionProfitUnit;
                if (stopConfig.StopProfitValue > 0 && total >= stopConfig.StopProfitValue)
                {
                    LogInfo($"triggerStopOrder TotalUnit profit:{stopConfig.StopProfitValue}");
                    Stop(StopStrategyMode.StopAllProfit, true);
                    return true;
                }
                if (total < 0 && Math.Abs(stopConfig.StopLossValue) > 0 && Math.Abs(total) >= Math.Abs(stopConfig.StopLossValue))
                {
                    LogInfo($"triggerStopOrder TotalUnit loss:{stopConfig.StopLossValue}");
                    Stop(StopStrategyMode.StopLoss, true);
                    return true;
                }
            }

            return false;
        }

        #region 日志部分

        /// <summary>
        /// Each log line is prefixed with the strategy type's description so several strategies can
        /// be told apart in the shared trade log.
        /// </summary>
        public void LogInfo(string msg)
        {
            LogHelper.Trade.LogInfo(StrategyType.GetEnumDescription() + " " + msg);
        }

        public void LogError(string msg)
        {
            LogHelper.Trade.LogError(StrategyType.GetEnumDescription() + " " + msg);
        }

        public void LogWarn(string msg)
        {
            LogHelper.Trade.LogWarn(StrategyType.GetEnumDescription() + " " + msg);
        }

        #endregion 日志部分
    }
}
