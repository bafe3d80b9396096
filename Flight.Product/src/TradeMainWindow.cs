/*
 * Hosts the trading widget in a caption-less, non-draggable window whose size, position and width
 * limits follow the user's saved settings and the current panel layout. The constructor settles
 * the main contract code, builds the widget, restores the saved size and position, then applies
 * the layout limits. UpdateLayoutState recomputes those limits whenever UserManager reports a
 * layout change, and passes them through SetSize and SetWidth. Size and position flow back into
 * UserManager on each resize and whenever the window becomes hidden. Key presses from both the
 * window and the widget share one hotkey handler, and hosts hide or restore the window by
 * detaching and re-attaching the widget instead of closing it.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.CustomControls;
using Flight.Sdk;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Flight.Product
{
    /// <summary>
    /// Registers itself with AppManager and implements IHotKeyboardGlobal, so its hotkey handler
    /// can also be called directly.
    /// </summary>
    public class TradeMainWindow : TradeWindow, IHotKeyboardGlobal
    {
        private TradeMainWidget tradeMainWidget;
        /// <summary>
        /// The window's only content; the widget is added to it and removed from it at run time.
        /// </summary>
        private DockPanel _mainPanel = new DockPanel
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
        };

        /// <summary>
        /// Holds the latest window size; every entry is written under the PositionBoard key,
        /// whatever layout is active.
        /// </summary>
        private Dictionary<string, Size> _layoutSize = new Dictionary<string, Size>();

        public TradeMainWindow(bool is_need_resize_border = false) : base(is_need_resize_border)
        {
            HideCaptionBar();
            // Overwrites any earlier reference, so code reaching AppManager gets the most recently
            // constructed window as both TradeMainWindow and ParentWindow.
            AppManager.GetInstance().TradeMainWindow = this;
            AppManager.GetInstance().ParentWindow = this;

            // Runs before the widget is created, so any replacement main code is published before
            // the widget exists.
            SetMainCode();

            tradeMainWidget = new TradeMainWidget();
            _mainPanel.Children.Add(tradeMainWidget);
            // 监听设置窗口状态
            tradeMainWidget.SetWindowState += SetWindowState;

            Content = _mainPanel;
            // Manual sizing lets the saved size and SetSize decide the width and height, rather
            // than the widget's desired size.
            SizeToContent = SizeToContent.Manual;

            //窗体拖拽被禁用
            DisableDragging();

            ResizeMode = ResizeMode.CanResize;

            // The window gets its own taskbar button only in the standalone product.
            SetShowInTaskbar(ApiController.Instance.ProductType == ProductType.Standalone);
            UserManager.Current.LayoutChangedNew += UpdateLayoutState;

            var size = UserManager.Current.WindowSize;
            Width = size.Width;
            Height = size.Height;

            // Needs the size set just above, because it checks whether the whole window fits on a
            // screen at the saved point.
            SetWindowPoint(size);

            // Applies the width limits for the current layout straight away, without waiting for a
            // LayoutChangedNew event.
            UpdateLayoutState(UserManager.Current.TraderLayoutIndexNew);

            Loaded += TradeMainWindow_Loaded;
            Closing += TradeMainWindow_Closing;
            SizeChanged += TradeMainWindow_SizeChanged;
            IsVisibleChanged += TradeMainWindow_IsVisibleChanged;
            // The window and the widget raise separate key events, and both are routed to the same
            // handler.
            PreviewKeyDownAction += TradeMainWindowHotKey;
            tradeMainWidget.PreviewKeyDownAction += TradeMainWindowHotKey;

        }

        /// <summary>
        /// Derives the window's width, MinWidth and MaxWidth from the visible panels; the limits
        /// change only when the layout changes.
        /// </summary>
        private void UpdateLayoutState(string value)
        {
            List<TradeLayoutControlType> list = UserManager.Current.GetControlsType();
            tradeMainWidget.TradeWidget.UpdateLayoutVisibility(list);
            // The minimum starts 2 wider than the maximum; both then grow by the same board
            // widths.
            double preMinWidth = tradeMainWidget.TradeWidget.TradePanelWidth + 2;
            double preMaxWidth = tradeMainWidget.TradeWidget.TradePanelWidth;
            if (list.Contains(TradeLayoutControlType.QuoteBoard))
            {
                preMinWidth += tradeMainWidget.TradeWidget.BoardPanelWidth;
                preMaxWidth += tradeMainWidget.TradeWidget.BoardPanelWidth;
            }

            if (list.Contains(TradeLayoutControlType.SmartTradeBoard))
            {
                preMinWidth += tradeMainWidget.TradeWidget.SmartTradePanelWidth;
                preMaxWidth += tradeMainWidget.TradeWidget.SmartTradePanelWidth;
            }

            var size = UserManager.Current.WindowSize;
            // With the position board the window becomes freely widenable (MaxWidth 5000) and its
            // MinWidth is the panel total plus 200. For example, with a trade panel of 300, a
            // quote board of 200, a position panel of 400 and a saved width of 450, the width
            // becomes 902 and MinWidth 700. A saved width of 1000 is kept as the width instead.
            if (list.Contains(TradeLayoutControlType.PositionBoard))
            {
                if (size.Width <= preMinWidth)
                {
                    preMinWidth += tradeMainWidget.TradeWidget.PositionPanelWidth;
                    preMaxWidth += 200;
                }
                else
                {
                    preMinWidth = size.Width;
                    preMaxWidth += 200;
                }

                // SetSize takes (width, maxWidth, minWidth, height), so preMaxWidth is passed as
                // the minimum here. A saved height of 0 falls back to 400.
                SetSize(preMinWidth, 5000, preMaxWidth, size.Height == 0 ? 400 : size.Height);
            }
            else
            {
                // Without the position board, MaxWidth and MinWidth both equal the panel total, so
                // the user cannot resize the width.
                SetSize(preMinWidth, preMaxWidth, preMaxWidth, size.Height == 0 ? 400 : size.Height);
            }
        }

        /// <summary>
        /// Lets the widget maximize, minimize or restore the window, since the window has no
        /// caption bar of its own.
        /// </summary>
        private void SetWindowState(WindowState windowState)
        {
            WindowState = windowState;
        }

        /// <summary>
        /// Restores the saved top-left corner, but only if a window of the given size fits on a
        /// screen there.
        /// </summary>
        private void SetWindowPoint(Size size)
        {
            Point windowPoint = UserManager.Current.WindowPoint;
            if (ScreenHelper.IsPointWithinScreen(windowPoint, size.Width, size.Height))
            {
                Left = windowPoint.X;
                Top = windowPoint.Y;
            }
            else
            {
                // The fallback uses the working area of the monitor that holds the application's
                // main window.
                var workingArea = ScreenHelper.GetDpiAdaptiveWorkingAreaFromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
                var height = workingArea.Bottom;
                this.Left = workingArea.X;
                // Places the window 100 above the bottom of the working area, clamped to its top
                // edge. For example, with a working area from 0 to 1040 and a height of 600, Top
                // becomes 340; with a height of 1000 it would be -60, so Top becomes 0.
                var topSet = height - size.Height - 100;
                this.Top = topSet < workingArea.Y ? workingArea.Y : topSet;
            }
        }

        private void TradeMainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
            {
                // Saves the size and position each time the window is hidden, including when
                // RemoveTradeMainWidget collapses it.
                RecordWidowsize();
            }
        }

        private void TradeMainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_layoutSize.ContainsKey(TradeLayoutControlType.PositionBoard.ToString()))
            {
                _layoutSize[TradeLayoutControlType.PositionBoard.ToString()] = e.NewSize;
            }
            else
            {
                _layoutSize.Add(TradeLayoutControlType.PositionBoard.ToString(), e.NewSize);
            }
            // Keeps UserManager's saved size current on every resize, which is the size
            // UpdateLayoutState reads next.
            UserManager.Current.WindowSize = e.NewSize;
        }

        /// <summary>
        /// Cases that set e.Handled stop further routing of the key. Cases that break without it,
        /// and any hotkey not listed, leave the key for other handlers.
        /// </summary>
        public void TradeMainWindowHotKey(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            switch (hotkeyEnum)
            {
                case HotkeyEnum.Next_Tab:
                    // Next_Tab is the only trading shortcut that also requires the Pc product.
                    // Each shortcut here is forwarded only while the widget is visible.
                    if (tradeMainWidget.IsVisible && ApiController.Instance.ProductType == ProductType.Pc)
                    {
                        ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.Next_Tab);
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        return;
                    }

                    break;
                case HotkeyEnum.Previous_Tab:
                    if (tradeMainWidget.IsVisible)
                    {
                        ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.Previous_Tab);
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        return;
                    }

                    break;
                case HotkeyEnum.Quantity_Reduce_By_One:
                    if (tradeMainWidget.IsVisible)
                    {
                        ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.Quantity_Reduce_By_One);
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        return;
                    }

                    break;
                case HotkeyEnum.Quantity_Increase_By_One:
                    if (tradeMainWidget.IsVisible)
                    {
                        ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.Quantity_Increase_By_One);
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        return;
                    }

                    break;
                case HotkeyEnum.Quantity_Reduce_By_Step:
                    if (tradeMainWidget.IsVisible)
                    {
                        ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.Quantity_Reduce_By_Step);
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        return;
                    }

                    break;
                case HotkeyEnum.Quantity_Increase_By_Step:
                    if (tradeMainWidget.IsVisible)
                    {
                        ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.Quantity_Increase_By_Step);
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        return;
                    }

                    break;
                case HotkeyEnum.Price_Reduce_By_One:
                    if (tradeMainWidget.IsVisible)
                    {
                        ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.Price_Reduce_By_One);
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        return;
                    }

                    break;
                case HotkeyEnum.Price_Increase_By_One:
                    if (tradeMainWidget.IsVisible)
                    {
                        ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.Price_Increase_By_One);
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        return;
                    }

                    break;
                case HotkeyEnum.Hot_Level:
                    {
                        // The key is ignored while typing in a text box or when the window is
                        // embedded.
                        if (Keyboard.FocusedElement is TextBoxBase || AppManager.GetInstance().Embed)
                        {
                            return;
                        }

                        // Only the Pc product notifies the host and marks the key handled. The
                        // guide window below still opens for every product that gets this far.
                        if (ApiController.Instance.ProductType == ProductType.Pc)
                        {
                            ApiController.Instance.SendAsync(MsgType.TMsg_Hotkey_LogoStateChange, HotkeyEnum.Hot_Level.ToString());
                            HotKeyManager.SendAction(hotkeyEnum);
                            e.Handled = true;
                        }

                        BSMarkGuideWindow.ShowWindow(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                        break;
                    }
                // These keys always notify the host with the hotkey's name and are handled,
                // whether or not the widget is visible.
                case HotkeyEnum.Account_Detail:
                case HotkeyEnum.Market_Details:
                case HotkeyEnum.Market_MasterSummary:
                case HotkeyEnum.Market_Ranking:
                case HotkeyEnum.Home:
                case HotkeyEnum.Market_Overview:
                    ApiController.Instance.SendAsync(MsgType.TMsg_Hotkey_LogoStateChange, hotkeyEnum.ToString());
                    HotKeyManager.SendAction(hotkeyEnum);
                    e.Handled = true;
                    return;
                case HotkeyEnum.TradeCondition:
                    {
                        e.Handled = true;
                        AppService.GetService<IConditionInteractHelperService>().ShowConditionWindow("", AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), null, false);
                        // Reports the action through CbasCenter; the code and labels are passed as
                        // they are.
                        CbasCenter.SendCbas(25063, FKeyInput.数字, FMouseInput.主窗口, "三键下单", "条件单");
                        HotKeyManager.SendAction(hotkeyEnum);
                        break;
                    }
                case HotkeyEnum.TradeDrawLine:
                    {
                        e.Handled = true;
                        AppService.GetService<IConditionInteractHelperService>().OpenConditionLineSetWin(string.Empty);
                        CbasCenter.SendCbas(25064, FKeyInput.数字, FMouseInput.主窗口, "三键下单", "画线下单");
                        HotKeyManager.SendAction(hotkeyEnum);
                        break;
                    }
                case HotkeyEnum.TradeStopLoss:
                    {
                        StopLossOpenWindow.ShowStopLossOpenWindow(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                        CbasCenter.SendCbas(25065, FKeyInput.数字, FMouseInput.主窗口, "三键下单", "止损开仓");
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                        break;
                    }
                // Swallows the key without any other action.
                case HotkeyEnum.Flat_Price:
                    e.Handled = true;
                    break;
                case HotkeyEnum.KeyBoardOrder:
                    {
                        CustomHelper.OpenKeyBoardOrderWindow(1, true);
                        e.Handled = true;
                        break;
                    }
                case HotkeyEnum.MouseOrder:
                    {
                        CustomHelper.OpenMouseOrderWindow();
                        e.Handled = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Asks the parent for stop and condition data once the window has loaded. On Pc the window
        /// becomes owned by the application's main window, so WPF keeps it above that window and
        /// minimizes it along with it.
        /// </summary>
        private void TradeMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ConsoleEvent.InvokeQryStopInfoToParent();
            ConsoleEvent.InvokeQryConditionInfoToParent();
            if (ApiController.Instance.ProductType == ProductType.Pc)
            {
                Owner = Application.Current.MainWindow;
            }
        }

        private void TradeMainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Unsubscribing stops UserManager from calling UpdateLayoutState on a closed window.
            // The widget reference is cleared afterwards, so the layout and sizing methods must
            // not run after Closing.
            UserManager.Current.LayoutChangedNew -= UpdateLayoutState;
            tradeMainWidget = null;
        }

        private void SetSize(double width, double maxWidth, double minWidth, double height = 0)
        {
            // MaxWidth is set first. If the new width is at or below the current minimum, the
            // minimum is lowered before the width is set; otherwise the width is set before the
            // minimum is raised. In both cases the old MinWidth never constrains the new width.
            MaxWidth = maxWidth;
            if (width <= MinWidth)
            {
                MinWidth = minWidth;
                SetWidth(width);
            }
            else
            {
                SetWidth(width);
                MinWidth = minWidth;
            }

            // A height of 0 or less leaves the current height unchanged.
            if (height > 0)
            {
                Height = height;
            }
        }

        private void SetWidth(double width)
        {
            Width = width;
            // The panels are re-laid out only when the width reads back exactly as requested.
            if (Width == width)
            {
                tradeMainWidget.TradeWidget.ResizeLayout(0);
            }
        }

        public void RemoveTradeMainWidget()
        {
            // The check avoids removing an element that is not a child, and lets
            // RemoveTradeMainWidget and AddTradeMainWidget be called repeatedly.
            if (_mainPanel.Children.Contains(tradeMainWidget))
            {
                _mainPanel.Children.Remove(tradeMainWidget);
            }

            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The one way a host request (the chart's trade button, an FTI request) brings the window
        /// forward: its widget back in place, shown, restored from the taskbar and activated.
        /// </summary>
        public void ActivateFromExternalRequest()
        {
            // Re-attaches the widget and sets Visibility to Visible before the IsVisible check.
            AddTradeMainWidget();
            if (!IsVisible)
            {
                Show();
            }
            // Showing the window does not change WindowState, so a minimized window has to be
            // restored separately before Activate.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
        }

        public void AddTradeMainWidget()
        {
            // The check prevents adding the widget twice; WPF rejects adding an element that
            // already has a parent.
            if (!_mainPanel.Children.Contains(tradeMainWidget))
            {
                _mainPanel.Children.Add(tradeMainWidget);
            }

            this.Visibility = Visibility.Visible;
        }

        internal void RecordWidowsize()
        {
            // A window that has never been laid out reports zero size, and the check keeps that
            // zero from overwriting the saved size. The position is saved in every case.
            if (ActualWidth != 0 && ActualHeight != 0)
            {
                UserManager.Current.WindowSize = new Size(ActualWidth, ActualHeight);
            }

            UserManager.Current.WindowPoint = new Point(Left, Top);
        }

        /// <summary>
        /// Keeps the saved main code only on Pc, with code linking on, an unlocked and valid code,
        /// and, for a combination contract, a counter that supports arbitrage. Any other case
        /// replaces it with the first symbol for the main account's counter type.
        /// </summary>
        private void SetMainCode()
        {
            var mainBrokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (mainBrokerAccount == null)
            {
                // With no main broker account, the saved main code is left untouched.
                return;
            }

            var code = new Code_F(UserManager.Current.MainCode.DisplayCode);
            var valueLink = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.LinkCode);
            //如果主码是套利合约,需要判断柜台是否支持套利
            if ((ApiController.Instance.ProductType != ProductType.Pc)
                || (code.IsBad)
                || ((code.ProductClass == ProductClass.Combination) && (!TradeHelper.SupportArbitrage(new List<CounterType>() { mainBrokerAccount.GetCounterType() })))
                || !valueLink
                || UserManager.Current.IsMainCodeLocked)

            {
                string symbol = TradeHelper.GetFirstSymbol(mainBrokerAccount.GetCounterType());
                if (string.IsNullOrWhiteSpace(symbol))
                {
                    // A blank first symbol leaves the saved main code unchanged.
                    return;
                }

                var code1 = new Code_F(symbol);
                MainCodeArgs eventArgs = new MainCodeArgs()
                {
                    newCode = code1
                };
                // The basic settings are switched to the new code's product class before the new
                // code is published through SetMaincodeAction.
                ConfigureKeys.SetBasicSettingssProduct(eventArgs.newCode.ProductClass);
                UserManager.Current.SetMaincodeAction(eventArgs);
            }
        }
    }
}
