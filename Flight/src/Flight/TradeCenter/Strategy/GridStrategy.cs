/*
 * Runs a live grid trading loop on one symbol. Start places a single opening order, and each fill
 * reported through OnOrderFilled is handed to a background task that places the next grid orders
 * while holding a lock. An open fill adds to the tracked position, places another open order one
 * grid step further out on the same side while the position is below MaxPosition, and places a
 * closing order on the opposite side. A close fill cancels a pending open order, counts a cycle,
 * and re-arms the grid, opening on both sides when no closing order remains. The fields
 * _positionCount, _openOrderCount, _isOpenTwoSide and _openOrderSide change only during this fill
 * handling, inside that lock.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Flight.TradeCore;
using Jalsavan.Sdk;

namespace Flight.TradeCenter.Strategy
{
    public class GridStrategy : GeneralStrategy
    {
        public GridStrategyConfig Config { get; set; }
        /// <summary>
        /// Counts close fills that completed a cycle, and is compared with Config.RunTimes to end
        /// the strategy.
        /// </summary>
        public int CycleIndex = 0;

        private int _positionCount = 0;
        /// <summary>
        /// Set after a close fill left no closing order and open orders were placed on both sides;
        /// the next open fill makes its own side the new grid direction.
        /// </summary>
        private bool _isOpenTwoSide = false;
        /// <summary>
        /// Side that grid open orders use; closing orders always use its reverse.
        /// </summary>
        private OrderSide _openOrderSide;
        /// <summary>
        /// Running estimate of pending open orders, used to decide whether a close fill must cancel
        /// one; it is lowered on open fills and cancels and reset when the grid re-arms on both
        /// sides.
        /// </summary>
        private int _openOrderCount = 0;
        private readonly object _objLock = new object();
        public GridStrategy(TradeCaller tradeCaller, GridStrategyConfig config) : base(tradeCaller, StrategyType.GridStrategy, config.Symbol)
        {
            Config = config;
            StopConfig = config.StopConfig;
            Volume = config.Volume;
            _openOrderSide = config.OpenOrderSide;
            OnOrderFilled += GridStrategy_OnOrderFilled;
        }
        protected override OrderType GetOrderTypeWhenClose()
        {
            // The close order type comes from the Strategy-Grid-CloseOrderType setting, mapped
            // through SettingHelpers.
            return SettingHelpers.GetStrategyOrderType(SettingManager.Instance.GetValue("Strategy-Grid-CloseOrderType", "true", true));
        }
        public async Task Start()
        {
            // If the base start reports an error, the strategy is stopped before any order is
            // sent.
            var result = base.Start();
            if (result.IsError)
            {
                TriggerStop(StopStrategyMode.TradeError, result.ErrorMsg);
                return;
            }
            var openPrice = Config.OpenPrice;
            // Only limit orders use Config.OpenPrice; other types ask QuoteManager for a price on
            // the configured side, and if that fails the strategy stops.
            if (Config.OrderType != OrderType.Limit)
            {
                if (!QuoteManager.Instance.GetOrderQuote(Config.Symbol, Config.OrderType, Config.OpenOrderSide, ref openPrice))
                {
                    TriggerStop(StopStrategyMode.TradeError, $"获取{Config.OrderType.GetEnumDescription()}下单价格失败");
                    return;
                }
            }
            await SendOrder(Config.Symbol, Config.Exchange, Config.OpenOrderSide, Offset.Open, openPrice,Config.Volume);
        }
        private void GridStrategy_OnOrderFilled(OrderInfo info)
        {
            if (State == StrategyState.Stopping || State == StrategyState.Stoped)//如果处于停止或者停止中的状态，则不再运行相关操作
            {
                return;
            }
            // The work runs off the event thread so the event raiser is not held up, and the lock
            // then handles one fill at a time.
            Task.Run(() =>
                     {
                         lock (_objLock) //可能该事件触发很快，前一次没处理完，后一次的已经来了
                         {
                             OperateWhenAllFilled(info);
                         }
                     });
        }

        private void OperateWhenAllFilled(OrderInfo info)
        {
            // Blocks the lock-holding thread until the async handler finishes, so the lock covers
            // the whole handler including its awaits, which a lock statement could not contain
            // directly.
            OperateWhenAllFilled(info.Symbol, info.Exchange, info.OrderSide, info.Offset, info.Price, info.Quantity).ConfigureAwait(false).GetAwaiter()
                .GetResult();
        }

        private async Task OperateWhenAllFilled(string symbol, Exchange_F exchange, OrderSide orderSide, Offset offset, double price, int vol)
        {
            // When the base stop check fires, no further orders are placed for this fill.
            if (CanTriggerStopOrder()) return;
            if (offset == Offset.Open)
            {
                _positionCount += vol;
                // An open fill removes one pending open order from the count, which never goes
                // below zero.
                _openOrderCount = Math.Max(_openOrderCount - 1, 0);

                if (_isOpenTwoSide ) //如果上一次是双边挂单
                {
                    _isOpenTwoSide = false;
                    _openOrderSide = orderSide;
                    // The other side's pending open order is cancelled; if the cancel fails, the
                    // strategy has already been stopped and nothing else is sent.
                    if (!await TryCancelOrder(symbol)) return;
                }
                LogInfo($"positionCount:{_positionCount} maxPosition:{Config.MaxPosition}");
                if (_positionCount < Config.MaxPosition) //设置一侧开仓单
                {
                    // Example: open side Buy, fill at 3500, PriceStep 1, ShortPoint 3, LongPoint 5
                    // gives the next buy at 3497; on a Sell grid the next sell would be at 3505.
                    var openPriceAfterOpen = price + (_openOrderSide == OrderSide.Buy ? -1 * Config.ShortPoint : Config.LongPoint) * VarietyInfo.PriceStep;

                    await SendOrder(symbol, exchange, _openOrderSide, Offset.Open, openPriceAfterOpen, Config.Volume);
                    _openOrderCount++;
                    LogInfo($"sendOrder {symbol} {_openOrderSide} open price:{openPriceAfterOpen} vol:{Config.Volume}");
                }
                //设置平仓单
                var closePrice = price + (_openOrderSide == OrderSide.Buy ? Config.LongPoint : -1 * Config.ShortPoint) * VarietyInfo.PriceStep;
                // The close order sits on the profit side of the fill, so with the numbers above a
                // Buy grid closes with a sell at 3505. SHFE and INE fills close with CloseT, and
                // other exchanges with Close.
                var closeOffset = exchange == Exchange_F.SHFE || exchange == Exchange_F.INE ? Offset.CloseT : Offset.Close;
                SendOrder(symbol, exchange, _openOrderSide.Reverse(), closeOffset, closePrice, Config.Volume);
                LogInfo($"sendOrder {symbol} {_openOrderSide.Reverse()} close price:{closePrice} vol:{Config.Volume}");
            }
            else //平仓
            {
                if (_isOpenTwoSide) //如果两次是双边挂单，那么只要有一次成交，就退出重新进场
                {
                    return;
                }
                // This lookup runs before any cancel or new order; a closing order that is still
                // open means positions are still held, so only the same-side open order is
                // re-armed below.
                var closingOrder = OrderInfos.FirstOrDefault(x => x.Symbol == symbol && x.Offset != Offset.Open && x.IsOpen());

                _positionCount -= vol;
                // A pending open order is cancelled only when the count says one exists; a failed
                // cancel has already stopped the strategy.
                if (_openOrderCount > 0 && !(await TryCancelOrder(symbol)))
                {
                    return;
                }
                CycleIndex++;
                // A RunTimes of zero or less never ends the loop by count.
                if (Config.RunTimes > 0 && CycleIndex >= Config.RunTimes)
                {
                    LogInfo($"reach runTimes:{CycleIndex}");
                    TriggerStop(StopStrategyMode.ReachTimes, "达到循环次数，网格策略已结束运行");
                    return;
                }

                if (closingOrder == null)//优先循环平仓，同时开启一单新开单（主要应对在震荡行情中抛单侧出现大量持仓的情况）
                {
                    // The count restarts because the grid is rebuilt with one open order on each
                    // side.
                    _openOrderCount = 0;
                    // Example: Buy grid, close fill at 3505, LongPoint 5, ShortPoint 3, PriceStep
                    // 1 places a sell open at 3510 here and a buy open at 3502 below.
                    var openPriceAfterClose = price + (_openOrderSide == OrderSide.Buy ? Config.LongPoint : -1 * Config.ShortPoint) * VarietyInfo.PriceStep;
                    SendOrder(symbol, exchange, _openOrderSide.Reverse(), Offset.Open, openPriceAfterClose, Config.Volume);
                    _isOpenTwoSide = true;
                    _openOrderCount++;
                    LogInfo($"sendOrder {symbol} {_openOrderSide.Reverse()} open price:{openPriceAfterClose} vol:{Config.Volume}");
                }
                var sameSidePrice = price + (_openOrderSide == OrderSide.Buy ? -1 * Config.ShortPoint : Config.LongPoint) * VarietyInfo.PriceStep;

                await SendOrder(symbol, exchange, _openOrderSide, Offset.Open, sameSidePrice, Config.Volume);
                _openOrderCount++;                
                LogInfo($"sendOrder {symbol} {_openOrderSide} open price:{sameSidePrice} vol:{Config.Volume}");
            }
        }
        /// <summary>
        /// Cancels the first pending open order on the symbol, marking it Canceling and lowering
        /// _openOrderCount before the request is sent. Returns false only when the cancel request
        /// fails, after stopping the strategy, and true when the cancel succeeds or nothing was
        /// found.
        /// </summary>
        private async Task<bool> TryCancelOrder(string symbol)
        {
            LogInfo("TryCancelOrder");
            var openedOrder = await FindFirstOpenOrder(symbol, Offset.Open, 2, 100);
            LogInfo("Find openedOrder:"+(openedOrder==null?"null":openedOrder.OrderID));
            if (openedOrder != null)
            {
                openedOrder.Status = OrderStatus.Canceling;
                _openOrderCount--;
                var result = await Trader.CancelOrder(new CancelOrderArg()
                {
                    OrderID = openedOrder.OrderID,
                    SourceType = TradeType.Robot,
                    Symbol = openedOrder.Symbol
                }).ConfigureAwait(false);
                if (result.IsError)
                {
                    TriggerStop(StopStrategyMode.TradeError, "撤单失败：" + result.ErrorMsg);
                    return false;
                }
            }
            return true;
        }
    }
}
