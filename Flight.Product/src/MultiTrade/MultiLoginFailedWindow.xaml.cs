/*
 * Lists broker accounts whose trading login failed, with their error messages, and lets the user
 * retry them. On Loaded the failure map becomes ViewLoginFailedModel rows bound to dataGrid, and a
 * retry starts at once when defalutRestart is true. A retry runs a new TradeLoginManager over the
 * accounts still listed and updates each row's status and reason. The window also listens to the
 * trade caller service's TraderChanged event from construction until Closed. When a listed account
 * gains MultiTrade trade callers, its row is removed, and once no rows remain the window closes.
 */
using Flight.Base;
using Flight.Product.MultiTrade;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Privotec.Interface;
using System.Collections.ObjectModel;

namespace Flight.Product.MultiTrade
{
    /// <summary>
    /// MultiLoginFailedWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiLoginFailedWindow : TradeWindow, IDisposable
    {
        /// <summary>
        /// When true, the Loaded handler starts a retry as soon as the rows are built.
        /// </summary>
        private bool _defalutRestart;
        private MultiLoginFailedViewModel _multiLoginFailedViewModel = new MultiLoginFailedViewModel();

        /// <summary>
        /// Maps each failed account to its error text; read when the rows are built.
        /// </summary>
        private Dictionary<Flight.Base.BrokerAccount, string> _failedBrokerAccount = new Dictionary<Base.BrokerAccount, string>();

        /// <summary>
        /// A new instance is assigned on every retry; Dispose acts on whichever instance the field
        /// holds at that time.
        /// </summary>
        private TradeLoginManager _loginTradeHelper;


        public MultiLoginFailedWindow(Dictionary<Base.BrokerAccount, string> failedBrokerAccount, bool defalutRestart = false)
            : base(false)
        {
            _failedBrokerAccount = failedBrokerAccount;
            _defalutRestart = defalutRestart;
            this.EnableDragging();
            this.HideCaptionBar();
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Loaded += MultiLoginFailedWindow_Loaded;
            this.Closed += MultiLoginFailedWindow_Closed;
            // This handler on a service keeps the window referenced until
            // MultiLoginFailedWindow_Closed removes it, so subscribe and unsubscribe must stay
            // paired.
            AppService.GetService<ITradeCallerManagerService>().TraderChanged += Trader_TradeCallerChanged;

        }

        private async void MultiLoginFailedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await CreateMultiLoginFailedViewModel(_failedBrokerAccount);
            if (_defalutRestart)
            {
                // The click handler never reads its arguments, so passing null is enough to reuse
                // it.
                btnReStartLogin_Click(null, null);
            }
        }
        /// <summary>
        /// Same row building as the logging window, plus FailedReason taken from each dictionary
        /// value.
        /// </summary>
        private async Task CreateMultiLoginFailedViewModel(Dictionary<BrokerAccount, string> failedBrokerAccount)
        {
            if (CompanyCollection.Companies == null)
            {
                await Jalsavan.Sdk.QuerySupport.InitCompany();

            }
            // Clearing first makes a repeated call rebuild the rows instead of appending to them.
            _multiLoginFailedViewModel.LoginFailedModels.Clear();
            // 复制一份字典后再遍历
            var dstFailedBrokerAccount = new Dictionary<Base.BrokerAccount, string>(failedBrokerAccount);
            foreach (var item in dstFailedBrokerAccount)
            {
                var tradeAccount = Jalsavan.Sdk.AppService.GetService<ITradeAccountService>().GetAccount(item.Key);

                ViewLoginFailedModel viewLoginFaiedModel = new ViewLoginFailedModel();
                viewLoginFaiedModel.BrokerAccount = tradeAccount.BrokerAccount;
                viewLoginFaiedModel.UserName = tradeAccount.UserName;
                viewLoginFaiedModel.AccountID = tradeAccount.BrokerAccount.AccountID;
                viewLoginFaiedModel.FailedReason = item.Value;
                // An unmatched company or counter gives an empty CounterName; for example, a
                // CounterID not in the company's CounterList yields "".
                var findCompany = CompanyCollection.Companies.Find(x => x.CompanyID == item.Key.CompanyID);
                var counter = findCompany?.CounterList.Find(x => x.CounterID == item.Key.CounterID);
                viewLoginFaiedModel.CounterName = counter == null ? "" : counter.CounterName;

                var groupList = Jalsavan.Sdk.AppService.GetService<ITradeGroupService>().GetGroups();
                var group = groupList?.Find(x => x.GroupID == tradeAccount.GroupID);
                viewLoginFaiedModel.GroupName = group?.GroupName;
                // Status starts at 2 if MultiTrade trade callers already exist for the account,
                // else 0.
                bool existTraders = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().ExistTradeCallers(item.Key, Flight.Base.UseTraderMember.MultiTrade);
                if (existTraders)
                {
                    viewLoginFaiedModel.TraderStatus = 2;
                }
                else
                {
                    viewLoginFaiedModel.TraderStatus = 0;
                }
                _multiLoginFailedViewModel.LoginFailedModels.Add(viewLoginFaiedModel);
            }
            dataGrid.DataContext = _multiLoginFailedViewModel;
        }

        private void iconClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        #region 账户加用用户登录成功处理
        /// <summary>
        /// Does not touch rows itself; it queues Login_LoginSucceed on this window's dispatcher, so
        /// the row search runs on the UI thread.
        /// </summary>
        private void Trader_TradeCallerChanged(BrokerAccount account, bool isAdd)
        {
            Dispatcher.InvokeAsync(() => Login_LoginSucceed(account, isAdd));
        }
        /// <summary>
        /// Removes the TraderChanged handler added in the constructor, so the service no longer
        /// calls into this closed window.
        /// </summary>
        private void MultiLoginFailedWindow_Closed(object sender, EventArgs e)
        {
            AppService.GetService<ITradeCallerManagerService>().TraderChanged -= Trader_TradeCallerChanged;
        }

        // 将登录成功的账户移除列表
        private void Login_LoginSucceed(Flight.Base.BrokerAccount account, bool connected)
        {
            // A row is chosen only if it is the reported account and that account now has
            // MultiTrade trade callers. The search runs on the UI thread, where
            // Trader_TradeCallerChanged posts it.
            ViewLoginFailedModel findModel = null;

            // If no row matches, findModel stays null; if the same account appears in more than
            // one row, the last matching row is kept.
            foreach (var model in _multiLoginFailedViewModel.LoginFailedModels)
            {
                if (AppService.GetService<ITradeCallerManagerService>()
                             .ExistTradeCallers(model.BrokerAccount, UseTraderMember.MultiTrade)
                    && model.BrokerAccount == account)
                {
                    findModel = model;
                }
            }

            // Removal and the close check are queued again on the dispatcher. Example: with rows A
            // and B, a change for A that now has callers removes A and leaves one row; a later
            // change for B empties the list and closes the window. A null findModel is not
            // contained, so nothing is removed, but the count check still runs.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_multiLoginFailedViewModel.LoginFailedModels.Contains(findModel))
                {
                    _multiLoginFailedViewModel.LoginFailedModels.Remove(findModel);
                }
                if (_multiLoginFailedViewModel.LoginFailedModels == null
                    || _multiLoginFailedViewModel.LoginFailedModels.Count == 0)
                {
                    Close();
                }
            }));
        }


        #endregion

        /// <summary>
        /// Retries every account still shown; rows already removed through TraderChanged are
        /// excluded because the list is read at click time.
        /// </summary>
        private async void btnReStartLogin_Click(object sender, RoutedEventArgs e)
        {
            var loginAccounts = _multiLoginFailedViewModel.LoginFailedModels
                .Select(o => o.BrokerAccount)
                ?.ToList();


            // With no rows there is nothing to retry, and the button is left enabled.
            if (loginAccounts == null || loginAccounts.Count == 0)
            {
                return;
            }
            // Disabling the button blocks a second overlapping retry until LoginComplete
            // re-enables it.
            btnReStartLogin.IsEnabled = false;
            this._loginTradeHelper = new TradeLoginManager();
            // No LoginSuccess handler is attached here; rows leave the list only through
            // Login_LoginSucceed, reached via TraderChanged.
            this._loginTradeHelper.LoggingIn += LoginTradeHelper_LoggingIn;
            this._loginTradeHelper.AccountLoginFailed += LoginTradeHelper_AccountLoginFailed;
            this._loginTradeHelper.LoginComplete += LoginTradeHelper_LoginComplete;
            bool isSucceed = await this._loginTradeHelper.LoginAccounts(loginAccounts, false, true);
            if (!isSucceed)
            {
                this.Close();
                btnReStartLogin.IsEnabled = true;
            }
        }
        /// <summary>
        /// Only re-enables the retry button, on the dispatcher; the failure map passed in is not
        /// read, and failed rows keep the reasons set by AccountLoginFailed.
        /// </summary>
        private void LoginTradeHelper_LoginComplete(Dictionary<Flight.Base.BrokerAccount, string> failedLoginAccounts)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                btnReStartLogin.IsEnabled = true;

            }));
        }
        /// <summary>
        /// Sets the matching row's status to 0 and replaces its FailedReason with the new message;
        /// an account with no row is ignored.
        /// </summary>
        private void LoginTradeHelper_AccountLoginFailed(Flight.Base.BrokerAccount account, string errorMessage)
        {
            ViewLoginFailedModel findOrder = _multiLoginFailedViewModel.LoginFailedModels.FirstOrDefault(o => o.BrokerAccount == account);
            if (findOrder != null)
            {
                findOrder.TraderStatus = 0;
                findOrder.FailedReason = errorMessage;
            }
        }

        /// <summary>
        /// Marks the account's row as logging in with status 1.
        /// </summary>
        private void LoginTradeHelper_LoggingIn(Flight.Base.BrokerAccount account)
        {
            ViewLoginFailedModel findOrder = _multiLoginFailedViewModel.LoginFailedModels.FirstOrDefault(o => o.BrokerAccount == account);
            findOrder.TraderStatus = 1;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        public void Dispose()
        {
            this._loginTradeHelper?.Dispose();
        }
    }

    /// <summary>
    /// Bound as dataGrid's DataContext; MenuSource is a fixed list of three MultiTradeOperation
    /// values, created anew for each instance.
    /// </summary>
    public class MultiLoginFailedViewModel
    {
        public ObservableCollection<ViewLoginFailedModel> LoginFailedModels { get; set; } = new ObservableCollection<ViewLoginFailedModel>();

        public List<MultiTradeOperation> MenuSource { get; set; } = new List<MultiTradeOperation>()
            {
                MultiTradeOperation.SwitchingSeat,
                MultiTradeOperation.SwitchingGateWay,
                MultiTradeOperation.UpdatePassword,
            };
    }


    /// <summary>
    /// Row model with the same fields as ViewLoggingModel plus FailedReason; each setter raises
    /// PropertyChanged with its name even when the value is unchanged.
    /// </summary>
    public class ViewLoginFailedModel : INotifyPropertyChanged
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
        private BrokerAccount _brokerAccount;

        public BrokerAccount BrokerAccount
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

        public int TraderStatus
        {
            get { return _traderStatus; }
            set { _traderStatus = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TraderStatus")); }
        }

        private string _failedReason;

        /// <summary>
        /// Holds the error text, first from the dictionary passed to the constructor and then from
        /// AccountLoginFailed on each retry.
        /// </summary>
        public string FailedReason
        {
            get { return _failedReason; }
            set { _failedReason = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FailedReason")); }
        }
    }
}
