using System.Windows;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl.WebIntegration
{
    /// <summary>
    /// The auth server's extra check of a risky login (its error -10510), as a web page in a dialog
    /// over the login window: the page's call "success" ends the dialog with true, closing it ends
    /// the login. No address of the page is known, so the dialog opens blank.
    /// </summary>
    public class LoginRiskCefWindow : PrivotecWindow
    {
        private readonly CefWPFBrowser _browser = new CefWPFBrowser(DispatchType.LogDispatch);

        public LoginRiskCefWindow(PrivotecWindow owner) : base(true, false)
        {
            Title = "登录安全验证";
            Width = 420;
            Height = 480;
            Content = _browser;
            if (owner != null)
            {
                Owner = owner;
            }
            WindowStartupLocation = Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            _browser.WebControlCallEvent += OnWebCall;
            Closed += (s, e) =>
            {
                _browser.WebControlCallEvent -= OnWebCall;
                _browser.CefDisposed();
            };
        }

        private void OnWebCall(string type, object params1, object params2)
        {
            if (string.Equals(type, "success", StringComparison.OrdinalIgnoreCase))
            {
                Dispatcher.Invoke(() => DialogResult = true);
            }
        }
    }
}
