/*
 * Builds the title bar of the trading window. It shows the main broker account's equity, available
 * funds and fund usage rate, and hosts the embed, layout, settings, refresh, order-menu, account,
 * minimize and close controls. Asset, main-trader and position notifications are marshalled onto
 * the Dispatcher and end in UpdateTitleBarAccountInfo. That method caches the figures that the
 * show/hide toggle and the risk colouring reuse. Embedding takes two steps: SetEmbed switches the
 * layout, sets IsEmbeding and sends the embed message, and Provider_OnReceivePrivotecMsg applies
 * the reply and clears the flag. Layout menu changes are stored as a comma-joined list in
 * TraderLayoutIndexNew, and Dispose detaches the widget's handlers from the service events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Flight.TradeCenter;
using Jalsavan.Sdk;
namespace Flight.Product
{    
    /// <summary>
    /// Implements IDisposable so Dispose can detach the service event handlers. Implements the
    /// theme interface so HandleThemeColorChanged can recolour the usage-rate label when the theme
    /// changes.
    /// </summary>
    public class TitleBarWidget : Flight.Product.Controls.Widget, IDisposable, Privotec.UI.INewThemeColorChangedInterface
    {
        /// <summary>
        /// The icon is extracted from the entry assembly's file only once, when the static property
        /// is first initialised, and every call to CreateIconImageSource reuses its handle.
        /// </summary>
        private static System.Drawing.Icon AppIcon { get; } = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Cached floored equity figure, written by UpdateTitleBarAccountInfo and shown again by
        /// OnIconSeeMouseDown when the figures are unmasked.
        /// </summary>
        private double _totalProfit = default;
        private double _available = default;
        /// <summary>
        /// Holds the usage rate as a "P" formatted string. It stays null until the first asset
        /// update, and while it is null UpdateUserRateLableColor does nothing.
        /// </summary>
        private string _usageRate = default;
        /// <summary>
        /// When false, UpdateTitleBarAccountInfo still refreshes the cached figures but leaves the
        /// labels alone, so the masked text stays on screen. It starts false and is flipped only by
        /// OnIconSeeMouseDown.
        /// </summary>
        public bool IsAssetCanSee { get; set; }

        private Label lblBalance;
        private Label lblBalanceSeperator;
        private Label lblAvailable;
        private Label lblAvailableSeperator;
        private Label lblUserRate;
        private Label lblNameInfo;
        private TextBlock txtNameInfo;
        private Label lblIconSee;
        private Privotec.UI.Controls.PrivotecIcon icon_see;
        private Privotec.UI.Controls.PrivotecIcon icon_unsee;

        /// <summary>
        /// Built lazily by OpenTradeWindow on first use and reused afterwards, so the order menu
        /// items exist only after the first click.
        /// </summary>
        private ContextMenu _expandMenu;

        private Privotec.CompositeControl.FlightSystemButton _minimizeButton;
        private Privotec.UI.Controls.FlightTransparentButton _embedButton;
        private Privotec.CompositeControl.FlightSystemButtonGroup _gp;
        private Privotec.UI.Controls.FlightTransparentButton _btnLayout;
        private Privotec.UI.Controls.FlightTransparentButton _settingbutton;
        private Privotec.UI.Controls.FlightTransparentButton _refreshbutton;
        private Privotec.UI.Controls.FlightTransparentButton _keyBoardOrderButton;//键鼠下单按钮

        private MainTradeAccountSelectControl _multiAccountsControl;
        private Privotec.UI.Controls.FlightTransparentButton _btnAccount;
        /// <summary>
        /// Set by InitAccountAnalyzeSwitch and read each time the account menu is opened, to decide
        /// whether the account analysis entry is added.
        /// </summary>
        private bool _hasAccountAnalyze;

        /// <summary>
        /// Created once by ShowAutoStopTip and added to the parent Grid. While it is null,
        /// CloseAutoStopTip returns at once.
        /// </summary>
        private System.Windows.Controls.Grid _gridAutoStopTip;

        private const int _oneColumWidth = 100;
        private const int _otherColumWidth = 300;

        private MenuItem _keyBoradOrderMenuItem;
        private Privotec.UI.Controls.NewMenuItem _mousOrderMenuItem;

        /// <summary>
        /// The layout panels chosen through the layout menu, in the order they were checked. It is
        /// joined with commas into TraderLayoutIndexNew, and SetEmbed restores it when embedding is
        /// turned off; for example [PositionBoard, QuoteBoard] becomes "PositionBoard,QuoteBoard".
        /// </summary>
        private List<Flight.Base.TradeLayoutControlType> tradeLayoutControls;
        /// <summary>
        /// Holds the three multi-select layout items built by Init_menu. It is opened by the layout
        /// button and the layout hotkey, and closed after every check change and when the window is
        /// minimized.
        /// </summary>
        private ContextMenu layout_menu;

        /// <summary>
        /// Both overloads ignore their argument and redraw from the main account's current asset
        /// info, so either event signature can be wired to the same refresh.
        /// </summary>
        private void OnLotsTypeChanged(int obj)
        {
            var brokerAccount = AppService.TradeDataCenter.GetAssetInfo(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());

            this.UpdateTitleBarAccountInfo(brokerAccount);
        }
        private void OnLotsTypeChanged(bool obj)
        {
            var brokerAccount = AppService.TradeDataCenter.GetAssetInfo(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());

            this.UpdateTitleBarAccountInfo(brokerAccount);
        }

        /// <summary>
        /// Queues the asset recalculation onto this widget's Dispatcher without waiting, so the
        /// handler returns before UpdateAssetInfo runs.
        /// </summary>
        private void PositionCenter_PositionUpdatedNotify(Flight.Base.BrokerAccount account, List<Flight.Base.PositionInfo> positionInfos)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                AppService.TradeDataCenter.UpdateAssetInfo(account, positionInfos);
            });
        }

        /// <summary>
        /// The null-conditional call makes this a no-op if the account selector has not been
        /// created.
        /// </summary>
        private void FutureOrderHelper_ExitCurrentAccount()
        {
            this._multiAccountsControl?.ExitCurrentAccount();
        }

        /// <summary>
        /// Ignores the account passed in and reads the main account again inside the queued lambda,
        /// so the labels reflect whichever account is main when the lambda runs. The account
        /// analysis check is started but not awaited, so an account menu opened before it finishes
        /// sees the previous _hasAccountAnalyze value.
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(Flight.Base.BrokerAccount brokerAccount)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var asset = AppService.GetService<Privotec.Interface.ITradeDataCenterService>().GetAssetInfo(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());
                this.UpdateTitleBarAccountInfo(asset);

                this.InitAccountAnalyzeSwitch();
            });
        }

        #region 快捷键

        /// <summary>
        /// Keeps both items in fields so UpdateExpendMenuGestureText can fill their shortcut text
        /// later. It is called before returning so a newly built menu already shows the current
        /// shortcuts.
        /// </summary>
        private ContextMenu CreateMenu()
        {
            var contextMenu = new ContextMenu();
            this._keyBoradOrderMenuItem = new Privotec.UI.Controls.NewMenuItem()
            {
                Header = "键盘下单"
            };
            contextMenu.Items.Add(this._keyBoradOrderMenuItem);
            this._keyBoradOrderMenuItem.Click += this._keyBoradOrderMenuItem_Click;

            this._mousOrderMenuItem = new Privotec.UI.Controls.NewMenuItem()
            {
                Header = "旋风下单"
            };
            contextMenu.Items.Add(this._mousOrderMenuItem);
            this._mousOrderMenuItem.Click += this._mouseBoradOrderMenuItem_Click;

            this.UpdateExpendMenuGestureText();
            return contextMenu;
        }

        private void _mouseBoradOrderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Hidden, rather than Collapsed, removes the new-feature badge while keeping its
            // layout space. The badge stays hidden for the lifetime of the menu, because the menu
            // is built only once.
            this._mousOrderMenuItem.ShowNewTips = Visibility.Hidden;
            Flight.Product.CustomControls.CustomHelper.OpenMouseOrderWindow();
        }

        private void _keyBoradOrderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Flight.Product.CustomControls.CustomHelper.OpenKeyBoardOrderWindow();
        }

        /// <summary>
        /// Any change to one of the listed hotkeys rebuilds every tooltip and gesture text. Other
        /// hotkey kinds, such as CloseTradeMainWindow, are ignored.
        /// </summary>
        private void UpdateHotKeytoText(Flight.Base.HotkeyEnum hotkeyEnum)
        {
            switch (hotkeyEnum)
            {
                case Flight.Base.HotkeyEnum.TradeEmbedded:
                case Flight.Base.HotkeyEnum.MaiginMonitoring:
                case Flight.Base.HotkeyEnum.TradeLayout:
                case Flight.Base.HotkeyEnum.TradeRefresh:
                case Flight.Base.HotkeyEnum.KeyBoardOrder:
                case Flight.Base.HotkeyEnum.MouseOrder:
                case Flight.Base.HotkeyEnum.TradeSetting:
                    UpdateExpendMenuGestureText(); break;
            }
        }

        /// <summary>
        /// For each hotkey, only enabled entries are considered and SingleOrDefault picks the one
        /// for that kind. A missing or disabled binding yields null, which interpolates as nothing,
        /// and the value "无" is also cleared. For example, TradeSetting bound to F8 gives the
        /// tooltip "设置F8", and a disabled binding gives "设置". SingleOrDefault throws if two enabled
        /// entries share one kind.
        /// </summary>
        private void UpdateExpendMenuGestureText()
        {
            var embededShortCut = Privotec.Sdk.HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)?.
                SingleOrDefault(a => a.GlobalHotkeyEnum == Flight.Base.HotkeyEnum.TradeEmbedded)?.GlobalHotKeyValue;
            if (embededShortCut == "无") embededShortCut = string.Empty;
            _embedButton.ToolTip = $"嵌入行情端显示{embededShortCut}";

            var settingShortCut = Privotec.Sdk.HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)?.
                SingleOrDefault(a => a.GlobalHotkeyEnum == Flight.Base.HotkeyEnum.TradeSetting)?.GlobalHotKeyValue;
            if (settingShortCut == "无") settingShortCut = string.Empty;
            _settingbutton.ToolTip = $"设置{settingShortCut}";

            var layoutShortCut = Privotec.Sdk.HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)?.
                SingleOrDefault(a => a.GlobalHotkeyEnum == Flight.Base.HotkeyEnum.TradeLayout)?.GlobalHotKeyValue;
            if (layoutShortCut == "无") layoutShortCut = string.Empty;
            _btnLayout.ToolTip = $"布局{layoutShortCut}";

            var refreshShortCut = Privotec.Sdk.HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)?.
                SingleOrDefault(a => a.GlobalHotkeyEnum == Flight.Base.HotkeyEnum.TradeRefresh)?.GlobalHotKeyValue;
            if (refreshShortCut == "无") refreshShortCut = string.Empty;
            _refreshbutton.ToolTip = $"刷新{refreshShortCut}";

            var orderShortCut = Privotec.Sdk.HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)?.
                SingleOrDefault(a => a.GlobalHotkeyEnum == Flight.Base.HotkeyEnum.KeyBoardOrder)?.GlobalHotKeyValue;
            if (orderShortCut == "无") orderShortCut = string.Empty;
            // The menu items are null-checked because they exist only after CreateMenu has run.
            // The buttons are used without a check, so this method must run after they are built.
            if (_keyBoradOrderMenuItem != null) _keyBoradOrderMenuItem.InputGestureText = orderShortCut;

            var mouseOrderShortCut = Privotec.Sdk.HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)?.
                SingleOrDefault(a => a.GlobalHotkeyEnum == Flight.Base.HotkeyEnum.MouseOrder)?.GlobalHotKeyValue;
            if (mouseOrderShortCut == "无") mouseOrderShortCut = string.Empty;
            if (_mousOrderMenuItem != null) _mousOrderMenuItem.InputGestureText = mouseOrderShortCut;
        }

        /// <summary>
        /// In the embedded product type, closing is handed to the host as a ShowExitWindow command.
        /// Otherwise AppManager closes all windows directly.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (Flight.API.ApiController.Instance.ProductType.Equals(Flight.API.ProductType.Embeded))
            {
                Flight.API.ApiController.Instance.SendAsync(Flight.Base.MsgType.PrivotecCmd, "ShowExitWindow");
            }
            else
            {
                AppManager.GetInstance().CloseAll();
            }        
           
        }

        /// <summary>
        /// Handles global hotkeys. Each branch performs the action and then reports a fixed action
        /// code and label pair through SendActionAnywhere. The embed hotkey is ignored while an
        /// embed exchange is pending, and the layout and close hotkeys are ignored while embedded.
        /// </summary>
        private void TitleBarShortCut(Flight.Base.HotkeyEnum cutType)
        {
            //隐藏时不响应
            if (!this.IsVisible)
                return;

            switch (cutType)
            {
                case Flight.Base.HotkeyEnum.TradeEmbedded:
                    //嵌入快捷键
                    if (AppManager.GetInstance().IsEmbeding) return;
                    // EmbedButton_Click is async void, so the report on the next line is sent
                    // before any delayed restore of a minimized main window has finished.
                    this.EmbedButton_Click();
                    Privotec.Cbas.CbasControl.SendActionAnywhere(81, "Product.FutureTrade", new Privotec.Cbas.CbasKeyInput() { Shift_press = true, Key_value = (int)System.Windows.Forms.Keys.A }, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.None, null, new string[] { "嵌入", "标题栏" });
                    break;
                case Flight.Base.HotkeyEnum.TradeLayout:
                    //布局快捷键
                    if (AppManager.GetInstance().Embed) return;
                    this.LayoutForShortCuts();
                    Privotec.Cbas.CbasControl.SendActionAnywhere(82, "Product.FutureTrade", new Privotec.Cbas.CbasKeyInput() { Shift_press = true, Key_value = (int)System.Windows.Forms.Keys.B }, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.None, null, new string[] { "布局", "标题栏" });
                    break;
                case Flight.Base.HotkeyEnum.TradeRefresh:
                    //刷新
                    this.RefreshBarDataForShortCuts();
                    Privotec.Cbas.CbasControl.SendActionAnywhere(83, "Product.FutureTrade", new Privotec.Cbas.CbasKeyInput() { Shift_press = true, Key_value = (int)System.Windows.Forms.Keys.C }, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.None, null, new string[] { "刷新", "标题栏" });
                    break;
                case Flight.Base.HotkeyEnum.TradeSetting:
                    //设置界面快捷键
                    this.ShowSetPageForShortCuts();
                    Privotec.Cbas.CbasControl.SendActionAnywhere(84, "Product.FutureTrade", new Privotec.Cbas.CbasKeyInput() { Shift_press = true, Key_value = (int)System.Windows.Forms.Keys.D }, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.None, null, new string[] { "设置", "标题栏" });
                    break;
                case Flight.Base.HotkeyEnum.CloseTradeMainWindow:
                    //关闭快捷键
                    if (AppManager.GetInstance().Embed) return;
                    // The close hotkey imitates a real click by raising PreviewMouseDown and then
                    // Click on the group's close button, so that button's own handlers run. The
                    // null-conditional calls make this a no-op when the group has no close button.
                    MouseButtonEventArgs mouseButtonEventArgsPress = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = UIElement.PreviewMouseDownEvent };
                    MouseButtonEventArgs mouseButtonEventArgsClick = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = ButtonBase.ClickEvent };
                    this._gp.CloseButton?.RaiseEvent(mouseButtonEventArgsPress);
                    this._gp.CloseButton?.RaiseEvent(mouseButtonEventArgsClick);

                    Privotec.Cbas.CbasControl.SendActionAnywhere(85, "Product.FutureTrade", new Privotec.Cbas.CbasKeyInput() { Key_value = (int)System.Windows.Forms.Keys.Space }, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.None, null, new string[] { "关闭交易界面", "标题栏" });
                    break;
                case Flight.Base.HotkeyEnum.MaiginMonitoring:
                    // Null arguments are fine here because ShowCapitalWindow does not read its
                    // parameters.
                    this.ShowCapitalWindow(null, null);
                    break;
            }
        }

        private void Instance_OnAssetInfoChanged(Flight.Base.BrokerAccount account, Flight.Base.AssetInfo asset)
        {
            // Notifications for any account other than the current main account are dropped, so
            // the title bar only ever shows the main account.
            if (account != AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }

            this.Dispatcher.InvokeAsync(() =>
            {
                this.UpdateTitleBarAccountInfo(asset);
            });
        }

        /// <summary>
        /// 嵌入
        /// </summary>
        private async void EmbedButton_Click()
        {
            // If the main window is minimized, the trade window is hidden first, and the main
            // window is restored after a 500 ms pause, before the embed state is toggled.
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                if (this.tradeMainWindow != null)
                {
                    this.tradeMainWindow.Visibility = Visibility.Hidden;
                }
                await Task.Delay(500);
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }

            // The flag must be flipped before SetEmbed runs, because SetEmbed reads it to decide
            // which direction to switch.
            AppManager.GetInstance().Embed = !AppManager.GetInstance().Embed;
            this.SetEmbed();
        }

        private void OnEmbedButtonClick(object sender, RoutedEventArgs e)
        {
            this.EmbedButton_Click();
        }

        /// <summary>
        /// If the account with Id "0" exists, SmartTradeNew is set to true and the config is saved.
        /// The layout menu then opens whether or not that account was found.
        /// </summary>
        private void OnLayoutButtonClick(object sender, RoutedEventArgs e)
        {
            var tradePersonConfig = AppService.ConfigAccessor.Get<Flight.Base.TradePersonConfig>();

            var account = tradePersonConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (account != null)
            {
                account.SmartTradeNew = true;
                AppService.ConfigAccessor.Set(tradePersonConfig);
            }

            Flight.Sdk.CbasCenter.SendCbas(3, Sdk.FKeyInput.CAPSLOCK, Sdk.FMouseInput.LeftButtonDown, new string[] { "布局", "标题栏" });
            this.layout_menu.IsOpen = true;
        }

        /// <summary>
        /// Acts only in the embedded product type. Entering embed mode takes the user's saved panel
        /// list and makes sure PositionBoard is in it, so [QuoteBoard] becomes
        /// "QuoteBoard,PositionBoard". Leaving embed mode writes back tradeLayoutControls. Any
        /// exception is logged and swallowed.
        /// </summary>
        public void SetEmbed()
        {
            try
            {
                if (Flight.API.ApiController.Instance.ProductType != Flight.API.ProductType.Embeded)
                {
                    return;
                }
                var isEmbed = AppManager.GetInstance().Embed;
                if (isEmbed)
                {
                    var tradeLayoutControlTypes = Flight.Sdk.UserManager.Current.GetControlsType();
                    if (!tradeLayoutControlTypes.Contains(Flight.Base.TradeLayoutControlType.PositionBoard))
                        tradeLayoutControlTypes.Add(Flight.Base.TradeLayoutControlType.PositionBoard);
                    Flight.Sdk.UserManager.Current.TraderLayoutIndexNew = string.Join(",", tradeLayoutControlTypes);
                    this.UpdateTitleInfoView(tradeLayoutControlTypes);
                }
                else
                {
                    Flight.Sdk.UserManager.Current.TraderLayoutIndexNew = string.Join(",", this.tradeLayoutControls);
                    this.UpdateTitleInfoView(this.tradeLayoutControls);
                }

                // IsEmbeding stays true until the quote client answers in
                // Provider_OnReceivePrivotecMsg. Meanwhile the embed hotkey is ignored and
                // visibility changes skip the asset request.
                AppManager.GetInstance().IsEmbeding = true;
                // When entering embed mode, the main widget is taken out of the trade window
                // before the message is sent. When leaving, it is put back by
                // Provider_OnReceivePrivotecMsg once the reply arrives.
                if (isEmbed)
                {
                    (AppManager.GetInstance().TradeMainWindow as TradeMainWindow).RemoveTradeMainWidget();
                }
                AppManager.GetInstance().SendEmbedMessage(isEmbed);

            }
            catch (Exception ex)
            {
                Privotec.Util.APMLogger.AddTradeExceptionAndLocal(ex, "TitleBarWidget.SetEmbed", "");
            }
        }

        /// <summary>
        /// Outside the embedded product type, this toggles the trade window between Minimized and
        /// Normal, and closes the layout popup when minimizing. In the embedded type, it only hides
        /// the window. The mark guide window is shown for the main account in every case, even when
        /// there is no trade window.
        /// </summary>
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.tradeMainWindow != null)
            {
                if (Flight.API.ApiController.Instance.ProductType != Flight.API.ProductType.Embeded)
                {
                    if (this.tradeMainWindow.WindowState != WindowState.Minimized)
                    {
                        this.tradeMainWindow.WindowState = WindowState.Minimized;
                        if (this.layout_menu.IsOpen)
                        {
                            this.layout_menu.IsOpen = false;
                        }
                    }
                    else
                    {
                        this.tradeMainWindow.WindowState = WindowState.Normal;
                    }
                }
                else
                {
                    this.tradeMainWindow.Visibility = Visibility.Hidden;
                }
            }


            BSMarkGuideWindow.ShowWindow(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());
        }

        private void TradeBarWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 600 px of width the usage-rate label is collapsed. UpdateTitleInfoView also
            // sets this label's visibility, so whichever of the two runs last decides it.
            if (this.ActualWidth < 600)
            {
                this.lblUserRate.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.lblUserRate.Visibility = Visibility.Visible;
            }

            // The settings button may have moved with the resize, so the auto-stop tip is shown
            // and positioned again.
            ShowAutoStopTip();
        }

        /// <summary>
        /// Runs only once, because it removes itself from Loaded. It hooks the trade window's
        /// StateChanged event when that window already exists.
        /// </summary>
        private void BarLoaded(object obj, EventArgs e)
        {
            var tradeMainWindow = AppManager.GetInstance().TradeMainWindow;
            if (tradeMainWindow != null)
            {
                tradeMainWindow.StateChanged += this.OnWindowStateChanged;
            }

            this.Loaded -= this.BarLoaded;
            if (Flight.API.ApiController.Instance.ProductType == Flight.API.ProductType.Embeded)
            {
                this._embedButton.Visibility = Visibility.Visible;

                // If the widget loads already embedded, a StartViewWindow start runs the full
                // SetEmbed, which sends the embed message. Other start types only adjust the title
                // view, with PositionBoard added.
                if (AppManager.GetInstance().Embed)
                {
                    if (Sdk.UserManager.Current.CurrentStartType == Base.StartType.StartViewWindow)
                    {
                        this.SetEmbed();
                    }
                    else
                    {
                        var tradeLayoutControlTypes = Flight.Sdk.UserManager.Current.GetControlsType();
                        //默认显示持仓
                        if (!tradeLayoutControlTypes.Contains(Flight.Base.TradeLayoutControlType.PositionBoard))
                            tradeLayoutControlTypes.Add(Flight.Base.TradeLayoutControlType.PositionBoard);
                        this.UpdateTitleInfoView(tradeLayoutControlTypes);
                    }
                }
            }

            ShowAutoStopTip();
        }

        /// <summary>
        /// 收到Rpc消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="msg"></param>
        public void Provider_OnReceivePrivotecMsg(Flight.Base.MsgType msgType, string msg)
        {
            // Only PrivotecQuery messages are handled, and the handling is queued onto the UI
            // thread, so other message types are ignored.
            if (msgType == Flight.Base.MsgType.PrivotecQuery)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var embededShortCut = Privotec.Sdk.HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)?.
                SingleOrDefault(a => a.GlobalHotkeyEnum == Flight.Base.HotkeyEnum.TradeEmbedded)?.GlobalHotKeyValue;

                    // Only the exact text "True" counts as embedded. Any other reply, including
                    // "False", takes the restore branch.
                    if (msg.Equals("True"))
                    {//是否嵌入

                        AppManager.GetInstance().ParentWindow = Application.Current.MainWindow;
                        if (!AppManager.GetInstance().Embed)
                        {
                            AppManager.GetInstance().Embed = true;
                        }
                        // If a TextBox inside the main widget still reports focus, Focus is called
                        // on it again after the parent window changes.
                        var textBox = Flight.Sdk.FlightHelpers.Find_logic_children<TextBox>(AppManager.GetInstance().TradeMainWidget)?.Where(r => r.IsFocused);
                        if (textBox != null && textBox.Any())
                        {
                            textBox.First().Focus();
                        }
                        // While embedded, the system buttons, minimize and layout controls are
                        // collapsed. The else branch brings them back.
                        this._gp.Visibility = Visibility.Collapsed;
                        this._minimizeButton.Visibility = Visibility.Collapsed;
                        this._btnLayout.Visibility = Visibility.Collapsed;

                        _embedButton.ToolTip = $"还原显示{embededShortCut}";
                    }
                    else
                    {
                        if (AppManager.GetInstance().Embed)
                        {
                            AppManager.GetInstance().Embed = false;
                        }
                        if (AppManager.GetInstance().TradeMainWindow != null)
                        {
                            ((TradeMainWindow)AppManager.GetInstance().TradeMainWindow).AddTradeMainWidget();
                            AppManager.GetInstance().TradeMainWindow.UpdateLayout();

                            AppManager.GetInstance().ParentWindow = AppManager.GetInstance().TradeMainWindow;
                            // Raising the height by 1 and lowering it again leaves the final
                            // height unchanged but puts the restored window through a resize pass.
                            AppManager.GetInstance().TradeMainWindow.Height += 1;
                            AppManager.GetInstance().TradeMainWindow.Height -= 1;
                        }
                        this._gp.Visibility = Visibility.Visible;
                        this._minimizeButton.Visibility = Visibility.Visible;
                        this._btnLayout.Visibility = Visibility.Visible;

                        _embedButton.ToolTip = $"嵌入行情端显示{embededShortCut}";
                    }
                    // Clearing IsEmbeding last re-enables the embed hotkey and the asset request
                    // on visibility change, only after the whole reply has been applied.
                    AppManager.GetInstance().ParentWindow?.Activate();
                    AppManager.GetInstance().IsEmbeding = false;
                }));
            }
        }

        /// <summary>
        /// When the trade window is minimized, the button group docks left, the name label is fixed
        /// at 60 px and the minimize button shows the restore icon. Otherwise the group docks right
        /// and the label width goes back to automatic (NaN).
        /// </summary>
        private void OnWindowStateChanged(object obj, EventArgs e)
        {
            var tm = AppManager.GetInstance().TradeMainWindow;
            if (tm != null)
            {
                if (tm.WindowState == WindowState.Minimized)
                {
                    DockPanel.SetDock(this._gp, Dock.Left);
                    this.lblNameInfo.Width = 60;
                    this._gp.MinimizeButton.SetContentIcon(Privotec.CompositeControl.FlightSystemButton.RestoreIconKey);
                }
                else
                {
                    DockPanel.SetDock(this._gp, Dock.Right);
                    this.lblNameInfo.Width = double.NaN;
                    this._gp.MinimizeButton.SetContentIcon(Privotec.CompositeControl.FlightSystemButton.MinimizeIconKey);
                }
            }
        }

        private static ImageSource CreateIconImageSource()
        {
            // Int32Rect.Empty converts the whole icon, not a cropped region.
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                TitleBarWidget.AppIcon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// 改变交易界面视图操作
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void OnChangeTradeLayout(object obj, EventArgs e)
        {
            // Any sender that is not a multi-select item is ignored. The item's Tag carries the
            // panel type set by MakeUserMenuItem.
            var menuItem = obj as Privotec.UI.Controls.MultipleSelectMenuItem;

            if (menuItem == null) { return; }

            var type = (Flight.Base.TradeLayoutControlType)menuItem.Tag;

            // Checking adds the type only if it is absent, and unchecking removes it only if it is
            // present, so the list never holds duplicates and keeps the order in which types were
            // checked.
            if (menuItem.IsChecked)
            {
                if (!this.tradeLayoutControls.Contains(type))
                {
                    this.tradeLayoutControls.Add((Flight.Base.TradeLayoutControlType)menuItem.Tag);
                }
            }
            else
            {
                if (this.tradeLayoutControls.Contains(type))
                {
                    this.tradeLayoutControls.Remove((Flight.Base.TradeLayoutControlType)menuItem.Tag);
                }
            }

            // For example, with [PositionBoard] already present, checking QuoteBoard stores
            // "PositionBoard,QuoteBoard". The view is then redrawn from GetControlsType, the
            // stored value read back, rather than from the local list.
            Flight.Sdk.UserManager.Current.TraderLayoutIndexNew = string.Join(",", this.tradeLayoutControls);

            this.UpdateTitleInfoView(Flight.Sdk.UserManager.Current.GetControlsType());
            // The menu is closed after each change, even though its items have StaysOpenOnClick
            // set.
            this.layout_menu.IsOpen = false;
        }
        /// <summary>
        /// With no panels selected, the bar goes compact: the name info, usage rate and available
        /// separator are hidden and the account selector is capped at 100 px. With any panel
        /// selected, everything is shown and the cap is 300 px.
        /// </summary>
        private void UpdateTitleInfoView(List<Flight.Base.TradeLayoutControlType> tradeLayoutControlTypes)
        {
            if (tradeLayoutControlTypes.Count == 0)
            {
                this.lblNameInfo.Visibility = Visibility.Collapsed;

                this.lblAvailable.Visibility = Visibility.Visible;
                this.lblUserRate.Visibility = Visibility.Collapsed;
                this.lblAvailableSeperator.Visibility = Visibility.Collapsed;
                this.lblBalanceSeperator.Visibility = Visibility.Visible;

                this._multiAccountsControl.MaxWidth = 100;
               
            }
            else
            {
                this.lblUserRate.Visibility = Visibility.Visible;
                this.lblNameInfo.Visibility = Visibility.Visible;

                this.lblAvailable.Visibility = Visibility.Visible;
                this.lblAvailableSeperator.Visibility = Visibility.Visible;
                this.lblBalanceSeperator.Visibility = Visibility.Visible;

                this._multiAccountsControl.MaxWidth = 300;
            }
        }

        /// <summary>
        /// 初如化topmenu
        /// </summary>
        private void Init_menu()
        {
            // Adds three multi-select items tagged with their panel types. Only the smart trade
            // call passes isNew, and it passes false, so no item shows the new badge.
            var smartMenu = MakeUserMenuItem("持仓", Flight.Base.TradeLayoutControlType.PositionBoard);
            var tradeMenu = MakeUserMenuItem("智能交易", Flight.Base.TradeLayoutControlType.SmartTradeBoard, false);
            var marketMenu = MakeUserMenuItem("盘口", Flight.Base.TradeLayoutControlType.QuoteBoard);
            this.layout_menu.Items.Add(smartMenu);
            this.layout_menu.Items.Add(tradeMenu);
            this.layout_menu.Items.Add(marketMenu);
            // Each time the menu opens, the check marks are synced to the saved panel list. The
            // Checked and Unchecked handlers are detached during the sync so that setting
            // IsChecked does not run OnChangeTradeLayout and rewrite the layout, then they are
            // attached again.
            this.layout_menu.Opened += (sender, e) =>
            {
                var userConrtolType = Flight.Sdk.UserManager.Current.GetControlsType();

                foreach (MenuItem item in this.layout_menu.Items)
                {
                    item.Checked -= new RoutedEventHandler(MultipleSelectMenuItem_Checked);
                    item.Unchecked -= new RoutedEventHandler(MultipleSelectMenuItem_Unchecked);
                    if (item != null && item.Tag is Flight.Base.TradeLayoutControlType && userConrtolType.Contains((Flight.Base.TradeLayoutControlType)item.Tag))
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        if (item != null)
                            item.IsChecked = false;
                    }
                    item.Checked += new RoutedEventHandler(MultipleSelectMenuItem_Checked);
                    item.Unchecked += new RoutedEventHandler(MultipleSelectMenuItem_Unchecked);
                }
            };
        }

        /// <summary>
        /// Clears the window's content when it has a caption bar, then removes itself from Loaded
        /// so it runs at most once.
        /// </summary>
        private void WindowTipClosed(object obj, EventArgs e)
        {
            var tb = (obj as Privotec.CompositeControl.TradeWindow);
            if (tb.CaptionBar != null)
            {
                tb.Content = null;
            }
            tb.Loaded -= WindowTipClosed;
        }

        /// <summary>
        /// Sets the transfer window's caption and title and hides its maximize and minimize
        /// buttons, then removes itself from Loaded so it runs only once.
        /// </summary>
        private void WindowTipLoaded(object obj, EventArgs e)
        {
            var tb = (obj as Privotec.CompositeControl.TradeWindow);
            if (tb.CaptionBar != null)
            {
                tb.SetTitleContent("国内期货账户转账");
               
                tb.Title = "国内期货账户转账";
                tb.MaximizeButton.Visibility = Visibility.Collapsed;
                tb.MinimizeButton.Visibility = Visibility.Collapsed;
            }


            tb.Loaded -= WindowTipLoaded;
        }

        private void ShowCapitalWindow(object obj, EventArgs e)
        {
            // An already open transfer window is brought to the front. Otherwise a new one is
            // created for the main account, owned by ParentWindow, and the action is reported only
            // in that case.
            var win = AppManager.GetInstance().GetOpenedWin<Flight.Product.TranferAccountWindow>();
            if (win == null)
            {
                Privotec.Cbas.CbasControl.SendActionAnywhere(87, "Product.FutureTrade", Privotec.Cbas.CbasKeyInput.NoneKey, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.None, null, new string[] { "银期转账", "标题栏" });
                win = new Flight.Product.TranferAccountWindow(AppManager.GetInstance().ParentWindow, AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());
                win.Show();
            }
            else
            {
                win.Activate();
            }
        }

        /// <summary>
        /// Clears the red dot on the order button, builds the menu on first use, and opens it
        /// directly below the button.
        /// </summary>
        private void OpenTradeWindow(object obj, EventArgs e)
        {
            this._keyBoardOrderButton.RedPointVisibility = Visibility.Hidden;
            if (this._expandMenu == null)
            {
                this._expandMenu = this.CreateMenu();
            }
            this._expandMenu.PlacementTarget = this._keyBoardOrderButton;
            this._expandMenu.Placement = PlacementMode.Bottom;
            this._expandMenu.IsOpen = true;
        }

        private async void RefreshBarData(object obj, EventArgs e)
        {
            // The refresh report is sent only after the asset request completes.
            await AppService.GetService<Privotec.Interface.ITradeDataCenterService>().RequestAssetInfo(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), "RefreshBar");
            Privotec.Cbas.CbasControl.SendActionAnywhere(6, "Product.FutureTrade", Privotec.Cbas.CbasKeyInput.NoneKey, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.None, null, new string[] { "刷新", "标题栏" });
        }

        /// <summary>
        /// Returns a 24 px button holding a 16 px account icon. Clicking it opens the account menu.
        /// </summary>
        private Privotec.UI.Controls.FlightTransparentButton GetAccountButton()
        {
            var icon = new Privotec.UI.Controls.PrivotecIcon("GeometryGroup.TradeAccount")
            {
                Width = 16,
            };

            var button = new Privotec.UI.Controls.FlightTransparentButton() { Content = icon };
            button.Width = 24;
            button.ToolTip = "账户";
            button.Click += this.OnBtnAccountClick;
            return button;
        }

        private void OnBtnAccountClick(object sender, RoutedEventArgs e)
        {
            // A new menu is built on every click, so whether the account analysis entry appears
            // follows the current value of _hasAccountAnalyze. The click also collapses the
            // button's red dot.
            var contextMenu = new ContextMenu();
            (sender as Privotec.UI.Controls.FlightTransparentButton).RedPointVisibility = Visibility.Collapsed;

            var menuAccountAnalyze = new MenuItem();
            var headerAccountAnalyze = new TextBlock { Text = "账户分析" };
            if (this._hasAccountAnalyze == true)
            {
                menuAccountAnalyze.Header = headerAccountAnalyze;
                menuAccountAnalyze.Click += this.OpenAccountAnalyze;
                contextMenu.Items.Add(menuAccountAnalyze);
            }

            var menuGetCapital = new MenuItem { Header = "银期转账" };
            menuGetCapital.Click += this.ShowCapitalWindow;
            contextMenu.Items.Add(menuGetCapital);

            contextMenu.PlacementTarget = (sender as Privotec.UI.Controls.FlightTransparentButton);
            contextMenu.Placement = PlacementMode.Bottom;
            contextMenu.IsOpen = true;
        }
        /// <summary>
        /// The flag mirrors the switch result for the account that was main when the check started.
        /// </summary>
        private async System.Threading.Tasks.Task InitAccountAnalyzeSwitch()
        {
            //获取账户分析开关
            var currentTrader=AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount();
            if (await Flight.Sdk.Business.AccountAnalyze.AccountAnalyzeWebHelper.HandleAccountAnalyzeSwitch(currentTrader))
            {
                this._hasAccountAnalyze = true;
            }
            else
            {
                this._hasAccountAnalyze = false;
            }
        }
        private void OpenAccountAnalyze(object sender, RoutedEventArgs e)
        {
            // Opens the analysis window for the current main account and then reports the click.
            Flight.Product.AccountAnalyze.AccountAnalyzeWindow.ShowAccountAnalyzeWindow(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());
            Flight.Sdk.CbasCenter.SendCbas(119, Sdk.FKeyInput.CAPSLOCK, Sdk.FMouseInput.LeftButtonDown, new string[] { "账户分析", "点击" });
        }

        private void ShowSetPage(object obj, EventArgs e)
        {
            //设置按钮  

            var tradePersonConfig = AppService.ConfigAccessor.Get<Flight.Base.TradePersonConfig>();

            var account = tradePersonConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
            // The red dot is cleared only when the stored flag is exactly the string "true".
            // Writing "false" back and saving the config keeps the dot from coming back on later
            // runs.
            if (account != null && !string.IsNullOrWhiteSpace(account.IsShowMergeModeRedPoint) && account.IsShowMergeModeRedPoint == "true")
            {
                this._settingbutton.RedPointVisibility = Visibility.Collapsed;
                account.IsShowMergeModeRedPoint = "false";
                AppService.ConfigAccessor.Set(tradePersonConfig);
            }

            AppService.GetService<Privotec.Interface.Rpc.IWindowManageService>().ShowTradeSettingWindow(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());

            // Closing the tip here also saves AutoStopTipShowTitleBar as false, so opening
            // settings once keeps the tip from being shown again.
            this.CloseAutoStopTip();

            Privotec.Cbas.CbasControl.SendActionAnywhere(4, "Product.FutureTrade", Privotec.Cbas.CbasKeyInput.NoneKey, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.None, null, new string[] { "设置", "标题栏" });

        }

        /// <summary>
        /// The Tag stores the panel type that OnChangeTradeLayout and the menu's Opened sync read
        /// back. Both check events are routed into OnChangeTradeLayout.
        /// </summary>
        private MenuItem MakeUserMenuItem(string header, Flight.Base.TradeLayoutControlType tradeLayoutControlType, bool isNew = false)
        {
            var menuItem = new Privotec.UI.Controls.MultipleSelectMenuItem();
            menuItem.Header = header;
            menuItem.NewTipsVisibility = isNew ? Visibility.Visible : Visibility.Collapsed;
            menuItem.Tag = tradeLayoutControlType;
            menuItem.StaysOpenOnClick = true;
            menuItem.Checked += new RoutedEventHandler(MultipleSelectMenuItem_Checked);
            menuItem.Unchecked += new RoutedEventHandler(MultipleSelectMenuItem_Unchecked);
            return menuItem;
        }

        private void MultipleSelectMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            this.OnChangeTradeLayout(sender, e);
        }

        private void MultipleSelectMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            this.OnChangeTradeLayout(sender, e);
            // The report runs after the layout change, so it carries the updated
            // TraderLayoutIndexNew string.
            Flight.Sdk.CbasCenter.SendCbas(6401, Sdk.FKeyInput.CAPSLOCK, Sdk.FMouseInput.LeftButtonDown, new string[] { "布局", "智能交易",Sdk.UserManager.Current.TraderLayoutIndexNew });
        }

        /// <summary>
        /// Builds a 50 px wide rounded badge with the text NEW, using red background and gray text
        /// keys.
        /// </summary>
        private Border GetNewBorder()
        {
            var bdrNew = new Border { CornerRadius = new CornerRadius(6) };
            bdrNew.Margin = new Thickness(5, 0, 0, 0);
            bdrNew.VerticalAlignment = VerticalAlignment.Center;
            bdrNew.Width = 50;

            Privotec.UI.Controls.BorderExtension.SetBackgroundKey(bdrNew, Privotec.UI.BrushKeys.Red6);
            var txtNew = new TextBlock { Text = "NEW", FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            Privotec.UI.Controls.TextBlockExtension.SetForegroundKey(txtNew, Privotec.UI.BrushKeys.Gray10);
            bdrNew.Child = txtNew;

            return bdrNew;
        }
        /// <summary>
        /// The trade window is looked up from AppManager on every access, so it can be null before
        /// it is created.
        /// </summary>
        private Privotec.CompositeControl.TradeWindow tradeMainWindow => AppManager.GetInstance().TradeMainWindow;
        /// <summary>
        /// Dragging is disabled while the product is embedded. The left-button check matters
        /// because DragMove requires the left button to be down.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Flight.API.ApiController.Instance.ProductType == Flight.API.ProductType.Embeded &&
                AppManager.GetInstance().Embed)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.tradeMainWindow == null) return;
                // Resizing is turned off while DragMove runs, and the original mode is restored
                // after it. DragMove returns only once the mouse is released.
                var orgMode = this.tradeMainWindow.ResizeMode;
                if (this.tradeMainWindow.ResizeMode != ResizeMode.NoResize)
                {
                    this.tradeMainWindow.ResizeMode = ResizeMode.NoResize;
                }
                this.tradeMainWindow.UpdateLayout();
                this.tradeMainWindow.DragMove();
                if (this.tradeMainWindow.ResizeMode != orgMode)
                {
                    this.tradeMainWindow.ResizeMode = orgMode;
                }
                this.tradeMainWindow.UpdateLayout();
            }
        }

        /// <summary>
        /// Draws a 1 by 16 px vertical line at half opacity. Its background is set by resource
        /// reference, so it follows changes to that brush resource.
        /// </summary>
        private Label CreateSeparator()
        {
            var separator = new Label();
            separator.Width = 1;
            separator.Height = 16;
            separator.Margin = new Thickness(7, 0, 7, 2);
            separator.SetResourceReference(Label.BackgroundProperty, Privotec.UI.BrushKeys.DataUnchanged);
            separator.Opacity = 0.5;
            return separator;
        }

        private void OnBarVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // While an embed exchange is pending, visibility changes do not trigger asset
            // requests.
            if (AppManager.GetInstance().IsEmbeding == true)
                return;
            if ((bool)e.NewValue)
            {
                // When the bar becomes visible, the main account's assets are requested without
                // awaiting the result. Becoming hidden does nothing.
                AppService.GetService<Privotec.Interface.ITradeDataCenterService>().RequestAssetInfo(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), "OnBarVisibleChanged");
            }
        }

        /// <summary>
        /// Each -= uses the same method as the handler, so these handlers stop being called on this
        /// widget once it is disposed.
        /// </summary>
        public void Dispose()
        {
            _multiAccountsControl.Dispose();

            AppService.GetService<Privotec.Interface.Rpc.IFutureOrderHelperService>().ExitCurrentAccount -= this.FutureOrderHelper_ExitCurrentAccount;
            AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().MainTraderChanged -= this.TradeCallerManager_MainTraderChanged;
            AppService.GetService<Privotec.Interface.ITradeDataCenterService>().OnAssetInfoChanged -= this.Instance_OnAssetInfoChanged;
            AppService.GetService<Privotec.Interface.ITradeDataCenterService>().PositionUpdatedNotify -= this.PositionCenter_PositionUpdatedNotify;//持仓中心仓位变更回调

            AppService.GetService<Privotec.Interface.Rpc.IConsoleEventService>().ChangeHotKeyExplain -= UpdateHotKeytoText;
            AppService.GetService<Privotec.Interface.Rpc.IConsoleEventService>().TradeShortCut -= TitleBarShortCut;

            AppService.GetService<Privotec.Interface.Rpc.IConsoleEventService>().RiskRateChanged -= RiskRateChanged;
        }

        private void ShowSetPageForShortCuts()
        {
            this.ShowSetPage(null, null);
        }

        /// <summary>
        /// No action report is sent here, because TitleBarShortCut reports the refresh hotkey
        /// itself.
        /// </summary>
        private async void RefreshBarDataForShortCuts()
        {
            await AppService.GetService<Privotec.Interface.ITradeDataCenterService>().RequestAssetInfo(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), "RefreshBarFromShortCuts");
        }

        private void LayoutForShortCuts()
        {
            this.layout_menu.IsOpen = true;
        }

        /// <summary>
        /// 在标题栏设置按钮下显示提示
        /// </summary>
        private void ShowAutoStopTip()
        {
            // Nothing is shown until there is a main account.
            if (AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount() == null)
            {
                return;
            }

            // The tip is shown only when auto stop is supported for the main account and the
            // AutoStopTipShowTitleBar setting is still true. Closing the tip turns that setting
            // off.
            if (AppService.GetService<Privotec.Interface.IConditionSwitchService>().SupportAutoStop(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                if (!AppService.ConfigAccessor.GetProperty<Flight.Base.TradeSettings, bool>(s => s.Common.AutoStopTipShowTitleBar))
                {
                    return;
                }

                // The tip is built once: a text block plus a close icon inside a 190 px horn
                // container that starts collapsed. It is added to the parent Grid using its row
                // count and given the highest z-index, so it draws above its siblings. The parent
                // must be a Grid.
                if (this._gridAutoStopTip == null)
                {
                    var stackPanel = new System.Windows.Controls.StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal
                    };
                    var textBlock = new System.Windows.Controls.TextBlock
                    {
                        Text = "自动止损止盈功能上线了"
                    };
                    Privotec.UI.Controls.TextBlockExtension.SetForegroundKey(textBlock, Privotec.UI.BrushKeys.Gray9);
                    Privotec.UI.Controls.TextBlockExtension.SetFontSizeKey(textBlock, Privotec.UI.FontKeys.Small);

                    var icon = new Privotec.UI.Controls.PrivotecIcon("GeometryGroup.CloseBtn")
                    {
                        SizePattern = Privotec.UI.Controls.IconSizePattern.Small,
                    };
                    icon.Cursor = System.Windows.Input.Cursors.Hand;
                    icon.Margin = new System.Windows.Thickness(5, 0, 0, 0);

                    icon.MouseLeftButtonDown += OnLeftButtonDown;

                    stackPanel.Children.Add(textBlock);
                    stackPanel.Children.Add(icon);

                    this._gridAutoStopTip = new Privotec.CompositeControl.HornTipContainer(stackPanel, 190, new Thickness(155, 0, 0, 0)) { Visibility = System.Windows.Visibility.Collapsed };
                    var grid = this.Parent as System.Windows.Controls.Grid;
                    var rowIndex = grid.RowDefinitions.Count;
                    var rowSpan = grid.RowDefinitions.Count;
                    Privotec.UI.Controls.GridExtension.AddChild(grid, this._gridAutoStopTip, 0, rowSpan, 0, rowIndex);
                    System.Windows.Controls.Panel.SetZIndex(this._gridAutoStopTip, int.MaxValue);
                }

                // Positioning is queued at ApplicationIdle priority, after pending layout, so it
                // reads where the settings button has settled. The left margin is the button's X
                // minus 150; a button at X 900 gives a margin of 750, with a top of 30.
                this.Dispatcher.BeginInvoke(() =>
                {
                    var grid = this.Parent as System.Windows.Controls.Grid;

                    var pointOnParent = this._settingbutton.TranslatePoint(new System.Windows.Point(0, 0), grid);
                    this._gridAutoStopTip.Visibility = System.Windows.Visibility.Visible;
                    this._gridAutoStopTip.Margin = new System.Windows.Thickness(pointOnParent.X - 150, 30, 0, 0);
                }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            return;

        }

        /// <summary>
        /// A click on the tip's close icon closes it for good, through CloseAutoStopTip.
        /// </summary>
        private void OnLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.CloseAutoStopTip();
        }

        /// <summary>
        /// Collapses the tip and saves AutoStopTipShowTitleBar as false. It is a no-op if the tip
        /// was never built.
        /// </summary>
        private void CloseAutoStopTip()
        {
            if (this._gridAutoStopTip == null)
            {
                return;
            }

            this._gridAutoStopTip.Visibility = System.Windows.Visibility.Collapsed;
            AppService.ConfigAccessor.SetProperty<Flight.Base.TradeSettings, bool>(s => s.Common.AutoStopTipShowTitleBar, false);
        }

        /// <summary>
        /// The last asset received. RiskRateChanged uses it to redraw when the risk settings
        /// change.
        /// </summary>
        Flight.Base.AssetInfo assetInfo;
        private void UpdateTitleBarAccountInfo(Flight.Base.AssetInfo asset)
        {
            assetInfo = asset;
            // The usage rate is one minus the share of the balance that is available. For example,
            // 30000 available of 100000 gives 0.7, which the "P" format turns into about 70.00% in
            // the current culture.
            var rate = 1 - Flight.Base.Extension.Divide(asset.Available, asset.CurrentBalance, 0d);

            //在券商设置获取数据来显示权益是市值还是浮盈
            var marketEquity = AppService.ConfigAccessor.GetProperty<Flight.Base.TradeSettings, bool>(s => s.Common.MarketEquity);

            //权益
            if (marketEquity)
            {
                //市值权益
                _totalProfit = Math.Floor(asset.MarketValue);
            }
            else
            {
                //权益:动态权益
                _totalProfit = Math.Floor(asset.CurrentBalance);
            }

            _available = Math.Floor(asset.Available);
            _usageRate = rate.ToString("P");
            // The labels are written only when the figures are visible. The colour is updated
            // either way, from the cached rate.
            if (IsAssetCanSee)
            {
                this.lblBalance.Content = string.Format($"{(marketEquity ? "市值权益" : "权益")}: {_totalProfit}");
                this.lblAvailable.Content = string.Format("可用资金: {0}", _available);
                this.lblUserRate.Content = string.Format("资金使用率: {0}", _usageRate);
            }
            this.UpdateUserRateLableColor();
        }


        /// <summary>
        /// Both start null and are filled from settings on first use by UpdateUserRateLableColor.
        /// Values from RiskRateChanged replace them.
        /// </summary>
        bool? _tipRiskRate;
        string _riskvalue;
        /// <summary>
        /// Stores the new risk settings and redraws from the last asset. If no asset has arrived
        /// yet, it only stores them.
        /// </summary>
        private void RiskRateChanged(bool tipRiskRate, string riskvalue)
        {
            _tipRiskRate = tipRiskRate;
            _riskvalue = riskvalue;
            if (this.assetInfo == null)
            {
                return;
            }
            UpdateTitleBarAccountInfo(this.assetInfo);
        }

        /// <summary>
        /// The usage-rate brush is taken from the theme dictionary by value when it is set, so it
        /// has to be set again after a theme change.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            this.UpdateUserRateLableColor();
        }

        /// <summary>
        /// Only clicks that come from a Label flip the state. The eye icon is swapped, and the
        /// labels show either the cached figures or asterisks.
        /// </summary>
        private void OnIconSeeMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Label))
            {
                return;
            }
            IsAssetCanSee = !IsAssetCanSee;
            this.lblIconSee.Content = IsAssetCanSee ? icon_see : icon_unsee;
            if (IsAssetCanSee)
            {
                this.lblBalance.Content = string.Format("权益: {0}", _totalProfit);
                this.lblAvailable.Content = string.Format("可用资金: {0}", _available);
                this.lblUserRate.Content = string.Format("资金使用率: {0}", _usageRate);
            }
            else
            {
                this.lblBalance.Content = string.Format("权益: {0}", "*****");
                this.lblAvailable.Content = string.Format("可用资金: {0}", "*****");
                this.lblUserRate.Content = string.Format("资金使用率: {0}", "****");
            }

            this.UpdateUserRateLableColor();
        }

        /// <summary>
        /// Returns until the first asset has arrived. The "%" is stripped and the rest is parsed in
        /// percent units, then compared with the limit; 70.00 against a limit of 60 turns the label
        /// red. If either value fails to parse, or the risk tip is off, the default colour is used.
        /// </summary>
        private void UpdateUserRateLableColor()
        {
            if (_usageRate == null)
            {
                return;
            }
            if (!_tipRiskRate.HasValue)
            {
                _tipRiskRate = AppService.ConfigAccessor.GetProperty<Flight.Base.TradeSettings, bool>(s => s.Common.SecurityTipRiskRate);
            }
            if (_riskvalue == null)
            {
                _riskvalue = AppService.ConfigAccessor.GetProperty<Flight.Base.TradeSettings, int>(s => s.Common.SecurityRiskRateLimit).ToString();
            }
            if (_tipRiskRate.Value)
            {
                bool tryParseRate = double.TryParse(_usageRate.Replace("%", ""), out var rate);
                bool tryParseLimit = double.TryParse(_riskvalue, out var limit);
                if (tryParseRate && tryParseLimit && rate >= limit)
                {
                    this.lblUserRate.Foreground = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.Red6];
                }
                else
                {
                    this.lblUserRate.Foreground = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.C2];
                }
            }
            else
            {
                this.lblUserRate.Foreground = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.C2];
            }
        }
    }
    #endregion
}
