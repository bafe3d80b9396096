/*
 * Hosts the account-analysis web page in an embedded browser window and connects it to a
 * settlement analyzer. ShowAccountAnalyzeWindow first obtains an agreement authorization and
 * allows only one window. It then loads the page and, for accounts where CompanyCollection.IsMoNi
 * is false, starts the settlement request. The analyzer reports success, error and progress
 * through events, which the window turns into JavaScript calls queued on the UI dispatcher. The
 * page calls back through the shared manager's events for user info, recalculation,
 * re-authorization, trade detail and exit. Closing the window removes both sets of subscriptions
 * and disposes the browser.
 */
using CefSharp;
using Flight.Base;
using Flight.Sdk.Business.AccountAnalyze;
using Privotec.CompositeControl;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Jalsavan.Sdk;

namespace Flight.Product.AccountAnalyze
{
    public partial class AccountAnalyzeWindow : TradeWindow, INewThemeColorChangedInterface, IDisposable
    {
        /// <summary>
        /// Browser that is also the window's Content; it is disposed in OnWindowClosed.
        /// </summary>
        private CefWPFBrowser _cefBrowser;
        private BrokerAccount _currentAccount;
        /// <summary>
        /// Its starttime sets the analyzer's default and the dates shown by the page; it is
        /// refreshed after each successful settlement request.
        /// </summary>
        private AccountAuth _accountAuth;
        /// <summary>
        /// Either supplied by the caller or built from the account; the window listens to its
        /// events until it closes.
        /// </summary>
        private readonly Flight.Sdk.Business.AccountAnalyze.IAccountAnalyze settleHandler;
        private bool disposedValue;
        /// <summary>
        /// Open trade detail window, if any; cleared when that window closes so theme changes skip
        /// it.
        /// </summary>
        private PrivotecWindow _tradeDetailWindow;

        public AccountAnalyzeWindow(BrokerAccount account, AccountAuth accountAuth, Flight.Sdk.Business.AccountAnalyze.IAccountAnalyze settlementHandler = null) : base(true)
        {
            InitializeComponent();
            _currentAccount = account;
            _accountAuth = accountAuth;

            this.Width = 635;
            this.Height = 800;
            this.MinWidth = 400;
            this.MinHeight = 450;
            HideMaxBtn();
            // Owned by the main window, so in WPF it stays above that window and minimizes with
            // it.
            this.Owner = Application.Current.MainWindow;
            this.ResizeMode = ResizeMode.CanResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SetTitleContent("账户分析");
            _cefBrowser = GetWinformBrowser();
            Content = _cefBrowser;

            //值传递进去
            if (settlementHandler == null)
            {
                settleHandler = AccountAnalyzeFactory.MakeAccountAnalyze(account);
                settleHandler.DefaultStartTime = accountAuth.starttime;
            }
            else
            {
                settleHandler = settlementHandler;
            }
            settleHandler.RequestSettlementSuccess += OnRequestSettlementSuccess;
            settleHandler.RequestSettlementError += ShowErrorMessage;
            settleHandler.RequestSettlementProgressing += ShowProgressBarWindow;

            this.Loaded += OnWindowLoaded;
            this.Closed += OnWindowClosed;
            // These are events on a shared singleton manager, so OnWindowClosed must remove them
            // or the manager keeps calling this window.
            RegisterJsCallBack();

            this.LimitWindowSize();
        }

        public static async Task ShowAccountAnalyzeWindow(BrokerAccount account, Flight.Sdk.Business.AccountAnalyze.IAccountAnalyze settlementHandler = null, bool needSwitch = true, bool reCalculate = false)
        {

            // A null auth stops here and no window opens.
            var accountAuth = await AccountAnalyzeAgreementWindow.TryGetAccountAnalyzeAuth(account, AppManager.GetInstance().ParentWindow, needSwitch);

            //协议没过验证
            if (accountAuth == null)
            {
                return;
            }

            //只能有一个账户分析窗口
            var openedWindow = AppManager.GetInstance().GetOpenedWin<AccountAnalyzeWindow>();
            if (openedWindow != null)
            {
                openedWindow.Close();
                return;
            }
            openedWindow = new AccountAnalyzeWindow(account, accountAuth, settlementHandler);
            // The page loads before the settlement request starts, and OnRequestSettlementSuccess
            // loads it again when the request finishes.
            openedWindow.LoadWeb();
            openedWindow.Show();
            // IsMoNi accounts get the page only; no settlement request is made.
            if (CompanyCollection.IsMoNi(account))
            {
                return;
            }
            // Awaited, so analyzer exceptions surface to whoever awaits ShowAccountAnalyzeWindow.
            await openedWindow.StartRequestSettlement(reCalculate);
        }
        private async Task StartRequestSettlement(bool reCalculate)
        {
            //开始请求结算单
            await settleHandler.StartAnalyzeAsync(reCalculate);
        }


        /// <summary>
        /// Queued on the dispatcher so the analyzer's event can fire from any thread. It does
        /// nothing while the browser is uninitialized, so an early error is dropped.
        /// </summary>
        private void ShowErrorMessage(bool isNewUser)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (!_cefBrowser.CefWebBrowser.IsBrowserInitialized)
                    return;
                CloseProgressBarWindow();
                var startDate = _accountAuth.starttime;
                // The page receives the day before the auth start in Chinese year-month-day form;
                // an unparsable starttime is passed on unchanged, and isNewUser is interpolated as
                // True or False.
                if (DateTime.TryParseExact(_accountAuth.starttime, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var date))
                {
                    date = date.AddDays(-1);
                    startDate = date.ToString("yyyy年MM月dd日");
                }
                _cefBrowser.CefWebBrowser.ExecuteScriptAsync($"showErrorWindow('{isNewUser}','{startDate}')");
            });
        }

        /// <summary>
        /// The progress value is embedded in the script text as the double's string form.
        /// </summary>
        private void ShowProgressBarWindow(double value)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (!_cefBrowser.CefWebBrowser.IsBrowserInitialized)
                    return;
                _cefBrowser.CefWebBrowser.ExecuteScriptAsync($"showProgressWindow('{value}')");
            });
        }

        private void CloseProgressBarWindow()
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (!_cefBrowser.CefWebBrowser.IsBrowserInitialized)
                    return;
                _cefBrowser.CefWebBrowser.ExecuteScriptAsync("closeProgressWindow()");
            });
        }

        private void RegisterJsCallBack()
        {
            AccountAnalyzeManager.Instance.ShowAuthWindow += OnJsShowAuthWindow;
            AccountAnalyzeManager.Instance.ReStartCalculate += OnJsReStartCalculate;
            AccountAnalyzeManager.Instance.GetUserInfo += OnJsGetUserInfo;
            AccountAnalyzeManager.Instance.ShowTradeDetailWindow += OnJsShowTradeDetailWindow;
            AccountAnalyzeManager.Instance.ExitAccountAnalyze += OnJsExitAccountAnalyze;
        }



        private void OnJsShowAuthWindow()
        {
            LogHelper.Quote.LogInfo($"ShowAuthWindow has been called");
            var auth = new AccountAnalyzeAgreementWindow(false, AppManager.GetInstance().ParentWindow);
            var b = auth.ShowDialog();
            if (b == true)
                Close();
        }

        /// <summary>
        /// Wipes stored results for this account key, then reanalyzes the range the page chose with
        /// recalculation forced; the date strings pass through unchecked.
        /// </summary>
        private async void OnJsReStartCalculate(string startDate, string endDate)
        {
            LogHelper.Trade.LogInfo("start ReStartCalculate");
            var counter = CompanyCollection.GetCounter(_currentAccount);
            var accountKey = Jalsavan.Sdk.AccountAnalyzeDbManager.Instance.GetAccountKey(_currentAccount.AccountID, counter?.OutCompanyID, counter?.OutCounterID);
            await Jalsavan.Sdk.AccountAnalyzeDbManager.Instance.DeleteAllAsync(accountKey);
            settleHandler.DefaultStartTime = startDate;
            settleHandler.DefaultEndTime = endDate;
            await settleHandler.StartAnalyzeAsync(true);
        }

        /// <summary>
        /// Returns JSON for the page. IsMoNi accounts get only the account ID, under Mobile.
        /// </summary>
        private async Task<string> OnJsGetUserInfo()
        {
            LogHelper.Quote.LogInfo($"GetUserInfo has been called");
            //当前账户监控为模拟账户时
            if (CompanyCollection.IsMoNi(_currentAccount))
            {
                return JsonParser.Instanse.Serialize(new
                {
                    Mobile = _currentAccount.AccountID
                });
            }
            var userId = NewProtocol.CurrentToken.Info.UserID;
            var accountId = _currentAccount.AccountID;
            var counter = CompanyCollection.GetCounter(_currentAccount);
            // If the upload-date request returns null, the page's error view is shown, but the
            // reply is still built, with mobile null.
            var ret = await AccountSdkHelper.RequestFirstUploadDate(userId, accountId, counter?.OutCompanyID, counter?.OutCounterID);
            if (ret == null)
            {
                LogHelper.Trade.LogInfo("GetUserInfo can not GetFirstUploadDate");
                ShowErrorMessage(false);
            }
            // queryTime is the day before the auth start as yyyy-MM-dd, or the raw starttime if it
            // does not parse.
            var dateStr = _accountAuth.starttime;
            if (DateTime.TryParseExact(_accountAuth.starttime, "yyyyMMdd", null, DateTimeStyles.None, out DateTime date))
            {
                date = date.AddDays(-1);
                dateStr = date.ToString("yyyy-MM-dd");
            }

            // User and account IDs are encrypted before being sent; the external company and
            // counter IDs go as plain text.
            var encryptUserId = await AccountSdkHelper.EncryptParameter(userId);
            var encryptAccountId = await AccountSdkHelper.EncryptParameter(accountId);
            var obj = new
            {
                userId = encryptUserId,
                mobile = ret?.Item2,
                terminalType = "10",
                version = ApplicationHelper.GetExeVersion(),
                queryTime = dateStr,
                accountId = encryptAccountId,
                outCompanyId = counter?.OutCompanyID,
                outCounterId = counter?.OutCounterID
            };
            LogHelper.Trade.LogInfo("GetUserInfo result:" + JsonParser.Instanse.Serialize(obj));
            return JsonParser.Instanse.Serialize(obj);
        }

        /// <summary>
        /// Disposes the detail window's browser and clears the field so theme updates no longer
        /// reach it.
        /// </summary>
        private void OnTradeDetailWindowClosed(object sender, EventArgs e)
        {
            (_tradeDetailWindow.Content as CefWPFBrowser)?.CefDisposed();
            _tradeDetailWindow = null;
        }
        private void OnJsExitAccountAnalyze()
        {
            Privotec.Util.LogHelper.Quote.LogInfo("ExitAccountAnalyze has been called");
            Close();
        }

        private void UnRegisterJsCallBack()

        {
            AccountAnalyzeManager.Instance.ShowAuthWindow -= OnJsShowAuthWindow;
            AccountAnalyzeManager.Instance.ReStartCalculate -= OnJsReStartCalculate;
            AccountAnalyzeManager.Instance.GetUserInfo -= OnJsGetUserInfo;
            AccountAnalyzeManager.Instance.ShowTradeDetailWindow -= OnJsShowTradeDetailWindow;
            AccountAnalyzeManager.Instance.ExitAccountAnalyze -= OnJsExitAccountAnalyze;
        }
        /// <summary>
        /// Sets progress to 100 and then closes the progress view, both queued in that order on the
        /// dispatcher. For non-IsMoNi accounts it refreshes the auth, keeping the old one on a null
        /// reply, then reloads the page.
        /// </summary>
        private async void OnRequestSettlementSuccess()
        {
            //关闭下载进度条
            ShowProgressBarWindow(100);
            CloseProgressBarWindow();
            //更新授权时间
            if (!CompanyCollection.IsMoNi(_currentAccount))
            {
                var userId = NewProtocol.CurrentToken.Info.UserID;
                var accountId = _currentAccount.AccountID;
                var counter = CompanyCollection.GetCounter(_currentAccount);
                var accountAuth = await AccountAnalyzeWebHelper.GetUserAuth(userId, accountId, counter?.OutCompanyID, counter?.OutCounterID);
                if (accountAuth != null)
                {
                    _accountAuth = accountAuth;
                }
            }
            //加载账户分析CEFWeb
            LoadWeb();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            PrivotecWindow.SetCanHitInTitle(CaptionBar);

        }

        /// <summary>
        /// Chooses the page URL by account kind, fills in the theme (dark or white), and navigates
        /// on the dispatcher.
        /// </summary>
        private void LoadWeb()

        {
            var theme = GetCurrentWebTheme();
            string url = String.Format(HttpManager.GetReplaceUrl(UrlType.STATIC_HTML_ACCOUNT_ANALYZE), theme);
            if (CompanyCollection.IsMoNi(_currentAccount))
            {
                url = String.Format(HttpManager.GetReplaceUrl(UrlType.STATIC_HTML_ACCOUNT_ANALYZE_MONI), theme);
            }

            Dispatcher.InvokeAsync(() =>
            {
                _cefBrowser.nagevite(url);
            });

        }

        /// <summary>
        /// Undoes every subscription taken in the constructor, so neither the analyzer nor the
        /// shared manager reaches this closed window, then passes false, false to SetIsProcessing.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs e)
        {
            settleHandler.RequestSettlementSuccess -= OnRequestSettlementSuccess;
            settleHandler.RequestSettlementError -= ShowErrorMessage;
            settleHandler.RequestSettlementProgressing -= ShowProgressBarWindow;
            _cefBrowser?.CefDisposed();
            UnRegisterJsCallBack();
            AccountAnalyzeManager.Instance.SetIsProcessing(false, false);
        }

        //主题改变
        public void HandleThemeColorChanged()
        {
            // Sends the new theme to the main page and, when it is visible, to the trade detail
            // page.
            var theme = GetCurrentWebTheme();
            _cefBrowser.CefWebBrowser.ExecuteScriptAsync("handleThemeColorChanged('" + theme + "')");
            if (_tradeDetailWindow != null && _tradeDetailWindow.IsVisible)
            {
                if (!(_tradeDetailWindow.Content is CefWPFBrowser browser)) return;
                browser.CefWebBrowser.ExecuteScriptAsync("handleThemeColorChanged('" + theme + "')");
            }
        }

        /// <summary>
        /// Only the ThemeLight theme maps to white; every other theme name gives dark.
        /// </summary>
        private string GetCurrentWebTheme()
        {
            var theme = "dark";
            if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
            {
                theme = "white";
            }
            return theme;
        }
        #region IDisposable Support
        // 此代码添加以正确实现可处置模式。
        protected virtual void Dispose(bool disposing)
        {
            // Releases the analyzer at most once; the browser is disposed in OnWindowClosed, not
            // here.
            if (!disposedValue)
            {
                if (disposing)
                {
                    (settleHandler as IDisposable)?.Dispose();
                }
                disposedValue = true;
            }
        }

        // 此代码添加以正确实现可处置模式。
        public void Dispose()
        {
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

}
