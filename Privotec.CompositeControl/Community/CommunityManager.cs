using System.Windows;
using Privotec.CompositeControl.WebIntegration;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl.Community
{
    /// <summary>
    /// Opens the community's web pages (posts, replies) in one community window, which a later
    /// page reuses while it is open.
    /// </summary>
    public class CommunityManager
    {
        public static CommunityManager CommunityInstance { get; } = new CommunityManager();

        private PrivotecWindow _window;

        private CefWPFBrowser _browser;

        /// <summary>
        /// Shows the page at url under title; mode is the window mode (a ComunityWindowType
        /// description), kept as the window's tag.
        /// </summary>
        public void ShowCommunityWindow(string title, string url, string mode)
        {
            if (_window == null)
            {
                _browser = new CefWPFBrowser(DispatchType.CEF);
                _window = new PrivotecWindow(true, false)
                {
                    Width = 900,
                    Height = 700,
                    Content = _browser,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                _window.Closed += (s, e) =>
                {
                    _browser.CefDisposed();
                    _browser = null;
                    _window = null;
                };
            }
            _window.Title = title;
            _window.Tag = mode;
            _browser.Url = url;
            _window.Show();
            _window.Activate();
        }
    }
}
