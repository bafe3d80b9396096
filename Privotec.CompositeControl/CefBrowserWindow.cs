using System.Windows;
using Privotec.CompositeControl.WebIntegration;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A window showing one web page (the help pages of the trade windows). The title is the
    /// string resource named by titleKey until the caller sets its own; closing the window frees
    /// the browser.
    /// </summary>
    public class CefBrowserWindow : PrivotecWindow
    {
        public CefBrowserWindow(string url, string titleKey) : base(true, false)
        {
            Width = 900;
            Height = 640;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SetTitleContentByKey(titleKey);
            Browser = new CefWPFBrowser(DispatchType.CEF) { Url = url };
            Content = Browser;
            Closed += (s, e) => Browser.CefDisposed();
        }

        public CefWPFBrowser Browser { get; }
    }
}
