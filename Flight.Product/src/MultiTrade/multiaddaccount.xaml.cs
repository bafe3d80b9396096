/*
 * Runs a window where the user adds several futures accounts at once, one grid row per account,
 * and logs them in together. Rows live in a static ViewMultiAddAccountViewModel, so they outlast a
 * single window and reappear in the next one; a first row is added only when the shared list is
 * empty. Login All validates each row, rejects duplicates and hands the rest to a
 * TradeLoginManager, whose events drive each row's status. LoginSuccess saves the account to its
 * group and removes the row, and the window closes once no rows remain.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.CustomControls;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Flight.Product.MultiTrade
{
    public partial class MultiAddAccount : TradeWindow, IDisposable
    {
        #region 变量

        /// <summary>
        /// Static, so every instance of this window shares one row list and one group list, and
        /// closing the window does not clear the rows.
        /// </summary>
        private static ViewMultiAddAccountViewModel viewMultiAddAccountViewModel = new ViewMultiAddAccountViewModel();
        private Border _borderLogining;
        private string _groupID;
        private bool _isSeePassword;
        /// <summary>
        /// Created on each Login All click with this window's handlers attached; Dispose reaches
        /// whichever one was created last, or nothing if no login ran.
        /// </summary>
        private TradeLoginManager _loginTradeHelper;

        #endregion 变量

        #region 构造函数
        public MultiAddAccount(string groupID) : base(false)
        {
            this._groupID = groupID;
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.EnableDragging();
            this.HideCaptionBar();
            // InitializeComponent must run before gridMain is used below, because it creates the
            // named elements.
            this.InitializeComponent();
            _borderLogining = CustomHelper.GetLoginBorder("登录中");
            gridMain.AddChildFLight(_borderLogining, 0, 0, 3, 3);
            // InitData binds the grid here, while the first row waits for Loaded, so the company
            // picker opened by AddRow appears after the window has loaded.
            InitData();
            Loaded += MultiAddAccount_Loaded;
        }

        private void MultiAddAccount_Loaded(object sender, RoutedEventArgs e)
        {
            if (viewMultiAddAccountViewModel.ViewMultiAddAccounts.Count == 0)
            {
                AddRow();
            }
        }
        #endregion 构造函数

        #region 方法      

        /// <summary>
        /// Marks a row as failed: status 0, progress hidden, reason shown; a null row is ignored.
        /// </summary>
        private void ShowErrorMessage(ViewMultiAddAccount viewMultiAddAccount, string errorMessage)
        {
            if (viewMultiAddAccount != null)
            {
                viewMultiAddAccount.TraderStatus = 0;
                viewMultiAddAccount.TraderStatusVisibility = Visibility.Collapsed;
                viewMultiAddAccount.FailedReasonVisibility = Visibility.Visible;
                viewMultiAddAccount.FailedReason = errorMessage;
            }
        }

        private async void BtnLoginAll_Click(object sender, RoutedEventArgs e)
        {
            List<TradeAccount> needLoginTradeAccounts = new List<TradeAccount>();
            List<BrokerAccount> needLoginBrokerAccounts = new List<BrokerAccount>();
            if (viewMultiAddAccountViewModel.ViewMultiAddAccounts != null && viewMultiAddAccountViewModel.ViewMultiAddAccounts.Count > 0)
            {
                foreach (var viewModel in viewMultiAddAccountViewModel.ViewMultiAddAccounts)
                {
                    // Checks run in order and stop at the first failure, so a row missing both
                    // company and account reports only the company; that row is skipped and the
                    // others continue.
                    if (string.IsNullOrEmpty(viewModel.CompanyID))
                    {
                        ShowErrorMessage(viewModel, "未选择期货公司");
                        continue;
                    }
                    if (string.IsNullOrEmpty(viewModel.AccountID))
                    {
                        ShowErrorMessage(viewModel, "未输入账号");
                        continue;
                    }
                    if (string.IsNullOrEmpty(viewModel.Password))
                    {
                        ShowErrorMessage(viewModel, "未输入密码");
                        continue;
                    }

                    //先格式化账户 然后在查询该账户是否存在 
                    if (Flight.BusinessModule.TradeHelper.IsXJYXone(viewModel.CompanyID, viewModel.CounterID))
                        viewModel.AccountID = viewModel.AccountID.PadLeft(12, '0');

                    // The padding above writes the padded ID back to the row before this copy is
                    // made, so the key the login events report later still matches the row. For
                    // example, "12345" becomes "000000012345"; IDs of 12 or more characters stay
                    // unchanged.
                    BrokerAccount account = new BrokerAccount();
                    {
                        account.AccountID = viewModel.AccountID;
                        account.ApiID = viewModel.ApiID;
                        account.CompanyID = viewModel.CompanyID;
                        account.CounterID = viewModel.CounterID;
                        account.Password = viewModel.Password;
                    }
                    //查询数据库中账户数据
                    var brokerAccount = AppService.GetService<ITradeAccountService>().GetAccount(account);
                    // A row is rejected if the service already holds the account or if an earlier
                    // row in this same click produced an equal one; the second test depends on
                    // BrokerAccount's equality.
                    if (brokerAccount != null || needLoginBrokerAccounts.Contains(account))
                    {
                        ShowErrorMessage(viewModel, "该账户已添加,请勿重复添加");
                        continue;
                    }

                    TradeAccount tradeAccount = new TradeAccount();
                    tradeAccount.GroupID = viewModel.GroupID;
                    tradeAccount.BrokerAccount = account;

                    needLoginBrokerAccounts.Add(account);
                    needLoginTradeAccounts.Add(tradeAccount);
                }
            }

            // When every row failed validation, no manager is created and the overlay never
            // appears.
            if (needLoginBrokerAccounts == null || needLoginBrokerAccounts.Count == 0)
                return;

            _borderLogining.Visibility = Visibility.Visible;

            _loginTradeHelper = new TradeLoginManager();
            _loginTradeHelper.LoggingIn += LoginTradeHelper_LoggingIn;
            _loginTradeHelper.LoginSuccess += LoginTradeHelper_LoginSuccess;
            _loginTradeHelper.AccountLoginFailed += LoginTradeHelper_AccountLoginFailed;
            _loginTradeHelper.LoginComplete += LoginTradeHelper_LoginComplete;
            // If LoginAccounts reports false the overlay is hidden here; otherwise the
            // LoginComplete handler hides it.
            if (!await _loginTradeHelper.LoginAccounts(needLoginBrokerAccounts, true, true))
            {
                _borderLogining.Visibility = Visibility.Hidden;
            }
        }

        private void LoginTradeHelper_LoginComplete(Dictionary<BrokerAccount, string> obj)
        {
            // BeginInvoke queues the change on the window's dispatcher, whichever thread raises
            // the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _borderLogining.Visibility = Visibility.Hidden;
            }));
        }

        private void LoginTradeHelper_AccountLoginFailed(BrokerAccount account, string errorMessage)
        {
            // Rows are matched on account, company and counter ID, the same key LoggingIn and
            // LoginSuccess use; with no match the failure is not shown.
            ViewMultiAddAccount viewLoginFailedModel = viewMultiAddAccountViewModel.ViewMultiAddAccounts.FirstOrDefault(o => o.AccountID == account.AccountID && o.CompanyID == account.CompanyID && o.CounterID == account.CounterID);
            if (viewLoginFailedModel != null)
            {
                viewLoginFailedModel.TraderStatus = 0;
                viewLoginFailedModel.TraderStatusVisibility = Visibility.Collapsed;
                viewLoginFailedModel.FailedReasonVisibility = Visibility.Visible;
                viewLoginFailedModel.FailedReason = errorMessage;
            }
        }
        /// <summary>
        /// Saves the account with the row's chosen group, then removes
        /// the row on the dispatcher. Removing the last row closes the window. With no matching row
        /// nothing is saved, and Contains(null) is false.
        /// </summary>
        private void LoginTradeHelper_LoginSuccess(BrokerAccount account)
        {
            ViewMultiAddAccount viewLoginFailedModel = null;
            foreach (var item in viewMultiAddAccountViewModel.ViewMultiAddAccounts)
            {
                // Only the first matching row is saved, using that row's GroupID.
                if (item.AccountID == account.AccountID && item.CompanyID == account.CompanyID && item.CounterID == account.CounterID)
                {
                    viewLoginFailedModel = item;
                    TradeAccount tradeAccount = new TradeAccount()
                    {
                        BrokerAccount = account,
                        GroupID = item.GroupID
                    };

                    AppService.GetService<ITradeAccountService>().AddAccount(tradeAccount);
                    break;
                }
            }

            // Removal and the close check are queued on the dispatcher, since the collection is
            // bound to the grid.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (viewMultiAddAccountViewModel.ViewMultiAddAccounts.Contains(viewLoginFailedModel))
                    viewMultiAddAccountViewModel.ViewMultiAddAccounts.Remove(viewLoginFailedModel);//登录成功了则从页面中移除掉

                if (viewMultiAddAccountViewModel.ViewMultiAddAccounts == null || viewMultiAddAccountViewModel.ViewMultiAddAccounts.Count == 0)
                {
                    this.Close();
                }
            }));
        }

        private void LoginTradeHelper_LoggingIn(BrokerAccount account)
        {
            ViewMultiAddAccount viewLoginFailedModel = viewMultiAddAccountViewModel.ViewMultiAddAccounts.FirstOrDefault(o => o.AccountID == account.AccountID && o.CompanyID == account.CompanyID && o.CounterID == account.CounterID);
            if (viewLoginFailedModel != null)
            {
                // Status 1 means logging in: progress is shown and any earlier failure reason is
                // hidden.
                viewLoginFailedModel.TraderStatus = 1;
                viewLoginFailedModel.TraderStatusVisibility = Visibility.Visible;
                viewLoginFailedModel.FailedReasonVisibility = Visibility.Collapsed;
            }
        }

        private void BtnAddRow_Click(object sender, RoutedEventArgs e)
        {
            AddRow();
        }
        private void AddRow()
        {
            // ID is a fresh GUID that the row's delete TextBlock passes back through its Tag; the
            // row joins the group this window was opened for and copies the current show-password
            // choice.
            ViewMultiAddAccount viewMultiAddAccount = new ViewMultiAddAccount()
            {
                ID = Guid.NewGuid().ToString(),
                GroupID = _groupID,
                TraderStatusVisibility = Visibility.Collapsed,
                FailedReasonVisibility = Visibility.Collapsed,
                ApiInfos = new List<ApiInfo>(),
                IsShowPassword = this._isSeePassword,
            };
            viewMultiAddAccountViewModel.ViewMultiAddAccounts.Add(viewMultiAddAccount);
            // Focusing the grid and selecting the last index highlights the row just added.
            dataGrid.Focus();
            dataGrid.SelectedIndex = viewMultiAddAccountViewModel.ViewMultiAddAccounts.Count - 1;
            CompanySelectWindow companyWindow = new CompanySelectWindow(isMultiAccount: true, companyType: CompanyType.Future)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                Topmost = true,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            // If Confirm is never raised, the row keeps an empty CompanyID and Login All reports
            // it as having no company. IsMoni is set before CompanyID, so its lookup starts first.
            companyWindow.Confirm += (ICompany company, Counter counter) =>
            {
                viewMultiAddAccount.IsMoni = company.CompanyID.Equals("MoNiSDK");
                viewMultiAddAccount.CompanyID = company.CompanyID;
                viewMultiAddAccount.CounterID = counter.CounterID;
                // counter.ApiInfos must hold at least one entry, since the first one supplies the
                // default ApiID.
                viewMultiAddAccount.ApiID = counter.ApiInfos[0].ApiID;
                viewMultiAddAccount.ApiInfos = counter.ApiInfos;
            };
            companyWindow.ShowDialog();
        }
        private void InitData()
        {
            //获取组列表
            viewMultiAddAccountViewModel.TradeGroups.Clear();
            // TradeGroups is cleared and refilled for every new window, with this empty-GroupID
            // entry always first; a null result from GetGroups leaves only this entry.
            viewMultiAddAccountViewModel.TradeGroups.Add(new TradeGroup
            {
                GroupID = "",
                GroupName = "无",
                OrderStrategy = TradeGroupStrategy.OpenPriceOrder
            });
            AppService.GetService<ITradeGroupService>().GetGroups()?.ForEach(x =>
            {
                viewMultiAddAccountViewModel.TradeGroups.Add(x);
            });
            // After binding, rows kept from an earlier window are reset below to this window's
            // show-password choice, which starts false.
            this.dataGrid.DataContext = viewMultiAddAccountViewModel;

            //传递密码属性到表行,
            foreach (ViewMultiAddAccount viewMultiAddAccount in viewMultiAddAccountViewModel.ViewMultiAddAccounts)
                viewMultiAddAccount.IsShowPassword = this._isSeePassword;
        }

        private void iconClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // The Tag holds the row's ID; an unknown ID removes nothing.
            string id = (sender as System.Windows.Controls.TextBlock).Tag as string;
            ViewMultiAddAccount item = viewMultiAddAccountViewModel.ViewMultiAddAccounts.FirstOrDefault(o => o.ID.Equals(id));
            if (item != null)
            {
                viewMultiAddAccountViewModel.ViewMultiAddAccounts.Remove(item);
            }
        }

        private void TradeWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //点击空白区域，光标到加号上
            if (Keyboard.FocusedElement is PasswordBox || Keyboard.FocusedElement == null || Keyboard.FocusedElement is DataGridCell)
            {
                btnAddRow.Focus();
            }
        }

        private void iconNotSee_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is flipped first, and the icon then switches between the hide and visible
            // geometries with matching tooltips. Every existing row is updated so all passwords
            // switch together, and rows added later copy the flag in AddRow.
            this._isSeePassword = !this._isSeePassword;
            PrivotecIcon privotecIcon = (sender as PrivotecIcon);
            if (this._isSeePassword)
            {
                privotecIcon.ToolTip = "显示密码";
                privotecIcon.IconGeometry = (Geometry)Privotec.UI.Theme.Geometries["GeometryGroup.Drawline.Tool.Hide"];
            }
            else
            {
                privotecIcon.ToolTip = "隐藏密码";
                privotecIcon.IconGeometry = (Geometry)Privotec.UI.Theme.Geometries["GeometryGroup.Drawline.Tool.Visible"];
            }

            //同步更改数据集中信息
            foreach (ViewMultiAddAccount viewMultiAddAccount in viewMultiAddAccountViewModel.ViewMultiAddAccounts)
                viewMultiAddAccount.IsShowPassword = this._isSeePassword;
        }

        /// <summary>
        /// Disposes only the login manager; the shared rows remain.
        /// </summary>
        public void Dispose()
        {           
            _loginTradeHelper?.Dispose();
        }

        #endregion 方法
    }

    /// <summary>
    /// Holds the grid's rows and the group choices; a single instance sits in the window's static
    /// field.
    /// </summary>
    public class ViewMultiAddAccountViewModel
    {
        public ObservableCollection<ViewMultiAddAccount> ViewMultiAddAccounts { get; set; } = new ObservableCollection<ViewMultiAddAccount>();
        public ObservableCollection<TradeGroup> TradeGroups { get; set; } = new ObservableCollection<TradeGroup>();
    }
}
