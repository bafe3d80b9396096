/*
 * Runs a live grid strategy on one symbol. Start sends the first opening order, and each fill
 * reported by the base strategy drives the next step. An opening fill adds to the tracked
 * position, adds another opening order one spacing away while below the maximum, and places a
 * matching closing order on the other side. A closing fill cancels a pending opening order, counts
 * a cycle and re-arms the grid, sometimes on both sides so that the next opening fill picks the
 * new direction. Fill handling runs on the thread pool under one lock, so the counters and flags
 * change one fill at a time.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using System.Threading.Tasks;
using Jalsavan.Sdk;
using Flight.Base;
using Flight.Sdk;
using Privotec.Interface;
using Flight.Quote;

namespace Flight.BusinessModule
{
    public class GridStrategy : GeneralStrategy
    {
        /// <summary>
        /// Number of closing fills handled so far; compared with the configured run count to end
        /// the strategy.
        /// </summary>
        public int CycleIndex;
        /// <summary>
        /// Volume taken as held, raised by opening fills and lowered by closing fills; compared
        /// with MaxPosition before another opening order is added.
        /// </summary>
        private int _positionCount;
        /// <summary>
        /// Set when opening orders wait on both sides after the position went flat. The first
        /// opening fill clears it, takes its own side as the grid direction and cancels the other
        /// order. Closing fills are ignored while it is set.
        /// </summary>
        private bool _isOpenTwoSide;

        /// <summary>
        /// Current grid direction; every price offset below is chosen by whether it is Buy.
        /// </summary>
        private OrderSide _openOrderSide;
        /// <summary>
        /// Count of opening orders taken as pending. It rises on each send, falls on each opening
        /// fill (never below zero) and on each cancel. A closing fill only tries a cancel when it
        /// is above zero.
        /// </summary>
        private int _openOrderCount;

        public GridStrategyConfig Config { get; set; }
        /// <summary>
        /// Guards all fill handling, so two fills never update the counters at the same time.
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>
        /// Copies the stop settings, volume and starting side from the config into the base
        /// strategy and subscribes to fill notifications, so fills are handled from construction
        /// onward.
        /// </summary>
        public GridStrategy(BrokerAccount account, GridStrategyConfig config) : base(account, StrategyType.Grid, config.Symbol)
        {
            Config = config;
            this.StopConfig = config.StopConfig;
            this.Volume = config.Volume;
            this._openOrderSide = config.OpenOrderSide;
            this.OnOrderFilled += (GridStrategy_OnOrderFilled);
        }

        /// <summary>
        /// Reads the close order type from the common trade settings on each call and maps the
        /// stored string to an order type.
        /// </summary>
        protected override OrderType GetOrderTypeWhenClose()
        {
            //策略下单类型
            var val = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(x => x.Common.GridStrategyCloseOrderType);
            return SettingHelpers.GetStrategyOrderType(val);
        }

        /// <summary>
        /// 开始策略
        /// </summary>
        public async Task Start()
        {
            var res = base.Start();
            // If the base start reports an error, the strategy is stopped with that message and no
            // order is sent.
            if (res.IsError)
            {
                TriggerStop(StopStrategyMode.Other, res.ErrorMsg);
                return;
            }
            var openPrice = Config.OpenPrice;
            // Limit orders (LMT, or None, the grid page's typed price) use the configured price. Other
            // types take the price from the current quote, and the strategy stops if none is available.
            if (Config.OrderType != OrderType.LMT && Config.OrderType != OrderType.None)
            {
                //根据报价方式，获取最后下单的价格
                if (QuoteManager.Instance.GetOrderQuote(Config.Symbol, Config.OrderType, Config.OpenOrderSide, out openPrice) == false)
                {
                    TriggerStop(StopStrategyMode.Other, "获取" + Config.OrderType.GetEnumDescription() + "下单价格失败");
                    return;
                }
            }
            // The first opening order is always on the configured side; the direction changes
            // later only through fills.
            await base.SendOrder(Config.Symbol, Config.Exchange, Config.OpenOrderSide, Offset.Open, openPrice, Config.Volume, false);
        }


        private void GridStrategy_OnOrderFilled(Flight.Base.OrderInfo info)
        {
            // Fills that arrive after a stop or during closing are dropped, so no new grid orders
            // are created.
            if (this.State == StrategyState.Stopped || this.State == StrategyState.Closing)
            {
                return;
            }
            // The lock only keeps handlers from running at the same time; it does not fix the
            // order in which queued fills are handled.
            Task.Run(() =>
            {
                lock (_objLock)
                {
                    this.OperateWhenAllFilled(info);
                }
            });
        }

        private void OperateWhenAllFilled(Flight.Base.OrderInfo info)
        {
            // Blocks the pool thread on the async handler, so the lock stays held until the whole
            // step has finished, including the awaited sends and cancels.
            OperateWhenAllFilled(info.Symbol, info.Exchange, info.OrderSide, info.Offset, info.Price, info.Quantity).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 全部成交后的操作
        /// </summary>
        private async Task OperateWhenAllFilled(string symbol, Exchange_F exchange, OrderSide orderSide, Offset offset, double price, int vol)
        {
            // A stop condition that triggers ends handling before any new order is placed.
            if (this.CanTriggerStopOrder(null))
            {
                return;
            }

            if (offset == Offset.Open)
            {
                _positionCount += vol;
                this._openOrderCount = Math.Max(this._openOrderCount - 1, 0);
                //待全部成交后需要，反手判断
                if (_isOpenTwoSide)
                {
                    // The first side to fill becomes the grid direction. If cancelling the other
                    // side's pending opening order fails, the strategy has already been stopped
                    // and nothing more is placed.
                    _isOpenTwoSide = false;
                    this._openOrderSide = orderSide;
                    //撤销当前方向未成交的单
                    if (!await TryCancelOrder(symbol))
                    {
                        return;
                    }
                }
                this.LogInfo($"positionCount:{_positionCount} maxPosition:{Config.MaxPosition}");
                // Example: price 3500, PriceStep 1, ShortPoint 3, LongPoint 5. A Buy grid adds a
                // buy at 3497 and a Sell grid adds a sell at 3505.
                if (_positionCount < Config.MaxPosition)
                {
                    // 全部成交后，在点差挂单，
                    var openPriceAfterOpen = price + ((_openOrderSide==OrderSide.Buy) ? -1 * Config.ShortPoint : Config.LongPoint) * this.VarietyInfo.PriceStep;
                    await SendOrder(symbol, exchange, _openOrderSide, Offset.Open, openPriceAfterOpen, Config.Volume, false);
                    this._openOrderCount++;
                    this.LogInfo($"sendOrder {symbol} {_openOrderSide} open price:{openPriceAfterOpen} vol:{Config.Volume}");
                }

                // 全部成交后，开单的方向+相反的点差处挂一单，用于平仓
                var openPriceAfterClose = price + (_openOrderSide == OrderSide.Buy ? Config.LongPoint : -1 * Config.ShortPoint) * this.VarietyInfo.PriceStep;
                // 上期所，SHFE的Close通常要区分 平仓为CloseYesterday 还是 平今 CloseToday。有点差。上期所通常有 平今手续费较高 ，尽量避开。
                var closeOffset = (exchange == Exchange_F.CFFEX || exchange == Exchange_F.DCE) ? Offset.Close : Offset.CloseYesterday;  // 这里直接写死，按等于昨仓的下，如果要下平今，是今仓，需要改下这个逻辑。
                // With the same numbers, the closing order is a sell at 3505 for a Buy grid or a
                // buy at 3497 for a Sell grid. It is sent without awaiting. CFFEX and DCE use a
                // plain close; other exchanges close yesterday's position.
                _ = SendOrder(symbol, exchange, _openOrderSide.Reverse(), closeOffset, openPriceAfterClose, Config.Volume, false);
                this.LogInfo($"sendOrder {symbol} {_openOrderSide.Reverse()} close price:{openPriceAfterClose} vol:{Config.Volume}");
            }
            else
            {
                // While both sides are armed, a closing fill is ignored.
                if (_isOpenTwoSide)
                {
                    return;
                }
                //平仓全部成交后。需要判断是否要反手
                    var closingOrder = this.OrderInfos.FirstOrDefault(x => x.Symbol == symbol && x.Offset != Offset.Open && x.IsOpen());
                    // closingOrder, found just above, is any other closing order still working for
                    // the symbol; null means this fill closed the last of the position.
                    _positionCount -= vol;
                    // Cancels one pending opening order only when some are counted. A failed
                    // cancel has already stopped the strategy.
                    bool isSuccess = _openOrderCount <= 0 || await TryCancelOrder(symbol);
                    if (!isSuccess)
                    {
                        return;
                    }
                    // Each closing fill counts as one cycle; with RunTimes 0 this check never
                    // stops the strategy.
                    this.CycleIndex++;
                    // 循环次数达到，结束策略
                    if (Config.RunTimes > 0 && CycleIndex >= Config.RunTimes)
                    {
                        this.LogInfo($"reach runTimes:{CycleIndex}");
                        this.TriggerStop(StopStrategyMode.ReachRunTimes, "达到循环次数，网格策略已结束运行");
                        return;
                    }
                    // When the position is flat, the counter is reset and a reverse-side opening
                    // order is placed at the take-profit distance, arming both sides. Example: a
                    // Buy grid closed at 3505 gets a sell opening at 3510 here and a buy opening
                    // at 3502 below.
                    if (closingOrder == null)
                    {
                        _openOrderCount = 0;
                        var openPrice =  price + (_openOrderSide == OrderSide.Buy ? Config.LongPoint : -1 * Config.ShortPoint) * this.VarietyInfo.PriceStep;
                        _ = SendOrder(symbol, exchange, _openOrderSide.Reverse(), Offset.Open, openPrice, Config.Volume, false);
                        _isOpenTwoSide = true;
                        this._openOrderCount++;
                        this.LogInfo($"sendOrder {symbol} {_openOrderSide.Reverse()} open price:{openPrice} vol:{Config.Volume}");
                    }
                    // The current direction is always re-armed one spacing back from the fill
                    // price.
                    var openPriceReverse =  price + (_openOrderSide == OrderSide.Buy ? -1 * Config.ShortPoint : Config.LongPoint) * this.VarietyInfo.PriceStep;
                    await SendOrder(symbol, exchange, _openOrderSide, Offset.Open, openPriceReverse , Config.Volume, false);
                    this._openOrderCount++;
                    this.LogInfo($"sendOrder {symbol} {_openOrderSide} open price:{openPriceReverse} vol:{Config.Volume}");
            }
        }

        /// <summary>
        /// 撤销未成交的开仓单
        /// </summary>
        private async Task<bool> TryCancelOrder(string symbol)
        {
            // Finds the first working opening order for the symbol through the base lookup. It
            // marks that order pending-cancel and lowers the counter before the cancel request, so
            // the counter is already lower even if the request fails. Returns true when nothing is
            // found or the cancel succeeds; on failure it stops the strategy and returns false.
            this.LogInfo("TryCancelOrder");
            var openedOrder = await FindFirstOpenOrder(symbol, Offset.Open, 2, 100);
            this.LogInfo("Find openedOrder:" + (openedOrder == null ? "null" : openedOrder.OrderID));
            if (openedOrder != null)
            {
                openedOrder.Status = OrderStatus.PendingCancel;
                this._openOrderCount--;
                var res = await AppService.GetService<ITradeCallerService>().CancelOrder(new CancelOrderArg()
                {
                    OrderID = openedOrder.OrderID,
                    SourceType = TradeType.Strategy,
                    Symbol = openedOrder.Symbol,
                    BrokerAccount = this.BrokerAccount
                }).ConfigureAwait(false);
                if (res.IsError)
                {
                    TriggerStop(StopStrategyMode.Other, "撤单失败：" + res.ErrorMsg);
                    return false;
                }
            }
            return true;
        }
    }
}
