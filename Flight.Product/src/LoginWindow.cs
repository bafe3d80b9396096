/*
 * Runs the login in stages. Once the window loads, it preselects a company and counter, and the
 * user may change them or the front. The login button checks the input, finds a front by speed
 * test when none was chosen, and starts a login with retry for a new BrokerAccount. Later progress
 * arrives through the shared login service's Inited and LoginSucceed events. These are filtered to
 * this window's account and marshalled to the UI thread. _account ties together the button
 * handler, both event handlers and the cleanup on close.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// 期货交易登录: the futures side's login, opened by the host's start message (601), by an
    /// account switch and by a restart. It picks the company and counter (CompanySelectWindow),
    /// the front (NetWorkSelectWindow, else the fastest one ApiTestSpeed finds), logs in through
    /// ITradeLoginService, makes the account the main one and opens TradeMainWindow, as
    /// StockOptionLoginWindow does for the stock-option side.
    /// </summary>
    public class LoginWindow : TradeWindow
    {
        /// <summary>
        /// Set only through CompanySelectWindow_Confirm; ReqLoginHandle refuses to log in while
        /// either is null.
        /// </summary>
        private ICompany currentCompany;
        private Counter currentCounter;
        /// <summary>
        /// Null means no front picked yet; a new counter resets it, and ReqLoginHandle then fills
        /// it from the speed test.
        /// </summary>
        public ApiInfo CurrentApiInfo { get; set; }
        /// <summary>
        /// Set only after a login succeeds; LoginWindow_Closed reads it to decide whether to
        /// dispose the trader.
        /// </summary>
        public bool IsLogined;

        private readonly StartType _startType;
        private readonly string _companyName;
        private readonly SettingAccount _settingAccount;
        /// <summary>
        /// The account of the latest login attempt; both event handlers ignore events about any
        /// other account.
        /// </summary>
        private BrokerAccount _account;

        private readonly Button btnCompany = new Button { Height = 28, Margin = new Thickness(0, 4, 0, 4) };
        private readonly TextBox txtAccount = new TextBox { Height = 28, Margin = new Thickness(0, 4, 0, 4) };
        private readonly PasswordBox txtPwd = new PasswordBox { Height = 28, Margin = new Thickness(0, 4, 0, 4) };
        private readonly Button btnNetwork = new Button { Content = "交易网关配置", Height = 24, Margin = new Thickness(0, 4, 0, 4) };
        private readonly Button btnLogin = new Button { Content = "登录", Height = 30, Margin = new Thickness(0, 12, 0, 4) };
        private readonly TextBlock txtLoginMessage = new TextBlock { TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center };

        /// <summary>
        /// companyName and settingAccount may be null; they only preselect the company, counter and
        /// account number when the window loads.
        /// </summary>
        public LoginWindow(string companyName, SettingAccount settingAccount, StartType startType) : base(false)
        {
            _companyName = companyName;
            _settingAccount = settingAccount;
            _startType = startType;
            Title = "期货交易登录";
            Width = 324;
            Height = 320;
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            btnCompany.Content = "请选择期货公司";
            btnCompany.Click += OnModifyCompany;
            btnNetwork.Click += OnNetwork;
            btnLogin.Click += ReqLoginHandle;

            var panel = new StackPanel { Margin = new Thickness(30, 20, 30, 10) };
            panel.SetBackgroundKey(BrushKeys.F5);
            panel.Children.Add(btnCompany);
            panel.Children.Add(new TextBlock { Text = "资金账号" });
            panel.Children.Add(txtAccount);
            panel.Children.Add(new TextBlock { Text = "交易密码" });
            panel.Children.Add(txtPwd);
            panel.Children.Add(btnNetwork);
            panel.Children.Add(btnLogin);
            panel.Children.Add(txtLoginMessage);
            Content = panel;

            Loaded += LoginWindow_Loaded;
            Closed += LoginWindow_Closed;
            // Detached in LoginWindow_Closed, as the login service is shared.
            AppService.GetService<ITradeLoginService>().Inited += Login_Inited;
            AppService.GetService<ITradeLoginService>().LoginSucceed += Login_LoginSucceed;
        }

        private async void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Companies must be loaded before the lookup below; until then
            // CompanyCollection.Companies may be null, which OnModifyCompany also guards.
            await QuerySupport.InitCompany();
            // The company the host names (or the account's) is taken first; else the user picks.
            var companyId = _settingAccount?.CompanyID;
            // A company matches by the setting account's company id or by the given name,
            // whichever list entry is found first.
            var company = CompanyCollection.Companies?.Find(x => x.CompanyID == companyId
                || (!string.IsNullOrEmpty(_companyName) && x.CompanyName == _companyName));
            // With a setting account, its counter is sought first and the company's first counter
            // is the fallback; without one, the first counter matches at once.
            var counter = company?.CounterList.Find(x => _settingAccount == null || x.CounterID == _settingAccount.CounterID)
                ?? company?.CounterList.FirstOrDefault();
            // Nothing is preselected unless both a company and a counter are found, so a company
            // with no counters leaves the button's prompt.
            if (company != null && counter != null)
            {
                CompanySelectWindow_Confirm(company, counter);
            }
            if (_settingAccount != null)
            {
                txtAccount.Text = _settingAccount.Account;
            }
            Activate();
        }

        private void LoginWindow_Closed(object sender, EventArgs e)
        {
            // A trader made by an unfinished login goes with the window.
            if (!IsLogined && _account != null)
            {
                AppService.GetService<ITradeLoginService>().DisposeTrader(_account);
            }
            AppService.GetService<ITradeLoginService>().Inited -= Login_Inited;
            AppService.GetService<ITradeLoginService>().LoginSucceed -= Login_LoginSucceed;
        }

        private void OnModifyCompany(object sender, RoutedEventArgs e)
        {
            // Before the company list is loaded, the click does nothing.
            if (CompanyCollection.Companies == null)
            {
                return;
            }
            var selectWindow = new CompanySelectWindow(false, CompanyType.Future)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            selectWindow.Confirm += CompanySelectWindow_Confirm;
            // Passes the current company id and counter id, or an empty id and 0 when none, before
            // the modal ShowDialog; a confirmed choice arrives through
            // CompanySelectWindow_Confirm.
            selectWindow.Show(currentCompany?.CompanyID ?? "", currentCounter?.CounterID ?? 0);
            selectWindow.ShowDialog();
        }

        private void CompanySelectWindow_Confirm(ICompany company, Counter counter)
        {
            txtLoginMessage.Text = "";
            currentCompany = company;
            currentCounter = counter;
            // The button shows the counter's name, not the company's.
            btnCompany.Content = counter.CounterName;
            // A new counter gets a fresh front: the user's choice or the speed test.
            CurrentApiInfo = null;
        }

        private void OnNetwork(object sender, RoutedEventArgs e)
        {
            // A front can be picked only from a counter that has a front list.
            if (currentCounter?.ApiInfos == null)
            {
                txtLoginMessage.Text = "请先选择期货公司！";
                return;
            }
            var netWorkSelectWindow = new NetWorkSelectWindow
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            netWorkSelectWindow.LoadApiInfo(currentCounter, CurrentApiInfo);
            // A null from Complete keeps the earlier front.
            netWorkSelectWindow.Complete += api => CurrentApiInfo = api ?? CurrentApiInfo;
            netWorkSelectWindow.ShowDialog();
        }

        private async void ReqLoginHandle(object sender, RoutedEventArgs e)
        {
            if (currentCompany == null || currentCounter == null)
            {
                txtLoginMessage.Text = "请先选择期货公司！";
                return;
            }
            var accountID = txtAccount.Text.Trim();
            // Both values are trimmed before the emptiness check, so whitespace-only input counts
            // as empty.
            var pwd = txtPwd.Password.Trim();
            if (string.IsNullOrEmpty(accountID) || string.IsNullOrEmpty(pwd))
            {
                txtLoginMessage.Text = "账号和密码不能为空！";
                return;
            }
            // Re-enabled only on a failed start or a failed contract init; success closes the
            // window instead.
            btnLogin.IsEnabled = false;
            if (CurrentApiInfo == null)
            {
                txtLoginMessage.Text = "正在为您选择最优服务器...";
                var apiTest = new ApiTestSpeed(currentCounter);
                // The speed test runs off the UI thread; if it yields null, ApiID below falls back
                // to 0.
                CurrentApiInfo = await Task.Run(() => apiTest.StartAsync());
            }
            txtLoginMessage.Text = "正在登录...";
            var account = new BrokerAccount
            {
                CompanyID = currentCompany.CompanyID,
                CounterID = currentCounter.CounterID,
                AccountID = accountID,
                Password = pwd,
                ApiID = CurrentApiInfo?.ApiID ?? 0
            };
            // Stored before the login starts, so events raised during it already match this
            // account.
            _account = account;
            // Success goes on through the Inited and LoginSucceed events.
            var result = await AppService.GetService<ITradeLoginService>().BeginLoginWithRetry(account, UseTraderMember.Login, true, false);
            // On error the message is shown and the button is re-enabled for another try.
            if (result.IsError)
            {
                txtLoginMessage.Text = result.ErrorMsg;
                btnLogin.IsEnabled = true;
                return;
            }
            txtLoginMessage.Text = "正在初始化合约...";
        }

        private void Login_Inited(ResultInfo<BrokerAccount> result)
        {
            // A null Data is not filtered out, so an init result without an account still updates
            // this window.
            if (result.Data != null && result.Data != _account)
            {
                return;
            }
            // The UI is touched only through the dispatcher, as the event may arrive off the UI
            // thread.
            Dispatcher.InvokeAsync(() =>
            {
                // Any negative ErrorNo is a failed contract init; zero or above moves the message
                // on to the condition-order stage.
                if (result.ErrorNo < 0)
                {
                    txtLoginMessage.Text = "初始化合约失败：" + result.ErrorMsg;
                    btnLogin.IsEnabled = true;
                    return;
                }
                txtLoginMessage.Text = "正在初始化条件单...";
            });
        }

        private void Login_LoginSucceed(BrokerAccount account)
        {
            // Only the account of this window's latest attempt passes.
            if (account != _account)
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                AppService.GetService<ITradeCallerManagerService>().SetMainAccount(account, false);
                // Logged in with the trade main window open (AppManager resets it as that closes).
                AppService.GetService<IFlightCacheService>().SetFlightState(FlightState.LoginAndTradeMain);
                // Set before Close so LoginWindow_Closed keeps the trader instead of disposing it.
                IsLogined = true;
                // An account switch keeps the open main window; every other start opens it. The
                // application's main window stays the data process's, which ends with it.
                if (_startType != StartType.AccountSwitch)
                {
                    new TradeMainWindow(true).Show();
                }
                // Closing also detaches this window's handlers from the login service.
                Close();
            });
        }
    }
}
