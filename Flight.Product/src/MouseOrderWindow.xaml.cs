/*
 * Drives the mouse-order trade window: it shows the main broker account's available funds, floored
 * and optionally masked, restores and saves its position and size in the config account entry with
 * Id "0", and handles mouse-order hotkeys. The constructor reads the starting funds, subscribes to
 * asset changes and registers the window with SmartTradeManager. Closing saves the window geometry
 * and detaches the asset handler, and Closed clears the registration. A one-time tip popup under
 * the question icon appears on load until a config flag is written, and it follows the window's
 * visibility and minimize state.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.CustomControls;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Flight.Product
{
    public partial class MouseOrderWindow : TradeWindow,ISmartTradeOpen
    {
        /// <summary>
        /// Comes from the embedded mouseOrderControl; the constructor hands this window to
        /// SmartTradeManager as its ISmartTradeOpen status source.
        /// </summary>
        public bool IsOpen
        {
            get { return mouseOrderControl.IsOpen; }
        }
        /// <summary>
        /// Last known available funds, floored to a whole number (10234.87 becomes 10234) and shown
        /// in tbMoney.
        /// </summary>
        private double _available = 0;
        /// <summary>
        /// The one-time tip popup; null when it was never built or has been dismissed.
        /// </summary>
        private NonTopmostPopup _tipSettingPop;
        /// <summary>
        /// Chooses between the real figure and asterisks in tbMoney; the eye icon toggles it.
        /// </summary>
        private bool _isShowMoney = true;
        public MouseOrderWindow() : base(false)
        {
            ResizeMode = ResizeMode.CanResize;
            Owner = Application.Current.MainWindow;
            HideCaptionBar();
            InitializeComponent();
            // The handler attached here is detached in MouseOrderWindow_Closing.
            var assestCenter =AppService.GetService<ITradeDataCenterService>();
            assestCenter.OnAssetInfoChanged += AssestCenter_OnAssetInfoChanged;
            var service = AppService.GetService<ITradeCallerManagerService>();
            // The trade caller's main account is preferred; the stock-option caller's main account
            // is used only when the first is null, and with neither one _available stays 0.
            if (service.GetMainBrokerAccount() != null)
            {
                var assetInfo = assestCenter.GetAssetInfo(service.GetMainBrokerAccount());
                _available = Math.Floor(assetInfo.Available);
            }
            else
            {
                var future = AppService.GetService<IStockOptionTradeCallerManagerService>();
                if (future.GetMainBrokerAccount() != null)
                {
                    var assetInfo = assestCenter.GetAssetInfo(future.GetMainBrokerAccount());
                    _available = Math.Floor(assetInfo.Available);
                }
            }
            // The asset-change handler and the eye-icon toggle write the same text format.
            tbMoney.Text = _isShowMoney ? $"(可用资金: {_available})" : "(可用资金: *****)";
            IsVisibleChanged += MouseOrderWindow_IsVisibleChanged;
            StateChanged += MouseOrderWindow_StateChanged;
            Closed += MouseOrderWindow_Closed;
            PreviewKeyDownAction += HotKeyHandle;
            // Runs before the window is shown, so a restored Left/Top or CenterScreen takes effect
            // on first display.
            SetLocation();
            Loaded += MouseOrderWindow_Loaded;
            Closing += MouseOrderWindow_Closing;
            // Cleared back to null in MouseOrderWindow_Closed.
            SmartTradeManager.GetInstance().MouseOrderSmartTradeStatus = this;
        }

        private void MouseOrderWindow_Closed(object? sender, EventArgs e)
        {
            SmartTradeManager.GetInstance().MouseOrderSmartTradeStatus = null;
        }
        private void HotKeyHandle(HotkeyEnum hotkeyEnum, Object sender, KeyEventArgs e)
        {
            // The MouseOrder hotkey goes through CustomHelper.OpenMouseOrderWindow and is marked
            // handled.
            if (hotkeyEnum == HotkeyEnum.MouseOrder)
            {
                CustomHelper.OpenMouseOrderWindow();
                e.Handled = true;
            }
            else if (hotkeyEnum == HotkeyEnum.MouseOrderCloseWindow)
            {
                // While a text box has focus the key is left unhandled so it reaches the typed
                // input; embedded mode ignores it too.
                if (Keyboard.FocusedElement is System.Windows.Controls.Primitives.TextBoxBase || AppManager.GetInstance().Embed)
                {
                    return;
                }
                // Only the Trade product forwards the hotkey and marks it handled; the guide
                // window below is shown for any product type.
                if (ApiController.Instance.ProductType == ProductType.Trade)
                {
                    ApiController.Instance.SendAsync(MsgType.TradeCallerHotKey,HotkeyEnum.MouseOrderCloseWindow.ToString());
                    HotKeyManager.SendAction(hotkeyEnum);
                    e.Handled = true;
                }
                BSMarkGuideWindow.ShowWindow(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());

            }
        }

        private void MouseOrderWindow_StateChanged(object? sender, EventArgs e)
        {
            // The popup is closed but kept, so showing the window again can reopen it.
            if (this.WindowState == WindowState.Minimized && _tipSettingPop != null && _tipSettingPop != null)
            {
                _tipSettingPop.IsOpen = false;
            }
        }

        private void MouseOrderWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ShowSettingsTipMessage();
        }

        /// <summary>
        /// Hiding closes the tip and writes the config flag, so later loads skip it; becoming
        /// visible reopens it only while the popup object still exists.
        /// </summary>
        void MouseOrderWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_tipSettingPop != null)
            {
                if (!this.IsVisible)
                {
                    _tipSettingPop.IsOpen = false;
                    FuncGuideConfigManager.instance.SetValue("IsShowMouseOrderTips", "Ture");
                }
                else
                {
                    _tipSettingPop.IsOpen = true;
                }
            }
        }
        private void ShowSettingsTipMessage()
        {

            // The tip is built only while IsShowMouseOrderTips is unset or empty; any stored value
            // suppresses it.
            if (string.IsNullOrEmpty(FuncGuideConfigManager.instance.GetValue("IsShowMouseOrderTips")))
            {
                StackPanel st = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                };
                TextBlock tbContent = new TextBlock() { Text = "点击查看功能介绍" };
                PrivotecIcon setIcon = CreateCloseIcon();
                st.Children.Add(tbContent);
                st.Children.Add(setIcon);
                _tipSettingPop = new NonTopmostPopup()
                {
                    Topmost = false,
                    StaysOpen = true,
                    AllowsTransparency = true,
                    PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Slide,
                    Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                    HorizontalOffset = -17,
                };
                // The popup hangs below iconQuestion, the PlacementTarget set further down,
                // shifted 17 px left.
                PopupHelper.SetPopupPlacementTarget(_tipSettingPop, this);
                var control = PopUpTipslHelper.GetTipPopupChildTop(st, 300,20);

                _tipSettingPop.Child = control;
                _tipSettingPop.PlacementTarget = iconQuestion;
                _tipSettingPop.IsOpen = true;
            }


        }
        /// <summary>
        /// The close icon's left-click handler dismisses the tip for good.
        /// </summary>
        private PrivotecIcon CreateCloseIcon()
        {
            var setIcon = new PrivotecIcon("GeometryGroup.CloseBtn")
            {
                SizePattern = IconSizePattern.XLarge
            };
            setIcon.MouseLeftButtonDown += Close_MouseLeftButtonDown;
            setIcon.Cursor = Cursors.Hand;
            setIcon.Margin = new Thickness(5, 0, 0, 0);
            return setIcon;
        }
        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is written before the popup is dropped, so later loads do not rebuild the
            // tip.
            FuncGuideConfigManager.instance.SetValue("IsShowMouseOrderTips", "Ture");
            if (_tipSettingPop != null)
            {
                _tipSettingPop.IsOpen = false;
                _tipSettingPop = null;
            }
        }
        private void SetLocation()
        {
            // Geometry comes from the account entry with Id "0". A missing entry or an empty point
            // leaves the window centered on screen.
            var bs = AppService.ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (bs != null && !string.IsNullOrWhiteSpace(bs.MouseWindowPoint))
            {
                Point point = Point.Parse(bs.MouseWindowPoint);
                // The saved point is used only when IsPointWithinScreen accepts it for the current
                // Width and Height; otherwise the window is centered.
                if (ScreenHelper.IsPointWithinScreen(point, this.Width, this.Height))
                {
                    this.Left = point.X;
                    this.Top = point.Y;
                }
                else
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // Parses the RenderSize text written on closing: "800,600" gives Width 800 and Height
            // 600.
            if (bs != null && !string.IsNullOrWhiteSpace(bs.MouseWindowSize))
            {
                Size size = Size.Parse(bs.MouseWindowSize);
                this.Height = size.Height;
                this.Width = size.Width;
            }
        }
        private void MouseOrderWindow_Closing(object sender, CancelEventArgs e)
        {
            var tradePersonConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var bs = tradePersonConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
            // Geometry is saved only when the Id "0" entry exists; the handler is detached either
            // way.
            if (bs != null)
            {
                // Invariant culture keeps the numbers in the form that Point.Parse and Size.Parse
                // read back in SetLocation.
                bs.MouseWindowSize = this.RenderSize.ToString(CultureInfo.InvariantCulture);
                bs.MouseWindowPoint = this.Left.ToString(CultureInfo.InvariantCulture) + "," + this.Top.ToString(CultureInfo.InvariantCulture);
                AppService.ConfigAccessor.Set<TradePersonConfig>(tradePersonConfig);
            }
            AppService.TradeDataCenter.OnAssetInfoChanged -= AssestCenter_OnAssetInfoChanged;
        }
        /// <summary>
        /// 资金信息变化
        /// </summary>
        private void AssestCenter_OnAssetInfoChanged(BrokerAccount account, AssetInfo assetInfo)
        {
            // Changes for any other account are ignored. The comparison uses only the trade caller
            // service's main account.
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                return;
            // The update is queued on the window's dispatcher so tbMoney is set on the UI thread;
            // _isShowMoney is read when the queued work runs.
            Dispatcher.InvokeAsync(() =>
            {
                _available = Math.Floor(assetInfo.Available);
                tbMoney.Text = _isShowMoney ? $"(可用资金: {_available})" : "(可用资金: *****)";
            });
        } 
        private void iconClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void iconSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Records a usage event and marks the tip as seen, then opens trade settings on the
            // MouseOrder page.
            CbasCenter.SendCbas(545, (FKeyInput)3, (FMouseInput)4, "旋风下单", "打开旋风下单设置");
            FuncGuideConfigManager.instance.SetValue("IsShowMouseOrderTips", "Ture");
            AppService.GetService<IWindowManageService>().ShowTradeSettingWindow(null, SettingType.MouseOrder);
        }
        private void FlightSystemButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        private void iconNotSee_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the eye icon; its tooltip and geometry swap with the state, and
            // tbMoney switches between the floored funds and asterisks.
            _isShowMoney = !_isShowMoney;
            var privotecIcon = sender as PrivotecIcon;
            if (_isShowMoney)
            {
               
                privotecIcon.ToolTip = "显示资金";
                privotecIcon.IconGeometry = Theme.Geometries["GeometryGroup.Drawline.Tool.Hide"];
                tbMoney.Text = $"(可用资金: {_available})";
            }
            else
            {
              
                privotecIcon.ToolTip = "隐藏资金";
                privotecIcon.IconGeometry = Theme.Geometries["GeometryGroup.Drawline.Tool.Visible"];
                tbMoney.Text = $"(可用资金: *****)";
            }

        }

        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down and throws otherwise, hence this check.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // A double-click returns the window to Normal state instead of dragging.
                if (e.ClickCount == 2)
                {
                    this.WindowState = WindowState.Normal;
                }
                else
                {
                    // Presses that start on a MouseOrderHangCell are left to the cell rather than
                    // starting a drag.
                    if (e.OriginalSource is MouseOrderHangCell)
                    {
                        return;
                    }
                    this.DragMove();
                }
            }
        }

        private void iconQuestion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // An already open WebWindow is restored instead of a second one being created; a new
            // one is 596×700 and owned by this window.
            WebWindow window = AppManager.GetInstance().GetOpenedWin<WebWindow>();
            if (window == null)
            {
                window = new WebWindow("旋风下单使用说明",UrlType.MouseorderManual,596,700);
                window.Owner = this;
                window.Show();
            }
            else
            {
                window.WindowState = WindowState.Normal;
            }
            // Drops the tip for this window instance only; unlike the close icon it writes no
            // config flag.
            if (_tipSettingPop != null)
            {
                _tipSettingPop.IsOpen = false;
                _tipSettingPop = null;
            }
        }
    }
}
