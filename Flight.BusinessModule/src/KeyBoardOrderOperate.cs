/*
 * Turns keyboard trading shortcuts into trade calls for one contract and one broker account.
 * Single buy or sell orders go through ExecuteBuyOrSell, which picks a price, builds the order
 * list for the chosen open or close mode, runs the risk check and sends each order. Other public
 * methods cover one-key close, reverse, lock, net and cancel; most are a position or order lookup
 * that only picks a warning, followed by a call into shared trade helpers. CancelOneOrder and the
 * OrderDataChanged handler share the _orders map, so a cancel can wait until the data center
 * reports the order as fully cancelled. LimitClick keeps its own last-timestamp state for spacing
 * clicks.
 */
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;
using VarietyInfo = Flight.Base.VarietyInfo;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 键盘下单操作
    /// </summary>
    public class KeyBoardOrderOperate
    {
        /// <summary>
        /// Orders that CancelOneOrder is waiting on, keyed by OrderID. Only CancelOneOrder adds or
        /// removes entries; the event handler only replaces existing ones.
        /// </summary>
        private Dictionary<string, OrderInfo> _orders = new Dictionary<string, OrderInfo>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public KeyBoardOrderOperate()
        {
            // Subscribing in the constructor means every instance gets order updates from the
            // start; RemoveOrderDataChangedEvent must be called to detach this instance's handler
            // from the data center.
            this.AddOrderDataChangedEvent();
        }

        /// <summary>
        ///增加委托数据改变事件
        /// </summary>
        public void AddOrderDataChangedEvent()
        {
            // Removing before adding keeps a single subscription for this instance even if this
            // method is called again after the constructor, so the handler never runs twice per
            // update.
            AppService.TradeDataCenter.OrderDataChanged -= OrderCenter_OrderDataChanged;
            AppService.TradeDataCenter.OrderDataChanged += OrderCenter_OrderDataChanged;
        }

        /// <summary>
        /// 移除委托数据改变事件
        /// </summary>
        public void RemoveOrderDataChangedEvent()
        {
            // Once detached, CancelOneOrder no longer sees status changes, so its wait loop runs
            // all 100 rounds unless the entry is removed.
            AppService.TradeDataCenter.OrderDataChanged -= OrderCenter_OrderDataChanged;
        }

        /// <summary>
        /// 委托数据改变
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <param name="orderInfo"></param>
        private void OrderCenter_OrderDataChanged(BrokerAccount brokerAccount, OrderInfo orderInfo)
        {
            // Updates with no order or an empty OrderID cannot be matched to a key and are
            // dropped; the broker account argument is not used.
            if (orderInfo == null || string.IsNullOrEmpty(orderInfo.OrderID))
            {
                return;
            }
            // Only orders already in the map are replaced, so updates for orders nobody is waiting
            // on never make the map grow.
            if (_orders.ContainsKey(orderInfo.OrderID))
            {
                _orders[orderInfo.OrderID] = orderInfo;
            }
        }

        /// <summary>
        /// 撤销某一单
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="orderSide"></param>
        /// <returns></returns>
        public async Task CancelOneOrder(Code_F code, BrokerAccount brokerAccount, OrderSide orderSide)
        {
            // Candidates are open speculation orders on this instrument and side; a null list from
            // the data center is carried through by the null-conditional and skips the whole body.
            List<OrderInfo> orders = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)
                                              ?.FindAll(o => o.Symbol == code.InstrumentId &&
                                              o.IsOpen() &&
                                              o.OrderSide == orderSide &&
                                              o.HedgeFlag == HedgeFlag.Speculation);
            if (orders != null && orders.Count > 0)
            {
                // The newest order by OrderTime is the one cancelled, e.g. of orders placed at
                // 09:01 and 09:03 the 09:03 one.
                OrderInfo order = orders.OrderByDescending(o => o.OrderTime).FirstOrDefault();
                CancelOrderArg cancelOrderArgs = new CancelOrderArg()
                {
                    OrderID = order.OrderID,
                    Exchange = order.Exchange,
                    Symbol = order.Symbol,
                    BrokerAccount = brokerAccount
                };
                // The entry has to exist before the cancel call, otherwise a status update
                // arriving during the await would be ignored by the handler. An existing key is
                // left as it is, so two overlapping calls share one entry.
                if (!_orders.ContainsKey(order.OrderID))
                {
                    _orders.Add(order.OrderID, order);
                }
                // A failed cancel shows a tip and returns before the wait loop runs.
                var resultInfo = await AppService.GetService<ITradeCallerService>().CancelOrder(cancelOrderArgs);
                if (resultInfo.IsError)
                {
                    MessageTipWindowShow.GlobalTipShow("撤单失败：" + resultInfo.ErrorMsg, TipIconKeys.Fail);
                    return;
                }
                else
                {
                    // The wait is bounded at 100 polls of 20 ms, so roughly two seconds at most,
                    // after which the method returns even if the order is still not reported
                    // cancelled.
                    for (int i = 0; i < 100; i++)
                    {
                        // The entry stays in _orders until the loop ends, because it was added
                        // before the cancel call; OrderCenter_OrderDataChanged swaps in each newer
                        // OrderInfo under the same key. A second call on the same order stops
                        // waiting once the first has removed the entry.
                        _orders.TryGetValue(order.OrderID, out OrderInfo odinfo);
                        if (odinfo == null || odinfo.Status == OrderStatus.AllCancelled)
                        {
                            break;
                        }
                        await Task.Delay(20);
                    }
                    // Removing the entry here ends the tracking for this order whether the loop
                    // broke early or ran out of rounds.
                    _orders.Remove(order.OrderID);
                }
            }
        }

        /// <summary>
        /// 执行开平操作
        /// </summary>
        /// <param name="openOrClose"></param>
        /// <param name="orderTypeEnum"></param>
        /// <param name="orderSide"></param>
        /// <param name="volumn"></param>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        private async Task ExecuteBuyOrSell(OpenOrClose openOrClose, KeyBoardOrderType orderTypeEnum, OrderSide orderSide, int volumn, Code_F code, BrokerAccount brokerAccount)
        {
            // The variety code of the contract must be in VarietyManager; otherwise a warning is
            // shown and nothing is priced or sent.
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo item))
            {
                MessageTipWindowShow.GlobalTipShow("请输入支持的品种！", "GeometryGroup.Warning");
                return;
            }
            // NaN is only the starting value; both branches below write the price before it is
            // used.
            double orderPrice = double.NaN;
            // For the Over type the price comes from the opposite side: a buy is priced against
            // the short side and a sell against the long side.
            if (orderTypeEnum == KeyBoardOrderType.Over)
            {
                if (orderSide == OrderSide.Buy)
                {
                    orderPrice = TradeHelper.GetOverPrice(code, PosSide.Short);
                }
                else
                {
                    orderPrice = TradeHelper.GetOverPrice(code, PosSide.Long);
                }
            }
            else
            {
                // Every other type is mapped to an OrderType by ChangeOrderType and the quote
                // manager writes the matching price into orderPrice through the out parameter.
                QuoteManager.Instance.GetOrderQuote(code.InstrumentId, ChangeOrderType(orderTypeEnum), orderSide, out orderPrice);
            }

            List<SendOrderArg> orderArgs = new List<SendOrderArg>();
            // This limit-order template carries exchange, symbol and price; only the LimitOpen
            // branch fills it further and sends it.
            SendOrderArg baseOrderArg = new SendOrderArg
            {
                Exchange = code.Exchange,
                Symbol = code.InstrumentId,
                Price = orderPrice,
                OrderType = OrderType.LMT,
                HedgeFlag = HedgeFlag.Speculation,
            };
            // If openOrClose matches none of the three branches, orderArgs stays the empty list,
            // so the risk check and send loop below have nothing to send.
            if (openOrClose == OpenOrClose.Open)
            {
                // The auto-cancel setting from trade settings is passed to the two-key helper and
                // is separate from the keyboard IsAutoCancel flag used in the other branches.
                var autoCancelOrder = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.AutoCancelOrder);
                //两个按钮相当于发指定对价单
                if (orderSide == OrderSide.Buy)
                {
                    // The user must confirm instrument, price, side and mode in a dialog;
                    // declining ends the method before any order is built.
                    if(!DialogWindowShow.QuestionAction(code.ProductClass, "委托", new List<string>() { code.InstrumentId,orderPrice.ToString(), "买", "自动开平" }))
                    {
                        return;
                    };
                    // The two-key helper decides the order list for the buy button; a null result
                    // means nothing should be sent and is checked below.
                    orderArgs = await TwoKeyTradeOperate.GetTwoKeySendOrderAgrs(brokerAccount, code, volumn, orderPrice, TradeButtonType.Buy, autoCancelOrder);
                }
                else
                {
                    if(!DialogWindowShow.QuestionAction(code.ProductClass, "委托", new List<string>() { code.InstrumentId,orderPrice.ToString(), "卖", "自动开平" }))
                    {
                        return;
                    };
                    orderArgs = await TwoKeyTradeOperate.GetTwoKeySendOrderAgrs(brokerAccount, code, volumn, orderPrice, TradeButtonType.Sell, autoCancelOrder);
                }
                // A null list from the two-key helper stops here, so the risk check never runs for
                // it.
                if (orderArgs == null)
                {
                    return;
                }
            }
            else if (openOrClose == OpenOrClose.LimitOpen)
            {
                // When keyboard auto-cancel is on, the newest open order on the same side is
                // cancelled and awaited before the new open order is built.
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsAutoCancel)
                {
                    await CancelOneOrder(code, brokerAccount, orderSide);
                }
                // LimitOpen sends exactly one open order for the full volume at the price chosen
                // above.
                baseOrderArg.Offset = Offset.Open;
                baseOrderArg.Quantity = volumn;
                baseOrderArg.OrderSide = orderSide;
                baseOrderArg.HedgeFlag = HedgeFlag.Speculation;
                orderArgs.Add(baseOrderArg);
            }
            else if (openOrClose == OpenOrClose.Close)
            {
                // Same auto-cancel step as LimitOpen, done before the close orders are worked out.
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsAutoCancel)
                {
                    await CancelOneOrder(code, brokerAccount, orderSide);
                }
                // A buy closes the short position and a sell closes the long one, at the chosen
                // price for the given volume.
                orderArgs = TradeHelper.GetCloseOrderArgs(orderSide == OrderSide.Buy ? PosSide.Short : PosSide.Long, code, brokerAccount, volumn, orderPrice, HedgeFlag.Speculation);
                // No close orders means no usable position on that side, reported as an error
                // naming the side that is empty.
                if (orderArgs == null || orderArgs.Count == 0)
                {
                    MessageTip.SetError("平仓无效", orderSide == OrderSide.Buy ? "当前合约没有可用空仓持仓" : "当前合约没有可用多仓持仓", brokerAccount);
                    return;
                }
            }
            // The main window is passed as the owner for any prompt the risk check shows.
            var mainwindows = Window.GetWindow(Application.Current.MainWindow);
            // A failed risk check stops the whole batch, so none of the orders in the list is
            // sent.
            if (!await TradeHelper.CheckRiskRate(orderArgs, brokerAccount, mainwindows))
            {
                return;
            }
            // The broker account is set on each order just before sending, since the two-key and
            // close helpers build their own order objects.
            foreach (var item2 in orderArgs)
            {
                //委托前添加brokerAccount
                item2.BrokerAccount = brokerAccount;
                ResultInfo resultInfo;
                // Open orders go straight to the trade service; LimitOpen and Close orders go
                // through the stop-loss helper that sends with an automatic stop.
                if (openOrClose == OpenOrClose.Open)
                {
                    resultInfo = await AppService.GetService<ITradeCallerService>().SendOrder(item2);
                }
                else
                {
                    resultInfo = await StopLossOpenOperate.SendOrderAutoStop(brokerAccount, item2);
                }
                // A failed send only shows a tip; the loop goes on with the remaining orders.
                if (resultInfo.IsError)
                {
                    MessageTipWindowShow.GlobalTipShow(resultInfo.ErrorMsg, TipIconKeys.Fail);
                }
            }
        }

        /// <summary>
        /// 执行买入
        /// </summary>
        /// <param name="purchaselimit"></param>
        /// <param name="volumn"></param>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        public async Task ExecutePurchaselimit(Purchaselimit purchaselimit, int volumn, Code_F code, BrokerAccount brokerAccount)
        {
            // The side is fixed to buy; open or close mode and price type come from the key
            // binding.
            await ExecuteBuyOrSell(purchaselimit.OpenOrCloseEnum, purchaselimit.OrderTypeEnum, OrderSide.Buy, volumn, code, brokerAccount);
        }

        /// <summary>
        /// 执行卖出
        /// </summary>
        /// <param name="sellLimit"></param>
        /// <param name="volumn"></param>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        public async Task ExecutesellLimit(SellLimit sellLimit, int volumn, Code_F code, BrokerAccount brokerAccount)
        {
            // The side is fixed to sell; otherwise identical to ExecutePurchaselimit.
            await ExecuteBuyOrSell(sellLimit.OpenOrCloseEnum, sellLimit.OrderTypeEnum, OrderSide.Sell, volumn, code, brokerAccount);
        }

        /// <summary>
        /// 一键平仓
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        /// <returns></returns>
        public async Task ExecuteOneKeyClosePosition(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Positions are filtered by instrument and the hedgeFlag parameter; a null list from
            // the data center stays null.
            List<PositionInfo> positionInfos = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(brokerAccount)
                                               ?.FindAll(o => o.Symbol == code.InstrumentId && o.HedgeFlag == hedgeFlag);
            // The LMT default is always replaced by one of the two setting lookups below: stock
            // options use the option settings, other products the close-ratio setting for their
            // product class.
            OrderType orderType = OrderType.LMT;
            if (code.IsStockOption())
            {
                //期权
                orderType = StockOptionSettingManager.GetPriceOrderType(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.RatioPingCang);
            }
            else
            {
                orderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.RatioPingCang, code.ProductClass);
            }
            // The warning and early return happen only when keyboard tips are on; with tips off
            // and no positions, the check below simply finds nothing to close.
            if (positionInfos == null || positionInfos.Count == 0)
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetError("一键平仓无效", "当前合约没有持仓", brokerAccount);
                    return;
                }
            }
            // Each side is closed with ratio 1 and a NaN price, leaving the price to the chosen
            // order type, and the time-slicing trade type.
            if (positionInfos != null && positionInfos.Count > 0)
            {
                // Short is closed first and its close is awaited before the long side is looked up
                // and closed.
                PositionInfo shortHolding = positionInfos.Find(o => o.PosSide == PosSide.Short);
                if (shortHolding != null)
                {
                    await PositionOperation.ClosePositionAsync(shortHolding, 1, orderType, double.NaN, SmartTradeType.TimeSlicing);
                }
                PositionInfo longHolding = positionInfos.Find(o => o.PosSide == PosSide.Long);
                if (longHolding != null)
                {
                    await PositionOperation.ClosePositionAsync(longHolding, 1, orderType, double.NaN, SmartTradeType.TimeSlicing);
                }
            }
        }

        /// <summary>
        /// 一键反手
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        /// <returns></returns>
        public async Task ExecuteOneKeyBackhand(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Positions are filtered on speculation regardless of the hedgeFlag parameter.
            List<PositionInfo> positions = AppService.TradeDataCenter.GetPositionInfos(brokerAccount)?.FindAll(o => o.Symbol == code.InstrumentId && o.HedgeFlag == HedgeFlag.Speculation);
            if (positions == null || positions.Count == 0)
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetError("一键反手无效", "当前合约没有持仓", brokerAccount);
                    return;
                }
            }
            // With tips off, an empty or null position list is still passed on to BackHand.
            // ConfigureAwait(false) lets the rest of this method continue off the calling context.
            await FastTradePublicOperate.BackHand(code, brokerAccount, positions, "键盘下单", Application.Current.MainWindow).ConfigureAwait(false);
        }

        /// <summary>
        /// 一键平仓撤单
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        /// <returns></returns>
        public async Task ExecuteOneKeyCloseAndCancel(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Positions and open orders are fetched only to decide whether to warn; the close call
            // below gets just the symbol, account and hedge flag.
            List<PositionInfo> positions = AppService.TradeDataCenter.GetPositionInfos(brokerAccount)
                                           ?.FindAll(o => o.Symbol == code.InstrumentId && o.HedgeFlag == hedgeFlag);
            // The order filter uses speculation, not the hedgeFlag parameter.
            List<OrderInfo> orders = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)
                                     ?.FindAll(o => o.Symbol == code.InstrumentId && o.IsOpen() && o.HedgeFlag == HedgeFlag.Speculation);
            // The warning needs both no positions and no open orders plus tips on; in every other
            // case the close-by-symbol call runs.
            if (positions == null || positions.Count == 0)
            {
                if (orders == null || orders.Count == 0)
                {
                    if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                    {
                        MessageTip.SetError("一键平仓与撤单无效", "当前合约没有持仓和委托", brokerAccount);
                        return;
                    }
                }
            }

            // The positions and orders found above are not passed; the helper receives only the
            // symbol, account and hedge flag.
            await PositionOperation.CloseBySymbolAsync(code.InstrumentId, brokerAccount, hedgeFlag);
        }

        /// <summary>
        /// 一键锁仓
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        /// <returns></returns>
        public async Task ExecuteOneKeyLock(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Positions are filtered by instrument and the hedgeFlag parameter for the lock
            // operation.
            List<PositionInfo> positions = AppService.TradeDataCenter.GetPositionInfos(brokerAccount)
                                           ?.FindAll(o => o.Symbol == code.InstrumentId && o.HedgeFlag == hedgeFlag);
            if (positions == null || positions.Count == 0)
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetError("一键锁仓无效", "当前合约没有持仓", brokerAccount);
                    return;
                }

            }
            // With tips off, the lock helper is still called even when no positions were found.
            await FastTradePublicOperate.ExecuteKeyLock(code, brokerAccount, positions, "键盘下单", Application.Current.MainWindow, hedgeFlag).ConfigureAwait(false);
        }

        /// <summary>
        /// 一键对敲
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="price">下单价格</param>
        /// <param name="hedgeFlag"></param>
        public async Task ExecuteFlatNetPosition(Code_F code, BrokerAccount brokerAccount, double price = double.NaN, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // No lookup or warning here: the NaN default price and hedge flag go unchanged to the
            // shared helper, tagged with the keyboard source text.
            await FastTradePublicOperate.ExecuteFlatNetPosition(code, brokerAccount, "键盘下单", Application.Current.MainWindow, price, hedgeFlag);
        }

        /// <summary>
        /// 一键撤单
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        public async Task ExecuteCancelAllOrders(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Cancelling all orders is left entirely to the shared helper.
            await FastTradePublicOperate.ExecuteCancelAllOrders(code, brokerAccount, "键盘下单", Application.Current.MainWindow, hedgeFlag);
        }

        /// <summary>
        /// 撤销买开委托
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        public async Task ExecuteCancelBuyOrders(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Open buy orders on this instrument for the given hedge flag are the ones cancelled,
            // in list order.
            List<OrderInfo> orders = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)
                                               ?.FindAll(o => o.Symbol == code.InstrumentId && o.IsOpen() && o.OrderSide == OrderSide.Buy && o.HedgeFlag == hedgeFlag);
            if (orders != null && orders.Count > 0)
            {
                foreach (var item in orders)
                {
                    CancelOrderArg cancelOrderArgs = new CancelOrderArg()
                    {
                        OrderID = item.OrderID,
                        Exchange = item.Exchange,
                        Symbol = item.Symbol,
                        BrokerAccount = brokerAccount
                    };
                    // Cancels are sent one at a time; the first failure shows a tip and returns,
                    // so later orders in the list are not attempted.
                    var resultInfo = await AppService.GetService<ITradeCallerService>().CancelOrder(cancelOrderArgs);
                    if (resultInfo.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow("撤单失败：" + resultInfo.ErrorMsg, TipIconKeys.Fail);
                        return;
                    }
                }
            }
            else
            {
                // With no matching buy orders, a tip is shown only when keyboard tips are on.
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetError("撤买入无效", "当前合约无买入委托", brokerAccount);
                }
            }
        }
        /// <summary>
        /// 撤销卖开委托
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        public async Task ExecuteCancelSellOrders(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Same as the buy version, but for open sell orders.
            List<OrderInfo> orders = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)
                                               ?.FindAll(o => o.Symbol == code.InstrumentId && o.IsOpen() && o.OrderSide == OrderSide.Sell && o.HedgeFlag == hedgeFlag);
            if (orders != null && orders.Count > 0)
            {
                foreach (var item in orders)
                {
                    CancelOrderArg cancelOrderArgs = new CancelOrderArg()
                    {
                        OrderID = item.OrderID,
                        Exchange = item.Exchange,
                        Symbol = item.Symbol,
                        BrokerAccount = brokerAccount
                    };
                    var resultInfo = await AppService.GetService<ITradeCallerService>().CancelOrder(cancelOrderArgs);
                    if (resultInfo.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow("撤单失败：" + resultInfo.ErrorMsg, TipIconKeys.Fail);
                        return;
                    }
                }
            }
            else
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetError("撤卖出无效", "当前合约无卖出委托", brokerAccount);
                }
            }
        }

        /// <summary>
        /// 撤销最近一笔委托
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        public async Task ExecuteCancelFirstOrders(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            List<OrderInfo> orders = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)
                                              ?.FindAll(o => o.Symbol == code.InstrumentId && o.IsOpen() && o.HedgeFlag == hedgeFlag);
            if (orders != null && orders.Count > 0)
            {
                // The newest order by OrderTime is cancelled, matching the summary of cancelling
                // the most recent order.
                OrderInfo order = orders.OrderByDescending(o => o.OrderTime).FirstOrDefault();
                CancelOrderArg cancelOrderArgs = new CancelOrderArg()
                {
                    OrderID = order.OrderID,
                    Exchange = order.Exchange,
                    Symbol = order.Symbol,
                    BrokerAccount = brokerAccount
                };
                var resultInfo = await AppService.GetService<ITradeCallerService>().CancelOrder(cancelOrderArgs);
                if (resultInfo.IsError)
                {
                    MessageTipWindowShow.GlobalTipShow("撤单失败：" + resultInfo.ErrorMsg, TipIconKeys.Fail);
                    return;
                }
            }
            else
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetError("撤最近一笔无效", "当前合约没有委托", brokerAccount);
                }
            }
        }

        /// <summary>
        /// 撤销最早一笔委托
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="hedgeFlag"></param>
        public async Task ExecuteCancelLastOrders(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            List<OrderInfo> orders = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)
                                             ?.FindAll(o => o.Symbol == code.InstrumentId && o.IsOpen() && o.HedgeFlag == hedgeFlag);

            if (orders != null && orders.Count > 0)
            {
                // The oldest order by OrderTime is chosen, e.g. of orders at 09:01 and 09:03 the
                // 09:01 one.
                OrderInfo order = orders.OrderBy(o => o.OrderTime).FirstOrDefault();
                CancelOrderArg cancelOrderArgs = new CancelOrderArg()
                {
                    OrderID = order.OrderID,
                    Exchange = order.Exchange,
                    Symbol = order.Symbol,
                    BrokerAccount = brokerAccount
                };

                var resultInfo = await AppService.GetService<ITradeCallerService>().CancelOrder(cancelOrderArgs);
                if (resultInfo.IsError)
                {
                    MessageTipWindowShow.GlobalTipShow("撤单失败：" + resultInfo.ErrorMsg, TipIconKeys.Fail);
                    return;
                }
            }
            else
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetError("撤最早一笔无效", "当前合约没有委托", brokerAccount);
                }
            }
        }

        /// <summary>
        /// 处理简易按钮的报价处理
        /// </summary>
        /// <param name="orderTypeEnum"></param>
        /// <returns></returns>
        private OrderType ChangeOrderType(KeyBoardOrderType orderTypeEnum)
        {
            //买开和卖开限价处理
            if (orderTypeEnum == KeyBoardOrderType.SX)
            {

                // Maps keyboard price types to quote order types for GetOrderQuote;
                // ExecuteBuyOrSell never calls this with Over, since Over is priced by
                // GetOverPrice.
                return OrderType.TOP;
            }
            if (orderTypeEnum == KeyBoardOrderType.YI)
            {
                return OrderType.CPT;
            }
            if (orderTypeEnum == KeyBoardOrderType.EE)
            {
                return OrderType.BBO;
            }
            if (orderTypeEnum == KeyBoardOrderType.SI)
            {
                return OrderType.BOP;
            }
            if (orderTypeEnum == KeyBoardOrderType.Over)
            {
                return OrderType.MKT;
            }
            else
            {
                // Any type not listed above falls back to CPT, the same result as YI.
                return OrderType.CPT;
            }
        }

        /// <summary>
        /// Timestamp from the previous LimitClick call; 0 before the first call, in the same unit
        /// the caller passes in.
        /// </summary>
        private int _lastDate = 0;

        /// <summary>
        /// 限制按钮间隔时间
        /// </summary>
        /// <param name="timespan"></param>
        /// <param name="limitMilliseconds"></param>
        /// <returns></returns>
        public bool LimitClick(int timespan, int limitMilliseconds)
        {
            // The gap is measured from the previous call, e.g. previous 1000, now 1200, limit 300
            // gives 200, which is under the limit, so true is returned.
            var d = timespan - _lastDate;
            System.Diagnostics.Trace.WriteLine(d);
            // Both branches store the new timestamp, so each call, blocked or not, becomes the
            // reference point for the next one.
            if (d < limitMilliseconds)
            {
                _lastDate = timespan;
                return true;
            }
            else
            {
                _lastDate = timespan;
                return false;
            }
        }
    }
}
