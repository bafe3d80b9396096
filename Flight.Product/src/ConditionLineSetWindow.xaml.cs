/*
 * Runs a small, always-on-top panel for placing line-drawn conditional orders. The user picks a
 * volume and one of these actions: buy open, sell open, close long or short, reverse long or
 * short. Each choice is serialised into a set-condition request that is sent through
 * ApiController. Each of the four action buttons keeps a bool selected flag in its Tag. The
 * Set…Status helpers keep that flag in step with the button's colours and label, the hover
 * handlers respect it, and CancelConditionLineStatus lets outside code push a status code that
 * selects at most one button. The window restores its last position from the account config entry
 * with Id "0", saves it back on closing, and also unsubscribes from main-trader changes and sends
 * a cancel message then.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.Json.Serialization;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using Flight.Product.Controls;
using System.Windows.Input;
using Flight.API;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using System.Windows.Media;
using Media = System.Windows.Media;
using Flight.TradeCenter;
using Flight.Quote;
using Privotec.UI.StandardWindows;
using System.Windows.Controls.Primitives;
using Flight.Sdk.Business;
using Privotec.UI;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;

namespace Flight.Product
{
    public class ConditionLineSetWindow : TradeWindow
    {
        private Label tbTitle;
        private FlightNumberTextBoxSpin inputVolume;
        private TransparentButton Settingbutton;
        /// <summary>
        /// The four action buttons are made by CreateButton with Tag = false. Every click and hover
        /// handler casts Tag to bool, so it must always hold a bool.
        /// </summary>
        private Button btnAsk;
        private Button btnBid;
        private Button btnClosePos;
        private Button btnReverse;

        /// <summary>
        /// Disposed in the Closing handler, together with the MainTraderChanged unsubscription.
        /// </summary>
        private MainTradeAccountSelectControl _mainTradeAccountSelectControl;

        /// <summary>
        /// Both popups stay null until the first click on the close or reverse button. After that
        /// they are built once and reused, so later clicks only toggle IsOpen.
        /// </summary>
        private Popup _closePopup;
        private Popup _reversePopup;
        /// <summary>
        /// Passed to StopOrderSign.Process as the account to authorise before any condition request
        /// is sent.
        /// </summary>
        private BrokerAccount _account = null;
        /// <summary>
        /// Only ProductClass is read, to look up the default condition order type when a request is
        /// built. ConditionCodeChange replaces it.
        /// </summary>
        private Code_F _code;

        public FlightSystemButton closeButton = new FlightSystemButton() { ButtonType = FlightSystemButtonType.Close };
        private PrivotecIcon eraser = new PrivotecIcon("GeometryGroup.Eraser") { Width = 18 };
        /// <summary>
        /// The popup grids are measured in the Opened handlers to centre each popup under its
        /// button. Their children are added only once, when the popup is created.
        /// </summary>
        private Grid _closePopGrid = new Grid();
        private Grid _reversePopGrid = new Grid();


        /// <summary>
        /// The order of steps matters. Width and Height are set before the saved point is checked,
        /// because IsPointWithinScreen tests the whole 400×100 window against the screen. The
        /// inputVolume.Text assignment must come after InitView, which is where inputVolume is
        /// created.
        /// </summary>
        public ConditionLineSetWindow(Code_F conditionCode, BrokerAccount account) : base(false)
        {
            _code = conditionCode;
            _account = account;
            HideCaptionBar();
            SetShowInTaskbar(false);
            Height = 100;
            Width = 400;
            this.Topmost = true;

            // If restoring the position throws (for example, Point.Parse rejects malformed text),
            // the error is logged and the window keeps its default startup location.
            try
            {
                var tradePersonConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
                // Only the account config entry with Id "0" holds the window position; the Closing
                // handler writes to the same entry.
                var accountConfigConditionLineSetWindowPoint = tradePersonConfig.Accounts.Where(r => r.Id == "0")
                    .FirstOrDefault()?.ConditionLineSetWindowPoint;

                if (!string.IsNullOrWhiteSpace(accountConfigConditionLineSetWindowPoint))
                {
                    // Point.Parse reads an "x,y" pair with invariant culture, matching what the
                    // Closing handler writes, e.g. "120.5,340" gives X = 120.5 and Y = 340.
                    var windowPoint = Point.Parse(accountConfigConditionLineSetWindowPoint);

                    if (ScreenHelper.IsPointWithinScreen(windowPoint, Width, Height))
                    {
                        // 坐标在计算机屏幕范围内 则打开上次保存的坐标位置
                        Left = windowPoint.X;
                        Top = windowPoint.Y;
                    }
                    else
                    {
                        // A saved point that no longer lies on any screen, such as one left on a
                        // disconnected monitor, falls back to centring.
                        WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                }
                else
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "ConditionLineSetWindow.ConditionLineSetWindow",
                    ex.ToString() ?? "");
            }

            InitView();

            EnableDragging();

            inputVolume.Text = "1";

            // Owner is assigned in Loaded rather than in the constructor. Closing persists the
            // position and releases subscriptions. The hotkey handler closes the window on the Esc
            // extension key.
            Loaded += ConditionLineSetWindow_Loaded;
            Closing += ConditionLineSetWindow_Closing;
            PreviewKeyDownAction += HotKeyHandle;
        }

        /// <summary>
        /// Field initialisers run before the constructor body, so this style is already loaded when
        /// InitView assigns it to the buttons. It is null if the resource is missing.
        /// </summary>
        private Style _statusButtonStyle = Application.Current.Resources["StatusButtonStyle"] as Style;

        /// <summary>
        /// Called when the condition code changes: orders then take the new code's default order
        /// type, and the volume goes back to 1 lot.
        /// </summary>
        public void ConditionCodeChange(Code_F conditionCode)
        {
            _code = conditionCode;
            inputVolume.Text = "1";
        }


        /// <summary>
        /// Builds a title bar docked on top and a grid below with four star columns (5:5:1:1) and
        /// two rows of 30 and 24 pixels. Row 0 holds the account selector spanning all four
        /// columns. Row 1 holds, in columns 0 to 3, the volume box, the action buttons, the eraser
        /// and the settings button.
        /// </summary>
        private void InitView()
        {
            btnAsk = CreateButton("买");
            btnBid = CreateButton("卖");
            btnClosePos = CreateButton("平");
            btnReverse = CreateButton("反");

            btnAsk.Resources[typeof(Button)] = _statusButtonStyle;
            btnBid.Resources[typeof(Button)] = _statusButtonStyle;
            btnClosePos.Resources[typeof(Button)] = _statusButtonStyle;
            btnReverse.Resources[typeof(Button)] = _statusButtonStyle;

            var mainPanel = new DockPanel() { LastChildFill = true }.SetBackgroundKey(BrushKeys.F1);

            var dpTitle = new DockPanel() { LastChildFill = false, Height = 30 }.SetBackgroundKey(BrushKeys.F3);

            var gridMain = new Grid()
                .AddColumns(new GridLength(5, GridUnitType.Star), new GridLength(5, GridUnitType.Star),
                    new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star)).AddRows(
                    new GridLength(30),
                    new GridLength(24));

            mainPanel.AddChildFLight(dpTitle, Dock.Top);
            // With LastChildFill set, gridMain, as the last child, takes all space left under the
            // title bar whatever its Dock value.
            mainPanel.AddChildFLight(gridMain, Dock.Bottom);

            tbTitle = new Label()
            {
                Content = "画线下单",
                FontWeight = FontWeights.ExtraBold,
                Margin = new Thickness(8, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };

            var ic_question = new PrivotecIcon("GeometryGroup.Question")
            {
                Width = 13,
                Height = 13,
                Margin = new Thickness(10, 0, 5, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip =
                    "1.条件单不保证成交，50 % 的概率成交在对价，可能会存在1个或者多个点差。\n2.条件单在云端运行，不受软件开启或者关闭影响，同时会自动确认结算单。"
            };

            closeButton.Click += BtnCancel_Click;

            dpTitle.AddChildFLight(tbTitle, Dock.Left);
            // In a right-docked sequence the first child sits outermost, so the close button ends
            // up at the far right with the question icon just to its left.
            dpTitle.AddChildFLight(closeButton, Dock.Right);
            dpTitle.AddChildFLight(ic_question, Dock.Right);

            // The selector is created with the ConditionLine source type, which tells it which
            // trading context it serves.
            _mainTradeAccountSelectControl = new MainTradeAccountSelectControl(MainTradeOriSourceType.ConditionLine)
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 5, 0, 0)
            };

            gridMain.AddChildFLight(_mainTradeAccountSelectControl, 0, 0, 4);

            // Removed again in the Closing handler. Without that, the service would keep a
            // reference to this window and call into it after it closes.
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;

            StackPanel volumeStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            Label lblVolume = new Label()
            {
                Content = "手数",
                Padding = new Thickness(8, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            inputVolume = new FlightNumberTextBoxSpin()
            {
                Text = "1",
                Width = 92,
                Height = 24,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                OnlyShowNumPopup = true
            };

            volumeStackPanel.Children.Add(lblVolume);
            volumeStackPanel.Children.Add(inputVolume);

            gridMain.AddChildFLight(volumeStackPanel, 0, 1);

            StackPanel bsPanel = new StackPanel() { Orientation = Orientation.Horizontal };

            btnAsk.ToolTip = "买开仓";
            btnBid.ToolTip = "卖开仓";
            btnClosePos.ToolTip = "平仓";
            btnReverse.ToolTip = "反手";

            btnAsk.Click += BtnAsk_Click;
            btnBid.Click += BtnBid_Click;
            btnClosePos.Click += BtnClosePos_Click;
            btnReverse.Click += BtnReverse_Click;

            bsPanel.Children.Add(btnAsk);
            bsPanel.Children.Add(btnBid);
            bsPanel.Children.Add(btnClosePos);
            bsPanel.Children.Add(btnReverse);
            // Here only the reverse button's visibility is decided, from the current main account.
            // The enabled state of all four buttons is changed only in
            // TradeCallerManager_MainTraderChanged.
            if (AppService.GetService<IConditionSwitchService>().SupportReverseCondiOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                btnReverse.Visibility = Visibility.Visible;
            }
            else
            {
                btnReverse.Visibility = Visibility.Collapsed;
            }

            gridMain.AddChildFLight(bsPanel, 1, 1);

            // A Label rather than a Button, so it reacts through MouseLeftButtonDown instead of
            // Click.
            var btnEraser = new Label()
            {
                Height = 20,
                Width = 20,
                Content = eraser,
                Margin = new Thickness(0, 4, 8, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "删除"
            };
            btnEraser.MouseLeftButtonDown += LblEraser_MouseLeftButtonDown;

            gridMain.AddChildFLight(btnEraser, 2, 1);

            Settingbutton = new TransparentButton()
            {
                Height = 20,
                Width = 20,
                Content = new PrivotecIcon("GeometryGroup.SysSetting.Settings"),
                Margin = new Thickness(0, 4, 8, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "设置"
            };

            Settingbutton.Click += Settingbutton_Click;
            gridMain.AddChildFLight(Settingbutton, 3, 1);

            Content = mainPanel;
        }

        /// <summary>
        /// Control updates are queued to the window's dispatcher so they run on the UI thread
        /// whichever thread raises the event.
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (!AppService.GetService<IConditionSwitchService>().SupportCondiOrder(brokerAccount))
                {
                    // An account without condition-order support disables all four action buttons
                    // and shows a warning on every such switch. A supporting account re-enables
                    // them.
                    btnAsk.IsEnabled = btnBid.IsEnabled = btnClosePos.IsEnabled = btnReverse.IsEnabled = false;
                    MessageTipWindowShow.GlobalTipShow("该交易账户不支持条件单！", TipIconKeys.Warning);
                }
                else
                {
                    btnAsk.IsEnabled = btnBid.IsEnabled = btnClosePos.IsEnabled = btnReverse.IsEnabled = true;
                }

                // Reverse visibility is checked independently of the enable step, so a supported
                // account can still have the reverse button hidden.
                if (AppService.GetService<IConditionSwitchService>().SupportReverseCondiOrder(brokerAccount))
                {
                    btnReverse.Visibility = Visibility.Visible;
                }
                else
                {
                    btnReverse.Visibility = Visibility.Collapsed;
                }
            });
        }


        private void ConditionLineSetWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Ties the window to the main window once it is loaded, marks the condition panel as
            // open in the shared cache, and shows the first-use tip keyed "FirstUseTradeDrawline".
            Owner = Application.Current.MainWindow;
            AppService.GetService<IFlightCacheService>().SetIsOpenCongditionSet(true);
            UseTradeTipWindow.ShowTipWindow("FirstUseTradeDrawline");
        }

        /// <summary>
        /// Releases the account selector and the main-trader subscription, sends a cancel so no
        /// selection stays pending, and clears the cache's open flag. It then saves the position.
        /// When no entry with Id "0" exists, the position is simply not saved; this handler does
        /// not create one.
        /// </summary>
        private void ConditionLineSetWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _mainTradeAccountSelectControl?.Dispose();
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            ApiController.Instance.SendAsync(MsgType.MD_CONDITION_SET_CANCEL, "");
            AppService.GetService<IFlightCacheService>().SetIsOpenCongditionSet(false);

            var tradePersonConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var accountConfig = tradePersonConfig.Accounts.Where(r => r.Id == "0")
                                            .FirstOrDefault();
            if (accountConfig is not null)
            {
                // Invariant culture keeps the decimal point as ".", so Left 120.5 and Top 340
                // become "120.5,340", which Point.Parse reads back in the constructor.
                accountConfig.ConditionLineSetWindowPoint = Left.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Top.ToString(System.Globalization.CultureInfo.InvariantCulture);
                AppService.ConfigAccessor.Set<TradePersonConfig>(tradePersonConfig);
            }
        }

        private void BtnAsk_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)btnAsk.Tag)
            {
                // 当前状态为保持，再次点击则取消框线
                SetBuyBidBtnStatus(btnAsk, false);
                ApiController.Instance.SendAsync(MsgType.MD_CONDITION_SET_CANCEL, "");
            }
            else
            {
                // The button is not marked selected here. In this window, only
                // CancelConditionLineStatus sets a button's Tag to true; for a buy, that happens
                // when it receives status "1".
                SendConditionInfo(OrderSide.Buy, Offset.Open);
                // Reports the action with the draw-line panel key and the action's label. Every
                // other action handler makes the same call with its own label.
                CbasCenter.SendCbas(4096, FKeyInput.DrawlinePanel, FMouseInput.Button1, new[] { "画线下单", "买开" });
            }
        }

        private void BtnBid_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)btnBid.Tag)
            {
                // 当前状态为保持，再次点击则取消框线
                SetBuyBidBtnStatus(btnBid, false);
                ApiController.Instance.SendAsync(MsgType.MD_CONDITION_SET_CANCEL, "");
            }
            else
            {
                // Sell-open request; the matching selected state arrives as status "2".
                SendConditionInfo(OrderSide.Sell, Offset.Open);
                CbasCenter.SendCbas(4096, FKeyInput.DrawlinePanel, FMouseInput.Button1, new[] { "画线下单", "卖开" });
            }
        }

        /// <summary>
        /// When the button is not selected, the other three are cleared and a cancel is sent before
        /// the close-long or close-short popup is offered. The actual request is sent only from a
        /// popup button.
        /// </summary>
        private void BtnClosePos_Click(object sender, RoutedEventArgs e)
        {
            // 当前状态为保持，再次点击则取消框线
            if ((bool)btnClosePos.Tag)
            {
                SetCloseBtnStatus(false);
                ApiController.Instance.SendAsync(MsgType.MD_CONDITION_SET_CANCEL, "");
            }
            else
            {
                if (_closePopup != null)
                {
                    // Closing an already-open popup before reopening it makes Opened fire again,
                    // so the offset is recomputed.
                    _closePopup.IsOpen = false;
                }
                SetBuyBidBtnStatus(btnAsk, false);
                SetBuyBidBtnStatus(btnBid, false);
                SetReverseBtnStatus(false);
                ApiController.Instance.SendAsync(MsgType.MD_CONDITION_SET_CANCEL, "");

                if (_closePopup == null)
                {
                    // StaysOpen = false dismisses the popup on any click outside it.
                    // AllowsTransparency lets the bordered background drawing show without a
                    // filled rectangle around it.
                    _closePopup = new Popup
                    {
                        AllowsTransparency = true,
                        StaysOpen = false
                    };

                    StackPanel popGridPanel = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(0, 5, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center
                    };

                    // A 100×35 border drawing under two 40-pixel buttons. Both sit in one grid
                    // cell, so the buttons draw on top of it.
                    var popSelectedBGIcon = new PrivotecIconConst("DrawingGroup.TradingLayoutBorder")
                    {
                        Stretch = Stretch.Fill,
                        Width = 100,
                        Height = 35,
                    };

                    var popClosedLongBtn = new Button
                    {
                        Content = "平多",
                        Width = 40,
                        Height = 24,
                        Margin = new Thickness(0, 0, 0, 0),
                        Padding = new Thickness(0, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    var popClosedShortBtn = new Button
                    {
                        Content = "平空",
                        Width = 40,
                        Height = 24,
                        Margin = new Thickness(0, 0, 0, 0),
                        Padding = new Thickness(0, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };

                    var paddingButtonStyle = Application.Current.Resources["PaddingButtonStyle"] as Style;
                    popClosedLongBtn.Resources[typeof(Button)] = paddingButtonStyle;
                    popClosedShortBtn.Resources[typeof(Button)] = paddingButtonStyle;

                    popClosedLongBtn.Click += BtnCloseLong_Click;
                    popClosedShortBtn.Click += BtnCloseShort_Click;

                    popGridPanel.Children.Add(popClosedLongBtn);
                    popGridPanel.Children.Add(popClosedShortBtn);

                    _closePopGrid.Children.Add(popSelectedBGIcon);
                    _closePopGrid.Children.Add(popGridPanel);

                    _closePopup.Child = _closePopGrid;
                    _closePopup.PlacementTarget = btnClosePos;
                    _closePopup.Placement = PlacementMode.Bottom;
                    // The offset is set on Opened because the popup grid has no ActualWidth until
                    // it has been laid out on opening.
                    _closePopup.Opened += ClosePopupOpened;
                }

                _closePopup.IsOpen = true;
            }
        }

        private void BtnReverse_Click(object sender, RoutedEventArgs e)
        {
            // The risk confirmation runs before the selection check, so unless it has been turned
            // off it appears on both the select click and the deselect click. Declining leaves
            // every button as it was.
            if (!IsConfirmReverseTip()) { return; }
            // 当前状态为保持，再次点击则取消框线
            if ((bool)btnReverse.Tag)
            {
                SetReverseBtnStatus(false);
                ApiController.Instance.SendAsync(MsgType.MD_CONDITION_SET_CANCEL, "");
            }
            else
            {
                if (_reversePopup != null)
                {
                    _reversePopup.IsOpen = false;
                }
                SetBuyBidBtnStatus(btnAsk, false);
                SetBuyBidBtnStatus(btnBid, false);
                SetCloseBtnStatus(false);
                // As with close, the other buttons are cleared and a cancel is sent before the
                // reverse-long or reverse-short choice is offered.
                ApiController.Instance.SendAsync(MsgType.MD_CONDITION_SET_CANCEL, "");

                if (_reversePopup == null)
                {
                    _reversePopup = new Popup
                    {
                        AllowsTransparency = true,
                        StaysOpen = false
                    };

                    StackPanel popGridPanel = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(0, 5, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center
                    };

                    var popSelectedBGIcon = new PrivotecIconConst("DrawingGroup.TradingLayoutBorder")
                    {
                        Stretch = Stretch.Fill,
                        Width = 100,
                        Height = 35,
                    };

                    var popReverseLongBtn = new Button
                    {
                        Content = "反多",
                        Width = 40,
                        Height = 24,
                        Margin = new Thickness(0, 0, 0, 0),
                        Padding = new Thickness(0, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    var popReverseShortBtn = new Button
                    {
                        Content = "反空",
                        Width = 40,
                        Height = 24,
                        Margin = new Thickness(0, 0, 0, 0),
                        Padding = new Thickness(0, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };

                    var paddingButtonStyle = Application.Current.Resources["PaddingButtonStyle"] as Style;
                    popReverseLongBtn.Resources[typeof(Button)] = paddingButtonStyle;
                    popReverseShortBtn.Resources[typeof(Button)] = paddingButtonStyle;

                    popReverseLongBtn.Click += BtnReverseLong_Click;
                    popReverseShortBtn.Click += BtnReverseShort_Click;

                    popGridPanel.Children.Add(popReverseLongBtn);
                    popGridPanel.Children.Add(popReverseShortBtn);

                    _reversePopGrid.Children.Add(popSelectedBGIcon);
                    _reversePopGrid.Children.Add(popGridPanel);

                    _reversePopup.Child = _reversePopGrid;
                    _reversePopup.PlacementTarget = btnReverse;
                    _reversePopup.Placement = PlacementMode.Bottom;
                    _reversePopup.Opened += ReversePopupOpened;
                }

                _reversePopup.IsOpen = true;
            }
        }


        /// <summary>
        /// Closing a long position means selling with Close offset; the matching selected state
        /// arrives as status "3" and shows "平多".
        /// </summary>
        private void BtnCloseLong_Click(object sender, RoutedEventArgs e)
        {
            _closePopup.IsOpen = false;
            SendConditionInfo(OrderSide.Sell, Offset.Close);
            CbasCenter.SendCbas(4096, FKeyInput.DrawlinePanel, FMouseInput.Button1, new[] { "画线下单", "平多" });
        }

        /// <summary>
        /// Closing a short position means buying with Close offset; status "4" shows "平空".
        /// </summary>
        private void BtnCloseShort_Click(object sender, RoutedEventArgs e)
        {
            _closePopup.IsOpen = false;
            SendConditionInfo(OrderSide.Buy, Offset.Close);
            CbasCenter.SendCbas(4096, FKeyInput.DrawlinePanel, FMouseInput.Button1, new[] { "画线下单", "平空" });
        }


        /// <summary>
        /// Reverse long is sent as Buy with Close offset and IsReverse set: buy to close the short,
        /// then open long, as the dialog text describes. Status "6" shows "反多".
        /// </summary>
        private void BtnReverseLong_Click(object sender, RoutedEventArgs e)
        {
            _reversePopup.IsOpen = false;
            SendConditionInfo(OrderSide.Buy, Offset.Close, true);
            CbasCenter.SendCbas(4096, FKeyInput.DrawlinePanel, FMouseInput.Button1, new[] { "画线下单", "反多" });
        }

        /// <summary>
        /// Reverse short is sent as Sell with Close offset and IsReverse set; status "5" shows
        /// "反空".
        /// </summary>
        private void BtnReverseShort_Click(object sender, RoutedEventArgs e)
        {
            _reversePopup.IsOpen = false;
            SendConditionInfo(OrderSide.Sell, Offset.Close, true);
            CbasCenter.SendCbas(4096, FKeyInput.DrawlinePanel, FMouseInput.Button1, new[] { "画线下单", "反空" });
        }

        /// <summary>
        /// Shows the reverse-risk dialog unless the config entry for the main broker account has
        /// turned it off. If no entry exists, the dialog is shown. It returns true only for a Yes
        /// answer, or at once when the dialog is off.
        /// </summary>
        private bool IsConfirmReverseTip()
        {
            bool isShowReverseConditionTipNew = true;
            var config = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var acnt = config.Accounts.FirstOrDefault(r => r.Id == AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().AccountID);
            if (acnt != null)
            {
                isShowReverseConditionTipNew = acnt.IsShowReverseConditionTipNew;
            }
            if (!isShowReverseConditionTipNew)
            {
                return true;
            }
            var standardDialogResult = DialogWindowShow.NoTipShow(
                "反多：表示先买入平空仓再反向买入开多仓 \r\n反空：表示先卖出平多仓再反向卖出开空仓 \r\n " +
                "\r\n目前反手条件单功能为体验测试版，可能存在反手操作无法完成的风险，例如仅平仓未完成反向开仓，或仅完成部分可用仓位的反手操作等。" +
                "\r\n请了解相关风险并确认是否继续使用？"
                , out var noTip,
                "提示", "已确认风险", "取消",
                this.GetOwnerWindow(), null);
            // Ticking the no-tip box is saved whatever button is pressed. For example, no-tip with
            // Cancel returns false now, but later calls return true without asking. An entry for
            // the account is created if none exists.
            if (noTip)
            {
                if (acnt == null)
                {
                    acnt = new AccountConfig() { Id = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().AccountID };
                    config.Accounts.Add(acnt);
                }
                acnt.IsShowReverseConditionTipNew = false;
                AppService.ConfigAccessor.Set<TradePersonConfig>(config);
            }
            return standardDialogResult == StandardDialogResult.Yes;
        }


        /// <summary>
        /// 发送条件单
        /// </summary>
        /// <param name="OrderSide"></param>
        /// <param name="Offset"></param>
        /// <param name="isReverse"></param>
        private async void SendConditionInfo(OrderSide OrderSide, Offset Offset, bool isReverse = false)
        {
            // Any text that is not an integer, such as "1.5" or an empty box, stops with a tip
            // before authorisation is attempted.
            if (!int.TryParse(inputVolume.Text, out int volume))
            {
                MessageTipWindowShow.GlobalTipShow("请输入合理的手数", TipIconKeys.Fail);
                return;
            }
            // Authorisation is awaited before anything is sent. Because this method is async void,
            // the click handler returns at once and the request follows later on the UI thread.
            var authResult = await StopOrderSign.Process(2, _account);
            if (authResult.IsError)
            {
                //-10 取消授权操作 无需提示
                if (authResult.ErrorNo != -10)
                {
                    MessageTipWindowShow.GlobalTipShow(authResult.ErrorMsg, TipIconKeys.Fail);
                }

                return;
            }

            // Only side, offset, volume, order type and the reverse flag carry values here.
            // ConditionID, Symbol, Condition and Exchange are left empty or default, and
            // OrderPrice is 0.
            var reverseSetConditionReqInfo = new CondiOrderInfo()
            {
                ConditionID = "",
                Symbol = "",
                Exchange = default,
                Condition = "",
                OrderSide = OrderSide,
                Offset = Offset,
                Volume = volume,
                OrderType = CondiOrderData.GetOrderType(AppService.GetService<IConfigAccessor>().GetTradeSettingProperty<string>(s => s.CondiDefaultOrderType, _code.ProductClass)),
                OrderPrice = 0,
                IsReverse = isReverse
            };
            // The request is serialised to a string by ConditionInteractHelper and sent as
            // MD_REQ_SET_CONDITION.
            string msg = ConditionInteractHelper.ToPrivotecString(reverseSetConditionReqInfo);
            ApiController.Instance.SendAsync(MsgType.MD_REQ_SET_CONDITION, msg);
        }

        private void ClosePopupOpened(object? sender, EventArgs e)
        {
            // Centres the popup under its button. With a 100-pixel grid and a 28-pixel button the
            // offset is -(100 - 28) / 2 + 2 = -34.
            _closePopup.HorizontalOffset = -(_closePopGrid.ActualWidth - btnClosePos.ActualWidth) / 2 + 2; ;
        }

        private void ReversePopupOpened(object? sender, EventArgs e)
        {
            // Same centring for the reverse popup, measured against the reverse button's current
            // width.
            _reversePopup.HorizontalOffset = -(_reversePopGrid.ActualWidth - btnReverse.ActualWidth) / 2 + 2; ;
        }

        /// <summary>
        /// Clears all four selections and sends MD_CONDITION_SET_ERASER rather than the cancel
        /// message the click handlers use.
        /// </summary>
        private void LblEraser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetBuyBidBtnStatus(btnAsk, false);
            SetBuyBidBtnStatus(btnBid, false);
            SetCloseBtnStatus(false);
            SetReverseBtnStatus(false);
            ApiController.Instance.SendAsync(MsgType.MD_CONDITION_SET_ERASER, "");
        }

        private void Settingbutton_Click(object sender, RoutedEventArgs e)
        {
            LayoutWindowManager.GetWindowWithInCursor();
            // Opens the trade settings window on the condition-operation page.
            AppService.GetService<IWindowManageService>().ShowTradeSettingWindow(null, SettingType.ConditionOperateTradeSettingPage);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only the Esc extension hotkey is handled. It closes the window through the same path as
        /// the close button, so the Closing handler runs.
        /// </summary>
        private void HotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            if (hotkeyEnum == HotkeyEnum.EscExtension)
            {
                Close();
            }
        }

        /// <summary>
        /// Builds a 28×24 action button with the resting colours L1/F1/C1. Tag starts as false,
        /// which every handler relies on when casting. The hover handlers are attached here.
        /// </summary>
        private Button CreateButton(string text)
        {
            Button condition = new Button
            {
                Content = text,
                Width = 28,
                Height = 24,
                Margin = new Thickness(8, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Tag = false
            };
            condition.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
            condition.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
            condition.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);

            condition.MouseEnter += Block_MouseEnter;
            condition.MouseLeave += Block_MouseLeave;

            return condition;
        }

        private void Block_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colours apply only while the button is unselected, so a selected button keeps
            // its highlight when the mouse enters or leaves.
            if (sender is Button condition && !(bool)condition.Tag)
            {
                condition.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
                condition.SetResourceReference(Control.BackgroundProperty, BrushKeys.T1);
                condition.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
            }
        }

        private void Block_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Button condition && !(bool)condition.Tag)
            {
                condition.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
                condition.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
                condition.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
            }
        }

        /// <summary>
        /// Selecting gives a T2 background and a transparent border. Deselecting restores the same
        /// L1/F1/C1 colours CreateButton uses. Tag is written last, so it always matches the call's
        /// select value.
        /// </summary>
        private void SetBuyBidBtnStatus(Button button, bool select)
        {
            if (select)
            {
                button.SetResourceReference(Control.BorderBrushProperty, BrushKeys.Blue6);
                var backgroundColor = this.BorderBrush.Clone();
                backgroundColor.Opacity = 0.2;
                button.SetResourceReference(Control.BackgroundProperty, BrushKeys.T2);
                button.SetResourceReference(Control.BorderBrushProperty, BrushKeys.Transparent);
            }
            else
            {
                button.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
                button.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
                button.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
            }
            button.Tag = select;
        }

        /// <summary>
        /// Selecting widens the button to 40 pixels to fit a two-character label such as "平多".
        /// Clearing restores "平" and 28 pixels. Callers that select always pass the label.
        /// </summary>
        private void SetCloseBtnStatus(bool selected, string? text = "")
        {
            if (selected)
            {
                btnClosePos.SetResourceReference(Control.BorderBrushProperty, BrushKeys.Blue6);
                var backgroundColor = this.BorderBrush.Clone();
                backgroundColor.Opacity = 0.2;
                btnClosePos.Background = backgroundColor;
                btnClosePos.SetResourceReference(Control.BackgroundProperty, BrushKeys.T2);
                btnClosePos.SetResourceReference(Control.BorderBrushProperty, BrushKeys.Transparent);
                btnClosePos.Content = text;
                btnClosePos.Width = 40;
            }
            else
            {
                btnClosePos.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
                btnClosePos.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
                btnClosePos.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
                btnClosePos.Content = "平";
                btnClosePos.Width = 28;
            }
            btnClosePos.Tag = selected;
        }

        /// <summary>
        /// Same scheme as the close button: selected shows "反多" or "反空" at 40 pixels, cleared shows
        /// "反" at 28 pixels.
        /// </summary>
        private void SetReverseBtnStatus(bool selected, string? text = "")
        {
            if (selected)
            {
                btnReverse.SetResourceReference(Control.BorderBrushProperty, BrushKeys.Blue6);
                var backgroundColor = this.BorderBrush.Clone();
                backgroundColor.Opacity = 0.2;
                btnReverse.Background = backgroundColor;
                btnReverse.SetResourceReference(Control.BackgroundProperty, BrushKeys.T2);
                btnReverse.SetResourceReference(Control.BorderBrushProperty, BrushKeys.Transparent);
                btnReverse.Content = text;
                btnReverse.Width = 40;
            }
            else
            {
                btnReverse.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
                btnReverse.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
                btnReverse.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
                btnReverse.Content = "反";
                btnReverse.Width = 28;
            }
            btnReverse.Tag = selected;
        }

        /// <summary>
        /// Maps a status code to the button states. "0" clears all, "1" selects buy, "2" sell, "3"
        /// close showing 平多, "4" close showing 平空, "5" reverse showing 反空 and "6" reverse showing
        /// 反多. Any other code changes nothing. statusType must not be null, since Equals is called
        /// on it.
        /// </summary>
        public void CancelConditionLineStatus(string statusType)
        {
            if (statusType.Equals("0"))
            {
                SetBuyBidBtnStatus(btnAsk, false);
                SetBuyBidBtnStatus(btnBid, false);
                SetCloseBtnStatus(false);
                SetReverseBtnStatus(false);
            }
            else if (statusType.Equals("1"))
            {
                SetBuyBidBtnStatus(btnAsk, true);
                SetBuyBidBtnStatus(btnBid, false);
                SetCloseBtnStatus(false);
                SetReverseBtnStatus(false);
            }
            else if (statusType.Equals("2"))
            {
                SetBuyBidBtnStatus(btnAsk, false);
                SetBuyBidBtnStatus(btnBid, true);
                SetCloseBtnStatus(false);
                SetReverseBtnStatus(false);
            }
            else if (statusType.Equals("3"))
            {
                SetBuyBidBtnStatus(btnAsk, false);
                SetBuyBidBtnStatus(btnBid, false);
                SetCloseBtnStatus(true, "平多");
                SetReverseBtnStatus(false);
            }
            else if (statusType.Equals("4"))
            {
                SetBuyBidBtnStatus(btnAsk, false);
                SetBuyBidBtnStatus(btnBid, false);
                SetCloseBtnStatus(true, "平空");
                SetReverseBtnStatus(false);
            }
            else if (statusType.Equals("5"))
            {
                SetBuyBidBtnStatus(btnAsk, false);
                SetBuyBidBtnStatus(btnBid, false);
                SetCloseBtnStatus(false);
                SetReverseBtnStatus(true, "反空");
            }
            else if (statusType.Equals("6"))
            {
                SetBuyBidBtnStatus(btnAsk, false);
                SetBuyBidBtnStatus(btnBid, false);
                SetCloseBtnStatus(false);
                SetReverseBtnStatus(true, "反多");
            }

        }
    }
}
