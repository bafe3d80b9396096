/*
 * Shows every trade account in a grid so the user can add accounts to the group whose ID is passed
 * in. RefreshDataView fetches the accounts, sorts them, and wraps each one in a
 * ViewAddGroupAccountTradeGroup row. The grid is bound to one shared collection, so later refills
 * and edits show up without rebinding. While the window is open, AccountChanged updates the group
 * columns of a row when its account moves group. The title is set from the group's name once the
 * window has loaded.
 */
using Flight.Base;

using Privotec.CompositeControl;
using Privotec.Interface;

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using Jalsavan.Sdk;

namespace Flight.Product.MultiTrade
{
    /// <summary>
    /// AddGroupAccountWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddGroupAccountWindow : TradeWindow
    {
        private List<TradeAccount> _tradeAccounts = new();
        private ObservableCollection<ViewAddGroupAccountTradeGroup> _viewAddGroupAccountTradeGroup = new();
        private string _groupID;

        public AddGroupAccountWindow(string groupID) : base(false)
        {
            EnableDragging();
            HideCaptionBar();

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Topmost = true;

            _groupID = groupID;
            InitializeComponent();

            RefreshDataView();
            // The grid is bound to the same collection instance that RefreshDataView clears and
            // refills, so the filled rows are already in place when it is bound.
            dataGrid.ItemsSource = _viewAddGroupAccountTradeGroup;

            // The handler is removed in IconClose_MouseDown.
            AppService.GetService<ITradeAccountService>().AccountChanged += AccountChanged;

            this.Loaded += AddGroupAccountWindow_Loaded;
        }

        private void AddGroupAccountWindow_Loaded(object sender, RoutedEventArgs e)
        {
            TradeGroup tg = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(x => x.GroupID == _groupID);
            // If the group ID matches no group, the title keeps its XAML value.
            if (tg is null) return;

            lbTitle.Content = "添加账户到\"" + tg.GroupName + "\"";
            this.Title = "添加账户到\"" + tg.GroupName + "\"";
        }

        /// <summary>
        /// 重置筛选框后刷新表格数据
        /// </summary>
        private void RefreshDataView()
        {
            _viewAddGroupAccountTradeGroup.Clear();

            _tradeAccounts = AppService.GetService<ITradeAccountService>().GetAccounts("", null, true).OrderBy(x => x.Sequence).ToList();
            // OrderBy is stable, so accounts keep their Sequence order inside each bucket:
            // ungrouped accounts first, then accounts already in this group, then accounts in
            // other groups. Example: A (no group, seq 3), B (this group, seq 1), C (other group,
            // seq 2) gives A, B, C.
            _tradeAccounts = _tradeAccounts.OrderBy(o => string.IsNullOrEmpty(o.GroupID) ? 1 : o.GroupID.Equals(_groupID) ? 2 : 3).ToList();

            foreach (TradeAccount account in _tradeAccounts)
            {
                var vViewAddGroupAccountTradeGroupModel = GetViewAddGroupAccountTradeGroupModel(account);
                _viewAddGroupAccountTradeGroup.Add(vViewAddGroupAccountTradeGroupModel);
            }
        }

        private ViewAddGroupAccountTradeGroup GetViewAddGroupAccountTradeGroupModel(TradeAccount data)
        {
            ViewAddGroupAccountTradeGroup tradeGroup = new ViewAddGroupAccountTradeGroup
            {
                BrokerAccount = data.BrokerAccount,
                UserName = data.UserName,
                AccountID = data.BrokerAccount.AccountID,
            };
            ICompany company = CompanyCollection.Companies.Find(x => x.CompanyID == data.BrokerAccount.CompanyID);
            // The counter name is an empty string when either the company or the counter is not
            // found.
            Counter counter = company == null ? null : company.CounterList.Find(x => x.CounterID == data.BrokerAccount.CounterID);
            tradeGroup.CounterName = counter == null ? "" : counter.CounterName;


            TradeGroup tg = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(x => x.GroupID == data.GroupID);
            tradeGroup.GroupID = tg?.GroupID;
            // GroupID holds the account's current group (null if none is found), while
            // ChangedGroupID holds the group being added to and is the same on every row.
            tradeGroup.ChangedGroupID = _groupID;
            tradeGroup.GroupName = tg?.GroupName;

            return tradeGroup;
        }

        private void IconClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AppService.GetService<ITradeAccountService>().AccountChanged -= AccountChanged;
            this.Close();
        }

        private void AccountChanged(TradeAccount account, MutliTradeAccountOperate mutliTradeAccountOperateEnum)
        {
            // Rows are bound to the grid, so the update is queued onto the UI dispatcher instead
            // of running on the thread that raised the event.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (MutliTradeAccountOperate.MovedGroup == mutliTradeAccountOperateEnum)
                {
                    // Rows are matched to the changed account by comparing BrokerAccount with ==;
                    // an account with no row is ignored.
                    var viewAddGroupAccountTradeGroup = _viewAddGroupAccountTradeGroup.FirstOrDefault(o => o.BrokerAccount == account.BrokerAccount);
                    if (viewAddGroupAccountTradeGroup is null) return;
                    TradeGroup tg = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(x => x.GroupID == account.GroupID);
                    // An account whose new group cannot be found has its columns set to empty
                    // strings, not null.
                    if (tg is null)
                    {
                        viewAddGroupAccountTradeGroup.GroupID = string.Empty;
                        viewAddGroupAccountTradeGroup.GroupName = string.Empty;
                    }
                    else
                    {
                        viewAddGroupAccountTradeGroup.GroupID = tg?.GroupID;
                        viewAddGroupAccountTradeGroup.GroupName = tg?.GroupName;
                    }
                }
            });
        }
    }
}
