using System.Windows;
using Privotec.CompositeControl.WebIntegration;
using Privotec.UI.Controls;

namespace Flight.Product.AccountAnalyze
{
    // The trade-detail pop-up the analysis page opens through AccountAnalyzeManager.ShowTradeDetailWindow.
    public partial class AccountAnalyzeWindow
    {
        /// <summary>
        /// The page asks to show (isShow true) or close the trade details at the address it gives:
        /// one detail window at a time, owned by this window, navigated again when already open.
        /// </summary>
        private void OnJsShowTradeDetailWindow(string url, bool isShow)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (!isShow)
                {
                    _tradeDetailWindow?.Close();
                    return;
                }
                if (_tradeDetailWindow == null)
                {
                    _tradeDetailWindow = new PrivotecWindow(true, false)
                    {
                        Owner = this,
                        Width = 900,
                        Height = 640,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Content = new CefWPFBrowser(DispatchType.CEF),
                    };
                    _tradeDetailWindow.SetTitleContent("交易明细");
                    _tradeDetailWindow.Closed += OnTradeDetailWindowClosed;
                    _tradeDetailWindow.Show();
                }
                (_tradeDetailWindow.Content as CefWPFBrowser)?.nagevite(url);
                _tradeDetailWindow.Activate();
            });
        }
    }
}
