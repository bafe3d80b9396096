/*
 * Lays out a trade widget with four columns: a quote board, a smart-trade control, a fixed-width
 * order panel, and a query/position panel. The last panel's width is computed from the widget's
 * width and the user's saved layout string. The constructor subscribes to order, fill, connection,
 * condition-order and stop-order events from shared services. The handlers ignore any account
 * other than the current main broker account and turn the rest into tip messages, or forward
 * connection changes to ApiController. Dispose must be called to remove those subscriptions.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Privotec.Util.PinYin;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Flight.Product
{
    /// <summary>
    /// 交易组件
    /// </summary>
    internal class TradeWidget : Controls.Widget, IDisposable
    {
        /// <summary>
        /// These widths size the columns and are also subtracted in ResizeLayout, so changing one
        /// changes the query panel's computed width.
        /// </summary>
        public int BoardPanelWidth = 200;
        public int SmartTradePanelWidth = 196;
        public int TradePanelWidth = 338;
        public int PositionPanelWidth = 500;

        QueryOperationWidget query;
        TraderOperationBoardWidget operation_board;
        QuoteBoardWidget board;
        private SmartTradeControl smartTradeControl;
        Grid mainGrid;
        public TradeWidget()
        {
            query = new QueryOperationWidget() { HorizontalAlignment = HorizontalAlignment.Left };
            operation_board = new TraderOperationBoardWidget() { VerticalAlignment = VerticalAlignment.Stretch };
            board = new QuoteBoardWidget();
            smartTradeControl = new(SmartControlOriSource.PositionControl);
            mainGrid = new()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            // Every panel gets a top border line. Only the two middle panels also get left and
            // right lines, which separate them from their neighbours.
            board.BorderThickness = new Thickness(0, 1, 0, 0);
            operation_board.BorderThickness = new Thickness(1, 1, 1, 0);
            smartTradeControl.BorderThickness = new Thickness(1, 1, 1, 0);
            query.BorderThickness = new Thickness(0, 1, 0, 0);
            board.SetBorderBrushKey(BrushKeys.L2);
            smartTradeControl.SetBorderBrushKey(BrushKeys.L2);
            operation_board.SetBorderBrushKey(BrushKeys.L2);
            query.SetBorderBrushKey(BrushKeys.L2);
            
            // Only column 2 has a fixed width. The other columns are Auto and take the Width set
            // on their child, so hidden children collapse their column.
            mainGrid.AddColumns(new GridLength[] { GridLength.Auto, GridLength.Auto, new GridLength(TradePanelWidth), GridLength.Auto });
            board.Width = BoardPanelWidth;
            mainGrid.Children.Add(board);
            Grid.SetColumn(board, 0);
            smartTradeControl.Width = SmartTradePanelWidth;
            mainGrid.Children.Add(smartTradeControl);
            Grid.SetColumn(smartTradeControl, 1);
            mainGrid.Children.Add(operation_board);
            Grid.SetColumn(operation_board, 2);
            mainGrid.Children.Add(query);
            Grid.SetColumn(query, 3);
            this.Content = mainGrid;
            this.SizeChanged += TradeWidget_SizeChanged;

            // The services hold these handlers until Dispose removes them.
            AppService.GetService<ITradeCallerService>().OnOrderChanged += TradeAdapter_OnOrderChanged;
            AppService.GetService<ITradeCallerService>().OnTransactionChanged += TradeAdapter_OnTradeChanged;
            AppService.GetService<ITradeCallerService>().OnConnected += TradeAdapter_OnConnected;
            AppService.GetService<ITradeCallerService>().OnDisConnected += TradeAdapter_OnDisConnected;
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged += CondiOrderOp_CondiOrderChanged;
            AppService.GetService<IStopOrderOpService>().StopOrderChanged += StopOrderOp_StopOrderChanged;
        }

        private void TradeWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResizeLayout();
        }

        /// <summary>
        /// A width of 0 means the current ActualWidth is used. The saved layout is a
        /// comma-separated list of TradeLayoutControlType names, and the query panel is only
        /// resized when PositionBoard is in it. For example, with a total of 1400 and all three
        /// boards listed, the width is 1400 − 338 − 196 − 200 = 666. Without SmartTradeBoard, it is
        /// 1400 − 338 − 200 = 862.
        /// </summary>
        internal void ResizeLayout(double totalWidth = 0)
        {
            totalWidth = totalWidth == 0 ? this.ActualWidth : totalWidth;
            var type = UserManager.Current.TraderLayoutIndexNew;
            if (!string.IsNullOrEmpty(type))
            {
                var indexs = type.Split(',').ToList();
                if (indexs.Contains(TradeLayoutControlType.PositionBoard.ToString()))
                {
                    this.ResizeWidth(totalWidth - this.TradePanelWidth - (indexs.Contains(TradeLayoutControlType.SmartTradeBoard.ToString()) ? this.SmartTradePanelWidth : 0) - (indexs.Contains(TradeLayoutControlType.QuoteBoard.ToString()) ? this.BoardPanelWidth : 0));
                }
            }
        }

        internal void ResizeWidth(double width)
        {
            // A zero or negative result leaves the previous width in place. For example, a total
            // of 700 with all boards gives −34, which is ignored.
            if (width <= 0)
                return;
            query.Width = width;
        }

        public void UpdateLayoutVisibility(List<TradeLayoutControlType> tradeLayoutControlTypes)
        {
            // Only these three panels are toggled, and the order panel stays visible. ResizeLayout
            // reads the saved layout string rather than this list.
            board.Visibility = tradeLayoutControlTypes.Contains(TradeLayoutControlType.QuoteBoard) ? Visibility.Visible : Visibility.Collapsed;
            smartTradeControl.Visibility = tradeLayoutControlTypes.Contains(TradeLayoutControlType.SmartTradeBoard) ? Visibility.Visible : Visibility.Collapsed;
            query.Visibility = tradeLayoutControlTypes.Contains(TradeLayoutControlType.PositionBoard) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 会话断开后处理
        /// </summary>
        /// <param name="account"></param>
        /// <param name="addr"></param>
        private void TradeAdapter_OnDisConnected(BrokerAccount account, string addr)
        {
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                return;
            ApiController.Instance.SendAsync(MsgType.Trade_Back_Disconnect, addr);
            // Builds a label such as "Company-Counter". If either lookup fails, the missing part
            // becomes an empty string around the dash.
            var comp = CompanyCollection.Companies.Find(x => x.CompanyID == AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()?.CompanyID);
            var counter = comp?.CounterList.Find(x => x.CounterID == AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()?.CounterID);
            var compName = (comp?.CompanyName) + "-" + counter?.CounterName;
            // The error log carries the label both as its pinyin spelling and as written.
            APMLogger.AddErrorLog("TradeDisconnect", PinYinClass.GetAllSpell(compName), "", compName);
        }


        /// <summary>
        /// 会话成功后处理
        /// </summary>
        /// <param name="account"></param>
        /// <param name="addr"></param>
        private void TradeAdapter_OnConnected(BrokerAccount account, string addr)
        {
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                return;
            ApiController.Instance.SendAsync(MsgType.Trade_Back_Connect, addr);
        }



        /// <summary>
        /// 当委托发生改变
        /// </summary>
        /// <param name="order"></param>
        private void TradeAdapter_OnOrderChanged(BrokerAccount account, OrderInfo order)
        {
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                return;
            OrderChangeHandle(account, order);
        }

        /// <summary>
        /// 成交发生改变
        /// </summary>
        /// <param name="trade"></param>
        private void TradeAdapter_OnTradeChanged(BrokerAccount account, TransactionInfo trade)
        {
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                return;
            TradeChangeHandle(account, trade);
        }

        /// <summary>
        /// New, PartialDealed and AllDealed produce no tip. Rejected produces an error tip, and
        /// CancelFailed and AllCancelled produce their own tips. Every other status is reported as
        /// a successful order.
        /// </summary>
        private void OrderChangeHandle(BrokerAccount account, OrderInfo data)
        {
            if (data == null)
                return;
            if (data.Status == OrderStatus.New ||
                data.Status == OrderStatus.New ||
                data.Status == OrderStatus.New)
                return;
            if (data.Status == OrderStatus.PartialDealed ||
                data.Status == OrderStatus.PartialDealed ||
                data.Status == OrderStatus.AllDealed)
                return;
            if (data.Status == OrderStatus.Rejected)
            {
                MessageTip.SetError("委托失败", data.Note, account);
            }
            else if (data.Status == OrderStatus.CancelFailed)
            {
                MessageTip.SetSuccess("撤单失败", data.Note, account);
            }
            else if (data.Status == OrderStatus.AllCancelled)
            {
                // The cancel tip is posted to the UI dispatcher, and is dropped at that point if
                // smart trade is open.
                System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    if (SmartTradeManager.GetInstance().IsOpenSmartTrade)
                        return;

                    // The price is rounded to 3 decimals for display. For example, 3512.12345 is
                    // shown as 3512.123.
                    MessageTip.SetSuccess("撤单成功", $"{data.Symbol},{data.OrderSide.GetEnumDescription()}{data.Offset.GetEnumDescription()},{Math.Round(data.Price, 3)},{data.Quantity}手,撤单成功", account);
                });
            }
            else
            {
                MessageTip.SetSuccess("委托成功", $"{data.Symbol},{data.OrderSide.GetEnumDescription()}{data.Offset.GetEnumDescription()},{Math.Round(data.Price, 3)},{data.Quantity}手,委托成功", account);
            }
        }

        private void TradeChangeHandle(BrokerAccount account, TransactionInfo data)
        {
            // Every fill is posted to the UI dispatcher, and is skipped there while smart trade is
            // open. Unlike the order events, there is no null check.
            System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() =>
            {
                if (SmartTradeManager.GetInstance().IsOpenSmartTrade)
                    return;

                MessageTip.SetSuccess("交易成功", $"{data.Symbol},{data.OrderSide.GetEnumDescription()}{data.Offset.GetEnumDescription()},{Math.Round(data.Price, 3)},{data.Volume}手,交易成功", account);
            });
        }

        private void StopOrderOp_StopOrderChanged(BrokerAccount account, StopOrderInfo stopOrder)
        {
            // Only stop orders in the Error status are shown, together with the symbol and the
            // service's error text.
            if (stopOrder.StopOrderStatus == ConditionStatus.Error)
            {
                MessageTip.SetError("止损止盈设置错误", $"{stopOrder.Symbol} {stopOrder.ErrorMsg}", account);
            }
        }

        private void CondiOrderOp_CondiOrderChanged(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            if (condiOrder.CondiOrderStatus == ConditionStatus.Error)
            {
                // As with stop orders, only condition orders in the Error status raise a tip.
                MessageTip.SetError("云条件单设置错误", $"{condiOrder.Symbol} {condiOrder.ErrorMsg}", account);
            }
        }



        /// <summary>
        /// Removes every handler added in the constructor, so the shared services no longer keep
        /// this widget alive or call into it.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<ITradeCallerService>().OnOrderChanged -= TradeAdapter_OnOrderChanged;
            AppService.GetService<ITradeCallerService>().OnTransactionChanged -= TradeAdapter_OnTradeChanged;
            AppService.GetService<ITradeCallerService>().OnConnected -= TradeAdapter_OnConnected;
            AppService.GetService<ITradeCallerService>().OnDisConnected -= TradeAdapter_OnDisConnected;

            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged -= CondiOrderOp_CondiOrderChanged;
            AppService.GetService<IStopOrderOpService>().StopOrderChanged -= StopOrderOp_StopOrderChanged;
        }
    }
}
