/*
 * Replays a grid strategy against a list of historical quotes with no broker. Orders live in an
 * in-memory list, each quote may fill one of them, and each fill creates a trade record whose
 * profit feeds the running statistics. Start checks its inputs and launches Run in the background.
 * Run walks the quotes, and OperateWhenFilled places the next grid orders by the same price rules
 * as the live strategy. Stop checks run on every quote and after every fill, and Stop can close
 * the remaining positions at the current quote before it raises OnStrategyClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;
using Jalsavan.Sdk;
using Flight.Quote;
using System.Threading.Tasks;

namespace Flight.BusinessModule
{
    public class GridStrategyTest
    {
        public GridStrategyConfig Config { get; set; }
        public BrokerAccount Account { get; set; }

        /// <summary>
        /// Raised from Stop with the stop reason and message; Stop's guard lets it fire at most
        /// once.
        /// </summary>
        public event Action<StopStrategyMode, string> OnStrategyClosed;

        /// <summary>
        /// Created by Run with the first quote's time; null until Run starts. Its profit fields are
        /// updated by trades and by each quote.
        /// </summary>
        public StrategyRunningInfo RunningInfo;

        /// <summary>
        /// Every simulated order that passed the price check, including filled and cancelled ones;
        /// only orders still open can fill.
        /// </summary>
        private List<OrderInfo> _orderList = new List<OrderInfo>();
        /// <summary>
        /// Trade records in execution order; opening trades with zero CloseVolume count as still
        /// held.
        /// </summary>
        public List<TradeDeatilInfo> TradeInfos = new List<TradeDeatilInfo>();
        private VarietyInfo _varietyInfo;

        private int _cycleIndex;
        private int _positionCount;
        private bool _isOpenTwoSide;
        /// <summary>
        /// Latest replayed quote; Stop and CloseTradeInfo price forced closes from it and take the
        /// end time from it.
        /// </summary>
        private HistoryQuoteInfo _currentHisQuote = new HistoryQuoteInfo();

        private OrderSide _openOrderSide;
        /// <summary>
        /// Sequential trade and order IDs, both starting at 0.
        /// </summary>
        private int _tradeID;
        private int _orderID;
        /// <summary>
        /// Set by the first Stop. Later Stops return at once, and Run exits at its next quote.
        /// </summary>
        private bool _isStoped;
        /// <summary>
        /// Live quote for the symbol, used only for the price-limit check on each simulated order.
        /// </summary>
        private QuoteInfo _quoteInfo=new QuoteInfo();

        /// <summary>
        /// Returns false without starting when there are no quotes, the symbol's variety is unknown
        /// or no live quote exists. Otherwise it returns true at once while the replay runs on the
        /// thread pool, so results arrive through OnStrategyClosed.
        /// </summary>
        public bool Start(GridStrategyConfig config, List<HistoryQuoteInfo> infos)
        {
            if (infos == null || infos.Count == 0)
            {
                return false;
            }
            Config = config;
            this._openOrderSide = config.OpenOrderSide;
            var code = new Code_F(config.Symbol);
            if (VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out _varietyInfo) == false)
            {
                return false;
            }
            if(QuoteManager.Instance.GetQuoteInfo(config.Symbol,out _quoteInfo) == false)
            {
                return false;
            }
            Task.Run(() =>
            {
                Run(config, infos);
            });
            return true;
        }


        /// <summary>
        /// Each quote first updates the open-position profit and checks the stop conditions, then
        /// may fill one order. Only a complete fill creates a trade and drives the next grid step,
        /// and a false result from that step means the strategy stopped. If every quote passes with
        /// no stop, the run stops as completed and closes positions only when AutoClose is set.
        /// </summary>
        private async Task Run(GridStrategyConfig config, List<HistoryQuoteInfo> infos)
        {
            var first = infos.First();
            RunningInfo = new StrategyRunningInfo()
            {
                StartTime = first.DateTime,
            };
            // The first order is placed before the loop, so it can fill on the first quote.
            SendOrder(config, first);
            foreach (var quote in infos)
            {
                if (_isStoped)
                {
                    return;
                }
                _currentHisQuote = quote;
                this.UpdatePositionProfit(quote.LastPrice);
                //触发止损策略
                if (CanTriggerStopOrder(quote.LastPrice))
                {
                    return;
                }
                var filledOrder = MatchOrderFill(quote);
                if (filledOrder != null && filledOrder.Status == OrderStatus.AllDealed)
                {
                    RunningInfo.TradeCount++;
                    await CreateTradeInfo(filledOrder, quote);
                    this.UpdatePositionProfit(quote.LastPrice);
                    if (!OperateWhenFilled(filledOrder, quote.LastPrice))
                    {
                        return;
                    }
                }
            }

            this.Stop(StopStrategyMode.Completed, "测试时段执行完成", Config.AutoClose);
        }


        /// <summary>
        /// Builds the first opening order from the config, stamped with the first quote's time.
        /// </summary>
        private void SendOrder(GridStrategyConfig config, HistoryQuoteInfo quoteInfo)
        {
            var order = new OrderInfo()
            {
                Symbol = config.Symbol,
                Exchange = config.Exchange,
                OrderSide = config.OpenOrderSide,
                Offset = Offset.Open,
                Price = config.OpenPrice,
                Quantity = config.Volume,
                Status = OrderStatus.New,
                OrderTime = quoteInfo.DateTime,
                OrderType=config.OrderType,
            };
            // Non-limit orders use the first quote's last price as the opening price (None is the
            // grid page's typed limit price).
            if(order.OrderType!=OrderType.LMT && order.OrderType!=OrderType.None)
            {
                order.Price = quoteInfo.LastPrice;
            }
            this.SendOrder(order);
        }

        /// <summary>
        /// Builds a grid order with no order time or order type.
        /// </summary>
        private void SendOrder(string symbol, Exchange_F exchange, OrderSide orderSide, Offset offset, double price, int vol)
        {
            var order = new OrderInfo()
            {
                Symbol = symbol,
                Exchange = exchange,
                OrderSide = orderSide,
                Offset = offset,
                Price = price,
                Quantity = vol,
                Status = OrderStatus.New,
            };
            this.SendOrder(order);
        }
        private void SendOrder(OrderInfo order)
        {
            // The limit check applies only when the live quote has both limits nonzero. An order
            // outside them stops the run under the AutoClose setting and is not added.
            if (this._quoteInfo.UpperLimitPx !=0 && this._quoteInfo.LowerLimitPx != 0)
            {
                if (order.Price > this._quoteInfo.UpperLimitPx || order.Price < this._quoteInfo.LowerLimitPx) {
                    this.Stop(StopStrategyMode.Other, "委托价格超过涨跌停价", Config.AutoClose);
                    return;
                }
            }
            // IDs are given only to orders that pass the check.
            order.OrderID = this._orderID++.ToString();
            _orderList.Add(order);
        }

        /// <summary>
        /// Scans open orders in sending order and fills only the first one the quote reaches: a buy
        /// priced at or above the last price, or a sell at or below it. The fill size is capped by
        /// the quote's volume. Example: a buy of 2 at 3497 meets last price 3496 with volume 1,
        /// giving Filled 1 and PartialDealed; it can complete on a later quote.
        /// </summary>
        private OrderInfo MatchOrderFill(HistoryQuoteInfo quote)
        {
            foreach (var order in _orderList.FindAll(x => x.IsOpen()))
            {
                if (order.OrderSide == OrderSide.Buy ? order.Price >= quote.LastPrice : order.Price <= quote.LastPrice)
                {
                    var vol = Math.Min(order.Quantity - order.Filled, quote.LastVolume);
                    order.Filled += vol;
                    if (order.Filled >= order.Quantity)
                    {
                        order.Status = OrderStatus.AllDealed;
                    }
                    else
                    {
                        order.Status = OrderStatus.PartialDealed;
                    }
                    return order;
                }
            }
            return null;
        }

        /// <summary>
        /// Records the trade at the quote's last price for the full order quantity, with the fee
        /// from the account commission. A closing trade is paired with the earliest opening trade
        /// not yet closed, marks it closed and adds the realised profit. CloseProfitUnit is
        /// recomputed from the cumulative close profit using this trade's volume.
        /// </summary>
        private async Task CreateTradeInfo(OrderInfo order, HistoryQuoteInfo historyQuote)
        {
            var trade = new TradeDeatilInfo()
            {
                ConfirmID = this._tradeID++.ToString(),
                Symbol = order.Symbol,
                Exchange = order.Exchange,
                OrderSide = order.OrderSide,
                Offset = order.Offset,
                Volume = order.Quantity,
                Price = historyQuote.LastPrice,
                ExecutionTime = historyQuote.DateTime,
                OrderID = order.OrderID,
            };
            trade.Fee = await this.Account.GetCommision(trade, true).ConfigureAwait(false);

            if (trade.Offset != Offset.Open)
            {
                var openTrade = this.TradeInfos.Find(x => x.Offset == Offset.Open && x.CloseVolume == 0);
                if (openTrade != null)
                {
                    var code = new Code_F(trade.Symbol);
                    openTrade.CloseVolume = trade.Volume;
                    trade.CloseProfit = StrategyHelper.CalProfit(code, trade.Price, openTrade.Price, openTrade.OrderSide, trade.Volume, this._varietyInfo);
                    RunningInfo.ProfitInfo.CloseProfit += trade.CloseProfit;
                    RunningInfo.ProfitInfo.CloseProfitUnit = StrategyHelper.GetProfitUnit(code, RunningInfo.ProfitInfo.CloseProfit, trade.Volume, this._varietyInfo);
                }
            }
            TradeInfos.Add(trade);
        }

        private bool OperateWhenFilled(OrderInfo order, double lastPrice)
        {
            return OperateWhenFilled(order.Symbol, order.Exchange, order.OrderSide, order.Offset, order.Price, order.Quantity, lastPrice);
        }

        /// <summary>
        /// Applies the grid step. An opening fill adds another opening order while below
        /// MaxPosition, plus a closing order at the take-profit distance. Example: PriceStep 1,
        /// ShortPoint 3, LongPoint 5, buy filled at 3500 gives the next buy at 3497 and a closing
        /// sell at 3505. Returns false when a stop condition or the run limit ends the strategy.
        /// </summary>
        private bool OperateWhenFilled(string symbol, Exchange_F exchange, OrderSide orderSide, Offset offset, double price, int vol, double lastPrice)
        {
            if (CanTriggerStopOrder(lastPrice))
            {
                return false;
            }
            if (offset == Offset.Open)
            {
                _positionCount += vol;
                // While both sides are armed, the first opening fill sets the grid direction and
                // the other side's pending opening order is cancelled.
                if (_isOpenTwoSide)
                {
                    _isOpenTwoSide = false;
                    this._openOrderSide = orderSide;
                    TryCancelOrder(symbol);
                }
                if (_positionCount < Config.MaxPosition)
                {
                    var openPriceAfterOpen = price + (_openOrderSide == OrderSide.Buy ? -1 * Config.ShortPoint : Config.LongPoint) * this._varietyInfo.PriceStep;
                    this.SendOrder(symbol, exchange, _openOrderSide, Offset.Open, openPriceAfterOpen, Config.Volume);
                }
                var openPrice = price + (_openOrderSide == OrderSide.Buy ? Config.LongPoint : -1 * Config.ShortPoint) * this._varietyInfo.PriceStep;
                this.SendOrder(symbol, exchange, _openOrderSide.Reverse(), GetCloseOffset(exchange), openPrice, Config.Volume);
                return true;
            }
            else
            {
                // Another closing order still open means a position remains; only when none is
                // left is the reverse side armed too.
                var closingOrder = _orderList.FirstOrDefault(x => x.Symbol == symbol && x.Offset != Offset.Open && x.IsOpen());
                _positionCount -= vol;
                // Every closing fill cancels one pending opening order and counts one cycle;
                // RunTimes 0 means no limit.
                TryCancelOrder(symbol);
                _cycleIndex++;
                if (Config.RunTimes > 0 && _cycleIndex >= Config.RunTimes)
                {
                    this.Stop(StopStrategyMode.ReachRunTimes, "达到循环次数，网格策略已结束运行", Config.AutoClose);
                    return false;
                }
                // Example: a Buy grid closed at 3505 places a sell opening at 3510 here and a buy
                // opening at 3502 below.
                if (closingOrder == null)
                {
                    var openPrice = price + (_openOrderSide == OrderSide.Buy ? Config.LongPoint : -1 * Config.ShortPoint) * this._varietyInfo.PriceStep;
                    this.SendOrder(symbol, exchange, _openOrderSide.Reverse(), Offset.Open, openPrice, Config.Volume);
                    this._isOpenTwoSide = true;
                }
                var openPriceReverse = price + (_openOrderSide == OrderSide.Buy ? -1 * Config.ShortPoint : Config.LongPoint) * this._varietyInfo.PriceStep;
                this.SendOrder(symbol, exchange, _openOrderSide, Offset.Open, openPriceReverse, Config.Volume);
                return true;
            }
        }

        /// <summary>
        /// Marks the first working opening order for the symbol as cancelled, if there is one; it
        /// returns true in every case.
        /// </summary>
        private bool TryCancelOrder(string symbol)
        {
            var order = this._orderList.Find(x => x.Symbol == symbol && x.Offset == Offset.Open && x.IsOpen());
            if (order != null)
            {
                order.Status = OrderStatus.AllCancelled;
            }
            return true;
        }

        /// <summary>
        /// 更新持仓盈亏
        /// </summary>
        private void UpdatePositionProfit(double lastPrice)
        {
            // Non-positive prices are ignored and the last value is kept. Otherwise unrealised
            // profit is summed over the opening trades not yet closed, and the per-unit figure
            // uses the configured volume.
            if (lastPrice <= 0)
            {
                return;
            }
            var profit = 0d;
            var openTrades = TradeInfos.FindAll(x => x.Offset == Offset.Open && (x.CloseVolume == 0));
            foreach (var openTrade in openTrades)
            {
                var code = new Code_F(openTrade.Symbol);
                var p = StrategyHelper.CalProfit(code, lastPrice, openTrade.Price, openTrade.OrderSide, openTrade.Volume, this._varietyInfo);
                profit += p;
            }
            RunningInfo.ProfitInfo.PositionProfit = profit;
            RunningInfo.ProfitInfo.PositionProfitUnit = StrategyHelper.GetProfitUnit(new Code_F(Config.Symbol), RunningInfo.ProfitInfo.PositionProfit, Config.Volume, this._varietyInfo);
        }

        /// <summary>
        /// Calls Stop with auto-close and returns true when a configured limit is hit; no stop
        /// config, or both values zero, turns this off. Price limits are checked only when a price
        /// is given: StopProfitValue is an upper and StopLossValue a lower last price, both
        /// reported as ProfitPrice. Money limits use realised plus unrealised profit, and point
        /// limits use the unit sums. A loss counts when profit is negative and its size reaches the
        /// absolute loss value; for example, a limit of -500 or 500 with profit -520 stops as
        /// LossMoney.
        /// </summary>
        protected bool CanTriggerStopOrder(double lastPrice = 0)
        {
            var config = this.Config.StopConfig;
            if (config == null || (config.StopLossValue == 0 && config.StopProfitValue == 0))
            {
                return false;
            }
            if (config.StopType == StrategyStopType.Price && lastPrice != 0)
            {
                if (config.StopProfitValue > 0)
                {
                    if (lastPrice >= config.StopProfitValue)
                    {
                        Stop(StopStrategyMode.ProfitPrice, "", true);
                        return true;
                    }
                }
                if (config.StopLossValue > 0)
                {
                    if (lastPrice <= config.StopLossValue)
                    {
                        Stop(StopStrategyMode.ProfitPrice, "", true);
                        return true;
                    }
                }
            }

            if (config.StopType == StrategyStopType.Money)
            {
                var curProfit = RunningInfo.ProfitInfo.CloseProfit + RunningInfo.ProfitInfo.PositionProfit;
                if (config.StopProfitValue > 0 && curProfit >= config.StopProfitValue)
                {
                    Stop(StopStrategyMode.ProfitMoney, "", true);
                    return true;
                }
                if (curProfit < 0 && Math.Abs(config.StopLossValue) > 0 && Math.Abs(curProfit) >= Math.Abs(config.StopLossValue))
                {
                    Stop(StopStrategyMode.LossMoney, "", true);
                    return true;
                }
            }

            if (config.StopType == StrategyStopType.Point)
            {
                var curProfit = RunningInfo.ProfitInfo.CloseProfitUnit + RunningInfo.ProfitInfo.PositionProfitUnit;
                if (config.StopProfitValue > 0 && curProfit >= config.StopProfitValue)
                {
                    Stop(StopStrategyMode.ProfitMoney, "", true);
                    return true;
                }
                if (curProfit < 0 && Math.Abs(config.StopLossValue) > 0 && Math.Abs(curProfit) >= Math.Abs(config.StopLossValue))
                {
                    Stop(StopStrategyMode.LossMoney, "", true);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes effect only on the first call. With autoClose, every opening trade still held is
        /// closed at the latest quote's price and open profit is set to zero. Running time spans
        /// from the first quote to the latest one, then OnStrategyClosed fires.
        /// </summary>
        public async Task Stop(StopStrategyMode mode, string message, bool autoClose = true)
        {
            if (_isStoped)
            {
                return;
            }
            _isStoped = true;
            if (autoClose)
            {
                var openTrades = TradeInfos.FindAll(x => x.Offset == Offset.Open && (x.CloseVolume == 0));
                foreach (var openTrade in openTrades)
                {
                    await CloseTradeInfo(openTrade, this._currentHisQuote);
                }
                RunningInfo.ProfitInfo.PositionProfit = 0d;
                RunningInfo.ProfitInfo.PositionProfitUnit = 0;
            }
            RunningInfo.RunningTime = (this._currentHisQuote.DateTime - RunningInfo.StartTime);
            OnStrategyClosed?.Invoke(mode, message);
        }

        /// <summary>
        /// Creates the opposite-side trade for the full open volume, marks the opening trade closed
        /// and adds its profit. Example: a buy of 1 at 3500 closed at 3490 gives (3490 − 3500) × 1
        /// × coefficient, a loss.
        /// </summary>
        private async Task CloseTradeInfo(TradeDeatilInfo info, HistoryQuoteInfo quoteInfo)
        {
            var trade = new TradeDeatilInfo()
            {
                ConfirmID = this._tradeID++.ToString(),
                Symbol = info.Symbol,
                Exchange = info.Exchange,
                OrderSide = info.OrderSide.Reverse(),
                Offset = this.GetCloseOffset(info.Exchange),
                Volume = info.Volume,
                Price = quoteInfo.LastPrice,
                ExecutionTime = quoteInfo.DateTime
            };
            trade.Fee = await this.Account.GetCommision(trade, true).ConfigureAwait(false);
            info.CloseVolume = trade.Volume;
            var code = new Code_F(info.Symbol);
            trade.CloseProfit = StrategyHelper.CalProfit(code, trade.Price, info.Price, info.OrderSide, trade.Volume, this._varietyInfo);
            RunningInfo.ProfitInfo.CloseProfit += trade.CloseProfit;
            RunningInfo.ProfitInfo.CloseProfitUnit = StrategyHelper.GetProfitUnit(code, RunningInfo.ProfitInfo.CloseProfit, trade.Volume, this._varietyInfo);
            TradeInfos.Add(trade);
        }

        /// <summary>
        /// Returns Close when the configured exchange is CFFEX or the given exchange is DCE;
        /// otherwise it returns CloseYesterday.
        /// </summary>
        private Offset GetCloseOffset(Exchange_F exchange)
        {
            if (Config.Exchange == Exchange_F.CFFEX || exchange == Exchange_F.DCE)
            {
                return Offset.Close;//按昨下平仓，若按平今 value = Offset.CloseToday
            }
            return Offset.CloseYesterday;
        }
    }
}
