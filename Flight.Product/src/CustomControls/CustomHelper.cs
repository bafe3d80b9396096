/*
 * Static helpers shared by the custom trade widgets. They build a menu item that opens the
 * multi-account manager, toggle the keyboard and mouse order windows, return deferred actions that
 * open a trade settings page for one account, resize the widget container that hosts an element,
 * and build two overlay borders. Several helpers report a usage event through CbasCenter after
 * opening a window. Keyboard ordering takes one of two paths, chosen by the configuration of the
 * account whose Id is "0": a dedicated window, or a message sent through ApiController after the
 * default volume is loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// 自定义工具类
    /// </summary>
    public static class CustomHelper
    {
        /// <summary>
        /// 交易组（多账户）管理入口
        /// </summary>
        /// <returns></returns>
        public static DiyMenuItem CreateMultiAccountMenuItem()
        {
            // The second argument is the item's checked state, so this entry starts unchecked;
            // choosing it runs DoOpenMultiAccountWindow.
            return new DiyMenuItem("交易组（多账户）管理", false, DoOpenMultiAccountWindow);
        }

        /// <summary>
        /// 打开交易组（多账户）管理窗口
        /// </summary>
        public static void DoOpenMultiAccountWindow()
        {
            AppService.GetService<ITradeEntryService>().ShowMultiAccoutWindow();
            // After the window is shown, a usage event is sent with keyboard input, no mouse input
            // and a label path naming the widget, the menu and the entry.
            CbasCenter.SendCbas(4356, FKeyInput.KeyBoard, default(FMouseInput),
            new[]{
                "自定义交易组件",
                "菜单",
                "交易组管理"});
        }

        /// <summary>
        /// 打开快捷下单组件
        /// </summary>
        public static void OpenKeyBoardOrderWindow(int volumn = 1, bool isSetDefaultVolum = true)
        {
            // Only the account config with Id "0" is consulted; if it is absent or KeyBoardEmed is
            // false, the else branch opens the order bar instead of the window.
            AccountConfig account = AppService.ConfigAccessor.Get<TradePersonConfig>(null).Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (account != null && account.KeyBoardEmed)
            {
                // This is a toggle: an open window is closed, and a new one is made only when none
                // is open.
                KeyBoardOrderWindow win = AppManager.GetInstance().GetOpenedWin<KeyBoardOrderWindow>();
                if (win == null)
                {
                    // A new window is created only while
                    // KeyBoardTradeManager.KeyBoardOrderUserControl is null, so otherwise the call
                    // does nothing; volumn and isSetDefaultVolum reach only a newly built window.
                    if (KeyBoardTradeManager.KeyBoardOrderUserControl == null)
                    {
                        win = new KeyBoardOrderWindow(volumn, isSetDefaultVolum);
                        win.Show();
                    }
                }
                else
                {
                    win.Close();
                }
            }
            else
            {
                // The task is not awaited, so this method returns before the default volume has
                // been fetched.
                var task = OpenTradeKeyboardOrderBar();
            }
        }

        /// <summary>
        /// 打开快捷下单
        /// </summary>
        /// <returns></returns>
        private static async System.Threading.Tasks.Task OpenTradeKeyboardOrderBar()
        {
            // The default volume for the user's main code on the main broker account is stored
            // before the open message is sent.
            KeyBoardTradeManager.Volumn = await TradeHelper.GetDefaultVolume(UserManager.Current.MainCode, AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            ApiController.Instance.SendAsync(MsgType.OpenTradeKeyboardOrderBar, "True");
        }

        /// <summary>
        /// 打开旋风下单组件
        /// </summary>
        public static void OpenMouseOrderWindow()
        {
            // Toggle with three outcomes: no window opens one, a minimized window is restored, and
            // a visible one is closed.
            MouseOrderWindow win = AppManager.GetInstance().GetOpenedWin<MouseOrderWindow>();
            if (win == null)
            {
                win = new MouseOrderWindow();
                win.Show();
                // The event's first label depends on whether CompanyCollection.IsMoNi is true for
                // the main broker account; the event is sent only when a new window opens.
                if (CompanyCollection.IsMoNi(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
                {
                    CbasCenter.SendCbas(569, FKeyInput.KeyBoard, FMouseInput.Menu,
                                                new[]{"模拟交易",
                           "打开旋风下单"});
                }
                else
                {
                    CbasCenter.SendCbas(569, FKeyInput.KeyBoard, FMouseInput.Menu,
                                                new[]{"实盘交易",
                           "打开旋风下单"});
                }
            }
            else
            {
                if (win.WindowState == WindowState.Minimized)
                {
                    win.WindowState = WindowState.Normal;
                }
                else
                {
                    win.Close();
                }
            }
        }

        /// <summary>
        /// Returns a closure over the account so the settings page opens later, for example as a
        /// menu callback; the three factories differ only in the SettingType passed on.
        /// </summary>
        public static Action DoTradeSetting(BrokerAccount account)
        {
            return delegate ()
            {
                CustomHelper.DoTradeSetting(account, SettingType.TradeSetting);
            };
        }

        public static Action DoStopOrderSetting(BrokerAccount account)
        {
            return delegate ()
            {
                CustomHelper.DoTradeSetting(account, SettingType.StopOrderSetting);
            };
        }

        public static Action DoConditionSetting(BrokerAccount account)
        {
            return delegate ()
            {
                CustomHelper.DoTradeSetting(account, SettingType.ConditionOrderSetting);
            };
        }

        public static void DoTradeSetting(BrokerAccount account, SettingType settingType)
        {
            LayoutWindowManager.GetWindowWithInCursor();
            // Opens the settings window for this account at the page chosen by settingType.
            AppService.GetService<IWindowManageService>().ShowTradeSettingWindow(account, settingType);
        }

        /// <summary>
        /// Climbs exactly three parents: element, a FrameworkElement, a TabControl, then a
        /// DiyWidgetContainer; any other chain leaves everything unchanged. A value of zero or
        /// below skips that dimension, so SetContainerSize(width: 400) changes only Width, and
        /// height sets ContentHeight rather than Height.
        /// </summary>
        public static void SetContainerSize(this FrameworkElement element, double width = 0, double height = 0)
        {
            if (element.Parent is FrameworkElement p)
            {
                if (p.Parent is TabControl tb)
                {
                    if (tb.Parent is DiyWidgetContainer diyWidget)
                    {
                        if (width > 0)
                        {
                            diyWidget.Width = width;
                        }
                        if (height > 0)
                        {
                            diyWidget.ContentHeight = height;
                        }
                    }
                }
            }
        }

        public static Border GetLoginBorder(string text, string iconKey = "GeometryGroup.Connect", IconSizePattern sizePattern = IconSizePattern.Normal, int fontSize = 13)
        {
            //填充界面
            Border border = new Border();
            // Starts hidden, so the caller must show it while a connection is pending.
            border.Visibility = Visibility.Hidden;
            // The background is the Gray6 brush at 15% opacity.
            var colorKey = Privotec.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Gray6, 0.15);
            border.SetBackgroundKey(colorKey);
            StackPanel panel = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            //图标
            var icon = new PrivotecIcon(iconKey, BrushKeys.C3, BrushKeys.C3)
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                SizePattern = sizePattern
            };
            TextBlock textBlock = new TextBlock
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = fontSize,
                Text = text
            };
            //旋转动画
            DoubleAnimation doubleAnimation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
            // Together with the 0 to 360 animation over one second, the icon turns once per second
            // without stopping.
            doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
            RotateTransform rotateTransform = new RotateTransform();
            icon.RenderTransform = rotateTransform;
            // Rotating about the centre (0.5, 0.5) spins the icon in place instead of swinging it
            // around its top-left corner.
            icon.RenderTransformOrigin = new Point(0.5, 0.5);
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
            ///添加连接中文字和图标
            panel.Children.Add(icon);
            panel.Children.Add(textBlock);
            border.Child = panel;
            return border;
        }

        /// <summary>
        /// Builds an overlay that blocks the trade view while account analysis runs, with a message
        /// and a button to stop it.
        /// </summary>
        public static Border GetAccountAnalyzeLayout()
        {
            var panel = new StackPanel() { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
            var textBlock = new TextBlock() { Text = "账户分析计算过程中无法使用交易相关功能", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(20, 0, 20, 20) };
            textBlock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            textBlock.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Bigger);
            textBlock.SetForegroundKey(BrushKeys.C2);
            var button = new Button { Height = 32, Width = 108, Padding = new Thickness(0), Content = "停止账户分析", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            button.Click += OnAccountAnalyzeBtnClick;
            panel.Children.Add(textBlock);
            panel.Children.Add(button);
            // Background is the F1 brush at 80% opacity, so the covered content shows faintly
            // through.
            var key = Privotec.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(Privotec.UI.BrushKeys.F1, 0.8);
            var bor = new Border();
            bor.SetBackgroundKey(key);
            bor.Child = panel;
            // Visibility is read once, when the overlay is built; later changes in IsProcessing
            // are not applied here.
            if (AccountAnalyzeManager.Instance.IsProcessing)
            {
                bor.Visibility = Visibility.Visible;
            }
            else
            {
                bor.Visibility = Visibility.Collapsed;
            }
            return bor;
        }

        private static void OnAccountAnalyzeBtnClick(object sender, RoutedEventArgs e)
        {
            // Runs the stop action registered on AccountAnalyzeManager; if none is registered, the
            // click does nothing.
            AccountAnalyzeManager.Instance.ExitAccountAnalyze?.Invoke();
        }
    }
}
