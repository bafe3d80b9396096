/*
 * Backtests the grid rules against a list of historical quotes without a broker. Orders live in an
 * in-memory list and fill when a quote's last price reaches their price. Start checks its inputs
 * and loads the variety data and limit prices, then Run walks the quotes on a background task. For
 * each quote, Run refreshes floating profit, checks the stop rules and matches at most one order;
 * on a full fill it records a trade and applies the grid rules in OperateWhenFilled. Stop ends the
 * run once, optionally closing held positions at the current quote, and raises OnStrategyClosed;
 * results are read from TradeInfos and RunningInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Quote;
using Flight.TradeCore;
using Jalsavan.Sdk;
using HistoryQuoteInfo = Flight.TradeCenter.Strategy.StrategyClass.HistoryQuoteInfo;

namespace Flight.TradeCenter.Strategy
{
    public class GridStrategyTest
    {
        public GridStrategyConfig Config { get; set; }
        /// <summary>
        /// Holds every simulated order in submission order; fill matching and cancelling scan it
        /// from front to back.
        /// </summary>
        private List<OrderInfo> _orderList = new List<OrderInfo>();
        /// <summary>
        /// Holds the simulated trades; an open trade whose CloseVolume is zero counts as a held
        /// position.
        /// </summary>
        public List<TradeDeatilInfo> TradeInfos = new List<TradeDeatilInfo>();
        public StrategyRunningInfo RunningInfo = new StrategyRunningInfo();
        private VarietyInfo _varietyInfo;
        /// <summary>
        /// The quote being processed, whose time and last price Stop and CloseTradeInfo use.
        /// </summary>
        private HistoryQuoteInfo _currentHisQuote = new HistoryQuoteInfo();
        private int _cycleIndex = 0;
        /// <summary>
        /// Used only to look up a trade caller for commission; with no caller, fees keep their
        /// default value.
        /// </summary>
        public BrokerAccount Account { get; set; }
        private int _positionCount = 0;
        /// <summary>
        /// Set after a close fill left no closing order and opens were placed on both sides; the
        /// next open fill adopts its side.
        /// </summary>
        private bool _isOpenTwoSide = false;
        private OrderSide _openOrderSide;
        /// <summary>
        /// Sequential counters for trade and order IDs, turned into strings when assigned.
        /// </summary>
        private int _tradeID = 0;
        private int _orderID = 0;
        /// <summary>
        /// Set by Stop; Run checks it before each quote, and later Stop calls return at once.
        /// </summary>
        private bool _isStoped = false;

        /// <summary>
        /// Supplies the upper and lower limit prices that SendOrder checks.
        /// </summary>
        private QuoteInfo _quoteInfo = new QuoteInfo();
        public event Action<StopStrategyMode, string> OnStrategyClosed;
        public bool Start(GridStrategyConfig config, List<HistoryQuoteInfo> infos)
        {
            // Returns false without starting when there are no quotes, the variety code is
            // unknown, or no quote info is found.
            if (infos == null || infos.Count == 0)
            {
                return false;
            }
            Config = config;
            _openOrderSide = config.OpenOrderSide;
            var ins = new Code_F(config.Symbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(ins.GetVarietyCode(), out _varietyInfo))
            {
                return false;
            }
            if (!QuoteManager.Instance.GetQuoteInfo(config.Symbol, ref _quoteInfo))
            {
                return false;
            }
            // Run is started without being awaited, so completion is reported only through
            // OnStrategyClosed.
            Task.Run(() => { Run(config, infos); });
            return true;
        }
        private async Task Run(GridStrategyConfig config, List<HistoryQuoteInfo> infos)
        {

            var startQuote = infos.First();
            RunningInfo = new StrategyRunningInfo() { StartTime = startQuote.DateTime };
            // The opening order is stamped with the first quote's time, and that same quote can
            // already fill it.
            SendOrder(config, startQuote);
            foreach (var quote in infos)
            {
                if (_isStoped) return;
                _currentHisQuote = quote;
                UpdatePositionProfit(quote.LastPrice);
                if (CanTriggerStopOrder(quote.LastPrice)) return;
                var filledOrder = MatchOrderFill(quote);
                // Partial fills are left to later quotes; only a full fill creates a trade and
                // moves the grid.
                if (filledOrder != null && filledOrder.Status == OrderStatus.AllTraded)
                {
                    RunningInfo.TradeCount++;
                    //创建成交记录
                    await CreateTradeInfo(filledOrder, quote);

                    // Profit is refreshed again so the stop check in OperateWhenFilled sees the
                    // new trade.
                    UpdatePositionProfit(quote.LastPrice);
                    if (!OperateWhenFilled(filledOrder, quote.LastPrice)) return;
                }
            }
            // Reaching the end of the quotes stops the run, and positions are closed only if
            // AutoClose is set.
            Stop(StopStrategyMode.MarketClose, "测试时段执行完成", Config.AutoClose);

        }
        private void SendOrder(GridStrategyConfig config, HistoryQuoteInfo quoteInfo)
        {
            var orderInfo = new OrderInfo()
            {
                Symbol = config.Symbol,
                Exchange = config.Exchange,
                OrderSide = config.OpenOrderSide,
                Offset = Offset.Open,
                Price = config.OpenPrice,
                Quantity = config.Volume,
                Status = OrderStatus.NoTrade,
                OrderTime = quoteInfo.DateTime,
                OrderType = config.OrderType
            };
            // Non-limit opening orders are priced at the quote's last price.
            if (orderInfo.OrderType != OrderType.Limit)
            {
                orderInfo.Price = quoteInfo.LastPrice;
            }
            SendOrder(orderInfo);
        }
        private void SendOrder(string symbol, Exchange_F exchange, OrderSide orderSide, Offset offset, double price, int vol)
        {
            var orderInfo = new OrderInfo()
            {
                Symbol = symbol,
                Exchange = exchange,
                OrderSide = orderSide,
                Offset = offset,
                Price = price,
                Quantity = vol,
                Status = OrderStatus.NoTrade
            };
            SendOrder(orderInfo);
        }
        private void SendOrder(OrderInfo order)
        {
            // The price band is checked only when both limits are non-zero; a price outside the
            // band stops the run and the order is not recorded.
            if (_quoteInfo.UpperLimitPx != 0 && _quoteInfo.LowerLimitPx != 0)
            {
                if (order.Price > _quoteInfo.UpperLimitPx || order.Price < _quoteInfo.LowerLimitPx)
                {
                    Stop(StopStrategyMode.TradeError, "委托价格超过涨跌停价", Config.AutoClose);
                    return;
                }
            }
            // Post-increment gives IDs 0, 1, 2 and so on in submission order.
            order.OrderID = _orderID++.ToString();
            _orderList.Add(order);
        }
        private OrderInfo MatchOrderFill(HistoryQuoteInfo quote)
        {
            // Orders are tested in list order, and only the first one the last price reaches is
            // filled on this quote. For example, a buy at 3500 fills on a quote at 3499, and a
            // sell at 3505 fills on a quote at 3505 or above.
            var orderList = _orderList.FindAll(x => x.IsOpen());
            foreach (var order in orderList)
            {
                if (order.OrderSide == OrderSide.Buy ? order.Price >= quote.LastPrice : order.Price <= quote.LastPrice)
                {
                    // The fill is capped by the quote's volume: an order for 3 on a quote with
                    // volume 2 gets 2 and stays PartTraded, and the next matching quote fills the
                    // last 1.
                    var tradeVol = Math.Min(order.Quantity - order.Filled, quote.LastVolume);
                    order.Filled += tradeVol;
                    if (order.Filled >= order.Quantity)
                    {
                        order.Status = OrderStatus.AllTraded;
                    }
                    else
                    {
                        order.Status = OrderStatus.PartTraded;
                    }
                    return order;
                }

            }
            return null;
        }

        private async Task CreateTradeInfo(OrderInfo order, HistoryQuoteInfo historyQuote)
        {
            // The trade takes the full order quantity at the quote's last price, not at the order
            // price.
            var trade = new TradeDeatilInfo()
            {
                ConfirmID = _tradeID++.ToString(),
                Symbol = order.Symbol,
                OrderSide = order.OrderSide,
                Offset = order.Offset,
                Volume = order.Quantity,
                Price = historyQuote.LastPrice,
                ExecutionTime = historyQuote.DateTime,
                OrderID = order.OrderID
            };
            var caller = TradeCallerManager.Get(Account);
            if (caller != null)
            {
                trade.Fee = await caller.GetCommision(trade, true).ConfigureAwait(false);
            }
            // A close trade is paired with the first unclosed open trade in TradeInfos, which is
            // marked closed, and profit is realized against that trade's price.
            if (trade.Offset != Offset.Open)
            {
                var openTrade = TradeInfos.Find(x => x.Offset == Offset.Open && x.CloseVolume == 0);
                if (openTrade != null)
                {
                    openTrade.CloseVolume = trade.Volume;
                    trade.CloseProfit = StrategyHelper.CalProfit(trade.Price, openTrade.Price, openTrade.OrderSide,trade.Volume,_varietyInfo);
                    RunningInfo.ProfitInfo.CloseProfit += trade.CloseProfit;
                    // The unit figure divides the running closed total by this trade's volume
                    // alone.
                    RunningInfo.ProfitInfo.CloseProfitUnit = StrategyHelper.GetProfitUnit(RunningInfo.ProfitInfo.CloseProfit, trade.Volume, _varietyInfo);
                }
            }
            TradeInfos.Add(trade);
        }

        private bool OperateWhenFilled(OrderInfo order,double lastPrice)
        {
            return OperateWhenFilled(order.Symbol, order.Exchange, order.OrderSide, order.Offset, order.Price, order.Quantity,lastPrice);
        }
        /// <summary>
        /// Applies the same grid rules as the live strategy, synchronously and without counting
        /// pending opens. Returns false when a stop rule or RunTimes ends the run, so that Run
        /// leaves its loop.
        /// </summary>
        private bool OperateWhenFilled(string symbol, Exchange_F exchange, OrderSide orderSide, Offset offset, double price, int vol, double lastPrice)
        {
            if (CanTriggerStopOrder(lastPrice)) return false;
            if (offset == Offset.Open)
            {
                _positionCount += vol;
                if (_isOpenTwoSide) //如果上一次是双边挂单
                {
                    _isOpenTwoSide = false;
                    _openOrderSide = orderSide;
                    // The other side's pending open order is cancelled, and the side that filled
                    // becomes the grid direction.
                    TryCancelOrder(symbol);
                }

                if (_positionCount < Config.MaxPosition) //设置一侧开仓单
                {
                    // Example: Buy grid, fill at 3500, PriceStep 1, ShortPoint 3, LongPoint 5
                    // places the next buy at 3497 and, below, a sell close at 3505.
                    var openPriceAfterOpen = price + (_openOrderSide == OrderSide.Buy ? -1 * Config.ShortPoint : Config.LongPoint) * _varietyInfo.PriceStep;
                    SendOrder(symbol, exchange, _openOrderSide, Offset.Open, openPriceAfterOpen, Config.Volume);
                }
                //设置平仓单
                var closePrice = price + (_openOrderSide == OrderSide.Buy ? Config.LongPoint : -1 * Config.ShortPoint) * _varietyInfo.PriceStep;
                SendOrder(symbol, exchange, _openOrderSide.Reverse(), GetCloseOffset(exchange), closePrice, Config.Volume);
                return true;
            }
            else //平仓            
            {
                // Checked before cancelling: a closing order that is still open means positions
                // are still held, so no opposite-side open order is added.
                var closeOrder = _orderList.FirstOrDefault(x => x.Symbol == symbol && x.Offset != Offset.Open && x.IsOpen());

                _positionCount -= vol;
                // Unlike the live strategy, a pending open order is cancelled on every close fill,
                // and close fills are handled even while both sides are pending.
                TryCancelOrder(symbol);
                _cycleIndex++;
                if (Config.RunTimes > 0 && _cycleIndex >= Config.RunTimes)
                {
                    Stop(StopStrategyMode.ReachTimes, "达到循环次数，网格策略已结束运行", Config.AutoClose);
                    return false;
                }
                if (closeOrder == null)
                {
                    // With the numbers above and a close fill at 3505, a sell opens at 3510 here
                    // and a buy at 3502 below.
                    var openPriceAfterClose = price + (_openOrderSide == OrderSide.Buy ? Config.LongPoint : -1 * Config.ShortPoint) * _varietyInfo.PriceStep;
                    SendOrder(symbol, exchange, _openOrderSide.Reverse(), Offset.Open, openPriceAfterClose, Config.Volume);
                    _isOpenTwoSide = true;
                }
                var sameSidePrice = price + (_openOrderSide == OrderSide.Buy ? -1 * Config.ShortPoint : Config.LongPoint) * _varietyInfo.PriceStep;
                SendOrder(symbol, exchange, _openOrderSide, Offset.Open, sameSidePrice, Config.Volume);
                return true;
            }
        }
        private bool TryCancelOrder(string symbol)
        {
            // Cancelling only marks the first matching pending open order Canceled so
            // MatchOrderFill skips it, and the method always returns true.
            var openedOrder = _orderList.Find(x => x.Symbol == symbol && x.Offset == Offset.Open && x.IsOpen());
            if (openedOrder != null)
            {
                openedOrder.Status = OrderStatus.Canceled;
            }
            return true;
        }
        /// <summary>
        /// 目前都是测试，全部用限价单，成交价格也是用委托价格，这个只是个盈利的参考，就不碰找最新价了
        /// </summary>
        private void UpdatePositionProfit(double lastPrice)
        {
            // A non-positive price leaves the previous floating profit untouched.
            if (lastPrice <= 0) return;
            var profit = 0.0;
            // Floating profit sums every unclosed open trade valued at lastPrice; the unit figure
            // divides by Config.Volume rather than by the total held.
            var openTradeInfos = TradeInfos.FindAll(x => x.Offset == Offset.Open && x.CloseVolume == 0);
            foreach (var tradeInfo in openTradeInfos)
            {
                var p = StrategyHelper.CalProfit(lastPrice, tradeInfo.Price, tradeInfo.OrderSide, tradeInfo.Volume, _varietyInfo);
                profit += p;
            }
            RunningInfo.ProfitInfo.PositionProfit = profit;
            RunningInfo.ProfitInfo.PositionProfitUnit = StrategyHelper.GetProfitUnit(RunningInfo.ProfitInfo.PositionProfit, Config.Volume, _varietyInfo);
        }
        /// <summary>
        /// Calls Stop with autoClose and returns true when a rule is hit; with no stop config, or
        /// with both values zero, it never stops.
        /// </summary>
        protected bool CanTriggerStopOrder(double lastPrice = 0.0)
        {
            var stopConfig = Config.StopConfig;

            if (stopConfig == null || (stopConfig.StopLossValue == 0 && stopConfig.StopProfitValue == 0)) return false;
            // LimitPrice compares lastPrice with absolute price levels, and is skipped for the
            // default lastPrice of zero.
            if (stopConfig.StopType == StrategyStopType.LimitPrice && lastPrice != 0)
            {
                if (stopConfig.StopProfitValue > 0 && lastPrice >= stopConfig.StopProfitValue)
                {
                    Stop(StopStrategyMode.OverPrice, "", true);
                    return true;
                }
                if (stopConfig.StopLossValue > 0 && lastPrice <= stopConfig.StopLossValue)
                {
                    Stop(StopStrategyMode.OverPrice, "", true);
                    return true;
                }
            }
            if (stopConfig.StopType == StrategyStopType.TotalAmount)
            {
                // TotalAmount uses realized plus floating profit. The loss check compares
                // magnitudes, so a StopLossValue of either 200 or -200 stops the run at a total of
                // -250.
                var totalProfit = this.RunningInfo.ProfitInfo.CloseProfit + this.RunningInfo.ProfitInfo.PositionProfit;
                if (stopConfig.StopProfitValue > 0 && totalProfit >= stopConfig.StopProfitValue)
                {
                    Stop(StopStrategyMode.StopProfit, "", true);
                    return true;
                }
                if (totalProfit < 0 && Math.Abs(stopConfig.StopLossValue) > 0 && Math.Abs(totalProfit) >= Math.Abs(stopConfig.StopLossValue))
                {
                    Stop(StopStrategyMode.StopLoss, "", true);
                    return true;
                }
            }
            if (stopConfig.StopType == StrategyStopType.TotalUnit)
            {
                // TotalUnit applies the same rules to the price-step unit figures.
                var totalUnit = this.RunningInfo.ProfitInfo.CloseProfitUnit + this.RunningInfo.ProfitInfo.PositionProfitUnit;
                if (stopConfig.StopProfitValue > 0 && totalUnit >= stopConfig.StopProfitValue)
                {
                    Stop(StopStrategyMode.StopProfit, "", true);
                    return true;
                }
                if (totalUnit < 0 && Math.Abs(stopConfig.StopLossValue) > 0 && Math.Abs(totalUnit) >= Math.Abs(stopConfig.StopLossValue))
                {
                    Stop(StopStrategyMode.StopLoss, "", true);
                    return true;
                }
            }
            return false;
        }

        public async Task Stop(StopStrategyMode mode, string message, bool autoClose = true)
        {
            // Only the first call takes effect.
            if (_isStoped) return;
            _isStoped = true;
            if(autoClose)
            {
                // Each held open trade is closed at the current quote, which is why floating
                // profit is then reset to zero.
                var infos = TradeInfos.FindAll(x => x.Offset == Offset.Open && x.CloseVolume == 0);
                foreach(var info in infos)
                {
                    await CloseTradeInfo(info, _currentHisQuote);
                }
                RunningInfo.ProfitInfo.PositionProfit = 0;
                RunningInfo.ProfitInfo.PositionProfitUnit = 0;
            }
            // Running time is measured in quote time, from the first quote to the current one.
            RunningInfo.RunningTime = _currentHisQuote.DateTime - RunningInfo.StartTime;
            OnStrategyClosed?.Invoke(mode, message);
        }

        /// <summary>
        /// Books a synthetic opposite-side close for one open trade at the quote's last price,
        /// marks that open trade closed, and adds the profit to the realized totals.
        /// </summary>
        private async Task CloseTradeInfo(TradeDeatilInfo info, HistoryQuoteInfo quoteInfo)
        {
            var trade = new TradeDeatilInfo()
            {
                ConfirmID = _tradeID++.ToString(),
                Symbol = info.Symbol,
                OrderSide = info.OrderSide.Reverse(),
                Offset = GetCloseOffset(info.Exchange),
                Volume = info.Volume,
                Price = quoteInfo.LastPrice,
                ExecutionTime = quoteInfo.DateTime
            };
            var caller = TradeCallerManager.Get(Account);
            if (caller != null)
            {
                trade.Fee = await caller.GetCommision(trade, true).ConfigureAwait(false);
            }
            info.CloseVolume = trade.Volume;
            trade.CloseProfit = StrategyHelper.CalProfit(trade.Price, info.Price, info.OrderSide, trade.Volume, _varietyInfo);
            RunningInfo.ProfitInfo.CloseProfit += trade.CloseProfit;
            RunningInfo.ProfitInfo.CloseProfitUnit = StrategyHelper.GetProfitUnit(RunningInfo.ProfitInfo.CloseProfit, trade.Volume, _varietyInfo);
            TradeInfos.Add(trade);
        }
        private Offset GetCloseOffset(Exchange_F exchange)
        {
            // CloseT is chosen when Config.Exchange is SHFE or the given exchange is INE;
            // otherwise Close is used.
            var closeOffset = Config.Exchange == Exchange_F.SHFE || exchange == Exchange_F.INE ? Offset.CloseT : Offset.Close;
            return closeOffset;
        }
    }
    public class TradeDeatilInfo : TransactionInfo
    {
        /// <summary>
        /// Volume closed against this open trade; zero means the trade is still held.
        /// </summary>
        public int CloseVolume { get; set; }
    }
}
