/*
 * Maps window types to handlers that take a bool? request and do their work on the WPF dispatcher.
 * The constructor fills ActionList, and callers look up a WindowType and invoke its action.
 * OneWindow serves single-instance windows created on demand, and FuncWindow serves windows that
 * are only ever closed here. The multi-account and login handlers follow rules of their own.
 */
using Flight.API;
using Flight.Base;
using Flight.Product.MultiTrade;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    class WindowsMessageProcess
    {
        /// <summary>
        /// 窗口显示Key
        /// </summary>
        public Dictionary<WindowType, Action<bool?>> ActionList = new Dictionary<WindowType, Action<bool?>>();

        /// <summary>
        /// Each WindowType can be registered once, because Dictionary.Add throws on a duplicate key
        /// and would abort construction.
        /// </summary>
        public WindowsMessageProcess()
        {
           ActionList.Add(WindowType.Multiaccount, MultiAccountWindow);
           ActionList.Add(WindowType.Login, LoginWindow);
           ActionList.Add(WindowType.DiyArbitrageTrade, showOrClose => OneWindow(showOrClose, () => new DiyArbitrageTradeWindow(), w => w is DiyArbitrageTradeWindow));
           ActionList.Add(WindowType.StrategyManagement, showOrClose => OneWindow(showOrClose, StrategyManagementWindow, w => w.Content is StrategyManagementControl));
           FuncWindow<SettleQryAndMfyPwdWindow>(WindowType.SettleQryAndMfyPwd);
           FuncWindow<TranferAccountWindow>(WindowType.TranferAccount);
           FuncWindow<CFMMCWindow>(WindowType.CFMMC);
        }

        /// <summary>
        /// A function window of the trade main widget, which reads ShowWindow (FTIReq) and
        /// WindowsVisible (TradeMgrReq) itself: closed here on CloseWindow, which it leaves alone.
        /// </summary>
        void FuncWindow<T>(WindowType type) where T : TradeWindow
        {
            // Only false has an effect: the open window of type T, if any, is closed
            // asynchronously. True and null are ignored.
            ActionList.Add(type, showOrClose =>
            {
                if (showOrClose == false)
                {
                    Application.Current.Dispatcher.InvokeAsync(() => AppManager.GetInstance().GetOpenedWin<T>()?.Close());
                }
            });
        }

        /// <summary>
        /// A window Flight.Product keeps one of: opened or brought forward (true), closed (false) or either (null).
        /// </summary>
        void OneWindow(bool? showOrClose, Func<TradeWindow> create, Func<TradeWindow, bool> isIt)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The window is found by predicate among the open windows rather than tracked, so
                // one opened elsewhere also counts.
                var win = WindowsControlCenter.instance.ListWindows?.OfType<TradeWindow>().FirstOrDefault(isIt);
                // Absent with true or null opens one, and present with false or null closes it.
                // Present with true brings it forward, and absent with false reaches Activate on
                // null and does nothing.
                if (win == null && showOrClose != false)
                {
                    create().Show();
                }
                else if (win != null && showOrClose != true)
                {
                    win.Close();
                }
                else
                {
                    win?.Activate();
                }
            });
        }

        /// <summary>策略管理: the strategy management control in a trade window of its own.</summary>
        static TradeWindow StrategyManagementWindow()
        {
            var control = new StrategyManagementControl();
            var window = new TradeWindow(false) { Title = "策略管理", Content = control };
            // The control is disposed together with its window, so each new window gets a new
            // control from this factory.
            window.Closed += (s, e) => control.Dispose();
            return window;
        }

        /// <summary>
        /// Ignores showOrClose and toggles inside VerificationGuest's callback. It closes an open
        /// multi-account window, or else sends the CBAS event and opens a new one with ShowDialog,
        /// which blocks this dispatcher callback until the dialog closes.
        /// </summary>
        internal void MultiAccountWindow(bool? showOrClose)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                VerificationHelper.VerificationGuest(new Action(() =>
                {
                    //CBAS埋点
                    var win = AppManager.GetInstance().GetOpenedWin<MultiAccountWindow>();
                    if (win == null)
                    {
                        CbasCenter.SendCbas(4354, FKeyInput.SerialKey, FMouseInput.None,
                            "交易", "期货交易",
                            "交易组管理");

                        var multiWindow = new MultiAccountWindow();
                        multiWindow.ShowDialog();
                    }
                    else
                    {
                        win.Close();
                    }
                }));
            });
        }

        void LoginWindow(bool? showOrClose)
        {
            // Invoke is synchronous, so the caller waits until the change is done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                {
                    var win = AppManager.GetInstance().GetOpenedWin<LoginWindow>();
                    // Only an already open login window is affected; nothing creates one here.
                    if (win is null) return;
                    if (showOrClose == false)
                    {
                        win.Close();
                        return;
                    }
                    // Any value but false toggles visibility. A hidden or collapsed window becomes
                    // visible if it is loaded, and a visible one is collapsed, so true on a
                    // visible window hides it.
                    if (win.Visibility == Visibility.Collapsed || win.Visibility == Visibility.Hidden)
                    {
                        if (!win.IsLoaded) return;
                        win.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        win.Visibility = Visibility.Collapsed;
                    }
                }
            });
        }
 
    }
}
