/*
 * Reverses a position in two stages. SendBackHandOrder sends close orders for part or all of a
 * position and records each returned order ID, with the chosen price and symbol, per account.
 * Order updates replace a recorded local ID of the form FrontID|SessionID|OrderRef with the
 * order's own ID. Each later close-side fill on a recorded order then triggers an opening order on
 * the same side, for the filled volume, at the recorded price. Both per-account maps are read and
 * written only under one async lock, and removing a trader drops that account's records.
 */
using Flight.Base;
using Flight.Quote;
using Privotec.Interface;
using static Privotec.Sdk.KeyBoardTradeManager;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using static Privotec.CompositeControl.MessageTip;

namespace Flight.BusinessModule
{
    public static class BackHandOperate
    {
        /// <summary>
        /// Runs once, on first use of the class, and attaches the three handlers that drive the
        /// second stage. Static field initializers run before this body, so the lock and maps
        /// already exist when any handler fires.
        /// </summary>
        static BackHandOperate()
        {
            AppService.GetService<ITradeDataCenterService>().OrderDataChanged += OnOrderDataChanged;
            AppService.GetService<ITradeDataCenterService>().TransactionDataChanged += OnTransactionDataChanged;

            var callManager = AppService.GetService<ITradeCallerManagerService>();
            callManager.TraderChanged += OnTraderChanged;
        }
        /// <summary>
        /// Per account, the close orders sent by SendBackHandOrder, kept for matching against
        /// fills. Entries are rewritten but never removed one by one; a whole account's list goes
        /// only when its trader is removed.
        /// </summary>
        private static readonly Dictionary<BrokerAccount, List<BackHandArg>> _closeOrderLocalId = new Dictionary<BrokerAccount, List<BackHandArg>>();
        /// <summary>
        /// Serializes the SendOrder calls and every read and write of both dictionaries across the
        /// async handlers.
        /// </summary>
        private static readonly AsyncLock _threadAsyncLock = new AsyncLock();
        /// <summary>
        /// Per account, the fill keys (ExecutionID-OrderSide) already turned into opening orders,
        /// so a repeated report of the same fill does not open twice.
        /// </summary>
        private static Dictionary<BrokerAccount, List<string>> _tradeIdDic = new Dictionary<BrokerAccount, List<string>>();

        /// <summary>
        /// 反手委托
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name="position">持仓数据</param>
        /// <param name="backVolumn">反手数量</param>
        /// <param name="orderType">反手类型</param>
        /// <param name="price">委托价格</param>
        /// <returns></returns>
        public static async Task<ResultInfo> SendBackHandOrder(BrokerAccount account, PositionInfo? position, int backVolumn, OrderType orderType, double price = double.NaN)
        {
            if (position == null)
            {
                return new ResultInfo(-1, "未指定反手的持仓！");
            }
            if (backVolumn <= 0)
            {
                return new ResultInfo(-1, "反手数量必须大于0！");
            }
            // Closing a long needs a sell and closing a short needs a buy. The same side is later
            // reused to open the reversed position.
            OrderSide orderSide = position.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;
            // NaN means no price was given, so the quote for the close side is used. That price is
            // also recorded for the later open order.
            if (double.IsNaN(price))
            {
                if (!QuoteManager.Instance.GetOrderQuote(position.Symbol, orderType, orderSide, out price))
                {
                    return new ResultInfo(-1, $"{position.Symbol}{orderType.GetDescription()}行情获取失败！");
                }
            }
            // Only unfrozen lots can be closed. With Position 5 and Frozen 2, enableVol is 3, so a
            // backVolumn of 4 is refused and 3 is accepted.
            int enableVol = position.Position - position.Frozen;
            if (enableVol < backVolumn)
            {
                return new ResultInfo(-1, "持仓可用数量不足！");
            }
            enableVol = backVolumn;
            // CloseOrderArgs may return several orders; each one is sent and recorded separately.
            List<SendOrderArg> argList = TradeHelper.CloseOrderArgs(position, enableVol, price);
            foreach (var arg in argList)
            {
                arg.BrokerAccount = account;
                LogHelper.Trade.LogInfo($"backhand close order,account:{account} symbol:{arg.Symbol} quantity:{arg.Quantity} price:{arg.Price} orderside:{arg.OrderSide}");
                // Handlers wait on the same lock, so holding it across SendOrder records the
                // returned ID before any order or fill handler can look it up.
                using (await _threadAsyncLock.LockAsync())
                {
                    var orderResult = await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                    // A failure returns at once. Orders already sent earlier in this loop stay
                    // recorded and will still be reversed when they fill.
                    if (orderResult.IsError)
                    {
                        LogHelper.Trade.LogError($"backhand close order failed {orderResult.ErrorMsg} {position.BrokerAccount} {position.Symbol} {enableVol} {price}");
                        return new ResultInfo(-1, "平仓委托失败" + orderResult.ErrorMsg + "！");
                    }
                    // An empty ID could never be matched later, so that order is not tracked.
                    if (!string.IsNullOrEmpty(orderResult.Data))
                    {
                        LogHelper.Trade.LogInfo("backhand close order result OrderID " + orderResult.Data);
                        if (_closeOrderLocalId.TryGetValue(account, out var list))
                        {
                            list.Add(new BackHandArg { OrderID = orderResult.Data, Price = price, Symbol = position.Symbol });
                        }
                        else
                        {
                            List<BackHandArg> temps = new List<BackHandArg>();
                            temps.Add(new BackHandArg { OrderID = orderResult.Data, Price = price, Symbol = position.Symbol });
                            _closeOrderLocalId[account] = temps;
                        }
                    }
                }
            }
            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Only removal matters. The account's recorded close orders and processed fill keys are
        /// discarded, so later fills for that account open nothing.
        /// </summary>
        private static async void OnTraderChanged(BrokerAccount account, bool isAdd)
        {
            if (isAdd)
            {
                return;
            }
            using (await _threadAsyncLock.LockAsync())
            {
                if (_closeOrderLocalId.TryGetValue(account, out var list))
                {
                    _closeOrderLocalId.Remove(account);
                }
                if (_tradeIdDic.TryGetValue(account, out var tradeIds))
                {
                    _tradeIdDic.Remove(account);
                }
            }
        }

        /// <summary>
        /// Rewrites the record whose stored ID is a local FrontID|SessionID|OrderRef triple
        /// matching this order. Fills are looked up by OrderID, so without this rewrite they would
        /// not find the record.
        /// </summary>
        public static async void OnOrderDataChanged(BrokerAccount account, OrderInfo order)
        {
            if (order == null || string.IsNullOrEmpty(order.OrderID))
            {
                return;
            }
            try
            {
                using (await _threadAsyncLock.LockAsync())
                {
                    if (!_closeOrderLocalId.TryGetValue(account, out var list))
                    {
                        return;
                    }
                    int idx = -1;
                    foreach (var data in list)
                    {
                        // 本地委托单号 FrontID|SessionID|OrderRef
                        var parts = data.OrderID.Split('|');
                        // Stored IDs with fewer than three '|' parts, including ones already
                        // rewritten, are skipped.
                        if (parts.Length >= 3)
                        {
                            if (order.FrontID.ToString() == parts[0] && order.SessionID == parts[1] && order.OrderRef == parts[2])
                            {
                                idx = list.IndexOf(data);
                                break;
                            }
                        }
                    }
                    // Only the first match is replaced, and only its ID changes; the recorded
                    // price and symbol are kept.
                    if (idx >= 0)
                        list[idx] = new BackHandArg { OrderID = order.OrderID, Price = list[idx].Price, Symbol = list[idx].Symbol };
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError("backhand OnOrderDataChanged exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Turns a closing fill of a recorded order into an opening order. For example, a fill that
        /// sells 2 lots to close a long sends a sell-open of 2 lots at the recorded price, so the
        /// reversed side is built fill by fill.
        /// </summary>
        private static async void OnTransactionDataChanged(BrokerAccount account, TransactionInfo? info)
        {
            // Only close-type fills can belong to a back-hand close order.
            if (info == null || info.Offset == Offset.None || info.Offset == Offset.Open)
            {
                return;
            }
            try
            {
                using (await _threadAsyncLock.LockAsync())
                {
                    if (!_closeOrderLocalId.TryGetValue(account, out var list))
                    {
                        return;
                    }
                    var findData = list.Find(r => r.OrderID == info.OrderID);
                    if (findData == null)
                    {
                        return;
                    }
                    // 组合仅响应第一腿成交
                    if (ArbitrageHelper.IsCombineSymbol(findData.Symbol) && ArbitrageHelper.GetLegID(findData.Symbol, info.Symbol) != Arbitrage_Legs.One_Leg)
                    {
                        return;
                    }
                    // 成交ID
                    string transactionId = $"{info.ExecutionID}-{info.OrderSide}";
                    // 已处理过直接返回
                    if (_tradeIdDic.TryGetValue(account, out var tradeIds) && tradeIds.Contains(transactionId))
                    {
                        return;
                    }
                    // The key is stored before the open order is sent, so the same fill is not
                    // acted on again even if that order fails.
                    if (_tradeIdDic.TryGetValue(account, out tradeIds))
                    {
                        tradeIds.Add(transactionId);
                    }
                    else
                    {
                        tradeIds = new List<string>();
                        tradeIds.Add(transactionId);
                        _tradeIdDic[account] = tradeIds;
                    }
                    // Exchange, side and hedge flag come from the fill, and the quantity is the
                    // fill's volume, so each partial fill opens its own share. The order is always
                    // a limit order at the price recorded when the close was sent.
                    SendOrderArg arg = new SendOrderArg
                    {
                        Symbol = findData.Symbol,
                        Exchange = info.Exchange,
                        Offset = Offset.Open,
                        OrderSide = info.OrderSide,
                        HedgeFlag = info.HedgeFlag,
                        OrderType = OrderType.LMT,
                        Price = findData.Price,
                        Quantity = info.Volume
                    };
                    // The returned task is not awaited, so the lock is released without waiting
                    // for the open order's result; SendOpenOrder reports failures itself.
                    SendOpenOrder(account, arg);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError("backhand OnTransactionDataChanged exception: " + ex.ToString());
            }
        }
        /// <summary>
        /// Sends through StopLossOpenOperate.SendOrderAutoStop rather than the plain trade caller.
        /// On failure it shows an error tip for the account and also logs it.
        /// </summary>
        private static async Task SendOpenOrder(BrokerAccount account, SendOrderArg arg)
        {
            LogHelper.Trade.LogInfo($"backhand open order,account:{account} symbol:{arg.Symbol} quantity:{arg.Quantity} price:{arg.Price} orderside:{arg.OrderSide}");
            var orderResult = await StopLossOpenOperate.SendOrderAutoStop(account, arg);
            if (orderResult.IsError)
            {
                SetError("反手开仓委托失败", orderResult.ErrorMsg, account);
                LogHelper.Trade.LogError($"backhand open order failed {orderResult.ErrorMsg} {account}");
            }
        }
    }
}
