/*
 * Builds the title bar of the stock-option trade window, which shows the account, its balance,
 * available funds and fund usage rate, and holds buttons for settings, refresh, order menus,
 * transfers and window control. Asset data comes in through service events, shortcuts and refresh
 * requests, and all of it goes through UpdateTitleBarAccountInfo. That method caches the computed
 * totals in fields, so the hide/show toggle and the risk-colour logic can reuse them without
 * asking the services again. Which account is shown depends on
 * StockOptionUserManager.Current.ProductClass: the stock account derived from the main account for
 * Stock, and the main account otherwise. Dispose detaches the handlers this widget holds on the
 * shared services.
 */
using Flight.API;
using Flight.Base;
using Flight.Product.Controls;
using Flight.Product.CustomControls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.Cbas;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using StandardWindows = Privotec.UI.StandardWindows;
using Orientation = System.Windows.Controls.Orientation;
using Extension = Flight.Base.Extension;
using Privotec.Util;
using System.Collections.Concurrent;
using System.Windows.Media.Effects;

namespace Flight.Product
{
    /// <summary>
    /// Title bar widget for stock-option trading; it also reacts to theme changes so that the
    /// usage-rate colour is recomputed from the current theme brushes.
    /// </summary>
    public class StockOptionTitleBarWidget : Widget,IDisposable,INewThemeColorChangedInterface
    {
        #region 成员变量
        /// <summary>
        /// Cached display values set by UpdateTitleBarAccountInfo and reused by OnIconSeeMouseDown
        /// when the figures are unmasked; _usageRate stays null until the first non-null asset
        /// arrives.
        /// </summary>
        private double _totalProfit;
        private double _available;
        private string _usageRate;
        private Label lblStockAccount;
        private Label lblBalance;
        private Label lblBalanceSeperator;
        private Label lblAvailable;
        private Label lblAvailableSeperator;
        private Label lblUserRate;
        private Label lblNameInfo;
        private TextBlock txtNameInfo;
        private Label lblIconSee;
        private PrivotecIcon icon_see;
        private PrivotecIcon icon_unsee;
        private ContextMenu _expandMenu;
        private FlightSystemButton _minimizeButton;
        private FlightTransparentButton _embedButton;
        private FlightSystemButtonGroup _gp;
        private FlightTransparentButton _btnLayout;
        private FlightTransparentButton _settingbutton;
        private FlightTransparentButton _refreshbutton;
        private FlightTransparentButton _keyBoardOrderButton;
        private MainTradeAccountSelectControl _multiAccountsControl;
        private FlightTransparentButton _btnAccount;
        /// <summary>
        /// Max widths applied to the account selector by UpdateTitleInfoView: the narrow value when
        /// no layout items are chosen, the wide one otherwise.
        /// </summary>
        private const int _oneColumWidth = 100;
        private const int _otherColumWidth = 300;
        private Privotec.UI.Controls.NonTopmostPopup _tipSettingPop;
        private MenuItem _keyBoradOrderMenuItem;
        private NewMenuItem _mousOrderMenuItem;
        /// <summary>
        /// When set, the mouse-order menu item is created with its "new" marker showing; the marker
        /// is hidden after the item is clicked.
        /// </summary>
        private bool _isFirst;
        private List<TradeLayoutControlType> tradeLayoutControls;
        /// <summary>
        /// Last asset passed to UpdateTitleBarAccountInfo, kept even when null, so that a settings
        /// change can redraw without fetching again.
        /// </summary>
        private AssetInfo assetInfo;
        /// <summary>
        /// Risk-tip flag and threshold, loaded lazily by UpdateUserRateLableColor when null and
        /// reloaded by OnTradeSecuritySettingChanged.
        /// </summary>
        private bool? _tipRiskRate;
        private string _riskvalue;

        #endregion
        /// <summary>
        /// When false, asset updates still refresh the cached values but leave the label text as it
        /// is, so masked text stays masked.
        /// </summary>
        public bool IsAssetCanSee
        {
            set;
            get;
        }
        /// <summary>
        /// Icon associated with the entry assembly's file on disk, read once when the class is
        /// first used.
        /// </summary>
        private static Icon AppIcon { get; } = Icon.ExtractAssociatedIcon(
        Assembly.GetEntryAssembly().Location);
        #region 方法
        /// <summary>
        /// 交易设置修改
        /// </summary>
        private void OnTradeSecuritySettingChanged(IList<string> obj)
        {
            // Only the exact string "true" turns the risk tip on; any other text, including
            // "True", turns it off.
            _tipRiskRate = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.TipRiskRate == "true";
            _riskvalue = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.RiskRateLimit;
            // Redraws with the cached asset so the new threshold changes the colour at once; a
            // null cache returns early inside the update.
            UpdateTitleBarAccountInfo(assetInfo);
        }
        /// <summary>
        /// 交易栏载入完成
        /// </summary>
        private void StockOptionTitleBarWidget_Loaded(object sender, RoutedEventArgs e)
        {
            // The settings tip is tried on every Loaded, but ShowSettingTips returns at once after
            // the tip has been closed.
            ShowSettingTips();
        }
        #region 交易设置气泡提示
        private void ShowSettingTips()
        {
            //判断是否已经阅读气泡，已经存在则不再显示
            if (!string.IsNullOrEmpty(FuncGuideConfigManager.instance.GetValue("IsShowStockOptionTradeSettingTips")))
            {
                return;
            }
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            TextBlock txt = new TextBlock() { Text = "在开始交易前，请先完善股票期权交易设置内容。" };
            txt.SetForegroundKey(BrushKeys.C1);
            txt.FontSize = 12;
            PrivotecIcon icon = CreateCloseIcon();
            sp.Children.Add(txt);
            sp.Children.Add(icon);
            // The popup stays open until it is closed in code and is placed below the settings
            // button, shifted left by 17 pixels.
            _tipSettingPop = new Privotec.UI.Controls.NonTopmostPopup()
            {
                Topmost = true,
                StaysOpen = true,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Slide,
                Placement = PlacementMode.Bottom,
                HorizontalOffset = -17,
            };
            // The helper call uses the containing window, while PlacementTarget below anchors the
            // popup to the settings button itself.
            PopupHelper.SetPopupPlacementTarget(_tipSettingPop, Window.GetWindow(this));
            UIElement content = PopUpTipslHelper.GetTipPopupChildTop(sp, 380, 20);
            _tipSettingPop.Child = content;
            _tipSettingPop.PlacementTarget = _settingbutton;
            // _tipSettingPop stays non-null while the tip is pending; OnBarVisibleChanged and
            // ClosePopTips rely on that to find it.
            _tipSettingPop.IsOpen = true;
        }
        private PrivotecIcon CreateCloseIcon()
         {
            PrivotecIcon icon = new PrivotecIcon("GeometryGroup.CloseBtn")
            {
                SizePattern = IconSizePattern._12,
            };
            // A click on the close glyph runs ClosePopTips, which stores the read flag and drops
            // the popup.
            icon.MouseLeftButtonDown+=Close_MouseLeftButtonDown;
            icon.Cursor = System.Windows.Input.Cursors.Hand;
            icon.Margin = new Thickness(0, 0, 0, 0);
            return icon;
        }
        private void Close_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClosePopTips();
        }
        private void ClosePopTips()
        {
            if (_tipSettingPop != null)
            {
                // Writes a non-empty value so the check in ShowSettingTips skips the tip from now
                // on, whatever text is stored.
                FuncGuideConfigManager.instance.SetValue("IsShowStockOptionTradeSettingTips", "Ture");
                _tipSettingPop.IsOpen = false;
                // Clearing the field makes later calls, such as the one from ShowSetPage, do
                // nothing.
                _tipSettingPop = null;
            }
        }
        #endregion
        /// <summary>
        /// 品种变更事件
        /// </summary>
        private void Instance_StockOptionProductClassChanged(ProductClass productClass)
        {
            // In Stock mode the multi-account selector is swapped for a plain label naming the
            // stock account derived from the main account, and the figures switch to that
            // account's assets.
            if (productClass == ProductClass.Stock)
            {
                _multiAccountsControl.Visibility = Visibility.Collapsed;
                lblStockAccount.Visibility = Visibility.Visible;
                BrokerAccount stockBrokerAccount = AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                lblStockAccount.Content = AppService.GetService<ITradeAccountService>().GetAccountName(stockBrokerAccount);
                UpdateTitleBarAccountInfo(AppService.GetService<ITradeDataCenterService>().GetAssetInfo(stockBrokerAccount));
            }

            else
            {
                _multiAccountsControl.Visibility = Visibility.Visible;
                lblStockAccount.Visibility = Visibility.Collapsed;
                // Option mode shows the selector again and the main account's assets.
                UpdateTitleBarAccountInfo(AppService.GetService<ITradeDataCenterService>().GetAssetInfo(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()));
            }

        }
        /// <summary>
        /// 获取当前选择的账户
        /// </summary>
        private BrokerAccount GetCurrentBrokerAccount()
        {
            // Same rule as elsewhere: Stock mode maps the main account to its stock account, and
            // every other class uses the main account directly.
            if (StockOptionUserManager.Current.ProductClass == ProductClass.Stock)
            {
                return AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount( AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
            }
            return AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
        }

        /// <summary>
        /// 处理外部退出账户事件
        /// </summary>
        private void FutureOrderHelper_StockOptionExitCurrentAccount()
        {
            _multiAccountsControl?.ExitCurrentAccount();
        }
        /// <summary>
        /// 修改主账户事件
        /// </summary>
        private void StockOptionTradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // Ignores changes for any account other than the current main one; the figures are
            // then reloaded for the current account, which in Stock mode is the derived stock
            // account.
            if (brokerAccount != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            AssetInfo assetInfo = AppService.GetService<ITradeDataCenterService>().GetAssetInfo(GetCurrentBrokerAccount());

            UpdateTitleBarAccountInfo(assetInfo);
        }
        private ContextMenu CreateMenu()
        {
            // Built once by OpenTradeWindow and then reused; the menu items are kept in fields so
            // the "new" marker can be changed later.
            ContextMenu expandMenu = new ContextMenu();

            _keyBoradOrderMenuItem = new NewMenuItem();
            _keyBoradOrderMenuItem.Header = "键盘下单";
            expandMenu.Items.Add(_keyBoradOrderMenuItem);
            _keyBoradOrderMenuItem.Click+=_keyBoradOrderMenuItem_Click;
            _mousOrderMenuItem = new NewMenuItem();
            if (_isFirst)
            {
                _mousOrderMenuItem.ShowNewTips = Visibility.Visible;
            }
            _mousOrderMenuItem.Header = "旋风下单";
            expandMenu.Items.Add(_mousOrderMenuItem);
            _mousOrderMenuItem.Click+=_mouseBoradOrderMenuItem_Click;
            return expandMenu;
        }
        private void _mouseBoradOrderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Hides the "new" marker for the rest of this menu's life, because the menu is never
            // rebuilt.
            _mousOrderMenuItem.ShowNewTips = Visibility.Hidden;
            CustomHelper.OpenMouseOrderWindow();
        }
        private void _keyBoradOrderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CustomHelper.OpenKeyBoardOrderWindow(1, true);
        }
        /// <summary>
        /// 处理关闭全部按钮事件
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // In the API product the close request goes to the controller as a message instead of
            // closing the windows here.
            if (ApiController.Instance.ProductType.Equals(ProductType.Api))
            {
                ApiController.Instance.SendAsync(MsgType.ApiReportCloseMessage, "ShowExitWindow");
                return;
            }
            AppManager.GetInstance().StockOptionCloseAll();
        }

        private void TitleBarShortCut(HotkeyEnum cutType)
        {
            // Shortcuts are ignored while the bar is hidden, so a hidden trade window does not
            // react to them.
            if (!IsVisible)
            {
                return;
            }
            switch (cutType)
            {
                case HotkeyEnum.Restart:
                    // The refresh shortcut reloads the main account's assets and then records the
                    // action.
                    RefreshBarDataForShortCuts();
                    CbasControl.SendActionAnywhere(83, "Product.FutureTrade", new CbasKeyInput() { Shift_press = true, Key_value = 67 }, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "刷新", "标题栏");
                    break;
                case HotkeyEnum.EscExtension:
                    // The close shortcut acts like a mouse press followed by a click on the
                    // group's close button, so the button's own handlers run; both events are
                    // skipped when there is no close button.
                    MouseButtonEventArgs previewDownArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = PreviewMouseDownEvent };
                    MouseButtonEventArgs clickArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Button.ClickEvent };
                    _gp.CloseButton?.RaiseEvent(previewDownArgs);
                    _gp.CloseButton?.RaiseEvent(clickArgs);
                    CbasControl.SendActionAnywhere(85, "Product.FutureTrade", new CbasKeyInput() { Key_value = 32 }, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "关闭交易界面", "标题栏");

                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// 账户信息变更事件
        /// </summary>
        private void Instance_OnAssetInfoChanged(BrokerAccount account, AssetInfo asset)
        {
            // Together the two checks let through only the account the bar currently shows, as
            // given by GetCurrentBrokerAccount.
            if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() && account != GetCurrentBrokerAccount())
                return;

            if (account != GetCurrentBrokerAccount())
                return;

            // InvokeAsync queues the label update on this widget's dispatcher thread, so the
            // controls are touched only from that thread.
            Dispatcher.InvokeAsync(() =>
            {
                UpdateTitleBarAccountInfo(asset);
            });
        }
        /// <summary>
        /// 最小化下单面板
        /// </summary>
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            // Outside the API product the button switches between minimized and normal; in the API
            // product it only hides the window.
            if (StockOptionTradeMainWidget != null)
        {
                if (ApiController.Instance.ProductType != ProductType.Api)
                {
                    if (StockOptionTradeMainWidget.WindowState != WindowState.Minimized)
                    {
                        StockOptionTradeMainWidget.WindowState = WindowState.Minimized;
                    }
                    else
                    {
                        StockOptionTradeMainWidget.WindowState = WindowState.Normal;
                    }
                }
                else
                {
                    StockOptionTradeMainWidget.Visibility = Visibility.Hidden;
                }
            }
            // The guide window opens for the main account after either branch, even when no trade
            // window exists.
            BSMarkGuideWindow.ShowWindow(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
        }


        /// <summary>
        /// 自适应宽度改变
        /// </summary>
        private void TradeBarWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 600 pixels the usage-rate label is hidden; UpdateTitleInfoView may make it
            // visible again, and whichever method runs last decides.
            if (this.ActualWidth < 600)
            {
                lblUserRate.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                lblUserRate.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// 加载
        /// </summary>
        private void BarLoaded(object obj, EventArgs e)
        {
            var win = AppManager.GetInstance().StockOptionTradeMainWindow;
            if (win != null)
            {
                // Hooks the trade window's state changes so the bar can change its layout when the
                // window is minimized.
                win.StateChanged += OnWindowStateChanged;
            }

            // Unhooks itself so that later Loaded events do not attach the state handler a second
            // time.
            Loaded -= BarLoaded;
        }

        private void OnWindowStateChanged(object obj, EventArgs e)
        {
            var win = AppManager.GetInstance().StockOptionTradeMainWindow;
            if (win != null)
            {
                if (win.WindowState == WindowState.Minimized)
                {
                    // When minimized, the button group docks on the left, the name label gets a
                    // fixed width of 60 and the minimize button shows the restore icon; the other
                    // branch undoes all three.
                    DockPanel.SetDock(this._gp, Dock.Left);

                    this.lblNameInfo.Width = 60;

                    _gp.MinimizeButton.SetContentIcon(FlightSystemButton.RestoreIconKey);
                }
                else
                {
                    DockPanel.SetDock(this._gp, Dock.Right);
                    // NaN restores automatic width for the name label.
                    this.lblNameInfo.Width = double.NaN;
                    _gp.MinimizeButton.SetContentIcon(FlightSystemButton.MinimizeIconKey);
                }
            }
        }
        private static ImageSource CreateIconImageSource()
        {
            // Converts the Win32 icon handle into a WPF image; an empty Int32Rect takes the whole
            // icon.
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(AppIcon.Handle,
                         new Int32Rect(),
                         BitmapSizeOptions.FromEmptyOptions());
        }
        /// <summary>
        /// 修改顶部栏默认展示的弹出框内容
        /// </summary>
        private void OnChangeTradeLayout(object obj, EventArgs e)
        {
            if (!(obj is Privotec.UI.Controls.MultipleSelectMenuItem item))
            {
                return;
            }
            // The menu item's Tag holds the layout type it stands for.
            TradeLayoutControlType tradeLayoutControlType = (TradeLayoutControlType)item.Tag;

            if (item.IsChecked)
            {
                // The Contains checks keep the list free of duplicates, so checking twice adds one
                // entry and unchecking an absent one does nothing.
                if (!tradeLayoutControls.Contains(tradeLayoutControlType))
                    tradeLayoutControls.Add((TradeLayoutControlType)item.Tag);
            }
            else
            {
                if (tradeLayoutControls.Contains(tradeLayoutControlType))
                    tradeLayoutControls.Remove((TradeLayoutControlType)item.Tag);
            }

            // The choice is stored as the enum values joined with commas; the view is then rebuilt
            // from what UserManager reads back, not from the local list.
            UserManager.Current.TraderLayoutIndexNew = string.Join(",", tradeLayoutControls);
            UpdateTitleInfoView(UserManager.Current.GetControlsType());
        }

        private void UpdateTitleInfoView(List<TradeLayoutControlType> tradeLayoutControlTypes)
        {
            // With no layout items the name, usage-rate and available separator are hidden and the
            // selector is capped at 100; with any item everything is shown and the cap is 300.
            if (tradeLayoutControlTypes.Count == 0)
            {
                lblNameInfo.Visibility = Visibility.Collapsed;
                this.lblAvailable.Visibility = Visibility.Visible;
                this.lblUserRate.Visibility = Visibility.Collapsed;
                this.lblAvailableSeperator.Visibility = Visibility.Collapsed;
                this.lblBalanceSeperator.Visibility = Visibility.Visible;
                _multiAccountsControl.MaxWidth = _oneColumWidth;
            }
            else
            {
                this.lblUserRate.Visibility = Visibility.Visible;
                lblNameInfo.Visibility = Visibility.Visible;
                this.lblAvailable.Visibility = Visibility.Visible;
                this.lblAvailableSeperator.Visibility = Visibility.Visible;
                this.lblBalanceSeperator.Visibility = Visibility.Visible;
                _multiAccountsControl.MaxWidth = _otherColumWidth;
            }
        }
        private void WindowTipClosed(object obj, EventArgs e)
        {
            // The "as" cast takes the sender as the trade window; the content is cleared only when
            // the window has a caption bar.
            TradeWindow win = obj as TradeWindow;
            if (win.CaptionBar != null)
            {
                win.Content = null;
            }

            // Unhooks from Loaded.
            win.Loaded -= WindowTipClosed;
        }
        private void WindowTipLoaded(object obj, EventArgs e)
        {
            TradeWindow win = obj as TradeWindow;
            // Sets the title text in both places and hides maximize and minimize, but only for
            // windows that have a caption bar; it unhooks itself after the first run.
            if (win.CaptionBar != null)
            {
                win.SetTitleContent("国内期货账户转账");
                win.Title = "国内期货账户转账";
                win.MaximizeButton.Visibility = Visibility.Collapsed;
                win.MinimizeButton.Visibility = Visibility.Collapsed;
            }

            win.Loaded -= WindowTipLoaded;
        }
        private void ShowCapitalWindow(object obj, EventArgs e)
        {
            // An open transfer window is brought forward instead of opening a second one; the
            // action is recorded only when a new window is created.
            TranferAccountWindow accountWin = AppManager.GetInstance().GetOpenedWin<TranferAccountWindow>();

            if (accountWin == null)
            {
                CbasControl.SendActionAnywhere(87, "Product.StockOptionTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "股票期权交易", "银期转账");

                // Option mode transfers for the main account and Stock mode for the derived stock
                // account, matching GetCurrentBrokerAccount.
                if (StockOptionUserManager.Current.ProductClass == ProductClass.Options)
                {
                    accountWin = new TranferAccountWindow(AppManager.GetInstance().ParentWindow, AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                }
                else
                {
                    accountWin = new TranferAccountWindow(AppManager.GetInstance().ParentWindow, AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()));
                }
                accountWin.Show();
            }
            else
            {
                accountWin.Activate();
            }
        }
        /// <summary>
        /// 点击下单按钮执行事件
        /// </summary>
        private void OpenTradeWindow(object obj, EventArgs e)
        {
            // Opening the menu clears the button's red dot for good.
            this._keyBoardOrderButton.RedPointVisibility = Visibility.Hidden;
            if (_expandMenu == null)
            {
                _expandMenu = CreateMenu();
            }

            // Placement is set on each open because the menu instance is shared across clicks.
            _expandMenu.PlacementTarget = _keyBoardOrderButton;
            _expandMenu.Placement = PlacementMode.Bottom;
            _expandMenu.IsOpen = true;
        }
        private async void RefreshBarData(object obj, EventArgs e)
        {

            // Button refresh asks for the account shown now, while the shortcut refresh asks for
            // the main account; the action is recorded only after the request finishes.
            await AppService.GetService<ITradeDataCenterService>().RequestAssetInfo(GetCurrentBrokerAccount(), "RefreshBar");
            CbasControl.SendActionAnywhere(6, "Product.FutureTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "刷新", "标题栏");

        }
        private FlightTransparentButton GetAccountButton()
        {

            PrivotecIcon icon = new PrivotecIcon("GeometryGroup.TradeAccount")
            {
                Width = 16,
            };
            FlightTransparentButton acctbutton = new FlightTransparentButton { Content = icon };
            acctbutton.Width = 24;
            acctbutton.ToolTip = "账户";
            acctbutton.Click += OnBtnAccountClick;
            return acctbutton;
        }
        private void OnBtnAccountClick(object sender, RoutedEventArgs e)
        {
            // A new one-item menu is built on every click, and the button's red dot is cleared
            // first.
            ContextMenu expandMenu = new ContextMenu();
            (sender as FlightTransparentButton).RedPointVisibility = Visibility.Collapsed;

            MenuItem capitalItem = new MenuItem()
            {
                Header = "银期转账"

            };
            capitalItem.Click += ShowCapitalWindow;
            expandMenu.Items.Add(capitalItem);
            expandMenu.PlacementTarget = sender as FlightTransparentButton;
            expandMenu.Placement = PlacementMode.Bottom;
            expandMenu.IsOpen = true;

        }
        /// <summary>
        /// 设置下单界面
        /// </summary>

        private void ShowSetPage(object obj, EventArgs e)
        {
            // Opening the settings also dismisses the first-run tip and marks it as read.
            ClosePopTips();
            //同步期权交易设置
            if (string.IsNullOrEmpty(FuncGuideConfigManager.instance.GetValue("IsSyncOptionTradeSetting")) && Privotec.CompositeControl.DialogWindowShow.Show("是否将期权交易设置同步至股票期权交易设置", "同步交易设置参数", "立即同步", "取消", null, null, true, false) == StandardWindows.StandardDialogResult.OK2)
            {
                StockOptionSettingManager.SyncOptionSetting();
            }
            FuncGuideConfigManager.instance.SetValue("IsSyncOptionTradeSetting", "Ture");

            // The settings window is fetched for the main account and opened at its favorites
            // page.
            StockOptionSettingWindow.GetInstance(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()).GotoPage(null, SettingType.Favorite);
            CbasControl.SendActionAnywhere(4, "Product.StockOptionTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "股票期权交易", "交易设置");
        }
        private Privotec.CompositeControl.TradeWindow StockOptionTradeMainWidget
        {
            get
            {
                // Looked up from the app manager on every access, so it can be null before the
                // window exists or after it is gone.
                var win = AppManager.GetInstance().StockOptionTradeMainWindow;
                return win;
            }
        }
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (StockOptionTradeMainWidget == null) return;
                //禁用resizemode,避免遮挡
                ResizeMode reizeModel = StockOptionTradeMainWidget.ResizeMode;
                if (StockOptionTradeMainWidget.ResizeMode != ResizeMode.NoResize)
                {
                    StockOptionTradeMainWidget.ResizeMode = ResizeMode.NoResize;
                }
                StockOptionTradeMainWidget.UpdateLayout();
                // DragMove returns only when the mouse button is released, so the resize mode is
                // restored after the whole drag.
                StockOptionTradeMainWidget.DragMove();

                if (StockOptionTradeMainWidget.ResizeMode != reizeModel)
                {
                    StockOptionTradeMainWidget.ResizeMode = reizeModel;
                }
                StockOptionTradeMainWidget.UpdateLayout();
            }
        }


        private Label CreateSeparator()
        {
            // Thin vertical divider; the brush is bound by resource reference, so it follows theme
            // changes.
            var result = new Label();
            result.Width = 1;
            result.Height = 16;
            result.Margin = new Thickness(7, 0, 7, 2);
            result.SetResourceReference(Control.BackgroundProperty, BrushKeys.DataUnchanged);
            result.Opacity = 0.5;
            return result;
        }
        /// <summary>
        /// 父窗口显示与隐藏
        /// </summary>
        private void OnBarVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // While embedding, visibility changes neither move the tip nor ask for data.
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }
            // The pending settings tip follows the bar's visibility so it does not float over a
            // hidden window.
            if (_tipSettingPop != null)
            {
                if (IsVisible)
                {
                    _tipSettingPop.IsOpen = true;
                }
                else
                {
                    _tipSettingPop.IsOpen = false;
                }
            }
            bool show = (bool)e.NewValue;
            if (show)
            {
                // Each time the bar becomes visible it asks for fresh assets for the main account;
                // the request is not awaited, and the result arrives through OnAssetInfoChanged.
                AppService.GetService<ITradeDataCenterService>().RequestAssetInfo(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), "OnBarVisibleChanged");
            }

        }
        /// <summary>
        /// 销毁资源
        /// </summary>
        public void Dispose()
        {
            // Detaches every service and config subscription this widget holds, so the services
            // stop calling back into a discarded bar.
            this._multiAccountsControl.Dispose();
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged -= StockOptionTradeCallerManager_MainTraderChanged;
            AppService.GetService<IFutureOrderHelperService>().StockOptionExitCurrentAccount -= FutureOrderHelper_StockOptionExitCurrentAccount;
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged -= Instance_OnAssetInfoChanged;
            AppService.GetService<IConsoleEventService>().TradeShortCut -= TitleBarShortCut;
            AppService.ConfigAccessor.UnsubscribeMany(OnTradeSecuritySettingChanged);
            // Sets the tip's open state to match the current visibility.
            if (_tipSettingPop != null)
            {
                if (IsVisible)
                {
                    _tipSettingPop.IsOpen = true;
                }
                else
                {
                    _tipSettingPop.IsOpen = false;
                }
            }
        }
        //具体方法
        private void ShowSetPageForShortCuts()
        {
            ShowSetPage(null, null);
        }
        private async void RefreshBarDataForShortCuts()
        {
            // Shortcut refresh always targets the main account, even in Stock mode.
            await AppService.GetService<ITradeDataCenterService>().RequestAssetInfo(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), "RefreshBarFromShortCuts");
        }

        /// <summary>
        /// 更新账户信息
        /// </summary>
        private void UpdateTitleBarAccountInfo(AssetInfo asset)
        {
            // The asset is cached before the null check, so a later null clears the cache for
            // OnTradeSecuritySettingChanged.
            assetInfo = asset;
            if (asset == null)
            {
                return;
            }
            if (StockOptionUserManager.Current.ProductClass == ProductClass.Stock)
            {
                // Stock mode total = floor(sum of position market values + available). Example:
                // positions 3000.5 and 2000, available 4999.7 give floor(10000.2) = 10000 and
                // available 4999.
                double totalPositionMarketValue = 0;
                List<PositionInfo> list = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(GetCurrentBrokerAccount());
                if (list != null && list.Count > 0)
                {
                    totalPositionMarketValue = list.Sum((o) => o.MarketValue);
                }
                _totalProfit = Math.Floor(totalPositionMarketValue + asset.Available);
                _available = Math.Floor(asset.Available);

                // The usage rate is one minus Extension.Divide of the unfloored available and the
                // floored total; with a plain quotient, 4999.7 / 10000 ≈ 0.49997 gives about
                // 50.00% under the "P" format.
                var value = 1 - Extension.Divide(asset.Available, _totalProfit, 0);
                _usageRate = value.ToString("P");
                if (IsAssetCanSee)
                {
                    this.lblBalance.Content = string.Format("总资产: {0}", _totalProfit);
                    this.lblAvailable.Content = string.Format("可用资金: {0}", _available);
                    this.lblUserRate.Content = string.Format("资金使用率: {0}", _usageRate);
                }
            }
            else
            {
                // Option mode bases the rate on available against CurrentBalance, while the first
                // label shows floored MarketValue.
                var value = 1 - Extension.Divide(asset.Available, asset.CurrentBalance, 0);
                _totalProfit = Math.Floor(asset.MarketValue);
                _available = Math.Floor(asset.Available);
                _usageRate = value.ToString("P");
                if (IsAssetCanSee)
                {
                    this.lblBalance.Content = string.Format("{0}: {1}", "市值权益", _totalProfit);
                    this.lblAvailable.Content = string.Format("可用资金: {0}", _available);
                    this.lblUserRate.Content = string.Format("资金使用率: {0}", _usageRate);
                }
            }
            // The colour is updated even while masked, so the hidden rate can still show the risk
            // colour.
            UpdateUserRateLableColor();
        }

        #endregion
        public void HandleThemeColorChanged()
        {
            // Foreground is assigned a brush taken from Theme.Brushes, not a resource reference,
            // so it must be set again after a theme change.
            UpdateUserRateLableColor();
        }
        /// <summary>
        /// 隐藏账户资金
        /// </summary>
        private void OnIconSeeMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a click on the Label toggles the view; other senders are ignored.
            if (!(sender is Label))
            {
                return;
            }
            IsAssetCanSee = !IsAssetCanSee;
            lblIconSee.Content = IsAssetCanSee ? icon_see : icon_unsee;
            // Unmasking rewrites the labels from the cached values and does not fetch; before the
            // first update they show 0 and an empty rate.
            if (IsAssetCanSee)
            {
                if (StockOptionUserManager.Current.ProductClass == ProductClass.Stock)
                {
                    lblBalance.Content = string.Format("总资产: {0}", _totalProfit);
                }
                else
                {
                    lblBalance.Content = string.Format("{0}: {1}", "市值权益", _totalProfit);
                }
                lblAvailable.Content = string.Format("可用资金: {0}", _available);
                lblUserRate.Content = string.Format("资金使用率: {0}", _usageRate);
            }
            else
            {
                if (StockOptionUserManager.Current.ProductClass == ProductClass.Stock)
                {
                    lblBalance.Content = string.Format("总资产: {0}", "*****");
                }
                else
                {
                    // In option mode the masked balance label reads "权益", while the unmasked one
                    // reads "市值权益".
                    lblBalance.Content = string.Format("权益: {0}", "*****");
                }
                lblAvailable.Content = string.Format("可用资金: {0}", "*****");
                lblUserRate.Content = string.Format("资金使用率: {0}", "****");
            }
            UpdateUserRateLableColor();
        }
        /// <summary>
        /// 设置资金使用率颜色
        /// </summary>
        private void UpdateUserRateLableColor()
        {
            // Nothing to colour until a rate has been computed.
            if (_usageRate == null)
            {
                return;
            }
            if (null == _tipRiskRate)
            {
                _tipRiskRate = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.TipRiskRate == "true";
            }
            if (null == _riskvalue)
            {
                _riskvalue = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.RiskRateLimit;
            }
            if ((bool)_tipRiskRate)
            {
                // The "P" string is turned back into a number by removing "%"; for example
                // "85.00%" gives 85.00, which with a RiskRateLimit of "80" turns the label red,
                // and 79.99 keeps it C2.
                bool usageRateIsDouble = double.TryParse(_usageRate.Replace("%", ""), out double usageRate);
                bool riskvalueIsDouble = double.TryParse(_riskvalue, out double riskvalue);
                // If either value does not parse, the label falls back to the normal C2 brush.
                if (usageRateIsDouble && riskvalueIsDouble && usageRate >= riskvalue)
                {
                    lblUserRate.Foreground = Theme.Brushes[BrushKeys.Red6];
                }
                else
                {
                    lblUserRate.Foreground = Theme.Brushes[BrushKeys.C2];
                }
            }
            else
            {
                lblUserRate.Foreground = Theme.Brushes[BrushKeys.C2];
            }
        }
        
    }
}
