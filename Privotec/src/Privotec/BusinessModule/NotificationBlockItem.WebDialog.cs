using System.Windows;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Sdk.ModuleModel;
using Privotec.UI.Controls;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The notice item's web window: the notice's page (or its HTML text) in a browser window of
    /// the given size, owned by the item's window; one at a time, a second click navigates it.
    /// </summary>
    public partial class NotificationBlockItem
    {
        protected void OnShowWebDialog(string url, bool loadHtmlFirst, double width = 950, double height = 700)
        {
            if (cefWinform != null)
            {
                cefWinform.nagevite(url);
                return;
            }
            var window = new PrivotecWindow(true, false) { Width = width, Height = height, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            window.EnableEscapeQuit();
            cefWinform = new CefWPFBrowser(DispatchType.CEF, DispatchType.ENGINE) { Background = System.Windows.Media.Brushes.White };
            if (loadHtmlFirst)
                cefWinform.loadHtml(url);
            else
                cefWinform.Url = url;
            window.Content = cefWinform;
            window.Owner = this.GetOwnerWindow();
            window.Closed += (sender, e) =>
            {
                cefWinform?.CefDisposed();
                cefWinform = null;
            };
            window.Show();
        }
    }
}
