/*
 * Routes actions on working orders to cancel, follow (re-price) and modify-price operations. Each
 * OpenOrderHandle overload maps an enum value to one handler. The button overload first asks for
 * confirmation in a dialog built from the order's symbol, price and unfilled quantity, plus auto
 * stop-loss tips for actions other than cancels. The follow variants call
 * OrderOperation.OrderFollow through OrderFollowHandle, passing an order type, a description and
 * an optional price, then show any error. The _orderInfos list is replaced whenever a caller
 * passes one; CancelHandle uses it to find child orders and OrderFollowHandle forwards it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Jalsavan.Sdk;
using Flight.Sdk;
using Flight.Sdk.Business;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Flight.Quote;
using Flight.BusinessModule;

namespace Flight.Product
{
    public class QryOpenOrderOperate
    {
        /// <summary>
        /// ModifyPriceOrder stores the dialog window and its price widget here; the chosen price is
        /// read from windowClosePrice after the dialog closes.
        /// </summary>
        private TradeWindow windowPriceSet;
        private TwoBtnPriceSetWidget windowClosePrice;

        /// <summary>
        /// 委托列表的操作
        /// </summary>
        /// <param name="order"></param>
        /// <param name="rightType"></param>
        public async System.Threading.Tasks.Task OpenOrderHandle(OrderInfo order, OpenOrderRightType rightType, List<OrderInfo> orderInfos = null)
        {
            // Only a non-null list replaces the cached one, so a call without a list reuses the
            // last list given, or the initial empty list.
            if (orderInfos != null)
            {
                this._orderInfos = orderInfos;
            }
            // A right type with no matching case returns without any action.
            switch (rightType)
            {
                case OpenOrderRightType.CancelOrder:
                    await this.CancelHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderRightType.CptFollow:
                    await CtpFollowHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderRightType.LineFollow:
                    await LineFollowHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderRightType.MarketFollow:
                    await MarketFollowHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderRightType.ModifyPrice:
                    await ModifyPriceOrder(order).ConfigureAwait(false);
                    break;
                case OpenOrderRightType.KeepFollow:
                    await KeepFollowHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderRightType.SuperFollow:
                    await SuperFollowHandle(order).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// bType is cast to OpenOrderBtnType. Unlike the other overload, this one asks for
        /// confirmation first and stores orderInfos only after the user confirms, so a declined
        /// dialog leaves _orderInfos unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task OpenOrderHandle(OrderInfo order, int bType, System.Windows.Window ownerWindow = null, List<OrderInfo> orderInfos = null)
        {
            var btnType = (OpenOrderBtnType)bType;
            // The quantity line shows what is still open; for example, Quantity 10 with Filled 3
            // shows 7.
            var info = new List<string>() { order.Symbol, "初始价格", order.Price.ToString(), (order.Quantity - order.Filled) + "手" };
            // Cancel buttons skip the stop-loss lines; every other button appends the lines
            // GetAutoStopTip returns for the order's own account.
            switch (btnType)
            {
                case OpenOrderBtnType.CancelOrder:
                case OpenOrderBtnType.CancelAll:
                    break;
                default:
                    var tipContent = StopLossOpenOperate.GetAutoStopTip(order.BrokerAccount, order);
                    info.AddRange(tipContent);
                    break;
            }

            var result = DialogWindowShow.QuestionAction(order.ProductClass, btnType.GetEnumDescription(), info, null, default(TradeType), ownerWindow);
            // A declined dialog ends the call before any order is touched.
            if (!result) return;

            if (orderInfos != null)
            {
                this._orderInfos = orderInfos;
            }
            // Button types without a case here, CancelAll among them, end after the dialog with no
            // further action.
            switch (btnType)
            {
                case OpenOrderBtnType.CancelOrder:
                    await this.CancelHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderBtnType.CptFollow:
                    await CtpFollowHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderBtnType.LineFollow:
                    await LineFollowHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderBtnType.KeepFollow:
                    await KeepFollowHandle(order).ConfigureAwait(false);
                    break;
                case OpenOrderBtnType.MarketFollow:
                    await MarketFollowHandle(order).ConfigureAwait(false);
                    break;
            }
        }

        public async System.Threading.Tasks.Task CancelHandle(OrderInfo order)
        {
            CancelOrderArg arg = new CancelOrderArg()
            {
                OrderID = order.OrderID,
                Exchange = order.Exchange,
                Symbol = order.Symbol,
                BrokerAccount = order.BrokerAccount
            };

            // An order that has a ParentOrderID but an empty account ID is not cancelled itself.
            // Instead, each entry in _orderInfos with the same parent ID and a non-empty account
            // ID is cancelled on its own, and the method returns.
            if (!string.IsNullOrEmpty(order.ParentOrderID) && string.IsNullOrEmpty(order.BrokerAccount.AccountID))
            {
                var subOrders = this._orderInfos.FindAll(x => x.ParentOrderID == order.ParentOrderID && !string.IsNullOrEmpty(x.BrokerAccount?.AccountID));
                foreach (var subOrder in subOrders)
                {
                    this.CancelHandle(subOrder);
                }
                return;
            }
            // Only an order with its own account reaches the trade caller service here; an error
            // result raises a failure message tied to the order's account.
            var commandResult = await AppService.GetService<ITradeCallerService>().CancelOrder(arg);
            if (commandResult.IsError)
            {
                MessageTip.SetError("撤单失败", commandResult.ErrorMsg, order.BrokerAccount);
            }
        }

        public  async System.Threading.Tasks.Task CanceAlllHandle(List<OrderInfo> orderInfos)
        {
            // A null list returns silently, while an empty list shows a warning tip, so the two
            // cases behave differently.
            if (orderInfos == null) return;
            var operationOrders = new List<OrderInfo>();
            // OrderOperation.CancelAll receives a copy, so later changes to the caller's list do
            // not affect the batch being cancelled.
            operationOrders.AddRange(orderInfos);
            if (operationOrders.Count == 0)
            {
                MessageTipWindowShow.GlobalTipShow("暂无可撤的挂单", "GeometryGroup.Warning", null, 3);
                return;
            }

            var result = await OrderOperation.CancelAll(operationOrders);

            // Any non-zero ErrorNo counts as failure and shows the returned message.
            if (result.ErrorNo != 0)
            {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail, null, 3);
            }
        }
        /// <summary>
        /// The three follow wrappers differ only in the OrderType and description they pass; price
        /// and volume keep the defaults NaN and 0.
        /// </summary>
        public async System.Threading.Tasks.Task CtpFollowHandle(OrderInfo order)
        {
            await this.OrderFollowHandle(order, OrderType.CPT, "对价跟").ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task LineFollowHandle(OrderInfo order)
        {
            await this.OrderFollowHandle(order, OrderType.LINE, "排队跟").ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task MarketFollowHandle(OrderInfo order)
        {
            await this.OrderFollowHandle(order, OrderType.MKT, "市价跟").ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task OrderFollowHandle(OrderInfo order, OrderType orderType, string orderDesc, double price = double.NaN,int volumn=0)
        {
            // The NaN price and zero volume defaults are forwarded unchanged, together with the
            // cached _orderInfos.
            var result = await OrderOperation.OrderFollow(order, orderType, orderDesc, price, _orderInfos,null,volumn);

            if (result.ErrorNo != 0)
            {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail, null, 3);
            }
            // ErrorNo 100 shows the failure tip like any non-zero code. It also requests fresh
            // order info for the order's account, tagged with a text naming QryOpenOrderWidget and
            // the code.
            if (result.ErrorNo == 100)
            {
                AppService.TradeDataCenter.RequestOrderInfo(order.BrokerAccount, $"{nameof(QryOpenOrderWidget)} {nameof(result.ErrorNo)}=100");
            }
        }
        public async System.Threading.Tasks.Task SuperFollowHandle(OrderInfo order)
        {
            // The over-limit price is resolved before the order is re-placed as a limit order at
            // overPrice. If no price can be obtained, nothing is sent.
            ResultInfo rt = TradeHelper.TryGetOverPrice(new Code_F(order.Symbol), order.OrderSide, out double overPrice);
            if (rt.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(rt.ErrorMsg, TipIconKeys.Fail, null, 3);
                return;
            }
            await this.OrderFollowHandle(order, OrderType.LMT, "超价跟", overPrice).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task KeepFollowHandle(OrderInfo order)
        {
            // Orders in the Inserted, AllDealed or AllCancelled state are rejected with a tip
            // before any setting is read.
            if (order.Status == OrderStatus.Inserted || order.Status == OrderStatus.AllDealed || order.Status == OrderStatus.AllCancelled)
            {
                MessageTipWindowShow.GlobalTipShow("当前委托状态不支持连续追", TipIconKeys.Fail, null, 3);
                return;
            }
            // Stock options read the following-price choice from their own option settings; other
            // symbols read it per product class. If either setting equals the market value, the
            // order is followed at market instead of using KeepFollow.
            if (new Code_F(order.Symbol).IsStockOption())
            {
                if (StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.FollowingPrice == "市价")
                {
                    await OrderFollowHandle(order, OrderType.MKT, "市价跟").ConfigureAwait(false);
                    return;
                }
            }
            else
            {
                if (SettingManager.Instance.GetValue(ConfigureKeys.FollowingPrice, new Code_F(order.Symbol).ProductClass) == "市价")
                {
                    await OrderFollowHandle(order, OrderType.MKT, "市价跟").ConfigureAwait(false);
                    return;
                }
            }
            // The KeepFollow path is reached only when the configured following price is not the
            // market value.
            var result = await OrderOperation.KeepFollow(order);
            if (result.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail, null, 3);
            }
            else
            {
                // The success branch also shows result.ErrorMsg, so the result supplies the text
                // in both outcomes.
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Success, null, 3);
            }
        }

        public async System.Threading.Tasks.Task ModifyPriceOrder(OrderInfo order)
        {
            QuoteInfo stockQuote;
            // The quote supplies the lower and upper price limits for the price widget; without a
            // quote, a dialog names the symbol and nothing is sent.
            if (!QuoteManager.Instance.GetQuoteInfo(order.Symbol, out stockQuote))
            {
                DialogWindowShow.OnlyLeftButtonShow("获取行情失败：" + order.Symbol);
                return;
            }
            string symbol_tip = $"{order.Symbol} {order.OrderSide.GetEnumDescription()} {order.Offset.GetEnumDescription()} {order.Quantity}手";
            // The stop-loss tip is computed for the main broker account, not the order's account.
            // It is passed to the widget only for speculation orders; other hedge flags get null.
            var autoStopTip = StopLossOpenOperate.GetAutoStopTip(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), order);
            windowClosePrice = new TwoBtnPriceSetWidget(symbol_tip, order.Price, stockQuote.LowerLimitPx, stockQuote.UpperLimitPx, order.Symbol, order.HedgeFlag == HedgeFlag.Speculation ? autoStopTip : null);
            // The window has a fixed width of 304 and a minimum height of 194, grows in height to
            // fit the widget, and cannot be resized.
            windowPriceSet = new TradeWindow(false)
            {
                Width = 304d,
                MinHeight = 194.0,
                Content = windowClosePrice,
                SizeToContent = System.Windows.SizeToContent.Height,
                ResizeMode = System.Windows.ResizeMode.NoResize
            };

            // WindowActionLoaded sets the caption and hides the window buttons once the window
            // loads.
            windowPriceSet.Loaded += WindowActionLoaded;
            windowPriceSet.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            var dr = windowPriceSet.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true continues; false or
            // null returns without sending.
            if (dr != true) return;
            // SettedPrice is read after the dialog has closed and is re-sent as a limit follow
            // with the description "限价".
            await this.OrderFollowHandle(order, OrderType.LMT, "限价", windowClosePrice.SettedPrice).ConfigureAwait(false);
        }



        /// <summary>
        /// 确认提示窗口样式
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void WindowTipLoaded(object obj, EventArgs e)
        {
            if (obj is TradeWindow tradeWindow)
            {
                if (tradeWindow.CaptionBar != null)
                {
                    tradeWindow.SetTitleContent("提示");
                    tradeWindow.Title = "提示";
                    tradeWindow.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                    tradeWindow.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
                }
                tradeWindow.Loaded -= WindowTipLoaded;
            }
        }

        /// <summary>
        /// 改价确认样式窗口
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void WindowActionLoaded(object obj, EventArgs e)
        {
            // Senders that are not a TradeWindow are ignored. The caption is set only when a
            // CaptionBar exists, and the handler detaches itself, so it runs once per window.
            if (obj is TradeWindow tradeWindow)
            {
                if (tradeWindow.CaptionBar != null)
                {
                    tradeWindow.SetTitleContent("操作确认");
                    tradeWindow.Title = "操作确认";
                    tradeWindow.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                    tradeWindow.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
                }
                tradeWindow.Loaded -= WindowActionLoaded;
            }
        }

        private void WindowTipClosed(object obj, EventArgs e)
        {
            if (obj is TradeWindow tradeWindow)
            {
                if (tradeWindow.CaptionBar != null)
                {
                    tradeWindow.Content = null;
                }
                tradeWindow.Loaded -= WindowTipClosed;
            }
        }

        /// <summary>
        /// The list starts empty, so CancelHandle and OrderFollowHandle can run before any caller
        /// supplies orders.
        /// </summary>
        private List<OrderInfo> _orderInfos = new List<OrderInfo>();
    }
}
