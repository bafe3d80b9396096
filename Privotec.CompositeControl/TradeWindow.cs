using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Flight.Base;
using Privotec.Interface;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The window of the trading screens. A main window (the trade main windows, account analysis)
    /// keeps its resize border; the other trade windows and dialogs are fixed in size unless the
    /// caller sets ResizeMode itself. As a HotKeyWindow, its key presses reach the handlers its screen
    /// adds through HotKeyRegister, with the hotkey they stand for.
    /// </summary>
    public class TradeWindow : HotKeyWindow, IHotKeyboardGlobal
    {
        public TradeWindow(bool isMain)
        {
            IsMain = isMain;
            ResizeMode = isMain ? ResizeMode.CanResize : ResizeMode.NoResize;
        }

        /// <summary>
        /// True for a main window with a resize border.
        /// </summary>
        public bool IsMain { get; }

        /// <summary>
        /// The program's own icon, for the caption bars the trade windows draw themselves.
        /// </summary>
        protected static ImageSource CreateIconImageSource()
        {
            using var icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetEntryAssembly().Location);
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// A browser for the window's content (a web page shown in a trade window), its page calls
        /// dispatched on the browser's thread.
        /// </summary>
        protected WebIntegration.CefWPFBrowser GetWinformBrowser()
        {
            return new WebIntegration.CefWPFBrowser(WebIntegration.DispatchType.CEF);
        }

        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

        /// <summary>
        /// The window's background follows the theme brush <paramref name="brushKey"/>.
        /// </summary>
        public void SetBackgroundKey(string brushKey)
        {
            SetResourceReference(BackgroundProperty, brushKey);
        }

        /// <summary>
        /// Shows the window modally over its owner (else the active window), which is dimmed by a
        /// dark layer until the dialog closes.
        /// </summary>
        public bool? ShowDialogWithLayer()
        {
            var owner = Owner ?? Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != this);
            Window layer = null;
            if (owner != null && owner.IsLoaded && owner.WindowState != WindowState.Minimized)
            {
                var topLeft = owner.WindowState == WindowState.Maximized ? new Point(0, 0) : new Point(owner.Left, owner.Top);
                layer = new Window
                {
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = new SolidColorBrush(Color.FromArgb(0x66, 0, 0, 0)),
                    ShowInTaskbar = false,
                    ResizeMode = ResizeMode.NoResize,
                    Owner = owner,
                    Left = topLeft.X,
                    Top = topLeft.Y,
                    Width = owner.ActualWidth,
                    Height = owner.ActualHeight,
                };
                layer.Show();
                Owner = layer;
                if (WindowStartupLocation == WindowStartupLocation.Manual) WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            try
            {
                return ShowDialog();
            }
            finally
            {
                layer?.Close();
            }
        }

        /// <summary>
        /// The same as ShowDialogWithLayer.
        /// </summary>
        public bool? ShowDialogWithMatte() => ShowDialogWithLayer();
    }
}
