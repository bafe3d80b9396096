/*
 * Shows a borderless dialog that sends a buy-open and a sell-open limit order for one instrument,
 * with the same volume and price, in a single click. The constructor builds the layout, loads the
 * initial code, and then hooks the price box's focus and text events, which start and stop
 * order-line drawing. Closing the window undoes those hooks, drops any quote subscription and
 * disposes the account selector. A code change in the search box re-subscribes quotes and resets
 * the lots and price text. The open button checks the inputs and resolves a price, and SendOrder
 * then submits both sides at once and reports any failures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Flight.Base;
using Flight.Product.Controls;
using Privotec.Interface;
using Jalsavan.Sdk;
using Flight.Quote;
using Flight.Sdk;
using Flight.BusinessModule;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.CompositeControl;

namespace Flight.Product
{
    /// <summary>
    /// 双向开仓
    /// </summary>
    public class OpenTwoSideWindow : TradeWindow
    {
        private FlightSecuritySearch searchBox;
        private FlightNumberTextBoxSpin inputVolume;
        private FlightDoubleTextBoxSpin inputPrice;
        private MainTradeAccountSelectControl _multiAccountsControl;
        public FlightSystemButton closeButton = new FlightSystemButton() { ButtonType = FlightSystemButtonType.Close };
        /// <summary>
        /// Zero means no subscription is held. It is only assigned in SearchBox_CodeChanged, and
        /// Closed only unsubscribes when it is positive.
        /// </summary>
        int _quoteSubID;
        /// <summary>
        /// The instrument the inputs currently refer to. It drives the default lots, the TAS
        /// handling, the price-step check and the order line, while BtnOpen_Click builds its order
        /// code from the search box text.
        /// </summary>
        Code_F CurrentCode;
        public OpenTwoSideWindow(Window parentWin, string disPlayCode)
            :base(false)
        {
            HideCaptionBar();
            Width = 480;
            Height = 130;
            SetShowInTaskbar(false);
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // InitView must run before Load, because Load writes to searchBox, inputVolume and
            // inputPrice, which InitView creates.
            InitView();
            EnableDragging();
            Load(disPlayCode);
            // Hooking the price events after Load means the initial price text set by Load does
            // not trigger TextChanged order-line drawing.
            BindingEvents();
            this.Closed += OpenTwoSideWindow_Closed;
            // CenterOwner startup placement uses this owner, so the dialog is centred over the
            // application's main window.
            this.Owner = Application.Current.MainWindow;
        }
        void InitView()
        {
            var mainPanel = new StackPanel();
            mainPanel.SetBackgroundKey(BrushKeys.F1);
            var topbar = new DockPanel { Height = 30, LastChildFill = false };
            topbar.SetBackgroundKey(BrushKeys.F3);
            var topBarText = new Label { Content = "双向开仓", FontWeight = FontWeights.ExtraBold, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
            topbar.AddChildFLight(topBarText, Dock.Left);
            topbar.AddChildFLight(closeButton, Dock.Right);
            closeButton.Click += CloseButton_Click;
            _multiAccountsControl = new MainTradeAccountSelectControl(MainTradeOriSourceType.TwoOpenOrder)
            {
                Margin = new Thickness(20, 10, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            mainPanel.Children.Add(topbar);
            mainPanel.Children.Add(_multiAccountsControl);
            // Four star-sized columns in a 12:10:10:10 ratio and two equal rows. Each field's
            // label goes in row 0 of its column and its input in row 1, with the open button in
            // the last column of row 1.
            var grid4 = new Grid { Margin = new Thickness(20,10,20,0) };
            grid4.AddColumns(new GridLength(12, GridUnitType.Star), new GridLength(10, GridUnitType.Star), new GridLength(10, GridUnitType.Star), new GridLength(10, GridUnitType.Star));
            grid4.AddRows(new GridLength(10, GridUnitType.Star), new GridLength(10, GridUnitType.Star));
            var productLabel = new Label() { Content = "品种", Padding = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
            grid4.AddChildFLight(productLabel, 0, 0);
            this.searchBox = new FlightSecuritySearch(true, ProductClass.All, FlightControllType.FutureOption)
            {
                Width = 110,
                Height = 24,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
            };

            this.searchBox.EqualType = Controls.MainCodeEqualType.Single;
            this.searchBox.CodeChanged += SearchBox_CodeChanged;            
            grid4.AddChildFLight(this.searchBox, 0, 1);
            var volPanel = new StackPanel { Orientation = Orientation.Horizontal };
            var label5 = new Label() { Content = "手数", Padding = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
            var iconVol = new PrivotecIcon("GeometryGroup.TradeRefresh") { Width = 12, Padding = new Thickness(0, 0, 0, 5), Margin = new Thickness(4),ToolTip="恢复默认手数"};
            iconVol.MouseDown += IconVol_MouseDown; ;
            volPanel.Children.Add(label5);
            volPanel.Children.Add(iconVol);
            grid4.AddChildFLight(volPanel, 1, 0);

            this.inputVolume = new FlightNumberTextBoxSpin { Text = "1", Width = 92, Height = 24, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Left};
            inputVolume.OnlyShowNumPopup = true;
            grid4.AddChildFLight(this.inputVolume, 1, 1);

            var label7 = new Label() { Content = "价格", Padding = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
            grid4.AddChildFLight(label7, 2, 0);

            this.inputPrice = new FlightDoubleTextBoxSpin(ProductClass.Futures, true) { Width = 92, Height = 24, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Left};
            inputPrice.EnablePopup = false;
            // This exact text is a sentinel: BtnOpen_Click compares against it to decide whether
            // to use the quote's last price instead of parsing a number.
            inputPrice.Text = "最新价";
            grid4.AddChildFLight(this.inputPrice, 2, 1);

            var btnOpen  = new OkButton() { Content = "开仓", Width = 90, Height = 24, VerticalAlignment = VerticalAlignment.Top,IsDefault=false };
            btnOpen.Click += BtnOpen_Click;
            grid4.AddChildFLight(btnOpen, 3, 1);
            mainPanel.Children.Add(grid4);
            this.Content = mainPanel;
        }

        private void OpenTwoSideWindow_Closed(object? sender, EventArgs e)
        {
            // Only a positive id is released here, so a window that never subscribed sends no
            // unsubscribe request.
            if (_quoteSubID > 0)
            {
                QuoteManager.Instance.QuoteRequestUnSub(_quoteSubID);
            }
            _multiAccountsControl?.Dispose();
            this.inputPrice.GotKeyboardFocus -= InputPrice_GotKeyboardFocus;
            this.inputPrice.TextChanged -= InputPrice_TextChanged;
            this.inputPrice.LostKeyboardFocus -= InputPrice_LostKeyboardFocus;
            // Stops any line still being drawn, in case the window is closed while the price box
            // has focus.
            OrderLineHelper.StopOrderLineDrawing();
        }
        private void SearchBox_CodeChanged(Code_F code)
        {
            // Re-selecting the same instrument returns early, so the user's typed volume and price
            // are kept.
            if (code.InstrumentId == CurrentCode.InstrumentId)
            {
                return;
            }
            QuoteManager.Instance.QuoteRequestUnSub(_quoteSubID);            
            // When the new code equals the user's main code, no subscription is requested here and
            // _quoteSubID is not reassigned.
            if (code != UserManager.Current.MainCode)
            {
                _quoteSubID = QuoteManager.Instance.InstanceID;
                QuoteManager.Instance.QuoteRequestSub(_quoteSubID, new List<Code_F>() { code }, null);
            }
            CurrentCode = code;
            RefreshVolumn();
            this.inputVolume.CurrentCode = code;
            this.inputPrice.CurrentCode = CurrentCode;
            this.inputPrice.Text = "最新价";
            // TAS contracts show a settlement-price label and lock the price box; BtnOpen_Click
            // then sends them with price 0.
            if (CurrentCode.IsTAS())
            {
                this.inputPrice.Text = "TAS结算价";
            }
            this.inputPrice.IsEnabled = !CurrentCode.IsTAS();
        }
        /// <summary>
        /// 根据指界面显示
        /// </summary>
        /// <param name="displayCode"></param>
        public void Load(string displayCode)
        {
            searchBox.Text = displayCode;
            // The display string is parsed straight into the code, without waiting for a
            // CodeChanged event from the search box.
            CurrentCode = new Code_F(displayCode);
            RefreshVolumn();
            this.inputVolume.CurrentCode = CurrentCode;
            this.inputPrice.Text = "最新价";
            if (CurrentCode.IsTAS())
            {
                this.inputPrice.Text = "TAS结算价";
                this.inputPrice.IsEnabled = false;
            }
        }
        private void BindingEvents()
        {
            this.inputPrice.GotKeyboardFocus += InputPrice_GotKeyboardFocus;
            this.inputPrice.TextChanged += InputPrice_TextChanged;
            this.inputPrice.LostKeyboardFocus += InputPrice_LostKeyboardFocus;
        }
        private void InputPrice_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus turns drawing on and starts a line at the current text, TextChanged redraws it
            // on each edit, and losing focus stops it.
            OrderLineHelper.CanDrawOrderLine = true;
            OrderLineHelper.StartOrderLineDrawing(OrderLineHelper.GetCurrentSearchSecurity(CurrentCode), this.inputPrice.Text);
        }
        private void InputPrice_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            OrderLineHelper.StopOrderLineDrawing();
        }
        private void InputPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            OrderLineHelper.StartOrderLineDrawing(OrderLineHelper.GetCurrentSearchSecurity(CurrentCode), this.inputPrice.Text);
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            var code = new Code_F(searchBox.Text);
            // Combination (spread) contracts are rejected first, before any other input is read.
            if (code.ProductClass == ProductClass.Combination)
            {
                MessageTipWindowShow.GlobalTipShow("套利合约不支持双向开仓", TipIconKeys.Fail);
                return;
            }
            // The volume must be a positive integer: "abc" and "0" are both rejected with the same
            // tip, while "3" passes.
            if (!int.TryParse(inputVolume.Text, out int vol) || vol<=0)
            {
                MessageTipWindowShow.GlobalTipShow("输入手数错误",TipIconKeys.Fail);
                return;
            }
            double price;
            // The sentinel text takes priority. If the cached quote shows LastPrice 3500, both the
            // buy and the sell order go out at 3500.
            if (this.inputPrice.Text == "最新价")
            {
                if (QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out QuoteInfo info))
                {
                    price = info.LastPrice;
                }
                else
                {
                    MessageTipWindowShow.GlobalTipShow("获取最新价失败", TipIconKeys.Fail);
                    return;
                }
            }
            else if (code.IsTAS())
            {
                price = 0;
            }
            else {                
                // The NaN check is needed because double.TryParse succeeds on the culture's NaN
                // symbol.
                if (!double.TryParse(this.inputPrice.Text, out price) || double.IsNaN(price))
                {
                    MessageTipWindowShow.GlobalTipShow("输入价格错误", TipIconKeys.Fail);
                    return;
                }
                // The check uses CurrentCode, not the freshly parsed code. Per the message, a
                // price that is not a whole multiple of the minimum tick (for example 3500.3 with
                // a 0.5 tick) is refused.
                if (!TradeHelper.IsMatchPriceStep(CurrentCode, price))
                {
                    MessageTipWindowShow.GlobalTipShow("价格应为最小变动价位的整数倍", TipIconKeys.Fail);
                    return;
                }
            }
            SendOrder(code, vol, price);
        }

        private async void SendOrder(Code_F code, int vol, double price)
        {
            // Both requests are started before either is awaited, so the buy and sell orders are
            // submitted concurrently rather than one after the other.
            var task = OpenOrderAsync(code.InstrumentId, code.Exchange, price, vol, OrderSide.Buy);
            var task1 = OpenOrderAsync(code.InstrumentId, code.Exchange, price, vol, OrderSide.Sell);
            var result =await task;
            var result1 = await task1;
            // Nothing is shown on full success. If only one side fails, the other order remains as
            // sent, and only the failing side is reported.
            if(!result.IsError && !result1.IsError)
            {
                return;
            }
            else if (result.IsError && result1.IsError)
            {
                // When both sides fail, the tip shows only the buy side's error message.
                MessageTipWindowShow.GlobalTipShow("双向开仓失败：" + result.ErrorMsg, TipIconKeys.Fail);
            }
            else if (result.IsError)
            {
                MessageTipWindowShow.GlobalTipShow("买入开仓失败：" + result.ErrorMsg, TipIconKeys.Fail);
            }
            else if (result1.IsError)
            {
                MessageTipWindowShow.GlobalTipShow("卖出开仓失败：" + result1.ErrorMsg, TipIconKeys.Fail);
            }
            return;
        }

        private async Task<ResultInfo> OpenOrderAsync(string symbol, Exchange_F exchange, double price, int vol, OrderSide orderSide)
        {
            // Both sides share this request shape: an opening limit order for the main broker
            // account, differing only in OrderSide.
            var req = new SendOrderArg
            {
                Symbol = symbol,
                Exchange = exchange,
                Offset = Offset.Open,
                OrderType = OrderType.LMT,
                Price = price,
                Quantity = vol,
                OrderSide = orderSide,
                BrokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()
            };
            // The service's ResultInfo is returned as is, and SendOrder reads its IsError and
            // ErrorMsg to pick the tip.
            var ret = await AppService.GetService<ITradeCallerService>().SendOrder(req);
            return ret;
        }
        private void IconVol_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RefreshVolumn();
        }
        private void RefreshVolumn()
        {
            // Default lots are looked up per variety and product class of CurrentCode.
            string lot = SettingManager.Instance.GetLotsByVariety(CurrentCode.GetVarietyCode(), CurrentCode.ProductClass);
            // An empty setting falls back to one lot. The refresh icon calls this too, so clicking
            // it discards any typed volume.
            this.inputVolume.Text = lot.Length > 0 ? lot : "1";
        }
    }
}
