/*
 * Builds a context menu that lists trade groups and trade accounts from the group, account and
 * caller-manager services, and reports the user's picks through public delegates. InitAccountMenu
 * clears and refills both the menu and two tracking lists. The status, selection and header
 * methods act only on items recorded in _menuItems by that call. Each group entry gets a submenu
 * of checkable account rows. Toggling a row writes the account's availability through
 * ITradeAccountService, refreshes the group's header and raises GroupChanged. Login status arrives
 * from outside through UpdateAccountLoginStatus, which also carries the status to the entry of the
 * account's group.
 */
using Flight.Base;
using Flight.Product.MultiTrade;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using CefSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static CefSharp.Wpf.ChromiumWebBrowser;
using Flight.API;
using Jalsavan.Sdk;
using Flight.TradeCenter;

namespace Flight.Product
{
    public class MultiTradeContextMenu : ContextMenu
    {
        /// <summary>
        /// Widths in device-independent pixels: the menu itself, a plain submenu row, and a submenu
        /// row with the extra multiple or share column.
        /// </summary>
        private const int _contextMenuWidth = 243;
        private const int _normalWidth = 300;
        private const int _addOneColumnWidth = 360;

        /// <summary>
        /// GroupMenuItemClick and AccountMenuItemClick are invoked without a null check in the
        /// handlers below, so both must be assigned before the user clicks an entry; GroupChanged
        /// is null-checked.
        /// </summary>
        public Action<object, RoutedEventArgs> GroupMenuItemClick;
        public Action<object, RoutedEventArgs> AccountMenuItemClick;
        public Action<string> GroupChanged;

        public Action<TradeAccount> AddNewAccount;
        /// <summary>
        /// Holds every group entry, every top-level and overflow account entry, and every submenu
        /// account row, so status and selection updates can find them by Tag. The all-accounts row
        /// of each submenu is not added. _showLoginItems collects only the top-level and overflow
        /// account entries.
        /// </summary>
        private List<MenuItem> _menuItems = new List<MenuItem>();
        private List<MenuItem> _showLoginItems = new List<MenuItem>();

        public MultiTradeContextMenu()
        {
            this.Width = _contextMenuWidth;
            this.SetResourceReference(StyleProperty, typeof(ContextMenu));
        }

        /// <summary>
        /// Because everything is cleared first, calling this again rebuilds the menu from current
        /// service state instead of appending to it. tag chooses which entry starts checked, and T
        /// decides whether it is matched against group entries or account entries.
        /// </summary>
        public void InitAccountMenu<T>(T tag) where T : class
        {
            this.Items.Clear();
            _menuItems.Clear();
            _showLoginItems.Clear();

            //交易组信息
            var groups = AppService.GetService<ITradeGroupService>().GetGroups();
            // The group section, with its header and management entry, appears only when at least
            // one group exists; otherwise a management entry is appended near the end instead.
            if (groups?.Count > 0)
            {
                var headerItem = new MulitTradeGroupNameItem("交易组", "") { IsEnabled = false };
                this.Items.Add(headerItem);
                this.Items.Add(CreateSeparator());
                foreach (var group in groups)
                {
                    // A null login status counts as logged out, the same as false.
                    bool? checkLogin = AppService.GetService<ITradeGroupService>().GetLoginStatus(group.GroupID);
                    var multiGroupMenu = new MulitTradeLoginMenuItem(group.GroupName, group, true) { IsLogin = checkLogin == true ? ConnectStatus.Login : ConnectStatus.Logout };
                    // The header gains a partial suffix when not every account in the group is
                    // marked available.
                    if (!AppService.GetService<ITradeGroupService>().IsAllAccountsChecked(group.GroupID))
                    {
                        multiGroupMenu.TradeLoginHeader = group.GroupName + "( 部分 )";
                    }

                    // Group entries react on PreviewMouseDown rather than Click; the handler acts
                    // only when the event's source is the entry itself.
                    multiGroupMenu.PreviewMouseDown += this.MenuItem_PreviewMouseDown;
                    multiGroupMenu.RightArrow = Visibility.Visible;
                    _menuItems.Add(multiGroupMenu);
                    CreateGroupSecondMenu(multiGroupMenu, group.GroupID);
                    this.Items.Add(multiGroupMenu);

                }

                var groupManageMenuItem = new IconMenuItem("交易组管理", "GeometryGroup.Manage");
                groupManageMenuItem.Click += this.GroupManangeMenuItem_Click;
                this.Items.Add(groupManageMenuItem);
                this.Items.Add(CreateSeparator());
            }

            //分账户交易
            var acountHeaderItem = new MulitTradeGroupNameItem("交易账户", "") { IsEnabled = false };
            this.Items.Add(acountHeaderItem);
            this.Items.Add(CreateSeparator());

            // Main broker accounts that are missing from the fetched list are added to it, so they
            // appear among the first entries shown.
            var accounts = AppService.GetService<ITradeAccountService>().GetAccounts("", null, true);
            var mianAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccounts();
            if (mianAccount != null && mianAccount.Count > 0)
            {
                // Each missing main account is inserted at index 0, in front of the previous
                // insert. With main accounts M1 and M2 both missing, the list starts M2, M1,
                // followed by the fetched accounts.
                mianAccount.ForEach(o =>
                {
                    if (accounts.FindIndex(x => x.BrokerAccount == o) == -1)
                    {
                        accounts.Insert(0, new TradeAccount() { BrokerAccount = o });
                    }
                });
            }
            // The first five accounts sit directly in the menu. With eight accounts, for example,
            // the remaining three go into the overflow submenu built below.
            foreach (var account in accounts.Take(5))
            {
                var multiControl = new MulitTradeLoginMenuItem(AppService.GetService<ITradeAccountService>().GetAccountName(account.BrokerAccount), account.BrokerAccount, true);
                var checkLogin = AppService.GetService<ITradeAccountService>().GetLoginStatus(account.BrokerAccount);
                multiControl.IsLogin = checkLogin == true ? ConnectStatus.Login : ConnectStatus.Logout;
                this.Items.Add(multiControl);
                _menuItems.Add(multiControl);
                _showLoginItems.Add(multiControl);
                multiControl.Click += this.MenuAccoutItem_Click;
            }
            if (accounts.Count > 5)
            {
                var groupMultiControl = new MulitTradeLoginMenuItem("更多", null, false) { Header="更多",RightArrow=Visibility.Visible};
                groupMultiControl.SetForegroundKey(BrushKeys.C2);
                this.Items.Add(groupMultiControl);

                foreach (var account in accounts.Skip(5))
                {
                    var multiControl = new MulitTradeLoginMenuItem(AppService.GetService<ITradeAccountService>().GetAccountName(account.BrokerAccount), account.BrokerAccount, true);
                    var checkLogin = AppService.GetService<ITradeAccountService>().GetLoginStatus(account.BrokerAccount);
                    multiControl.IsLogin = checkLogin == true ? ConnectStatus.Login : ConnectStatus.Logout;
                    groupMultiControl.Items.Add(multiControl);
                    _menuItems.Add(multiControl);
                    _showLoginItems.Add(multiControl);
                    multiControl.Click += this.MenuAccoutItem_Click;
                }
               
            }

            // The add-account entry is left out for the SpecialPersonal product type.
            if (Flight.API.ApiController.Instance.ProductType != ProductType.SpecialPersonal)
            { 
            var addNewItem = new IconMenuItem("添加新账户", "GeometryGroup.WhiteCircleAdd");
            addNewItem.Click += this.CreateAccoutMenuItem_Click;
            this.Items.Add(addNewItem);
            }

            // Covers the no-groups case with a disabled header and the management entry. If
            // GetGroups returns null, neither this branch nor the group section above runs, so no
            // management entry is added.
            if (AppService.GetService<ITradeGroupService>().GetGroups()?.Count == 0)
            {
                this.Items.Add(CreateSeparator());
                var groupv = new MenuItem();
                groupv.Header = "交易组";
                groupv.IsEnabled = false;
                groupv.SetFontSizeKey(FontKeys.Normal);
                groupv.SetForegroundKey(BrushKeys.C1);
                this.Items.Add(groupv);

                this.Items.Add(CreateSeparator());

                var groupManageMenuItem = new IconMenuItem("交易组管理", "GeometryGroup.Manage");
                groupManageMenuItem.Click += this.GroupManangeMenuItem_Click;
                this.Items.Add(groupManageMenuItem);
            }

            //设置选中状态
            if (tag != null)
            {
                // Selection runs last, so every entry is already recorded in _menuItems.
                this.SelectMenuItem<T>(tag);
            }
        }




        /// <summary>
        /// One-pixel line whose margin shifts it 6 pixels left and 2 pixels down, with 4 pixels of
        /// right inset.
        /// </summary>
        private Separator CreateSeparator()
        {
            var separator = new Separator()
            {
                Height = 1,
                Margin = new Thickness(-6, 0, 4, -2)
            };
            separator.SetBackgroundKey(BrushKeys.L2);
            separator.HorizontalAlignment = HorizontalAlignment.Stretch;

            return separator;
        }




        /// <summary>
        /// Entries are matched by comparing the hash code of their Tag with the given group's, so
        /// the match depends on how TradeGroup defines GetHashCode. connectStatus is assigned
        /// directly to IsLogin, like the ConnectStatus values used elsewhere.
        /// </summary>
        public void UpdateGroupLoginStatus(TradeGroup tradeGroup, int connectStatus)
        {
            foreach (var item in _menuItems)
            {
                if (item.Tag is TradeGroup && (item.Tag as TradeGroup).GetHashCode() == tradeGroup.GetHashCode())
                {
                    if (item is MulitTradeLoginMenuItem multimitem)
                    {
                        multimitem.IsLogin = connectStatus;
                    }
                }
            }
        }
        /// <summary>
        /// Updates both top-level account entries and submenu account rows whose Tag hash matches
        /// the account.
        /// </summary>
        public void UpdateAccountLoginStatus(BrokerAccount brokerAccount, int connectStatus)
        {
            foreach (var item in _menuItems)
            {
                if (item.Tag is BrokerAccount && (item.Tag as BrokerAccount).GetHashCode() == brokerAccount.GetHashCode())
                {
                    if (item is MulitTradeLoginMenuItem multimitem)
                    {
                        multimitem.IsLogin = connectStatus;
                    }
                    else if (item is MulitTradeCheckLoginMenuItem multcheckmitem)
                    {
                        multcheckmitem.CheckLoginMenuItemIsLogin = connectStatus;
                    }
                }
            }

            // 判断当前账户所在组的登录状态
            var accountGroupId = AppService.GetService<ITradeAccountService>().GetAccount(brokerAccount);
            // The account's own status is then applied to the entry of the group it belongs to, if
            // the account has a group ID and that group still exists.
            if (accountGroupId != null && !string.IsNullOrEmpty(accountGroupId.GroupID))
            {
                var group = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(X => X.GroupID == accountGroupId.GroupID);
                if (group != null)
                {
                    UpdateGroupLoginStatus(group, connectStatus);
                }
            }
        }

        /// <summary>
        /// Only entries whose Tag casts to T take part in the match, and all others are unchecked.
        /// Selecting a group therefore clears any checked account entry, and selecting an account
        /// clears any checked group entry.
        /// </summary>
        private void SelectMenuItem<T>(object tag) where T : class
        {
            foreach (var menuItem in _menuItems)
            {
                if ((menuItem.Tag as T) is null)
                {
                    menuItem.IsChecked = false;
                    continue;
                }

                if ((menuItem.Tag as T).GetHashCode() == (tag as T).GetHashCode())
                {
                    menuItem.IsChecked = true;
                }
                else
                {
                    menuItem.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Recomputes the partial suffix on the matching group entry after an availability change;
        /// a null or empty ID is ignored.
        /// </summary>
        private void UpateMenuItemHeader(string groupID)
        {
            if (string.IsNullOrEmpty(groupID))
            {
                return;
            }

            foreach (var menuItem in _menuItems)
            {
                if (menuItem.Tag is TradeGroup)
                {
                    var tradeGroup = menuItem.Tag as TradeGroup;
                    if (tradeGroup.GroupID == groupID)
                    {
                        if (!AppService.GetService<ITradeGroupService>().IsAllAccountsChecked(groupID))
                        {
                            (menuItem as MulitTradeLoginMenuItem).TradeLoginHeader = tradeGroup.GroupName + "( 部分 )";
                        }
                        else
                        {
                            (menuItem as MulitTradeLoginMenuItem).TradeLoginHeader = tradeGroup.GroupName;
                        }
                    }
                }

            }
        }

        #region 事件处理
        /// <summary>
        /// Marks the group entry as selected, notifies GroupMenuItemClick and closes the menu.
        /// </summary>
        private void MenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (e.Source == menuItem)
            {
                SelectMenuItem<TradeGroup>(menuItem.Tag);
                GroupMenuItemClick.Invoke(sender, e);
                this.IsOpen = false;
            }
        }

        /// <summary>
        /// Account entries use Click and follow the same select, notify and close sequence,
        /// matching by BrokerAccount.
        /// </summary>
        private void MenuAccoutItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            SelectMenuItem<BrokerAccount>(menuItem.Tag);
            AccountMenuItemClick.Invoke(sender, e);
            this.IsOpen = false;
        }

        /// <summary>
        /// The add-account dialog is opened inside the callback passed to
        /// VerificationHelper.VerificationGuest.
        /// </summary>
        private void CreateAccoutMenuItem_Click(object sender, RoutedEventArgs e)
        {
           
            VerificationHelper.VerificationGuest(() =>
            {
        var multiAddAcount = new MultiAddAccount(string.Empty);
            multiAddAcount.ShowDialogWithMatte();
            });
        }

        /// <summary>
        /// Builds a group's submenu: a name row showing the strategy name, an all-accounts row,
        /// then one checkable row per account. Nothing is added if a fresh GetGroups call does not
        /// contain the ID.
        /// </summary>
        private void CreateGroupSecondMenu(MulitTradeLoginMenuItem multiGroupMenu, string groupid)
        {
            var tradeGroup = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(o => o.GroupID == groupid);
            if (tradeGroup == null)
            {
                return;
            }
            // DupOrder adds a column for each account's order multiple, and ShareOrder adds a
            // column for its order share; other strategies keep the narrow width.
            bool isExpanddorder = tradeGroup.OrderStrategy == TradeGroupStrategy.DupOrder;
            bool isExpandshare = tradeGroup.OrderStrategy == TradeGroupStrategy.ShareOrder;
            var groupNameItem = new MulitTradeGroupNameItem { IsEnabled = false, GroupName = tradeGroup.GroupName,
                OrderStrategyName= "("+ tradeGroup.OrderStrategy.GetEnumAttributes<OrderStrategyAttribute>().Name+")" };
            multiGroupMenu.Items.Add(groupNameItem);
            multiGroupMenu.Items.Add(CreateSeparator());

            var accounts = AppService.GetService<ITradeAccountService>().GetAccounts(groupid, null, true);
            var groupMultiControl = new MulitTradeCheckLoginMenuItem("全部账户", null, null, isExpanddorder, isExpandshare, true) { ShowMain = Visibility.Hidden };
            groupMultiControl.MulitTradeCheckLoginMenuItemChecked += this.MenuAllItemCheck;

            groupMultiControl.Width = _normalWidth;
            if (isExpanddorder)
            {
                groupMultiControl.Width = _addOneColumnWidth;
                groupMultiControl.MultiOrderMultiple = "下单倍数";
            }
            if (isExpandshare)
            {
                groupMultiControl.Width = _addOneColumnWidth;
                groupMultiControl.MultiOrderShare = "分仓份额";
            }
            // The all-accounts box is tri-state: checked when all accounts are available, null
            // (indeterminate) when some are, and unchecked when none are. For example, three
            // accounts with one available gives null. With zero accounts both counts are 0, so the
            // first branch checks the box.
            if (accounts.Count == accounts.FindAll(o => o.IsAvailable == true).Count)
            {
                groupMultiControl.MultiCheckMenuItemControlIsCheck = true;
            }
            else if (accounts.Count > accounts.FindAll(o => o.IsAvailable == true).Count && accounts.FindAll(o => o.IsAvailable == true).Count != 0)
            {
                groupMultiControl.MultiCheckMenuItemControlIsCheck = null;
            }
            else
            {
                groupMultiControl.MultiCheckMenuItemControlIsCheck = false;
            }
            multiGroupMenu.Items.Add(groupMultiControl);
            List<CheckBox> checks = new List<CheckBox>();
            // The all-accounts row starts as logged in. It drops to logged out if the group is
            // empty or if any account in the loop below reports it is not logged in.
            groupMultiControl.CheckLoginMenuItemIsLogin = ConnectStatus.Login;
            if (accounts.Count == 0)
            {
                groupMultiControl.CheckLoginMenuItemIsLogin = ConnectStatus.Logout;
            }
            foreach (var account in accounts)
            {
                var menuItem = new MulitTradeCheckLoginMenuItem(AppService.GetService<ITradeAccountService>().GetAccountName(account.BrokerAccount), account.BrokerAccount, groupMultiControl, isExpanddorder, isExpandshare);
                _menuItems.Add(menuItem);
                if (isExpanddorder)
                {
                    menuItem.Width = _addOneColumnWidth;
                    // The f1 format gives one decimal place, so a multiple of 2 shows as 2.0.
                    menuItem.MultiOrderMultiple = account.OrderMultiple.ToString("f1");
                }
                else if (isExpandshare)
                {
                    menuItem.Width = _addOneColumnWidth;
                    menuItem.MultiOrderShare = account.OrderShare.ToString();
                }
                else
                {
                    menuItem.Width = _normalWidth;
                }

                var checkLogin = AppService.GetService<ITradeAccountService>().GetLoginStatus(account.BrokerAccount);
                if (!checkLogin)
                {
                    groupMultiControl.CheckLoginMenuItemIsLogin = ConnectStatus.Logout;
                }

                menuItem.CheckLoginMenuItemIsLogin = checkLogin == true ? ConnectStatus.Login : ConnectStatus.Logout;
                menuItem.MultiCheckMenuItemControlIsCheck = account.IsAvailable;
                // The main indicator is visible only on rows whose account has Sequence 0.
                menuItem.ShowMain = account.Sequence == 0 ? Visibility.Visible : Visibility.Hidden;
                multiGroupMenu.Items.Add(menuItem);

                menuItem.MulitTradeCheckLoginMenuItemChecked += this.MenuAccoutItemCheck;
                // Each row's CheckBox is collected when the row loads, with a null check. The
                // Contains check stops repeated Loaded events from adding the same box twice.
                menuItem.Loaded += (object sender, RoutedEventArgs e) =>
                {
                    if (menuItem.CheckBox != null && checks.Contains(menuItem.CheckBox) == false)
                    {
                        checks.Add(menuItem.CheckBox);
                    }
                };
                // The same list instance is assigned on every pass, so the all-accounts row sees
                // boxes that are collected later. With zero accounts the Tag is never set, and
                // MenuAllItemCheck returns early on it.
                groupMultiControl.Tag = checks;
            }
        }

        /// <summary>
        /// Opens the multi-account window through ITradeEntryService, then calls
        /// CbasCenter.SendCbas with fixed arguments.
        /// </summary>
        private void GroupManangeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AppService.GetService<ITradeEntryService>().ShowMultiAccoutWindow();
            {
                CbasCenter.SendCbas(4355, FKeyInput.RightMouseButton, FMouseInput.LeftMouseButton, "自定义交易组件", "账户组切换", "交易组管理");
            }
        }



        /// <summary>
        /// Handles the all-accounts toggle. tag is the CheckBox list from CreateGroupSecondMenu,
        /// and each box's Tag is read as a BrokerAccount. A null state is saved to the service as
        /// false, but the boxes are changed only for true or false. The first account identifies
        /// the group, because one list comes from a single group's submenu.
        /// </summary>
        private void MenuAllItemCheck(bool? ischeck, object tag)
        {
            List<CheckBox> menuItems = tag as List<CheckBox>;
            if (menuItems == null || menuItems.Count == 0)
            {
                return;
            }
            List<BrokerAccount> brokerAccounts = new List<BrokerAccount>();
            menuItems.ForEach(x =>
            {
                brokerAccounts.Add(x.Tag as BrokerAccount);
            });

            AppService.GetService<ITradeAccountService>().SetAccountIsAvailable(brokerAccounts, ischeck.GetValueOrDefault());
            if (ischeck == true)
            {
                menuItems.ForEach(o =>
                {
                    o.IsChecked = true;
                });
            }
            if (ischeck == false)
            {
                menuItems.ForEach(o =>
                {
                    o.IsChecked = false;
                });
            }

            var account = AppService.GetService<ITradeAccountService>().GetAccount(brokerAccounts[0]);
            if (account != null && !string.IsNullOrEmpty(account.GroupID))
            {
                UpateMenuItemHeader(account.GroupID);

                GroupChanged?.Invoke(account.GroupID);
            }

        }

        /// <summary>
        /// Handles a single row's toggle: it saves the availability (null counts as false), then
        /// refreshes the group's partial suffix and raises GroupChanged with the group ID.
        /// </summary>
        private void MenuAccoutItemCheck(bool? ischeck, object tag)
        {
            var account = tag as BrokerAccount;
            AppService.GetService<ITradeAccountService>().SetAccountIsAvailable(new List<BrokerAccount>() { account }, ischeck.GetValueOrDefault());

            var SelectAccount = AppService.GetService<ITradeAccountService>().GetAccount(account);
            if (SelectAccount != null && !string.IsNullOrEmpty(SelectAccount.GroupID))
            {
                UpateMenuItemHeader(SelectAccount.GroupID);

                GroupChanged?.Invoke(SelectAccount.GroupID);
            }
        }
        #endregion
    }
}
