/*
 * Manages one captionless popup window at a time, kept out of the taskbar. ShowDetialWindow only
 * builds and configures the window with the given content, owner and width; it does not show it.
 * SetPosition then places the window near a screen point, moving it left or up when it would run
 * off the primary screen, and shows it. Closing the window clears its content and the field, so
 * the next ShowDetialWindow call builds a fresh window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Privotec.CompositeControl;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Sdk;
using Privotec.UI.Controls;
using Privotec.Util;

namespace Privotec.BusinessModule;

    public class web_windows_show
    {
        public PrivotecWindow web_window;
        CefWPFBrowser cefWinform;

        public web_windows_show()
        {

        }

        public void ShowDetialWindow(FrameworkElement cn, UserControl content, double width = 355, double height = 255, bool noResize = false)
        {
            // While a window exists, later calls change nothing, so new content or sizes are
            // ignored until it is closed.
            if (web_window == null)
            {
                web_window = new PrivotecWindow(isUseShadow: true, isFixSize: false);
                web_window.EnableEscapeQuit();
                web_window.Focus();
                web_window.Content = content;
                web_window.Width = width;
                web_window.WindowStartupLocation = WindowStartupLocation.Manual;
                web_window.Owner = Window.GetWindow(cn);
                web_window.SetShowInTaskbar(false);
                web_window.HideCaptionBar();
                if (noResize)
                    web_window.ResizeMode = ResizeMode.NoResize;


                web_window.Loaded += (object sender2, RoutedEventArgs e2) =>
                {
                    web_window.BorderThickness = new Thickness(1);
                    // After loading, the window's height follows its content.
                    web_window.SizeToContent = SizeToContent.Height;
                };

                web_window.Closed += (object sender3, EventArgs e3) =>
                {
                    web_window.Content = null;
                    web_window = null;
                };
            }

        }

        public void SetPosition(System.Windows.Point pt)
        {
            if (web_window == null) return;

            RankControl content = web_window.Content as RankControl;
            // pt is divided by dpi_scale to get the window's Left and Top, while the screen size
            // is multiplied by it so it can be compared with pt directly. E.g. with scale 1.5 and
            // a 1280-wide screen, screenW is 1920. pt.X 1800 plus 264 exceeds that, so Left
            // becomes 1200 - 274 = 926.
            Point point = new Point(pt.X / OS.dpi_scale, pt.Y / OS.dpi_scale);
            var screenW = System.Windows.SystemParameters.PrimaryScreenWidth * OS.dpi_scale;
            var screenH = System.Windows.SystemParameters.PrimaryScreenHeight * OS.dpi_scale;
            var height = content.MinHeight + 2;
            if (pt.X + 264 > screenW) //宽度
            {
                point.X = point.X - 264 - 10;
            }
            if (pt.Y + height > screenH) //高度
            {
                point.Y = point.Y - height;
            }
            web_window.Left = point.X;
            web_window.Top = point.Y;

            if (web_window.Visibility != Visibility.Visible)
                web_window.Show();
        }
    }
