/*
 * Code-behind for the strategy management panel. The constructor subscribes to the trade caller
 * manager's login and main account events, shows or hides the not-logged-in overlay, and hides the
 * custom arbitrage tab when that trading is not enabled. On Loaded it decides whether the
 * reposition tab appears, puts a filter control into the tab header template, and passes the main
 * broker account to each query control. Later main account changes reach the same controls on the
 * UI thread. Dispose removes both event handlers and disposes two child controls, so the
 * subscriptions last until the control is disposed.
 */
using Flight.Base;
using Flight.BusinessModule;
using Privotec.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.Interface;

namespace Flight.Product
{
    /// <summary>
    /// StrategyManagementControl.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyManagementControl : UserControl, IDisposable, ISelectedIndexSettable
    {
        private QueryFilterControl _filterControl = null;
        public StrategyManagementControl()
        {
            InitializeComponent();
            this.Loaded += StrategyManagementControl_Loaded;
            // Subscribing to a long-lived service keeps this control reachable until Dispose
            // unsubscribes.
            AppService.GetService<ITradeCallerManagerService>().TraderChanged += new Action<BrokerAccount, bool>(Trader_TraderChanged);
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            // With at least one logged-in trader the overlay is collapsed and account selection
            // enabled right away, so the view is correct before any TraderChanged event arrives.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0)
            {
                _borderUnLogin.Visibility = Visibility.Collapsed;
                _multiAccountsControl.IsEnabled = true;
            }
            // Derives a brush key from a theme key at opacity 0.6 and uses it as the overlay
            // background.
            var backgroundKey = Privotec.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(Privotec.UI.BrushKeys.F1, 0.6);
            Privotec.UI.Controls.BorderExtension.SetBackgroundKey(_borderUnLogin, backgroundKey);
            UpdateItemVisibility();
        }

        private void UpdateItemVisibility()
        {
            // Only hides the tab; nothing here shows it again if arbitrage trading later becomes
            // enabled.
            if (!DiyArbitrageHelper.IsArbitrageTradeEnable())
            {
                _tabItemDiyArbitrage.Visibility = Visibility.Collapsed;
            }
        }

        private void Trader_TraderChanged(BrokerAccount account, bool isAdd)
        {
            // The login state is read on the thread that raises the event, before the work is
            // queued to the Dispatcher.
            var hasLogin = AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0;
            var visibility = hasLogin ? Visibility.Collapsed : Visibility.Visible;
            // The overlay is read and updated through the Dispatcher so both run on the UI thread,
            // whichever thread raises the event.
            Dispatcher.InvokeAsync(() =>
            {
                // Comparing with the current overlay state first means add or remove events that
                // leave the login state unchanged change nothing.
                if (visibility == _borderUnLogin.Visibility) return;
                _multiAccountsControl.IsEnabled = hasLogin;
                _borderUnLogin.Visibility = visibility;
            });
        }

        /// <summary>
        /// Because this is async void, any exception that escapes would go to the dispatcher, so
        /// the whole body is wrapped in try/catch and errors are logged.
        /// </summary>
        private async void StrategyManagementControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var operationConfig =
                    await OperationManager.Getinstance().GetOperationConfig(FutureOperationType.RePosition);
                // A missing config counts as available, so the reposition tab shows unless the
                // config says IsAvailable is not 1.
                if (operationConfig == null || operationConfig.IsAvailable == 1)
                {
                    _tabItemReposition.Visibility = Visibility.Visible;
                }
                else
                {
                    _tabItemReposition.Visibility = Visibility.Collapsed;
                }
                //公共头函数
                ContentControl _contentRight = (UserControl)_tabControl.Template.FindName("BattleHeaderRightControl", _tabControl);

                _filterControl = new QueryFilterControl();

                _contentRight.Content = _filterControl;
                // Each query control starts on the main broker account; the reposition query is
                // updated only when its tab is visible.
                var broker = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                _qryArbitrageStrategyControl.ChangeAccount(broker);
                _qrySmartTradeControl.ChangeAccount(broker);
                if (_tabItemReposition.IsVisible)
                {
                    _qryReposition.ChangeAccount(broker);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"StrategyManagementControl_Loaded error: {ex.Message}");
            }
        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount account)
        {
            // A null account is ignored, so the views keep showing the previous account.
            if (account == null) return;
            // The event may come from any thread, so the control updates are queued to the UI
            // thread; unlike Loaded, this always updates the reposition query.
            Dispatcher.InvokeAsync(() =>
            {
                _qryArbitrageStrategyControl.ChangeAccount(account);
                _multiAccountsControl.SetAccount(account);
                _qryReposition.ChangeAccount(account);
                _qrySmartTradeControl.ChangeAccount(account);
            });
        }

        private void _iconClose_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closes the whole hosting window, not only this control.
            Window.GetWindow(this).Close();
        }

        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the check keeps a stale press
            // from raising an exception.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Window.GetWindow(this).DragMove();
            }
        }

        private async void _btnArbitrageClear_Click(object sender, RoutedEventArgs e)
        {
            // Cancellation is fully awaited before the legs are cleaned; if it throws, the cleanup
            // is skipped and the error is logged.
            try
            {
                // Both calls act on the account chosen in the multi-account selector, not on the
                // main broker account.
                await DiyArbiOrderManager.Instance.CancelAllOrders(_multiAccountsControl.SelectedAccount);
                await DiyArbiPosManager.Instance.CleanLames(_multiAccountsControl.SelectedAccount);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"_btnArbitrageClear_Click error: {ex.Message}");
            }
        }

        private void _btnArbitrageOrder_Click(object sender, RoutedEventArgs e)
        {
            // Opening the order window is left to the trade entry service.
            AppService.GetService<ITradeEntryService>().ShowArbitrageOrderWindow();
        }

      

        private void _btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Opens the main window on its login dialog; the overlay then updates through
            // TraderChanged once a trader logs in.
            AppService.GetService<ITradeEntryService>().ShowFuturewMainWindow(StartType.LoginDialog);
        }

        #region
        public void Dispose()
        {
            // The handlers removed here match the ones added in the constructor; wrapping one in a
            // new Action does not matter, because delegate removal compares target and method.
            AppService.GetService<ITradeCallerManagerService>().TraderChanged -= Trader_TraderChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            // Only the smart trade and reposition queries are disposed here.
            _qrySmartTradeControl.Dispose();
            _qryReposition.Dispose();
        }
        #endregion

        private void _borderUnLogin_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void _tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public void SetSelectedIndex(int index)
        {
            if (_tabControl != null)
            {
                // An out-of-range index is ignored: with three tabs, index 3 or -1 leaves the
                // selection unchanged.
                if (index >= 0 && index < _tabControl.Items.Count)
                {
                    _tabControl.SelectedIndex = index;
                }
            }
        }
    }
}
