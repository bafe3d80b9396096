using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl.SystemSetting
{
    /// <summary>
    /// The system settings window, one at a time. It holds the settings its callers open
    /// it for: the trade lock (switched through ITradeLockManagerService), its switch and idle
    /// minutes saved as TradeLockSetting.
    /// </summary>
    public class SystemSettingWindow
    {
        private static SystemSettingWindow instance;
        private CheckBox tradeLockBox;

        public static SystemSettingWindow GetInstance() => instance ?? (instance = new SystemSettingWindow());

        /// <summary>
        /// The window while it is open, else the last one shown (null before the first).
        /// </summary>
        public PrivotecWindow PrivotecWindow { get; private set; }

        public bool Visible => PrivotecWindow != null && PrivotecWindow.IsVisible;

        /// <summary>
        /// Shows the window modally over a dimmed owner.
        /// </summary>
        public bool? ShowDialogWithLayer()
        {
            var window = new TradeWindow(false)
            {
                Width = 420,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            window.SetTitleContent("系统设置");
            window.EnableEscapeQuit();
            window.Content = MakeContent();
            PrivotecWindow = window;
            return window.ShowDialogWithLayer();
        }

        /// <summary>
        /// Puts the focus on the trade lock switch.
        /// </summary>
        public void SetTradeLockFocus()
        {
            tradeLockBox?.Focus();
        }

        private UIElement MakeContent()
        {
            var service = AppService.GetService<ITradeLockManagerService>();
            tradeLockBox = new CheckBox { Content = "开启交易锁", IsChecked = TradeLockSetting.IsOn, Margin = new Thickness(0, 8, 0, 0) };
            var minutesBox = new TextBox { Text = TradeLockSetting.Minutes, Width = 60, Margin = new Thickness(0, 8, 0, 0) };
            tradeLockBox.Checked += (s, e) => { TradeLockSetting.Save(true, minutesBox.Text); service?.TradeLockStatusChange(true); };
            tradeLockBox.Unchecked += (s, e) => { TradeLockSetting.Save(false, minutesBox.Text); service?.TradeLockStatusChange(false); };
            minutesBox.TextChanged += (s, e) => TradeLockSetting.Save(tradeLockBox.IsChecked == true, minutesBox.Text);
            var panel = new StackPanel { Margin = new Thickness(20, 16, 20, 20) };
            panel.Children.Add(new TextBlock { Text = "交易安全" });
            panel.Children.Add(tradeLockBox);
            panel.Children.Add(new TextBlock { Text = "无操作锁定时间（分钟）", Margin = new Thickness(0, 8, 0, 0) });
            panel.Children.Add(minutesBox);
            return panel;
        }
    }
}
