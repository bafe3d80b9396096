using System.Windows;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl.WebIntegration
{
    /// <summary>
    /// The page an advertisement links to, in a browser window over the owner. It keeps the
    /// advertisement it was opened from (the page's report function, the advertisement's place and
    /// id) for the page's calls; closing the window frees the browser.
    /// </summary>
    public class AdOperationCefWindow : PrivotecWindow
    {
        public string ReportFunction { get; }

        public string AdType { get; }

        public string AdId { get; }

        public AdOperationCefWindow(Window owner, string url, string reportFunction, string adType, string adId) : base(true, false)
        {
            ReportFunction = reportFunction;
            AdType = adType;
            AdId = adId;
            var browser = new CefWPFBrowser(DispatchType.CEF) { Url = url };
            Content = browser;
            Width = 1000;
            Height = 700;
            if (owner != null && owner.IsLoaded)
            {
                Owner = owner;
            }
            WindowStartupLocation = Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            Closed += (s, e) => browser.CefDisposed();
        }
    }
}
