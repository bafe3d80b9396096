/*
 * Shows a progress grid while a list of broker accounts is logged into trading, then hands any
 * failures to MultiLoginFailedWindow. The constructor stores the accounts, and the Loaded handler
 * does the rest. CreateMultiLoggingViewModel builds one ViewLoggingModel row per account, takes
 * counter and group names from the company and group services, and binds the rows to dataGrid. A
 * TradeLoginManager is then created, and its events move each row's TraderStatus as logins
 * progress. On LoginComplete it opens the failure window if any account failed and closes this
 * one.
 */
using Privotec.CompositeControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product.MultiTrade
{
    /// <summary>
    /// MultiLoggingInWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiLoggingInWindow : TradeWindow , IDisposable
    {


        /// <summary>
        /// Holds the rows bound to dataGrid. CreateMultiLoggingViewModel clears and refills its
        /// collection, and the login event handlers search it by account.
        /// </summary>
        private MultiLoggingViewModel _multiLoggingFailedViewModel = new MultiLoggingViewModel();

        private List<Flight.Base.BrokerAccount> _brokerAccounts = new List<Flight.Base.BrokerAccount>();

        /// <summary>
        /// Created in the Loaded handler rather than the constructor, so it is null until the
        /// window loads; Dispose tolerates that with a null-conditional call.
        /// </summary>
        private TradeLoginManager _loginTradeHelper;


        public MultiLoggingInWindow(List<Flight.Base.BrokerAccount> brokerAccounts)
            : base(false)
        {
            _brokerAccounts = brokerAccounts;
            this.EnableDragging();
            this.HideCaptionBar();
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // All loading and login work starts from Loaded, after InitializeComponent has created
            // dataGrid.
            Loaded += MultiLoginFailedWindow_Loaded;
        }

        /// <summary>
        /// Builds one row per account, in list order. Companies are loaded first if they are not
        /// yet present, so the counter lookup below has a collection to search.
        /// </summary>
        private async Task CreateMultiLoggingViewModel(List<Flight.Base.BrokerAccount> brokerAccounts)
        {
            if (Flight.Base.CompanyCollection.Companies == null)
            {
                await Jalsavan.Sdk.QuerySupport.InitCompany();
            }
            // Clearing first means a second call replaces the rows instead of appending
            // duplicates.
            _multiLoggingFailedViewModel.LoggingdModels.Clear();

            foreach (var account in brokerAccounts)
            {
                var tradeAccount = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeAccountService>().GetAccount(account);

                ViewLoggingModel viewLoginModel = new ViewLoggingModel();
                viewLoginModel.BrokerAccount = tradeAccount.BrokerAccount;
                viewLoginModel.UserName = tradeAccount.UserName;
                viewLoginModel.AccountID = tradeAccount.BrokerAccount.AccountID;



                // Counter name falls back to an empty string when either the company or its
                // counter is not found; for example, a CounterID absent from the company's
                // CounterList yields "".
                var findCompany = Flight.Base.CompanyCollection.Companies.Find(x => x.CompanyID == account.CompanyID);
                var counter = findCompany?.CounterList.Find(x => x.CounterID == account.CounterID);
                viewLoginModel.CounterName = counter == null ? "" : counter.CounterName;

                // Groups are fetched again for every account; a null group list or an unmatched
                // GroupID leaves GroupName null.
                var groupList = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeGroupService>().GetGroups();
                var group = groupList?.Find(x => x.GroupID == tradeAccount.GroupID);
                viewLoginModel.GroupName = group?.GroupName;
                // Initial status is 2 if the account already has MultiTrade trade callers,
                // otherwise 0; the login handlers later set 1 while logging in, 2 on success and 0
                // on failure.
                bool existTraders = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().ExistTradeCallers(account, Flight.Base.UseTraderMember.MultiTrade);
                if (existTraders)
                {
                    viewLoginModel.TraderStatus = 2;
                }
                else
                {
                    viewLoginModel.TraderStatus = 0;
                }
                _multiLoggingFailedViewModel.LoggingdModels.Add(viewLoginModel);
            }
            // DataContext is set after the loop, so the grid binds to the filled collection.
            dataGrid.DataContext = _multiLoggingFailedViewModel;
        }

        private async void MultiLoginFailedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Rows are built before the login manager exists, so LoggingIn, LoginSuccess and
            // AccountLoginFailed events from this run can find their rows.
            await CreateMultiLoggingViewModel(_brokerAccounts);
            if (_brokerAccounts == null || _brokerAccounts.Count == 0)
            {
                this.Close();
            }
            // Handlers are attached before LoginAccounts is awaited so no event from this run is
            // missed.
            this._loginTradeHelper = new TradeLoginManager();
            this._loginTradeHelper.LoginSuccess += LoginTradeHelper_LoginSuccess;
            this._loginTradeHelper.LoggingIn += LoginTradeHelper_LoggingIn;
            this._loginTradeHelper.AccountLoginFailed += LoginTradeHelper_AccountLoginFailed;
            this._loginTradeHelper.LoginComplete += LoginTradeHelper_LoginComplete;
            bool isSucceed = await this._loginTradeHelper.LoginAccounts(_brokerAccounts, false,true);
            if (!isSucceed)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Receives each failed account mapped to its error message, and posts both the failure
        /// window and this window's close to the dispatcher instead of touching the UI directly.
        /// </summary>
        private void LoginTradeHelper_LoginComplete(Dictionary<Flight.Base.BrokerAccount, string> failedLoginAccounts)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                OpenFailedAccountWindow(failedLoginAccounts);
                this.Close();

            }));
        }
        /// <summary>
        /// Finds the row by == comparison on BrokerAccount and resets its status to 0; an account
        /// with no row is ignored.
        /// </summary>
        private void LoginTradeHelper_AccountLoginFailed(Flight.Base.BrokerAccount account, string errorMessage)
        {
            ViewLoggingModel findOrder = _multiLoggingFailedViewModel.LoggingdModels.FirstOrDefault(o => o.BrokerAccount == account);
            if (findOrder != null)
            {
                findOrder.TraderStatus = 0;
            }
        }

        private void LoginTradeHelper_LoggingIn(Flight.Base.BrokerAccount account)
        {
            ViewLoggingModel findOrder = _multiLoggingFailedViewModel.LoggingdModels.FirstOrDefault(o => o.BrokerAccount == account);
            findOrder.TraderStatus = 1;
        }

        private void LoginTradeHelper_LoginSuccess(Flight.Base.BrokerAccount account)
        {
            ViewLoggingModel findOrder = _multiLoggingFailedViewModel.LoggingdModels.FirstOrDefault(o => o.BrokerAccount == account);
            findOrder.TraderStatus = 2;
        }

        /// <summary>
        /// Only a non-empty failure map opens MultiLoginFailedWindow, shown modeless and owned by
        /// the main window.
        /// </summary>
        private void OpenFailedAccountWindow(Dictionary<Flight.Base.BrokerAccount, string> failedLoginAccounts)
        {
            if (failedLoginAccounts.Count > 0)
            {
                Window multiTradeWindow = new MultiLoginFailedWindow(failedLoginAccounts);
                multiTradeWindow.Owner = Application.Current.MainWindow;
                multiTradeWindow.Show();
            }
        }

        public void Dispose()
        {
            this._loginTradeHelper?.Dispose();
        }
    }

    /// <summary>
    /// Container bound as dataGrid's DataContext; the ObservableCollection lets the grid see rows
    /// as they are added and removed.
    /// </summary>
    public class MultiLoggingViewModel
    {
        public ObservableCollection<ViewLoggingModel> LoggingdModels { get; set; } = new ObservableCollection<ViewLoggingModel>();

    }


    /// <summary>
    /// Grid row for one account; each setter raises PropertyChanged with its own property name so
    /// bound cells refresh, even when the value is unchanged.
    /// </summary>
    public class ViewLoggingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserName"));
            }
        }

        private string _accountID;
        public string AccountID
        {
            get { return _accountID; }
            set
            {
                _accountID = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AccountID"));
            }
        }
        private Flight.Base.BrokerAccount _brokerAccount;

        public Flight.Base.BrokerAccount BrokerAccount
        {
            get { return _brokerAccount; }
            set { _brokerAccount = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BrokerAccount")); }
        }

        private string _counterName;

        public string CounterName
        {
            get { return _counterName; }
            set { _counterName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CounterName")); }
        }

        private string _groupID;

        public string GroupID
        {
            get { return _groupID; }
            set { _groupID = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GroupID")); }
        }

        private string _groupName;

        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GroupName")); }
        }

        private int _traderStatus;

        /// <summary>
        /// Set only to 0, 1 or 2 in this file; CreateMultiLoggingViewModel and the login handlers
        /// decide which.
        /// </summary>
        public int TraderStatus
        {
            get { return _traderStatus; }
            set { _traderStatus = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TraderStatus")); }
        }
    }

}
