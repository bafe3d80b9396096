/*
 * Provides a captionless, draggable trade window for editing an existing cloud stop order whose
 * stop type is stop-loss, take-profit or breakeven. The constructor sizes the window, centres it
 * and sets the main window as its owner. It then creates a SetStopOrderWidget for the order's stop
 * type, builds the view around it, loads the order and position into it, and picks the title from
 * the stop type. The close button closes through the widget, and losing activation closes the
 * widget's popups.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;

using Flight.Sdk.Business;
using Flight.BusinessModule;
using Flight.Base;

namespace Flight.Product {
    /// <summary>
    /// 修改云止盈止损单窗口
    /// </summary>
    public class MotifyStopOrderWin : TradeWindow {
        private FlightSystemButton closeButton = new FlightSystemButton() {
            ButtonType = FlightSystemButtonType.Close,
        };

        private TextBlock tbTitle;


        private SetStopOrderWidget setStopOrderWidget;

        /// <summary>
        /// 修改云止盈止损单窗口
        /// </summary>
        public MotifyStopOrderWin(StopOrderInfo stopOrderInfo, BrokerAccount account, PositionInfo position, TradeGroup group = null) : base(false) {
            HideCaptionBar();
            this.Owner = Application.Current.MainWindow;
            this.Width = 580;
            this.Height = 410;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // This must run before InitView, because InitView adds this widget to the main panel.
            setStopOrderWidget = new SetStopOrderWidget(this, stopOrderInfo.StopType, null, null);
            //失去焦点关闭弹出框
            this.Deactivated += MotifyStopOrderWin_Deactivated;

            InitView();
            EnableDragging();

            // The order and position are loaded only after InitView has placed the widget in the
            // window.
            setStopOrderWidget.LoadData(stopOrderInfo, position);

            //标题栏
            if (stopOrderInfo.StopType == StopType.StopLoss) {
                tbTitle.Text = "修改云止损单";
            }
            else if (stopOrderInfo.StopType == StopType.StopProfit) {
                tbTitle.Text = "修改云止盈单";
            }
            else if (stopOrderInfo.StopType == StopType.Breakeven) {
                tbTitle.Text = "修改云保本单";
            }

            // If the stop type is none of the three above, tbTitle keeps its default text "云损盈单".
            // That text is not empty, so the window title takes it.
            if (!string.IsNullOrEmpty(tbTitle.Text)) {
                this.Title = tbTitle.Text;
            }
        }

        /// <summary>
        /// Deactivated fires whenever the window loses activation, for example when the user clicks
        /// another window.
        /// </summary>
        private void MotifyStopOrderWin_Deactivated(object sender, EventArgs e) {
            //失去焦点关闭弹出框
            setStopOrderWidget.CloseAllPopup();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) {
            //关闭窗口
            setStopOrderWidget.Close(false);
        }

        private void InitView() {
            FontSize = 13;
            //云止盈止损模块
            var mainPanel = new DockPanel() { LastChildFill = true }.SetBackgroundKey(BrushKeys.F1);
            {
                //标题栏
                var captionPanel = new Grid() { Height = 28 }.SetBackgroundKey(BrushKeys.F3);
                // The caption is added first and the widget last. Because LastChildFill is true,
                // the widget fills the space below the 28-high caption bar.
                mainPanel.AddChildFLight(captionPanel, Dock.Top);
                {
                    mainPanel.Children.Add(setStopOrderWidget);

                    tbTitle = new TextBlock() {
                        Text = "云损盈单",
                        Margin = new Thickness(8, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                    }.SetForegroundKey(BrushKeys.C1);

                    captionPanel.Children.Add(tbTitle);

                    // The close button shares the caption grid's single cell with the title, and
                    // right alignment keeps it opposite the left-aligned title.
                    closeButton.HorizontalAlignment = HorizontalAlignment.Right;
                    closeButton.Click += BtnCancel_Click;
                    captionPanel.Children.Add(closeButton);

                    // The 90-unit left margin places the help icon to the right of the title in
                    // the same grid cell.
                    var helpIcon = new PrivotecIcon("GeometryGroup.Question") {
                        Width = 12,
                        Height = 12,
                        Margin = new Thickness(90, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                    };
                    var toolTip = "1、损盈单不保证成交，50 % 的概率成交在对价，可能会存在1个或者多个点差。\n";
                    toolTip += "2、损盈单触发后，如果持仓数量不足，交易柜台会拒绝相应交易请求。\n";
                    toolTip += "3、损盈单在云端运行，不受软件开启或者关闭影响，同时会自动确认结算单。";
                    helpIcon.ToolTip = toolTip;
                    captionPanel.Children.Add(helpIcon);

                }
            }

            this.Content = mainPanel;


            // This passes the "FirstUseStopOrderTrade" key to UseTradeTipWindow each time the view
            // is built.
            UseTradeTipWindow.ShowTipWindow("FirstUseStopOrderTrade");
        }
    }
}
