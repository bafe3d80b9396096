using System.Windows;
using Privotec.CompositeControl.WebIntegration;
using Privotec.UI.Controls;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The pop-up's web window: the notice's page (or its HTML text) in a browser window of the
    /// given size, owned by <c>ownerWindow</c>.
    /// </summary>
    public partial class NotificationPopu
    {
        private void ShowWebDialog(string url, bool loadHtmlFirst, Window ownerWindow, double width, double height)
        {
            var window = new PrivotecWindow(true, false) { Width = width, Height = height, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            window.EnableEscapeQuit();
            var browser = new CefWPFBrowser(DispatchType.CEF, DispatchType.ENGINE) { Background = System.Windows.Media.Brushes.White };
            if (loadHtmlFirst)
                browser.loadHtml(url);
            else
                browser.Url = url;
            window.Content = browser;
            if (ownerWindow != null && ownerWindow.IsLoaded)
                window.Owner = ownerWindow;
            window.Closed += (sender, e) => browser.CefDisposed();
            window.Show();
        }
    }
}
