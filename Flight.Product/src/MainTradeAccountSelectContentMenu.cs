/*
 * Builds a context menu of saved trade accounts filtered by trade mode (futures or stock option),
 * each entry showing whether it is logged in, followed by one entry for adding a new account.
 * InitAccountMenu rebuilds all entries only after the account-select manager reports a change
 * through IsChangedEvent; otherwise it only refreshes the login state of the entries it already
 * has. Clicking an entry reuses an existing trade caller, logs in again through the retry service,
 * or opens a login window, and then checks the entry and raises AccountMenuItemClick. Closing an
 * entry deletes its saved config and removes its trade callers, unless a grid strategy is running
 * on it. Dispose must be called to drop the subscription to the manager's static event.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 主交易账户menu
    /// </summary>
    public class MainTradeAccountSelectContentMenu : ContextMenu
    {
        //将委托账户输出
        public Action<BrokerAccount, bool> AccountMenuItemClick;

        public Action<TradeAccount> AddNewAccount;
        const int _contextMenuWidth = 243;
        const int _normalWidth = 300;
        const int _addOneColumnWidth = 360;
        /// <summary>
        /// Used by the click handlers to pick the caller service and login window. It is set by the
        /// owner and is separate from the mode passed to InitAccountMenu.
        /// </summary>
        public ContolTradeType ContolTradeType;
        /// <summary>
        /// Kept from the last InitAccountMenu call so the usage events sent on delete and add can
        /// include its description.
        /// </summary>
        MainTradeOriSourceType _mainTradeOriSourceType;
        /// <summary>
        /// Holds the account entries in the same order as Items, without the trailing add-account
        /// entry. Refresh and check-marking walk this list instead of Items.
        /// </summary>
        private List<TradeAccountMenuItem> _menuItems = new List<TradeAccountMenuItem>();
        /// <summary>
        /// Starts true so that the first InitAccountMenu call builds the entries.
        /// </summary>
        private bool _isChanged = true;

        public MainTradeAccountSelectContentMenu()
        {
            this.Width = _contextMenuWidth;
            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(ContextMenu));
            // The handler only sets a flag, so the next InitAccountMenu call decides whether to
            // rebuild.
            TradeAccountSelectManager.IsChangedEvent += TradeAccountSelectManager_IsChangedEvent;
        }

        private void TradeAccountSelectManager_IsChangedEvent(bool isChanged)
        {
            _isChanged = isChanged;
        }

        /// <summary>
        /// The account is only used to check its entry, and the trade type drives both filtering
        /// and which login status is queried. _isChanged is cleared at the end, so later calls only
        /// refresh until the manager signals again.
        /// </summary>
        public void InitAccountMenu(BrokerAccount account, MainTradeOriSourceType mainTradeOriSourceType, ContolTradeType contolTradeType = ContolTradeType.Future)
        {
            _mainTradeOriSourceType = mainTradeOriSourceType;
            var settingList = TradeAccountSelectManager.HistroyLoginConfig.SettingAccounts;
            if (_isChanged)
            {
                // Both collections are cleared together so _menuItems keeps matching the account
                // entries in Items.
                this.Items.Clear();
                _menuItems.Clear();
                foreach (var item in settingList)
                {
                    BrokerAccount brokerAccount = new BrokerAccount { AccountID = item.Account, CompanyID = item.CompanyID, CounterID = item.CounterID };
                    // In Future mode, stock and stock-option accounts are skipped. In StockOption
                    // mode, only stock-option accounts are kept. Any other mode keeps every saved
                    // account.
                    if (contolTradeType == ContolTradeType.Future && CompanyCollection.IsStockOptionOrStockAccount(brokerAccount))
                        continue;
                    if (contolTradeType == ContolTradeType.StockOption && !CompanyCollection.IsStockOptionAccount(brokerAccount))
                        continue;
                    if (TradeHelper.IsXJYXone(item.CompanyID, item.CounterID))
                    {
                        // For these company and counter pairs the account ID is padded to 12
                        // digits before the service lookups. For example, "12345" becomes
                        // "000000012345".
                        brokerAccount.AccountID = brokerAccount.AccountID.PadLeft(12, '0');
                    }
                    // The trade member passed here follows the mode: StockOption, Future, or
                    // Aggregation for anything else.
                    var isLogin = AppService.GetService<ITradeAccountService>().GetLoginStatus(brokerAccount, GetUseTraderMember(contolTradeType));
                    var tradeAccountMenu = CreateMenuItem(AppService.GetService<ITradeAccountService>().GetAccountName(brokerAccount), item, isLogin);
                    this.Items.Add(tradeAccountMenu);
                    _menuItems.Add(tradeAccountMenu);
                }

                // This entry is added after the loop, so it always sits below the accounts.
                // Because it is not a TradeAccountMenuItem, it never enters _menuItems.
                var createAccoutMenuItem = new IconMenuItem("添加新账户", "GeometryGroup.WhiteCircleAdd", null);
                createAccoutMenuItem.Click += CreateAccoutMenuItem_Click;
                this.Items.Add(createAccoutMenuItem);
            }
            else
            {
                // Refresh path: entries are neither added nor removed, and only IsConnect is
                // updated on entries that already exist.
                foreach (var item in settingList)
                {
                    BrokerAccount brokerAccount = new BrokerAccount { AccountID = item.Account, CompanyID = item.CompanyID, CounterID = item.CounterID };
                    if (contolTradeType == ContolTradeType.Future && CompanyCollection.IsStockOptionOrStockAccount(brokerAccount))
                        continue;
                    if (contolTradeType == ContolTradeType.StockOption && !CompanyCollection.IsStockOptionAccount(brokerAccount))
                        continue;
                    foreach (var menuItem in _menuItems)
                    {
                        var tag = menuItem.Tag as SettingAccount;
                        // An entry matches when its Tag has the same account, company and counter.
                        // The padding below is applied after this comparison, so the comparison
                        // uses the unpadded saved ID.
                        if (tag != null && tag.Account == brokerAccount.AccountID && tag.CompanyID == brokerAccount.CompanyID && tag.CounterID == brokerAccount.CounterID)
                        {
                            if (TradeHelper.IsXJYXone(item.CompanyID, item.CounterID))
                            {
                                brokerAccount.AccountID = brokerAccount.AccountID.PadLeft(12, '0');
                            }
                            menuItem.IsConnect = AppService.GetService<ITradeAccountService>().GetLoginStatus(brokerAccount, GetUseTraderMember(contolTradeType));
                        }
                    }
                }
            }
            // The entry is only checked when an account is supplied. Otherwise the previous check
            // marks stay as they are.
            if (account != default)
                SelectMenuItem(account);
            _isChanged = false;
        }

        private UseTraderMember GetUseTraderMember(ContolTradeType contolTradeType)
        {
            if (contolTradeType == ContolTradeType.StockOption)
                return UseTraderMember.StockOption;
            else if (contolTradeType == ContolTradeType.Future)
                return UseTraderMember.Future;
            else
                return UseTraderMember.Aggregation;
        }

        private TradeAccountMenuItem CreateMenuItem(string name, SettingAccount settingAccount, bool isLogin)
        {
            // The SettingAccount stored in Tag is what the click, refresh and check code read back
            // to identify the entry.
            var menuItem = new TradeAccountMenuItem(name, settingAccount, isLogin) { Tag = settingAccount };
            menuItem.PreviewMouseLeftButtonDown += MenuItem_MouseLeftButtonDown;
            menuItem.CloseEvent += MenuItem_CloseEvent;
            return menuItem;
        }

        private void MenuItem_CloseEvent(SettingAccount settingAccount)
        {
            // Sends a usage event labelled futures trading, the source description, and "delete
            // account".
            CbasCenter.SendCbas(12290, FKeyInput.SecondMouseLeft, FMouseInput.PressKey, new string[] { "期货交易", _mainTradeOriSourceType.GetEnumDescription(), "删除账号" });
            BrokerAccount brokerAccount = new BrokerAccount { AccountID = settingAccount.Account, CompanyID = settingAccount.CompanyID, CounterID = settingAccount.CounterID };
            if (TradeHelper.IsXJYXone(settingAccount.CompanyID, settingAccount.CounterID))
            {
                brokerAccount.AccountID = brokerAccount.AccountID.PadLeft(12, '0');
            }
            // If any grid strategy is running on this account, a notice is shown and the method
            // returns before anything is deleted.
            foreach (var info in AppService.GetService<IGridStrategyManageService>().GetStrategyInfos())
            {
                if (info != null && info.BrokerAccount == brokerAccount)
                {
                    var win = new DialogWindow(DialogWindowType.OneButton, new DialogWindowViewModel
                    {
                        Title = "提示",
                        ContentText = info.StrategyType.GetDescription() + "运行中，请结束运行后再退出账号",
                        RightButtonText = "",
                    });
                    win.ShowDialog();
                    return;
                }
            }
            // The saved history entry is deleted first. The active futures and stock-option
            // callers for the account are then torn down one after the other.
            TradeAccountSelectManager.DeleteHistoryConfig(settingAccount.CompanyID, settingAccount.CounterID.ToString(), settingAccount.Account);
            if (AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(brokerAccount, UseTraderMember.Future))
            {
                // If this is the current main futures account, the full exit-current-account flow
                // runs. Any other account just has its caller removed.
                if (brokerAccount == AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                {
                    AppService.GetService<IFutureOrderHelperService>().ExcuteExitCurrentAccount();
                }
                else
                {
                    AppService.GetService<ITradeCallerManagerService>().RemoveTradeCaller(brokerAccount, UseTraderMember.Future, false);
                }
            }
            // The same teardown for stock-option callers, which are detected through Get returning
            // a non-default value.
            if (AppService.GetService<IStockOptionTradeCallerManagerService>().Get(brokerAccount, UseTraderMember.StockOption) != default)
            {
                if (brokerAccount == AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
                {
                    AppService.GetService<IFutureOrderHelperService>().StockOptionExcuteExitCurrentAccount();
                }
                else
                {
                    AppService.GetService<IStockOptionTradeCallerManagerService>().RemoveTradeCaller(brokerAccount, UseTraderMember.StockOption, false);
                }
            }

        }



        /// <summary>
        /// This runs on PreviewMouseLeftButtonDown, so it fires before the menu item's own click
        /// handling. Because it is async void, any exception from the awaited login is not returned
        /// to a caller.
        /// </summary>
        private async void MenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on the entry's icon are ignored here, so pressing the close icon does not
            // select the account.
            if (e.Source is PrivotecIcon)
                return;
            var isNewLogin = false;
            var tag = (sender as MenuItem).Tag as SettingAccount;
            if (tag == null)
                return;
            BrokerAccount brokerAccount = new BrokerAccount { AccountID = tag.Account, CompanyID = tag.CompanyID, CounterID = tag.CounterID };
            if (TradeHelper.IsXJYXone(tag.CompanyID, tag.CounterID))
            {
                brokerAccount.AccountID = brokerAccount.AccountID.PadLeft(12, '0');
            }
            //选择的是否已是登录的账户
            bool existTradeCallers = false;
            // Uses the ContolTradeType field. In any mode other than Future and StockOption,
            // existTradeCallers stays false and the login path runs.
            if (ContolTradeType == ContolTradeType.Future)
                existTradeCallers = AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(brokerAccount, UseTraderMember.Future);
            if (ContolTradeType == ContolTradeType.StockOption)
                existTradeCallers = AppService.GetService<IStockOptionTradeCallerManagerService>().ExistTradeCallers(brokerAccount, UseTraderMember.StockOption);
            if (!existTradeCallers)//没有主账户委托缓存，需要登录主账户
            {
                //当前是租赁者的话，可以直接切换
                if (AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(brokerAccount, UseTraderMember.Aggregation))
                {
                    // The account already has an Aggregation caller, so it is logged in under the
                    // current mode without a window. On error, a tip is shown and the menu stays
                    // open.
                    var result = await AppService.GetService<ITradeLoginService>().BeginLoginWithRetry(brokerAccount, ContolTradeType == ContolTradeType.StockOption ? UseTraderMember.StockOption : UseTraderMember.Future, true, false);
                    if (result.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail, null, 3);
                        return;
                    }
                }
                else
                {
                    //切换账户，需要弹登录窗体
                    var comp = CompanyCollection.Companies?.Find(x => x.CompanyID == brokerAccount.CompanyID);
                    // If the login window is closed without logging in, the method returns with
                    // the menu still open and nothing checked.
                    if (ContolTradeType == ContolTradeType.Future)
                    {
                        var win = new LoginWindow(comp?.CompanyName, tag, StartType.Renew);
                        win.ShowDialog();
                        if (!win.IsLogined)
                            return;
                        isNewLogin = true;
                        // After a fresh login, the selection switches to whatever the service now
                        // reports as the main account. That may differ from the clicked entry.
                        brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                    }
                    if (ContolTradeType == ContolTradeType.StockOption)
                    {
                        var win = new StockOptionLoginWindow(comp?.CompanyName, tag, StartType.Renew);
                        win.ShowDialog();
                        if (!win.IsLogined)
                            return;
                        isNewLogin = true;
                        brokerAccount = AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
                    }

                }

            }
            // The order is: check the entry, notify the owner (isNewLogin is true only after a
            // window login), then close the menu.
            SelectMenuItem(brokerAccount);
            AccountMenuItemClick(brokerAccount, isNewLogin);
            this.IsOpen = false;
        }

        /// <summary>
        /// Checks the matching entry and unchecks every other one. For these company and counter
        /// pairs, it pads the Tag's Account to 12 digits in place, so the stored SettingAccount
        /// keeps the padded ID afterwards.
        /// </summary>
        private void SelectMenuItem(BrokerAccount brokerAccount)
        {
            foreach (var menuItem in _menuItems)
            {
                var tag = menuItem.Tag as SettingAccount;
                if (tag != null)
                {
                    if (TradeHelper.IsXJYXone(tag.CompanyID, tag.CounterID))
                    {
                        tag.Account = tag.Account.PadLeft(12, '0');
                    }
                    if (tag.Account == brokerAccount.AccountID && tag.CompanyID == brokerAccount.CompanyID && tag.CounterID == brokerAccount.CounterID)
                    {
                        menuItem.IsChecked = true;
                    }
                    else
                    {
                        menuItem.IsChecked = false;
                    }
                }
            }
        }

        private void CreateAccoutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Sends a usage event labelled "add new account". It then opens an empty login window
            // for the current mode.
            CbasCenter.SendCbas(12291, FKeyInput.SecondMouseLeft, FMouseInput.PressKey, new string[] { "期货交易", _mainTradeOriSourceType.GetEnumDescription(), "添加新账号" });
            if (ContolTradeType == ContolTradeType.StockOption)
            {
                var win = new StockOptionLoginWindow(null, null, StartType.Renew);
                win.ShowDialog();
                if (!win.IsLogined)
                    return;
                // The new login becomes the main account, which is passed on as a new login.
                AccountMenuItemClick(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), true);
            }
            else
            {
                var win = new LoginWindow(null, null, StartType.Renew);
                win.ShowDialog();
                if (!win.IsLogined)
                    return;
                AccountMenuItemClick(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), true);
            }
            this.IsOpen = false;
        }

        /// <summary>
        /// Needed because the manager's static event would otherwise keep this menu reachable and
        /// keep calling its handler.
        /// </summary>
        public void Dispose()
        {
            TradeAccountSelectManager.IsChangedEvent -= TradeAccountSelectManager_IsChangedEvent;
        }
    }
}
