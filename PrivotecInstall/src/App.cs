using System;
using System.Windows;
using PrivotecControl;

namespace PrivotecInstall
{
    /// <summary>
    /// The installer's start: one borderless window holding the wizard, which draws its own title
    /// bar; the window is dragged by any free spot.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new App();
            var window = new Window
            {
                Title = ProductInfo.Current.ProductName,
                Icon = InstallWidget.CreateIconImageSource(),
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new InstallWidget(args)
            };
            window.MouseLeftButtonDown += (sender, e) => window.DragMove();
            app.Run(window);
        }
    }
}
