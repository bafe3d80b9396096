/*
 * Runs the shared life cycle of a futures trading strategy tied to one symbol and one TradeCaller
 * account. The constructor subscribes to connection, order, fill, quote, stop-order and
 * conditional-order events, and each handler ignores events for other accounts or symbols. The
 * class keeps its own copies of orders, fills and per-fill position details, and derives net
 * positions and realised and floating profit from them. Quote ticks update floating profit and
 * check the stop rules. Errors, orders from other sources, a disconnection lasting 15 seconds, and
 * stop thresholds all end the strategy through Stop or StrategyEnd, which unregister it and remove
 * every subscription. Order state is guarded by _updateOrderLock and position and profit state by
 * _updatePosLock.
 */
using Flight.Base;
using Flight.Sdk;
using Flight.Sdk.Condition;
using Flight.TradeCore;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using static Flight.Base.EnumCollection;
using static Flight.Sdk.EnumCollection;
using static Flight.TradeCore.Message;
using static Flight.TradeCore.General;
using Flight.Quote;

namespace Flight.TradeCenter.Strategy
{
    /// <summary>
    /// Start, SendOrder, FindFirstOpenOrder, the position helpers and OnOrderFilled are protected,
    /// so derived strategies drive trading through them. This class only tracks state and stops the
    /// run.
    /// </summary>
    public class GeneralStrategy : ITradeStrategy
    {
        public string ID { get; set; } = Guid.NewGuid().ToString();
        public StrategyType StrategyType { get; set; }
        /// <summary>
        /// Created only in Start. Stop, the quote handler and the fill handlers all dereference it,
        /// so Start must succeed before any of them run.
        /// </summary>
        public StrategyRunningInfo RunningInfo;
        public StrategyState State { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Passed with each profit figure to StrategyHelper.GetProfitUnit to produce the *Unit
        /// values that the TotalUnit stop rule compares.
        /// </summary>
        public int Volume { get; set; }
        /// <summary>
        /// When it is null, or when both StopLossValue and StopProfitValue are zero,
        /// CanTriggerStopOrder never stops the strategy.
        /// </summary>
        public StrategyStopConfig StopConfig { get; set; }

        protected TradeCaller Trader;
        /// <summary>
        /// Looked up in Start from the symbol's variety code. Every CalProfit and GetProfitUnit
        /// call needs it.
        /// </summary>
        protected VarietyInfo VarietyInfo;

        /// <summary>
        /// Orders are found by a linear search on OrderID. ConcurrentBag has no removal, so entries
        /// stay for the strategy's lifetime. Changes to entries are made under _updateOrderLock.
        /// </summary>
        protected ConcurrentBag<OrderInfo> OrderInfos = new ConcurrentBag<OrderInfo>();
        /// <summary>
        /// Holds every fill for Symbol received before _isStoped is set. Entries are only appended.
        /// </summary>
        protected ConcurrentBag<TransactionInfo> TradeInfos = new ConcurrentBag<TransactionInfo>();
        /// <summary>
        /// Holds one entry per opening fill. Closing fills reduce Volume in list order, so the
        /// oldest open lots are consumed first. Access is guarded by _updatePosLock.
        /// </summary>
        protected List<PositionDetail> PositionDetails = new List<PositionDetail>();
        /// <summary>
        /// Holds at most one aggregate entry per symbol and side. Each entry is rebuilt from
        /// PositionDetails by UpdatePositionInfo after every fill.
        /// </summary>
        public List<PositionInfo> PositionInfos = new List<PositionInfo>();
        /// <summary>
        /// Updated on every valid tick, even after stopping. A closing fill uses it to recompute
        /// floating profit without waiting for the next tick.
        /// </summary>
        private double _lastPrice;
        private readonly object _updateOrderLock = new object();
        private readonly object _updatePosLock = new object();
        /// <summary>
        /// Set by Stop once open orders are cancelled. After that, order and fill events and
        /// disconnect handling are ignored. This is separate from State, which becomes Stopping
        /// earlier.
        /// </summary>
        private bool _isStoped;
        /// <summary>
        /// Starts as true. The delayed disconnect check reads it to see whether the account
        /// reconnected within the grace period.
        /// </summary>
        private bool _isConnected = true;

        public event Action<StrategyProfitInfo> OnProfitChanged;
        public event Action<StopStrategyMode, string> OnStrategyStoped;
        public event Action<StopStrategyMode> OnStrategyClosed;
        /// <summary>
        /// Raised synchronously on the event thread, outside the order lock, when a tracked order
        /// reaches OrderFilled.
        /// </summary>
        protected event Action<OrderInfo> OnOrderFilled;

        /// <summary>
        /// The subscriptions on QuoteManager.Instance, StopOrderOp and CondiOrderOp keep this
        /// instance reachable from those publishers until Dispose removes them.
        /// </summary>
        public GeneralStrategy(TradeCaller tradeCaller, StrategyType strategyType, string symbol)
        {
            StrategyType = strategyType;
            Symbol = symbol;

            Trader = tradeCaller;
            Trader.OnDisConnected += Trade_OnDisConnected;
            Trader.OnConnected += Trader_OnConnected;
            Trader.OnOrderChanged += Trade_OnOrderChanged;
            Trader.OnTransactionChanged += Trade_OnTradeChanged;

            QuoteManager.Instance.ReadyDataed += Instance_ReadyDataed;
            StopOrderOp.StopOrderChanged += StopOrderOp_StopOrderChanged;
            CondiOrderOp.CondiOrderChanged += CondiOrderOp_CondiOrderChanged;
        }

        /// <summary>
        /// Removes every handler added in the constructor. It runs when Start fails and at
        /// StrategyEnd. It exits early only when no TradeCaller was supplied.
        /// </summary>
        public void Dispose()
        {
            if (Trader == null)
            {
                return;
            }
            Trader.OnDisConnected -= Trade_OnDisConnected;
            Trader.OnConnected -= Trader_OnConnected;
            Trader.OnOrderChanged -= Trade_OnOrderChanged;
            Trader.OnTransactionChanged -= Trade_OnTradeChanged;

            QuoteManager.Instance.ReadyDataed -= Instance_ReadyDataed;
            StopOrderOp.StopOrderChanged -= StopOrderOp_StopOrderChanged;
            CondiOrderOp.CondiOrderChanged -= CondiOrderOp_CondiOrderChanged;
        }

        /// <summary>
        /// Notifies listeners asynchronously, then stops without closing positions. The returned
        /// Stop task is not awaited, so this returns once Stop reaches its first await.
        /// </summary>
        protected void TriggerStop(StopStrategyMode mode, string message)
        {
            OnStrategyStoped?.BeginInvoke(mode, message, null, null);
            Stop(mode, false, message);
        }

        /// <summary>
        /// Resolves the contract's variety. Unknown varieties and any ProductClass other than
        /// Normal are rejected with -1, and the instance is disposed so no handlers stay attached.
        /// On success the strategy is registered as running and its start time is recorded.
        /// </summary>
        protected ResultInfo Start()
        {
            Code_F code = new Code_F(Symbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo))
            {
                Dispose();
                return new ResultInfo(-1, "不支持的期货品种");
            }
            if (VarietyInfo.ProductClass != ProductClass.Normal)
            {
                Dispose();
                return new ResultInfo(-1, "策略仅支持期货普通合约");
            }
            State = StrategyState.Running;
            StrategyManager.AddRunningStrategy(this);
            RunningInfo = new StrategyRunningInfo
            {
                StartTime = DateTime.Now,
            };
            return new ResultInfo(0, "策略开始运行");
        }

        /// <summary>
        /// The State guard makes repeated calls harmless, since several error paths can each call
        /// Stop. Open orders for Symbol are cancelled one by one, then _isStoped is set and
        /// floating profit is cleared. Positions are closed only when requested. The finally block
        /// runs StrategyEnd even if a step throws.
        /// </summary>
        public async Task Stop(StopStrategyMode mode, bool isClosePosition, string note = "")
        {
            if (State == StrategyState.Stopping || State == StrategyState.Stoped)
            {
                return;
            }
            State = StrategyState.Stopping;
            // Running time is measured when stopping begins, not when it ends.
            RunningInfo.RunningTime = DateTime.Now - RunningInfo.StartTime;
            try
            {
                LogInfo($"stopping by {mode.GetEnumDescription()}, isClose:{isClosePosition}, {note}");
                // ToList takes a snapshot, so orders added during the awaits below do not affect
                // this loop.
                List<OrderInfo> orderInfos = OrderInfos.ToList().FindAll(x => x.Symbol == Symbol && x.IsOpen());
                foreach (var orderInfo in orderInfos)
                {
                    ResultInfo result = await Trader.CancelOrder(new CancelOrderArg
                    {
                        OrderID = orderInfo.OrderID,
                        SourceType = TradeType.TradeCenter,
                        Symbol = orderInfo.Symbol
                    }).ConfigureAwait(false);
                    // A failed cancel is only logged. The remaining cancels and the rest of the
                    // stop sequence still run.
                    if (result.IsError)
                    {
                        LogError(orderInfo.Symbol + " orderID:" + orderInfo.OrderID + " cancelOrder:" + result.ErrorMsg);
                    }
                }
                // Set only after cancellation, so cancel confirmations and fills that arrive
                // during the loop above still update local order and position state.
                _isStoped = true;
                // The quote handler stops recomputing once State is Stopping. Without this reset,
                // the last floating profit would stay in the reported totals.
                if (PositionInfos.Find(x => x.Position > 0) != null)
                {
                    lock (_updatePosLock)
                    {
                        RunningInfo.ProfitInfo.PositionProfit = 0;
                        RunningInfo.ProfitInfo.PositionProfitUnit = 0;
                    }
                    OnProfitChanged?.BeginInvoke(RunningInfo.ProfitInfo, null, null);
                }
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
                LogInfo($"stoped");
                StrategyEnd(mode);
            }
        }

        /// <summary>
        /// Final step of every shutdown path. It is also reached directly from the disconnect
        /// timeout, which skips cancelling and closing.
        /// </summary>
        private void StrategyEnd(StopStrategyMode mode)
        {
            State = StrategyState.Stoped;
            StrategyManager.RemoveStrategy(this);
            Dispose();
            OnStrategyClosed?.BeginInvoke(mode, null, null);
        }

        /// <summary>
        /// Uses the broker's current positions rather than local PositionInfos. Each position for
        /// Symbol is closed with the opposite side, priced by the quote for GetOrderTypeWhenClose.
        /// Positions with no quote are logged and skipped.
        /// </summary>
        public async Task ClearPosition()
        {
            //清仓
            ResultInfo<List<PositionInfo>> positionsResult = await Trader.GetPositionInfo(false).ConfigureAwait(false);
            if (positionsResult.IsError)
            {
                LogError($"ClearPosition, " + positionsResult.ErrorMsg);
                return;
            }
            OrderType orderType = GetOrderTypeWhenClose();
            var positionInfos = positionsResult.Data.FindAll(x => x.Symbol == Symbol);
            foreach (var p in positionInfos)
            {
                double price;
                OrderSide orderSide = p.PosSide == PosSide.Long ? OrderSide.SideSell : OrderSide.SideBuy;
                if (!QuoteManager.Instance.GetOrderQuote(p.Symbol, orderType, orderSide, out price))
                {
                    LogError($"ClearPosition, " + p.Symbol + orderType.GetEnumDescription() + " GetOrderQuote is false");
                    continue;
                }
                double lastPrice;
                // The success flag of this second lookup is ignored, and whatever value it writes
                // is used for the profit estimate.
                QuoteManager.Instance.GetOrderQuote(p.Symbol, OrderType.Market, orderSide, out lastPrice);
                // When Stop calls this method, _isStoped is already set, so Trade_OnTradeChanged
                // ignores the fills of these closing orders. Realised profit is therefore booked
                // here, from the market quote, before the order is sent.
                double profit = StrategyHelper.CalProfit(lastPrice, p.OpenAvgPrice, p.PosSide, p.Position, VarietyInfo);
                lock (_updatePosLock)
                {
                    RunningInfo.ProfitInfo.CloseProfit += profit;
                    RunningInfo.ProfitInfo.CloseProfitUnit = StrategyHelper.GetProfitUnit(RunningInfo.ProfitInfo.CloseProfit, Volume, VarietyInfo);
                }
                OnProfitChanged?.BeginInvoke(RunningInfo.ProfitInfo, null, null);
                await ClearPosition(p, price);
            }
        }

        /// <summary>
        /// Only selects which quote prices the closing orders. SendOrder always submits a Limit
        /// order at that price.
        /// </summary>
        protected virtual OrderType GetOrderTypeWhenClose()
        {
            return OrderType.Market;
        }

        /// <summary>
        /// Closable volume is the position minus frozen lots. For SHFE and INE, today's closable
        /// lots go out as CloseToday and the rest as Close. For example, Position 10, Frozen 2 and
        /// TodayEnablePosition 3 on SHFE gives CloseToday 3 then Close 5, while on other exchanges
        /// it gives Close 8. ignoreError is true, so a failed send here neither retries nor
        /// triggers another stop.
        /// </summary>
        protected async Task ClearPosition(PositionInfo pos, double price)
        {
            OrderSide orderSide = pos.PosSide == PosSide.Long ? OrderSide.SideSell : OrderSide.SideBuy;
            int notFreezePosition = pos.Position - pos.Frozen;
            int closeVol = pos.Exchange == Exchange_F.SHFE || pos.Exchange == Exchange_F.INE ? notFreezePosition - pos.TodayEnablePosition : notFreezePosition;
            if (pos.Exchange == Exchange_F.SHFE || pos.Exchange == Exchange_F.INE)
            {
                if (pos.TodayEnablePosition > 0)
                {
                    await SendOrder(pos.Symbol, pos.Exchange, orderSide, Offset.CloseToday, price, pos.TodayEnablePosition, true);
                }
            }
            if (closeVol > 0)
            {
                await SendOrder(pos.Symbol, pos.Exchange, orderSide, Offset.Close, price, closeVol, true);
            }
        }

        /// <summary>
        /// Receives ticks for every symbol. After filtering, it caches the price even while
        /// stopping, recomputes floating profit under the position lock, publishes it, and then
        /// evaluates the stop rules on the same tick.
        /// </summary>
        private void Instance_ReadyDataed(string symbol, QuoteInfo quote)
        {
            if (symbol != Symbol || quote == null || double.IsNaN(quote.LastPrice))
            {
                return;
            }
            _lastPrice = quote.LastPrice;
            if (State == StrategyState.Stopping || State == StrategyState.Stoped)
            {
                return;
            }
            lock (_updatePosLock)
            {
                RunningInfo.ProfitInfo.PositionProfit = UpdatePositionProfit(quote.LastPrice);
                RunningInfo.ProfitInfo.PositionProfitUnit = StrategyHelper.GetProfitUnit(RunningInfo.ProfitInfo.PositionProfit, Volume, VarietyInfo);
            }
            OnProfitChanged?.BeginInvoke(RunningInfo.ProfitInfo, null, null);
            
            CanTriggerStopOrder(quote);
        }

        /// <summary>
        /// Writes each position's floating profit into DropIncomeFloat and returns their sum. Both
        /// callers hold _updatePosLock. A NaN price yields 0 and leaves DropIncomeFloat untouched.
        /// </summary>
        private double UpdatePositionProfit(double lastPrice)
        {
            if (double.IsNaN(lastPrice))
            {
                return 0;
            }
            double profit = 0;
            foreach (var pos in PositionInfos)
            {
                double p = StrategyHelper.CalProfit(lastPrice, pos.OpenAvgPrice, pos.PosSide, pos.Position, VarietyInfo);
                pos.DropIncomeFloat = p;
                profit += p;
            }
            return profit;
        }

        private void Trader_OnConnected(BrokerAccount account, string address)
        {
            if (account != Trader.BrokerAccount)
            {
                return;
            }
            _isConnected = true;
        }

        /// <summary>
        /// Marks the account as down. Unless the strategy has already stopped, this starts the
        /// grace-period check.
        /// </summary>
        private void Trade_OnDisConnected(BrokerAccount account, string address)
        {
            if (account != Trader.BrokerAccount)
            {
                return;
            }
            _isConnected = false;
            if (_isStoped)
            {
                return;
            }
            OnDisConnected();
        }

        /// <summary>
        /// Waits 15 seconds on a pool thread. If the account reconnected or the strategy stopped in
        /// that time, nothing happens. Otherwise the strategy is ended directly, without cancelling
        /// or closing, because those calls would need the lost connection.
        /// </summary>
        private void OnDisConnected()
        {
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(15000);
                if (_isConnected || _isStoped)
                {
                    return;
                }
                LogError("交易断线结束");
                OnStrategyStoped?.BeginInvoke(StopStrategyMode.DisConnected, "交易网络已断开，已结束运行" + StrategyType.GetEnumDescription() + "，请检查您网络和持仓", null, null);
                StrategyEnd(StopStrategyMode.DisConnected);
            });
        }

        /// <summary>
        /// Conditional orders and stop orders from the same account feed the same check, with a
        /// source label for the message.
        /// </summary>
        private void CondiOrderOp_CondiOrderChanged(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            if (account != Trader.BrokerAccount)
            {
                return;
            }
            ConditionOrderChanged(condiOrder.Symbol, condiOrder.CondiOrderStatus, "条件单");
        }

        private void StopOrderOp_StopOrderChanged(BrokerAccount account, StopOrderInfo stopOrder)
        {
            if (account != Trader.BrokerAccount)
            {
                return;
            }
            ConditionOrderChanged(stopOrder.Symbol, stopOrder.StopOrderStatus, "损盈单");
        }

        /// <summary>
        /// An executed conditional or stop order on this symbol means another source traded it, so
        /// the strategy stops with TradeError and leaves positions open.
        /// </summary>
        private void ConditionOrderChanged(string symbol, ConditionStatus status, string source)
        {
            if (State == StrategyState.Stopping || State == StrategyState.Stoped)
            {
                return;
            }
            if (symbol == Symbol && status == ConditionStatus.Executed)
            {
                OnStrategyStoped?.BeginInvoke(StopStrategyMode.TradeError, Symbol + "有其他来源(" + source + ")的报单", null, null);
                Stop(StopStrategyMode.TradeError, false, Symbol + "有其他来源(" + source + ")的报单");
            }
        }

        /// <summary>
        /// Records the fill. An opening fill adds a position detail, and any other offset consumes
        /// existing details. On FixCounter accounts, order status is derived from fills: for
        /// Quantity 5, fills of 3 then 3 give Filled 3 (PartFilled), then min(6, 5) = 5
        /// (OrderFilled). A fill for an unknown OrderID stops the strategy.
        /// </summary>
        private void Trade_OnTradeChanged(BrokerAccount account, TransactionInfo info)
        {
            if (account != Trader.BrokerAccount)
            {
                return;
            }
            if (info.Symbol != Symbol || _isStoped)
            {
                return;
            }
            TradeInfos.Add(info);
            if (info.Offset == Offset.Open)
            {
                AddPositionDeatil(info);
            }
            else
            {
                UpdatePositionDeatil(info);
            }
            if (Trader.CounterType == CounterType.FixCounter)
            {
                OrderInfo orderInfo = OrderInfos.FirstOrDefault(x => x.OrderID == info.OrderID);
                if (orderInfo == null)
                {
                    LogHelper.Trade.LogError("FixCounter Exception：" + info.Symbol + " Transaction Before OrderChanged, OrderID:" + info.OrderID + " ExecutionID:" + info.ExecutionID);
                    OnStrategyStoped?.BeginInvoke(StopStrategyMode.TradeError, "柜台委托回报或网络异常", null, null);
                    Stop(StopStrategyMode.TradeError, false, "FixCounter Exception");
                    return;
                }
                // Position state above is already updated. Only the status update is skipped for
                // orders that are no longer open.
                if (!orderInfo.IsOpen())
                {
                    return;
                }
                orderInfo.Filled += info.Volume;
                orderInfo.Filled = Math.Min(orderInfo.Filled, orderInfo.Quantity);
                orderInfo.Status = orderInfo.Filled == orderInfo.Quantity ? OrderStatus.OrderFilled : OrderStatus.PartFilled;
                InvokeOrderChanged(orderInfo);
            }
        }

        /// <summary>
        /// An Error status stops the strategy with the order's note. Updates without an OrderID are
        /// skipped. An order whose source is OutSide stops the strategy. Everything else is merged
        /// into OrderInfos.
        /// </summary>
        private void Trade_OnOrderChanged(BrokerAccount account, OrderInfo info)
        {
            if (account != Trader.BrokerAccount)
            {
                return;
            }
            if (info.Symbol != Symbol || _isStoped)
            {
                return;
            }
            if (info.Status == OrderStatus.Error)
            {
                OnStrategyStoped?.BeginInvoke(StopStrategyMode.TradeError, info.Note, null, null);
                Stop(StopStrategyMode.TradeError, false, info.Note);
                return;
            }
            if (string.IsNullOrWhiteSpace(info.OrderID))
            {
                return;
            }
            if (info.OrderSource == OrderSource.OutSide)
            {
                OnStrategyStoped?.BeginInvoke(StopStrategyMode.TradeError, Symbol + "有其他来源的报单", null, null);
                Stop(StopStrategyMode.TradeError, false, "有其他来源的报单");
                return;
            }
            InvokeOrderChanged(info);
        }

        /// <summary>
        /// Drops a late update for a different object when the stored order is already final, such
        /// as a PartFilled arriving after OrderFilled. The FixCounter path passes the stored object
        /// itself, so it passes this check. Taking the lock again inside AddOrUpdateOrderInfo is
        /// allowed because Monitor locks are reentrant.
        /// </summary>
        private void InvokeOrderChanged(OrderInfo info)
        {
            lock (_updateOrderLock)
            {
                OrderInfo stored = OrderInfos.FirstOrDefault(x => x.OrderID == info.OrderID);
                if (stored != null && stored != info && !stored.IsOpen())
                {
                    return;
                }
                AddOrUpdateOrderInfo(info);
            }
            if (info.Status == OrderStatus.OrderFilled)
            {
                RunningInfo.TradeCount++;
                OnOrderFilled?.Invoke(info);
            }
        }

        /// <summary>
        /// Always sends a Limit order tagged TradeCenter. When ignoreError is set, an error returns
        /// at once, with no retry and no stop. A successful plain order number is stored locally as
        /// UnSend, so FindFirstOpenOrder can find it before the broker reports it. Results whose
        /// data contains '|' are not stored.
        /// </summary>
        protected async Task<ResultInfo<string>> SendOrder(string symbol, Exchange_F exchange, OrderSide orderSide, Offset offset, double price, int volume, bool ignoreError = false)
        {
            if (Trader == null)
            {
                return new ResultInfo<string>(-1, "策略交易已结束");
            }
            SendOrderArg orderArg = new SendOrderArg
            {
                Symbol = symbol,
                Exchange = exchange,
                OrderSide = orderSide,
                Offset = offset,
                OrderType = OrderType.Limit,
                Price = price,
                Quantity = volume,
                SourceType = TradeType.TradeCenter
            };
            ResultInfo<string> result = await Trader.SendOrder(orderArg).ConfigureAwait(false);
            if (result.IsError && ignoreError)
            {
                return result;
            }
            result = await CheckResult(orderArg, result).ConfigureAwait(false);

            if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Data) && !result.Data.Contains('|'))
            {
                AddLocalOrderInfo(orderArg, result.Data);
            }
            return result;
        }

        /// <summary>
        /// Close and CloseToday failures are retried once after one second, while opening orders
        /// are not retried. An error that remains notifies listeners and starts Stop without
        /// awaiting it, and the failed result is still returned.
        /// </summary>
        private async Task<ResultInfo<string>> CheckResult(SendOrderArg orderArg, ResultInfo<string> result)
        {
            if (result.IsError)
            {
                if (orderArg.Offset == Offset.Close || orderArg.Offset == Offset.CloseToday)
                {
                    await Task.Delay(1000).ConfigureAwait(false);
                    LogWarn("SendOrder try again");
                    result = await Trader.SendOrder(orderArg).ConfigureAwait(false);
                }
            }
            if (result.IsError)
            {
                OnStrategyStoped?.BeginInvoke(StopStrategyMode.TradeError, " 报单失败：" + result.ErrorMsg, null, null);
                Stop(StopStrategyMode.TradeError, false, "报单失败：" + result.ErrorMsg);
            }
            return result;
        }

        /// <summary>
        /// onlyAdd stops this UnSend record from overwriting a broker update that arrived first.
        /// </summary>
        protected void AddLocalOrderInfo(SendOrderArg arg, string orderNo)
        {
            OrderInfo orderInfo = new OrderInfo
            {
                Symbol = arg.Symbol,
                Exchange = arg.Exchange,
                OrderSide = arg.OrderSide,
                Offset = arg.Offset,
                OrderType = OrderType.Limit,
                Price = arg.Price,
                Quantity = arg.Quantity,
                OrderSource = OrderSource.Strategy,
                OrderID = orderNo,
                Status = OrderStatus.UnSend
            };
            AddOrUpdateOrderInfo(orderInfo, true);
        }

        /// <summary>
        /// An existing open order gets Status, Filled and Note copied from the update. An order
        /// already final is left unchanged. A new order is stored through DeepCopy instead of the
        /// caller's instance.
        /// </summary>
        protected void AddOrUpdateOrderInfo(OrderInfo orderInfo, bool onlyAdd = false)
        {
            lock (_updateOrderLock)
            {
                OrderInfo order = OrderInfos.FirstOrDefault(x => x.OrderID == orderInfo.OrderID);
                if (order != null)
                {
                    if (onlyAdd)
                    {
                        return;
                    }
                    if (!order.IsOpen())
                    {
                        return;
                    }
                    order.Status = orderInfo.Status;
                    order.Filled = orderInfo.Filled;
                    order.Note = orderInfo.Note;
                    return;
                }
                else
                {
                    OrderInfo o = orderInfo.DeepCopy();
                    OrderInfos.Add(o);
                }
            }
        }

        /// <summary>
        /// Polls OrderInfos for an open order. With the default retry count, TradeLink accounts get
        /// 4 tries 150 ms apart (600 ms), and other accounts get 2 tries 100 ms apart (200 ms).
        /// Returns null if nothing appears.
        /// </summary>
        protected async Task<OrderInfo> FindFirstOpenOrder(string symbol, Offset offset = Offset.Open, int retryTimes = 2, int retryInterval = 100)
        {
            OrderInfo orderInfo = GetOpenOrder(symbol, offset);
            if (orderInfo == null)
            {
                if (Trader.CounterType == CounterType.TradeLink && retryTimes == 2)
                {
                    retryTimes = 4;
                    retryInterval = 150;
                }
                for (int i = 1; i <= retryTimes; i++)
                {
                    await Task.Delay(retryInterval);
                    orderInfo = GetOpenOrder(symbol, offset);
                    if (orderInfo != null)
                    {
                        break;
                    }
                }
            }
            return orderInfo;
        }

        /// <summary>
        /// Denied orders are excluded even when IsOpen reports them as open.
        /// </summary>
        public OrderInfo GetOpenOrder(string symbol, Offset offset)
        {
            return OrderInfos.FirstOrDefault(x => x.Symbol == symbol
              && x.Offset == offset
              && x.IsOpen()
              && x.Status != OrderStatus.Denied);
        }

        /// <summary>
        /// ExecutionID is copied only when present. The detail is added and the side's aggregate
        /// rebuilt in one locked step.
        /// </summary>
        protected void AddPositionDeatil(TransactionInfo trade)
        {
            PositionDetail positionDetail = new PositionDetail
            {
                OrderID = trade.OrderID,
                Symbol = trade.Symbol,
                Exchange = trade.Exchange,
                OrderSide = trade.OrderSide,
                OpenPrice = trade.Price,
                Volume = trade.Volume
            };
            if (!string.IsNullOrEmpty(trade.ExecutionID))
            {
                positionDetail.ExecutionID = trade.ExecutionID;
            }
            lock (_updatePosLock)
            {
                PositionDetails.Add(positionDetail);
                UpdatePositionInfo(trade);
            }
        }

        /// <summary>
        /// A closing fill consumes details opened on the opposite side, oldest first. For example,
        /// long details 2@100 and 3@102 with a 4-lot close give 2 lots from the first detail and 2
        /// from the second, leaving 1. Realised profit is booked per slice at the fill price.
        /// Returns false for opening fills or when nothing is open to consume.
        /// </summary>
        protected bool UpdatePositionDeatil(TransactionInfo trade)
        {
            if (trade.Offset == Offset.Open)
            {
                return false;
            }
            lock (_updatePosLock)
            {
                OrderSide side = trade.OrderSide == OrderSide.SideSell ? OrderSide.SideBuy : OrderSide.SideSell;
                var posDetails = PositionDetails.FindAll(x => x.Symbol == trade.Symbol && x.OrderSide == side && x.Volume > 0);
                if (posDetails.Count == 0)
                {
                    LogError("UpdatePositionDeatil error：" + trade.Symbol + " open trade is null");
                    return false;
                }
                StrategyProfitInfo profitInfo = RunningInfo.ProfitInfo;
                int remain = trade.Volume;
                foreach (var pos in posDetails)
                {
                    int fill = Math.Min(pos.Volume, remain);
                    pos.Volume -= fill;
                    pos.CloseVolume += fill;
                    double posProfit = StrategyHelper.CalProfit(trade.Price, pos.OpenPrice, pos.OrderSide, fill, VarietyInfo);
                    profitInfo.CloseProfit += posProfit;
                    remain -= fill;
                    if (remain <= 0)
                    {
                        break;
                    }
                }
                UpdatePositionInfo(trade);
                // Floating profit is recomputed from the cached price, so the reduced position is
                // reflected immediately.
                profitInfo.PositionProfit = UpdatePositionProfit(_lastPrice);
                profitInfo.CloseProfitUnit = StrategyHelper.GetProfitUnit(profitInfo.CloseProfit, Volume, VarietyInfo);
                profitInfo.PositionProfitUnit = StrategyHelper.GetProfitUnit(profitInfo.PositionProfit, Volume, VarietyInfo);
            }
            OnProfitChanged?.BeginInvoke(RunningInfo.ProfitInfo, null, null);
            return true;
        }

        /// <summary>
        /// Opening fills map to their own side, and closing fills to the reverse side. The average
        /// is volume-weighted: 2@100 and 3@102 give 506 / 5 = 101.2. The side's entry is replaced,
        /// or added if missing. When everything is closed, the entry stays with Position 0.
        /// </summary>
        private void UpdatePositionInfo(TransactionInfo trade)
        {
            OrderSide side = trade.Offset == Offset.Open ? trade.OrderSide : trade.OrderSide.Reverse();
            List<PositionDetail> posDetails = PositionDetails.FindAll(x => x.Symbol == Symbol && x.OrderSide == side && x.Volume > 0);
            double posCost = 0;
            int posNum = 0;
            foreach (var pos in posDetails)
            {
                posCost += pos.OpenPrice * pos.Volume;
                posNum += pos.Volume;
            }
            double openAvgPrice = posCost.Divide(posNum);
            PosSide posSide = side == OrderSide.SideBuy ? PosSide.Long : PosSide.Short;
            PositionInfo positionInfo = new PositionInfo
            {
                Symbol = Symbol,
                Exchange = trade.Exchange,
                PosSide = posSide,
                OpenAvgPrice = openAvgPrice,
                Position = posNum
            };
            LogInfo($"updatePosition {positionInfo.Symbol} {positionInfo.PosSide} {positionInfo.OpenAvgPrice} {positionInfo.Position}");
            int index = PositionInfos.FindIndex(x => x.Symbol == Symbol && x.PosSide == posSide);
            if (index >= 0)
            {
                PositionInfos[index]= positionInfo;
            }
            else
            {
                PositionInfos.Add(positionInfo);
            }
        }

        /// <summary>
        /// LimitPrice needs a quote and compares the last price with absolute levels: at or above
        /// StopProfitValue, or at or below StopLossValue. TotalAmount and TotalUnit compare
        /// realised plus floating profit. Loss uses absolute values, so a total of -520 trips a
        /// StopLossValue of either -500 or 500. Every trigger starts Stop with position closing and
        /// returns true without awaiting it.
        /// </summary>
        protected bool CanTriggerStopOrder(QuoteInfo quote = null)
        {
            var stopConfig = StopConfig;
            if (stopConfig == null || (stopConfig.StopLossValue == 0 && stopConfig.StopProfitValue == 0))
            {
                return false;
            }
            if (stopConfig.StopType == StrategyStopType.LimitPrice && quote != null)
            {
                if (stopConfig.StopProfitValue > 0 && quote.LastPrice >= stopConfig.StopProfitValue)
                {
                    LogInfo($"triggerStopOrder LimitPrice upper:{stopConfig.StopProfitValue}");
                    Stop(StopStrategyMode.OverPrice, true);
                    return true;
                }
                else if (stopConfig.StopLossValue > 0 && quote.LastPrice <= stopConfig.StopLossValue)
                {
                    LogInfo($"triggerStopOrder LimitPrice down:{stopConfig.StopLossValue}");
                    Stop(StopStrategyMode.OverPrice, true);
                    return true;
                }
            }
            else if (stopConfig.StopType == StrategyStopType.TotalAmount)
            {
                double totalProfit = RunningInfo.ProfitInfo.CloseProfit + RunningInfo.ProfitInfo.PositionProfit;
                if (stopConfig.StopProfitValue > 0 && totalProfit >= stopConfig.StopProfitValue)
                {
                    LogInfo($"triggerStopOrder TotalAmount profit:{stopConfig.StopProfitValue}");
                    Stop(StopStrategyMode.StopProfit, true);
                    return true;
                }
                else if (totalProfit < 0 && Math.Abs(stopConfig.StopLossValue) > 0 && Math.Abs(totalProfit) >= Math.Abs(stopConfig.StopLossValue))
                {
                    LogInfo($"triggerStopOrder TotalAmount loss:{stopConfig.StopLossValue}");
                    Stop(StopStrategyMode.StopLoss, true);
                    return true;
                }
            }
            else if (stopConfig.StopType == StrategyStopType.TotalUnit)
            {
                double totalProfit = RunningInfo.ProfitInfo.CloseProfitUnit + RunningInfo.ProfitInfo.PositionProfitUnit;
                if (stopConfig.StopProfitValue > 0 && totalProfit >= stopConfig.StopProfitValue)
                {
                    LogInfo($"triggerStopOrder TotalUnit profit:{stopConfig.StopProfitValue}");
                    Stop(StopStrategyMode.StopProfit, true);
                    return true;
                }
                else if (totalProfit < 0 && Math.Abs(stopConfig.StopLossValue) > 0 && Math.Abs(totalProfit) >= Math.Abs(stopConfig.StopLossValue))
                {
                    LogInfo($"triggerStopOrder TotalUnit loss:{stopConfig.StopLossValue}");
                    Stop(StopStrategyMode.StopLoss, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each log line is prefixed with the strategy type's description so entries from different
        /// strategies can be told apart.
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
    }
}
