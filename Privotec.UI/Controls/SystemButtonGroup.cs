using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A window's minimize, maximize and close buttons, acting on the window that holds them.
    /// notifyicon is the tray icon of the application's primary window (PrivotecWindow.init_notifyicon).
    /// </summary>
    public class SystemButtonGroup : StackPanel
    {
        public static System.Windows.Forms.NotifyIcon notifyicon;

        public SystemButtonGroup()
        {
            Orientation = Orientation.Horizontal;
            MinimizeButton = MakeButton("—", window => window.WindowState = WindowState.Minimized);
            MaximizeButton = MakeButton("□", window => window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized);
            CloseButton = MakeButton("✕", window => window.Close());
        }

        public Button MinimizeButton { get; }

        public Button MaximizeButton { get; }

        public Button CloseButton { get; }

        private Button MakeButton(string glyph, System.Action<Window> action)
        {
            var button = new WindowButton { Content = glyph, Width = 32 };
            button.Click += (s, e) =>
            {
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    action(window);
                }
            };
            Children.Add(button);
            return button;
        }
    }
}
