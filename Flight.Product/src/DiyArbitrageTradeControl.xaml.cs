/*
 * Hosts an arbitrage trading window in a five-column grid: a security-list widget in column 0, the
 * order panel and query tabs in column 2, and a log control in column 4, with the two gaps between
 * them used by drag thumbs. A security can be picked in the list widget, the position query or the
 * order control. Each choice goes through the `security` setter, which pushes it to the order
 * control and the list widget, and is then sent to quotes when code linking is on. A quote change
 * comes back in through `QuoteSecurityChanged`. Column weights are read from config at
 * construction and written back on a background dispatcher pass after resizes or thumb drags. The
 * main account and the login list, both from the trade caller service, drive the account shown in
 * every panel and the not-logged-in overlay; `Dispose` must be called to detach the service and
 * config subscriptions.
 */
using Flight.API;
using Flight.BusinessModule.DiyArbitrageTrade;
using Flight.Quote;
using Privotec.Core;
using Privotec.Cbas;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Flight.Base;
using Flight.Sdk.Business;
using static Privotec.UI.Theme;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Flight.TradeCenter;
using System.Windows.Threading;

namespace Flight.Product
{
    /// <summary>
    /// DiyArbitrageTradeControl.xaml 的交互逻辑
    /// </summary>
    public partial class DiyArbitrageTradeControl : UserControl, IDisposable, ISecuritySettable
    {
        /// <summary>
        /// Default star weights for columns 0, 2 and 4. `ResetWindowLayout` restores them before it
        /// zeroes whichever side column is hidden.
        /// </summary>
        private const double LEFT_DEFAULT_WIDTH = 219D;
        private const double TRADE_DEFAULT_WIDTH = 704D;
        private const double RIGHT_DEFAULT_WIDTH = 219D;
        /// <summary>
        /// Pixel floors enforced while dragging a thumb: each side column must stay at `MIN_WIDTH`
        /// or wider, and the centre trade column at `TRADE_MIN_WIDTH` or wider.
        /// </summary>
        private const double MIN_WIDTH = 100D;
        private const double TRADE_MIN_WIDTH = 668D;

        /// <summary>
        /// Window sizes applied by `ResetWindowLayout`: `WINDOWS_DEFAULT_WIDTH` when both side
        /// panels are visible, `WITH_ONE_SIDE_WIDTH` when one is, `ONLY_TRADE_WIDTH` when neither
        /// is; the height is reset in every case.
        /// </summary>
        private const double WINDOWS_DEFAULT_WIDTH = 1144D;
        private const double ONLY_TRADE_WIDTH = 706D;
        private const double WITH_ONE_SIDE_WIDTH = 917D;
        private const double DEFAULT_HEIGHT = 751D;

        private Widget _widgetSecurityList;

        /// <summary>
        /// Built on the first click of the layout icon. `ResetWindowLayout` runs only from
        /// visibility handlers attached in that same block, so `_ctx` is never null when it is
        /// closed there.
        /// </summary>
        private ContextMenu _ctx;

        /// <summary>
        /// A single instance that `UpdateOrderControl` moves between `_tabItemOrder` and
        /// `_tabItemOrderSingle`. A WPF element can have only one logical parent, so the old host's
        /// `Content` is cleared before the new one is assigned.
        /// </summary>
        private QryArbitrageOrderControl _qryOrderControl;

        private Security _currentSecurity;

        /// <summary>
        /// Created in the `Loaded` handler; until then `_tabControl_SelectionChanged` does nothing.
        /// The single-tab filter is created once and reused.
        /// </summary>
        private QueryFilterControl _filterOrderControl;

        private QueryFilterControl _filterOrderControlSingle;

        /// <summary>
        /// The last queued save. `SaveWindowLayout` aborts it while it is still pending, so a burst
        /// of `SizeChanged` events writes the config once.
        /// </summary>
        private DispatcherOperation? _saveOperation;

        /// <summary>
        /// Set only in the constructor, when an account is already selected there. The
        /// `MainTraderChanged` handler skips its CBAS send while this is true.
        /// </summary>
        private bool _hasSendLoginedCbas;

        public Security security
        {
            get { return _currentSecurity; }
            // Runs only when the value differs from the current one. The setter itself does not
            // notify quotes; callers that should do so call `SendSecurityToQuote` afterwards.
            set
            {
                if (_currentSecurity != value)
                {
                    _currentSecurity = value;
                    ((ISecuritySettable)_orderControl).security = this.security;
                    (_widgetSecurityList as IkeyboardHandle).OnkeyboardHandle(null, new KeyboardElfResultCastArgs() { NewSecurity = security });
                }
            }
        }

        public DiyArbitrageTradeControl()
        {
            // Order matters here: `SetWindowLayout` may collapse `_widgetSecurityList`, so the
            // widget is created first, and `UpdateOrderControl` places `_qryOrderControl`, so that
            // control is created before it runs.
            InitializeComponent();
            _widgetSecurityList = ModuleHost.CreateWidget(Privotec.Sdk.ModuleModel.WidgetKeys.FutureSecurityList);
            _widgetSecurityList.Margin = new Thickness(4, 0, 0, 0);
            _widgetSecurityList.CastGroup = WidgetGroups.InLayout;
            _gridMain.AddChild(_widgetSecurityList, 0, 1, 0, 2);

            _qryOrderControl = new QryArbitrageOrderControl();

            // The not-logged-in overlay uses the F1 brush at 60% opacity.
            var unLoginBorderBrushKey = SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F1, 0.6);
            _borderUnLogin.SetBackgroundKey(unLoginBorderBrushKey);

            SetWindowLayout();

            this.Loaded += DiyArbitrageTradeControl_Loaded;
            _qryArbitragePositionControl.SelectedSecurityChanged += _qryArbitragePositionControl_SelectedSecurityChanged;
            (_widgetSecurityList as IChangeCodeNotify).SendProcessMessage += OnSecurityChanged;
            _orderControl.SelectedSecurityChanged += _orderControl_SelectedSecurityChanged;
            this.SizeChanged += DiyArbitrageTradeControl_SizeChanged;
            AppService.GetService<ITradeCallerManagerService>().TraderChanged += Trader_TraderChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;

            AppService.ConfigAccessor.Subscribe<DiyArbitrageSettingConfig, bool>(s => s.OrderWidgetShowIndependently, RefreshBySetting);
            AppService.ConsoleEvent.QuoteSecurityChanged += QuoteSecurityChanged;
            UpdateOrderControl();

            if (_orderControl.SelectedAccount != null)
            {
                DiyArbiTradeHelper.SendCbasWithCompanySuffix(_orderControl.SelectedAccount, Privotec.Cbas.CbasBurying.None, "下单板");
                _hasSendLoginedCbas = true;
            }
            // The overlay is hidden, and the multi-account control enabled, only when at least one
            // trade caller exists; `Trader_TraderChanged` keeps this state current afterwards.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0)
            {
                _borderUnLogin.Visibility = Visibility.Hidden;
                _multiAccountsControl.IsEnabled = true;
            }
            var mainAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            TradeCallerManager_MainTraderChanged(mainAccount);
        }

        /// <summary>
        /// 根据设置来修改OrderControl的位置
        /// </summary>
        private void UpdateOrderControl()
        {
            // When the order widget is not independent, row 2 is shrunk to zero and orders stay a
            // tab of `_tabControl`. Otherwise row 2 gets one star share with a 160-pixel minimum,
            // and orders move to the separate `_tabControlSingle`.
            var showIndependently = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>().OrderWidgetShowIndependently;
            if (!showIndependently)
            {
                _gridTabControls.RowDefinitions[2] = new RowDefinition() { Height = new GridLength(0, GridUnitType.Star) };
                _tabControlSingle.Visibility = Visibility.Collapsed;
                _tabItemOrderSingle.Content = null;

                _tabItemOrder.Visibility = Visibility.Visible;
                _tabItemOrder.Content = _qryOrderControl;
            }
            else
            {
                _gridTabControls.RowDefinitions[2] = new RowDefinition() { Height = new GridLength(1, GridUnitType.Star), MinHeight = 160 };
                _tabItemOrder.Visibility = Visibility.Collapsed;
                _tabItemOrder.Content = null;
                // The order tab has just been collapsed and emptied. If it was the selected tab,
                // selection moves to the first tab so the control does not keep a hidden, empty
                // tab selected.
                if (_tabControl.SelectedItem == _tabItemOrder)
                {
                    _tabControl.SelectedIndex = 0;
                }
                _tabControlSingle.Visibility = Visibility.Visible;
                _tabItemOrderSingle.Content = _qryOrderControl;
            }
        }

        private void SendSecurityToQuote()
        {
            //处理通知行情设置代码
            bool linkStyle = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>().LinkCode;
            // With `LinkCode` off, security picks stay local to this window.
            if (!linkStyle)
                return;

            // The message is market, code and `false`, joined by '|'. For example, market M and
            // code C give "M|C|false", sent as a `ChangeCode` message.
            string strSecurityMsg = $"{_currentSecurity.Market}|{_currentSecurity.Code}|false";
            ApiController.Instance.SendAsync(MsgType.ChangeCode, strSecurityMsg);
        }

        /// <summary>
        /// 重置窗口布局
        /// </summary>
        private void ResetWindowLayout()
        {
            // Default weights are restored first, then the column of each hidden side panel is set
            // to zero. For example, with only the list visible, the weights become 219:704:0 and
            // the window is resized to 917.
            _gridMain.ColumnDefinitions[0].Width = new GridLength(LEFT_DEFAULT_WIDTH, GridUnitType.Star);
            _gridMain.ColumnDefinitions[2].Width = new GridLength(TRADE_DEFAULT_WIDTH, GridUnitType.Star);
            _gridMain.ColumnDefinitions[4].Width = new GridLength(RIGHT_DEFAULT_WIDTH, GridUnitType.Star);

            // `IsVisible` reflects the bindings created in the layout menu, which collapse a panel
            // when its menu item is unchecked.
            if (_widgetSecurityList.IsVisible && _logControl.IsVisible)
            {
                Window.GetWindow(this).Width = WINDOWS_DEFAULT_WIDTH;
            }
            else if (_widgetSecurityList.IsVisible)
            {
                _gridMain.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Star);
                Window.GetWindow(this).Width = WITH_ONE_SIDE_WIDTH;
            }
            else if (_logControl.IsVisible)
            {
                _gridMain.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                Window.GetWindow(this).Width = WITH_ONE_SIDE_WIDTH;
            }
            else
            {
                _gridMain.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                _gridMain.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Star);
                Window.GetWindow(this).Width = ONLY_TRADE_WIDTH;
            }
            Window.GetWindow(this).Height = DEFAULT_HEIGHT;
            _ctx.IsOpen = false;
        }

        /// <summary>
        /// 设置窗口布局
        /// </summary>
        private void SetWindowLayout()
        {
            // The saved list holds the pixel widths written by `SaveWindowLayout`, used here as
            // star weights, so the saved proportions are kept. Any count other than exactly three
            // leaves the XAML widths in place.
            var list = DiyArbiWinConfigManager.Instance.GetConfig().ColumnWidthStar;
            if (list.Count != 3)
                return;

            _gridMain.ColumnDefinitions[0].Width = new GridLength(list[0], GridUnitType.Star);
            _gridMain.ColumnDefinitions[2].Width = new GridLength(list[1], GridUnitType.Star);
            _gridMain.ColumnDefinitions[4].Width = new GridLength(list[2], GridUnitType.Star);

            // A saved zero width means the panel was hidden when the layout was saved, so it
            // starts collapsed. The layout menu later reads `IsVisible` to set its checkbox to
            // match.
            if (_gridMain.ColumnDefinitions[0].Width.Value == 0d)
            {
                _widgetSecurityList.Visibility = Visibility.Collapsed;
            }
            if (_gridMain.ColumnDefinitions[4].Width.Value == 0d)
            {
                _logControl.Visibility = Visibility.Collapsed;
            }
        }

        private void SaveWindowLayout()
        {
            if (_saveOperation != null && _saveOperation.Status == DispatcherOperationStatus.Pending)
            {
                _saveOperation.Abort();
            }
            // Background priority runs this after layout has finished, so the `ActualWidth` values
            // are up to date. A control that is not hosted in a window saves nothing.
            _saveOperation = this.Dispatcher.BeginInvoke(() =>
            {
                var window = Window.GetWindow(this);
                if (window == null) return;
                DiyArbiWinConfigManager.Instance.UpdateConfig(DiyArbitrageWinConfigType.WindowWidth, window.ActualWidth);
                DiyArbiWinConfigManager.Instance.UpdateConfig(DiyArbitrageWinConfigType.WindowHeight, window.ActualHeight);
                // Pixel widths are stored under `ColumnWidthStar`; `SetWindowLayout` reads them
                // back as star weights.
                List<double> list = new List<double> { _gridMain.ColumnDefinitions[0].ActualWidth,
                                                        _gridMain.ColumnDefinitions[2].ActualWidth,
                                                        _gridMain.ColumnDefinitions[4].ActualWidth };
                DiyArbiWinConfigManager.Instance.UpdateConfig(DiyArbitrageWinConfigType.ColumnWidthStar, list);
            }, DispatcherPriority.Background);
        }

        private void DiyArbitrageTradeControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SaveWindowLayout();
        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount account)
        {
            if (account == null)
                return;

            // The panel updates are queued on the UI thread; the CBAS send below runs on the
            // calling thread without waiting for them.
            Dispatcher.InvokeAsync(() =>
            {
                _orderControl.ChangeAccount(account);
                _qryArbitrageStrategyControl.ChangeAccount(account);
                _qryOrderControl.ChangeAccount(account);
                _qryArbitragePositionControl.ChangeAccount(account);
                _logControl.ChangeAccount(account);
                _multiAccountsControl.SetAccount(account);
            });
            //登录了又切换账户不发送CBAS
            if (!_hasSendLoginedCbas)
            {
                DiyArbiTradeHelper.SendCbasWithCompanySuffix(account, Privotec.Cbas.CbasBurying.None, "下单板");
            }
        }

        /// <summary>
        /// The security-list widget, the position query and the order control all feed the same
        /// path: set the security, then notify quotes if linking is on.
        /// </summary>
        private void OnSecurityChanged(Security sec, KeyboardElfResultCastArgs _args)
        {
            this.security = sec;
            SendSecurityToQuote();
        }

        private void _qryArbitragePositionControl_SelectedSecurityChanged(Security sec)
        {
            this.security = sec;
            SendSecurityToQuote();
        }

        private void _orderControl_SelectedSecurityChanged(Security sec)
        {
            this.security = sec;
            SendSecurityToQuote();
        }

        private void QuoteSecurityChanged(string market, string code)
        {
            // Accepts only DIY-arbitrage markets. The security is assigned without calling
            // `SendSecurityToQuote`, so a change that came from quotes is not sent back to them.
            var currentSecurity = new Security(market, code);
            //当前合约不是套利合约，跳过
            if (!(currentSecurity.Market.IsDiyArbitrageMarket()))
                return;
            //设置代码不联动
            bool linkStyle = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>().LinkCode;
            if (!linkStyle)
                return;
            //切换合约
            this.security = currentSecurity;
        }


        /// <summary>
        /// This is an async void handler, so any exception must be caught here. Loading the list,
        /// finding template parts and the casts that follow all report failures through the catch
        /// block.
        /// </summary>
        private async void DiyArbitrageTradeControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Switches the list widget to a local block of arbitrage securities, then hands it
                // both the list and the current security.
                var list = await DiyArbitrageContractManager.GetDiyArbitrageSecurityList();
                (_widgetSecurityList as IBlockSettable).block = Blocks.local_securities;
                (_widgetSecurityList as ILocalSecuritiesSettable).local_securities = list;
                (_widgetSecurityList as IkeyboardHandle).OnkeyboardHandle(null, new Privotec.Interface.KeyboardElfResultCastArgs() { NewSecurity = security, ListSecurity = list });

                // The header parts come from `_tabControl`'s template and are cast without null
                // checks; a missing part throws and is logged. WPF can raise `Loaded` more than
                // once, and each run installs a new filter control.
                var searchHeader = (DockPanel)_tabControl.Template.FindName("BattleHeaderPanel", _tabControl);
                searchHeader.LastChildFill = true;

                var searchHeaderRight = (UserControl)_tabControl.Template.FindName("BattleHeaderRightControl", _tabControl);
                _filterOrderControl = new QueryFilterControl();
                searchHeaderRight.Content = _filterOrderControl;

                // With no valid security yet, the first listed security is selected through the
                // setter. Quotes are not notified of this pick.
                if (Security.IsNullOrBad(security) && list.Any())
                {
                    security = list.First();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbitrageTradeControl.DiyArbitrageTradeControl_Loaded");
            }

        }

        #region 界面事件
        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // `DragMove` throws unless the left button is down, so the drag starts only while it
            // is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Window.GetWindow(this).DragMove();
            }
        }

        private void _iconClose_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void _iconMin_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Window.GetWindow(this).WindowState = WindowState.Minimized;
        }

        private void _iconLayout_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_ctx == null)
            {
                _ctx = new ContextMenu();

                // Each menu item's `IsChecked` drives its panel's `Visibility` through
                // `EnumsConverter`. The checkbox starts from the panel's current `IsVisible`, so a
                // panel collapsed by `SetWindowLayout` appears unchecked. The binding replaces the
                // local value that method set.
                var widgetItem = new MultipleSelectMenuItem();
                widgetItem.Header = "套利自选";
                widgetItem.IsChecked = _widgetSecurityList.IsVisible;
                widgetItem.StaysOpenOnClick = false;
                _widgetSecurityList.SetBinding(UIElement.VisibilityProperty, new Binding
                {
                    Source = widgetItem,
                    Path = new PropertyPath(MenuItem.IsCheckedProperty),
                    Converter = new EnumsConverter(),
                    ConverterParameter = "False:Collapsed|Visible"
                });
                // Each show or hide resets the column weights and the window size to the defaults,
                // not to the saved layout.
                _widgetSecurityList.IsVisibleChanged += _widgetSecurityList_IsVisibleChanged;

                var logItem = new MultipleSelectMenuItem();
                logItem.Header = "交易日志";
                logItem.IsChecked = _logControl.IsVisible;
                logItem.StaysOpenOnClick = false;
                _logControl.SetBinding(UIElement.VisibilityProperty, new Binding
                {
                    Source = logItem,
                    Path = new PropertyPath(MenuItem.IsCheckedProperty),
                    Converter = new EnumsConverter(),
                    ConverterParameter = "False:Collapsed|Visible"
                });
                _logControl.IsVisibleChanged += _logControl_IsVisibleChanged;

                _ctx.Items.Add(widgetItem);
                _ctx.Items.Add(logItem);

                _ctx.PlacementTarget = _iconLayout;
                _ctx.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }
            _ctx.IsOpen = true;
            // Records the layout-menu click as a CBAS action.
            CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "下单板", "布局设置");
        }

        private void _logControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ResetWindowLayout();
        }

        private void _widgetSecurityList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ResetWindowLayout();
        }

        private void _iconStrategyMng_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AppService.GetService<ITradeEntryService>().ShowStrategyManagementWindow(Flight.Base.TabPage.EArbitrageStrategy);
            //cbas
            CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "策略管理", "打开");
        }
        private void _iconSetting_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AppService.GetService<ITradeEntryService>().ShowDiySettingWindow(false);
            // The CBAS event is tagged with the order control's selected account.
            var account = _orderControl.SelectedAccount;
            DiyArbiTradeHelper.SendCbasWithCompanySuffix(account, Privotec.Cbas.CbasBurying.None, "套利交易设置", "打开");
        }

        private void RefreshBySetting()
        {
            //根据设置刷新界面
            UpdateOrderControl();
        }

        /// <summary>
        /// 处理登录列表发生变化导致的状态变化
        /// </summary>
        private void Trader_TraderChanged(BrokerAccount account, bool isAdd)
        {
            // The account and add/remove flag are ignored; login state is recomputed from the
            // trade caller count. `Hidden` keeps the overlay's layout space, while `Collapsed`
            // would give it up.
            var hasLogin = AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0;

            var visibility = hasLogin ? Visibility.Hidden : Visibility.Visible;
            Dispatcher.InvokeAsync(() =>
            {
                // Nothing changes when the overlay already has the target visibility.
                if (visibility == _borderUnLogin.Visibility)
                    return;
                _borderUnLogin.Visibility = visibility;
                _multiAccountsControl.IsEnabled = hasLogin;
            });
        }

        private void _btnLogin_Click(object sender, RoutedEventArgs e)
        {
            AppService.GetService<ITradeEntryService>().ShowFuturewMainWindow(StartType.DiyArbitrageTrade, null);
        }

        #endregion

        private void _tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null until the `Loaded` handler has built the header filter.
            if (_filterOrderControl == null)
                return;

            // The order filter shows only while the order query tab is selected, which happens
            // only when orders are not shown independently.
            if (_tabControl.SelectedContent is QryArbitrageOrderControl)
            {
                _filterOrderControl.SetOrderFilterVisibility(Visibility.Visible);
            }
            else
            {
                _filterOrderControl.SetOrderFilterVisibility(Visibility.Collapsed);
            }
        }

        private void _thumbLeft_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Moves under one pixel are ignored, and larger ones are truncated. For example, a
            // change of 12.7 becomes 12, so widths of 219 and 704 become 231 and 692; 692 is above
            // the 668 floor, so the move is accepted.
            if (Math.Abs(e.HorizontalChange) < 1)
                return;

            var change = (int)e.HorizontalChange;

            var leftWidth = _gridMain.ColumnDefinitions[0].ActualWidth + change;
            var centerWidth = _gridMain.ColumnDefinitions[2].ActualWidth - change;

            if (leftWidth < MIN_WIDTH
                || centerWidth < TRADE_MIN_WIDTH)
                return;

            // The right column is pinned to its current pixel width, so only the left and centre
            // columns trade space. The new pixel sizes then serve as their star weights.
            _gridMain.ColumnDefinitions[4].Width = new GridLength(_gridMain.ColumnDefinitions[4].ActualWidth, GridUnitType.Pixel);
            _gridMain.ColumnDefinitions[0].Width = new GridLength(leftWidth, GridUnitType.Star);
            _gridMain.ColumnDefinitions[2].Width = new GridLength(centerWidth, GridUnitType.Star);
        }

        private void _thumbRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (Math.Abs(e.HorizontalChange) < 1)
                return;

            var change = (int)e.HorizontalChange;

            // Mirrors the left thumb: the centre column grows by exactly what the right column
            // loses, and the left column is pinned in pixels.
            var centerWidth = _gridMain.ColumnDefinitions[2].ActualWidth + change;
            var rightWidth = _gridMain.ColumnDefinitions[4].ActualWidth - change;

            if (rightWidth < MIN_WIDTH
                || centerWidth < TRADE_MIN_WIDTH)
                return;
            _gridMain.ColumnDefinitions[0].Width = new GridLength(_gridMain.ColumnDefinitions[0].ActualWidth, GridUnitType.Pixel);
            _gridMain.ColumnDefinitions[2].Width = new GridLength(centerWidth, GridUnitType.Star);
            _gridMain.ColumnDefinitions[4].Width = new GridLength(rightWidth, GridUnitType.Star);
        }

        private void _thumb_DragCompleted(object? sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // All three columns go back to star sizing, using their current pixel widths as
            // weights, so they scale proportionally when the window is resized. The new layout is
            // then saved.
            _gridMain.ColumnDefinitions[0].Width = new GridLength(_gridMain.ColumnDefinitions[0].ActualWidth, GridUnitType.Star);
            _gridMain.ColumnDefinitions[2].Width = new GridLength(_gridMain.ColumnDefinitions[2].ActualWidth, GridUnitType.Star);
            _gridMain.ColumnDefinitions[4].Width = new GridLength(_gridMain.ColumnDefinitions[4].ActualWidth, GridUnitType.Star);

            SaveWindowLayout();
        }

        private void _tabItemOrderSingle_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike the `Loaded` handler, this null-checks the template parts. The filter is
            // created once and left visible, because this tab control hosts only the order query.
            var searchHeader = (DockPanel)_tabControlSingle.Template.FindName("BattleHeaderPanel", _tabControlSingle);
            if (searchHeader != null)
            {
                searchHeader.LastChildFill = true;
            }

            var searchHeaderRight = (UserControl)_tabControlSingle.Template.FindName("BattleHeaderRightControl", _tabControlSingle);
            if (searchHeaderRight != null)
            {
                if (_filterOrderControlSingle == null)
                {
                    _filterOrderControlSingle = new QueryFilterControl();
                    _filterOrderControlSingle.SetOrderFilterVisibility(Visibility.Visible);
                }
                searchHeaderRight.Content = _filterOrderControlSingle;
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Detaches the service and config subscriptions, and the log control's manager ones, that
        /// would otherwise keep this control reachable after its window closes.
        /// </summary>
        public void Dispose()
        {
            // Uses the same selector and callback as the subscription in the constructor.
            AppService.ConfigAccessor.Unsubscribe<DiyArbitrageSettingConfig, bool>(s => s.OrderWidgetShowIndependently, RefreshBySetting);
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            AppService.GetService<ITradeCallerManagerService>().TraderChanged -= Trader_TraderChanged;
            AppService.ConsoleEvent.QuoteSecurityChanged -= QuoteSecurityChanged;
            _logControl.Dispose();
        }

        #endregion

    }
}
