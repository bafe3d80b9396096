using System.Windows;
using Jalsavan.Sdk;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl.WebIntegration
{
    /// <summary>
    /// Opens the platform's web pages in their own windows.
    /// </summary>
    public static class CefWindowHelper
    {
        /// <summary>
        /// The user feedback page, over the owner window; closing the window frees the browser.
        /// </summary>
        public static void ShowCommonFeedbackWindow(Window owner)
        {
            var browser = new CefWPFBrowser(DispatchType.CEF) { Url = HttpManager.GetReplaceUrl(UrlType.FeedBackUrl) };
            var window = new PrivotecWindow(true, false)
            {
                Title = "用户反馈",
                Width = 800,
                Height = 600,
                Content = browser,
                Owner = owner,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
            };
            window.Closed += (s, e) => browser.CefDisposed();
            window.Show();
        }
    }
}
