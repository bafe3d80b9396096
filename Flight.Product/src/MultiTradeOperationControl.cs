/*
 * Provides a clickable operate icon for one trade account that opens a context menu of account
 * operations. MenuSource decides which operations appear: setting it rebuilds the menu and gives
 * each item its MultiTradeOperation as Tag, and MenuItem_Click uses that tag to find the handler
 * registered in _dicMeun. Each mouse press first adjusts the items for the account's current state
 * (logged in, main account, company, product type) and then opens the menu. The seat and gateway
 * items carry submenus built from the account's company data, and choosing an entry updates the
 * account through ITradeAccountService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Privotec.UI;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.UI.StandardWindows;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.MultiTrade;
using Flight.API;
using Flight.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.CompositeControl;
using System.Windows.Media;
using System.Windows.Documents;
using Privotec.UI.Controls;
using Privotec.Cbas;

namespace Flight.Product
{
    /// <summary>
    /// 多实例交易账户操作
    /// </summary>
    public class MultiTradeOperationControl : Border
    {
        /// <summary>
        /// 是否是主账户
        /// </summary>
        private bool _isMain => AppService.GetService<ITradeAccountService>().GetAccount(BrokerAccount)?.Sequence == 0;

        /// <summary>
        /// 实例名称
        /// </summary>
        public string CounterName
        {
            get { return (string)GetValue(CounterNameProperty); }
            set { SetValue(CounterNameProperty, value); }
        }

        /// <summary>
        /// MultiAccountMenu_Click writes the name of the newly chosen counter here.
        /// </summary>
        public static readonly DependencyProperty CounterNameProperty =
            DependencyProperty.Register("CounterName", typeof(string), typeof(MultiTradeOperationControl),
            new PropertyMetadata(null));

        /// <summary>
        /// 账户   
        /// </summary>
        public BrokerAccount BrokerAccount
        {
            get { return (BrokerAccount)GetValue(BrokerAccountProperty); }
            set { SetValue(BrokerAccountProperty, value); }
        }

        /// <summary>
        /// The mouse handler reads BrokerAccount.CompanyID, so the account has to be set before the
        /// icon is clicked.
        /// </summary>
        public static readonly DependencyProperty BrokerAccountProperty =
            DependencyProperty.Register("BrokerAccount", typeof(BrokerAccount), typeof(MultiTradeOperationControl),
            new PropertyMetadata(null));

        /// <summary>
        /// 菜单
        /// </summary>
        public List<MultiTradeOperation> MenuSource
        {
            get { return (List<MultiTradeOperation>)GetValue(MenuSourceProperty); }
            set { SetValue(MenuSourceProperty, value); }
        }

        /// <summary>
        /// Only assigning a different list raises the callback; adding to the same list later does
        /// not rebuild the menu.
        /// </summary>
        public static readonly DependencyProperty MenuSourceProperty =
            DependencyProperty.Register("MenuSource", typeof(List<MultiTradeOperation>), typeof(MultiTradeOperationControl),
            new PropertyMetadata(null, new PropertyChangedCallback(OnMenuSourceChanged)));

        private static void OnMenuSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MultiTradeOperationControl control)
            {
                control.UpdateOnMenuSourceChanged();
            }
        }

        /// <summary>
        /// Setting MenuSource to null leaves the previous menu items in place.
        /// </summary>
        private void UpdateOnMenuSourceChanged()
        {
            if (MenuSource != null)
            {
                CreateMenu();
            }
        }

        private PrivotecIcon _privotecIconOperate = new PrivotecIcon("GeometryGroup.Operate", BrushKeys.C3, BrushKeys.T3)
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };

        ContextMenu _menu = new ContextMenu();

        /// <summary>
        /// Maps operations to their handlers and is filled once in the constructor. Operations
        /// without an entry, such as SwitchingSeat and SwitchingGateWay, act only through their
        /// submenus.
        /// </summary>
        private Dictionary<MultiTradeOperation, Action<MenuItem>> _dicMeun = new Dictionary<MultiTradeOperation, Action<MenuItem>>();

        public MultiTradeOperationControl()
        {
            CreateMenuAction();
            this.SetBackgroundKey(BrushKeys.Transparent);
            this.Cursor = Cursors.Hand;
            this.Height = 30;
            this.Child = _privotecIconOperate;

            // The handler is attached to the whole border, not only the icon, so a press anywhere
            // in the 30-high area opens the menu.
            PreviewMouseLeftButtonDown += _privotecIconOperate_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// Runs on every press before the menu opens, so the item states reflect the account at
        /// that moment. Items missing from MenuSource come back null from FindMenuItem and are
        /// skipped.
        /// </summary>
        private void _privotecIconOperate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var menuPassword = FindMenuItem(MultiTradeOperation.UpdatePassword);
            // While the account is logged in, seat, gateway and password changes are disabled.
            if (IsLogined() == true)
            {
                var menuSwitchingSeat = FindMenuItem(MultiTradeOperation.SwitchingSeat);
                var menuSwitchingGateWay = FindMenuItem(MultiTradeOperation.SwitchingGateWay);
                if (menuSwitchingSeat != null)
                {
                    menuSwitchingSeat.IsEnabled = false;
                }
                if (menuSwitchingGateWay != null)
                {
                    menuSwitchingGateWay.IsEnabled = false;
                }
                if(menuPassword != null)
                {
                    menuPassword.IsEnabled = false;
                }
            }

            // The main account has Sequence 0 in the account service and is already first, so its
            // Topping item is hidden.
            if (_isMain == true)
            {
                var menuTopping = FindMenuItem(MultiTradeOperation.Topping);
                if (menuTopping != null)
                {
                    menuTopping.Visibility = Visibility.Collapsed;
                }
            }
            var menuCompany = CompanyCollection.Companies.FirstOrDefault(r => r.CompanyID == BrokerAccount.CompanyID);

            var menuBillandPassword = FindMenuItem(MultiTradeOperation.BillAndPassword);
            var menuChinaMarginMarketMonitoring = FindMenuItem(MultiTradeOperation.ChinaMarginMarketMonitoring);

            // For company ID MoNiSDK, bill/password and margin monitoring are disabled only when
            // both items are present, and password change is disabled whenever that item is
            // present.
            if (menuCompany != null && menuCompany.CompanyID == "MoNiSDK")
            {
                if (menuBillandPassword != null && menuChinaMarginMarketMonitoring != null)
                {
                    menuBillandPassword.IsEnabled = false;
                    menuChinaMarginMarketMonitoring.IsEnabled = false;
                }
                if(menuPassword != null)
                {
                    menuPassword.IsEnabled = false;
                }

            }
            
            // Margin monitoring is hidden for the FE product type and shown otherwise. Its
            // visibility is set separately from its enabled state.
            if(menuChinaMarginMarketMonitoring != null)
            {
                menuChinaMarginMarketMonitoring.Visibility = ApiController.Instance.ProductType == ProductType.FE ? Visibility.Collapsed : Visibility.Visible;
            }

            // Opening is skipped when the menu is already open.
            if (!_menu.IsOpen)
            {
                _menu.IsOpen = true;
            }
        }

        private void CreateMenuAction()
        {
            _dicMeun.Add(MultiTradeOperation.BankTransfer, BankTransfer);
            _dicMeun.Add(MultiTradeOperation.BillAndPassword, BillAndPassword);
            _dicMeun.Add(MultiTradeOperation.ChinaMarginMarketMonitoring, ChinaMarginMarketMonitoring);
            _dicMeun.Add(MultiTradeOperation.Topping, UpToTop);
            _dicMeun.Add(MultiTradeOperation.UpdatePassword, UpdatePassword);
            _dicMeun.Add(MultiTradeOperation.RemoveTransactionGroup, RemoveTransactionGroup);
            _dicMeun.Add(MultiTradeOperation.RemoveAccount, RemoveAccount);
        }

        /// <summary>
        /// Rebuilds all top-level items in MenuSource order, places the menu below the icon and
        /// fixes its width at 250.
        /// </summary>
        private void CreateMenu()
        {
            _menu.Items.Clear();
            MenuSource.ForEach(o => _menu.Items.Add(GetMenuItemByMultiTradeOperationEnum(o)));
            _menu.PlacementTarget = _privotecIconOperate;
            _menu.Placement = PlacementMode.Bottom;

            _menu.VerticalContentAlignment = VerticalAlignment.Center;
            _menu.Width = 250;
        }

        /// <summary>
        /// Builds one top-level item with the enum description as its header. Removal operations
        /// are coloured red, and the seat and gateway items get their submenus filled at build
        /// time. The enum stored in Tag is what FindMenuItem and MenuItem_Click rely on.
        /// </summary>
        private MenuItem GetMenuItemByMultiTradeOperationEnum(MultiTradeOperation multiTradeOperationEnum)
        {

            MenuItem item = new MenuItem();
            item.Height = 32;
            item.Header = multiTradeOperationEnum.GetEnumDescription();
            if (multiTradeOperationEnum == MultiTradeOperation.RemoveTransactionGroup || multiTradeOperationEnum == MultiTradeOperation.RemoveAccount)
            {
                item.SetForegroundKey(BrushKeys.Red6);
            }
            else if (multiTradeOperationEnum == MultiTradeOperation.SwitchingSeat)
            {
                GetCounterMenuItems(item);
            }
            else if (multiTradeOperationEnum == MultiTradeOperation.SwitchingGateWay)
            {
                GetNetWorkMenuItems(item);
            }
            item.Tag = multiTradeOperationEnum;
            item.Click += MenuItem_Click;
            return item;
        }

        /// <summary>
        /// 主菜单项点击事件
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // sender is the item the handler is attached to. Clicks that reach the seat or gateway
            // item from its submenu therefore find no dictionary entry and do nothing here.
            var menu = sender as MenuItem;
            MultiTradeOperation operation = (MultiTradeOperation)menu.Tag;
            if (_dicMeun.Keys.Contains(operation))
            {
                _dicMeun[operation]?.Invoke(menu);
            }
        }

        /// <summary>
        /// 获取实例列表
        /// </summary>
        private void GetCounterMenuItems(MenuItem menu)
        {
            // Lists the counters of the account's company, skipping those that
            // TradeHelper.IsGuoMiCounter flags, and checks the one matching the account's
            // CounterID. No entries are added when the company or its counter list is missing.
            var company = CompanyCollection.Companies.FirstOrDefault(r => r.CompanyID == BrokerAccount.CompanyID);
            if (company == null || company.CounterList == null)
            {
                return;
            }
            foreach (var item in company.CounterList)
            {
                if (!TradeHelper.IsGuoMiCounter(item))
                {
                    MenuItem sunItem = new MenuItem();
                    sunItem.Header = item.CounterName;
                    sunItem.Tag = item;
                    menu.Items.Add(sunItem);
                    if (item.CounterID.Equals(BrokerAccount.CounterID))
                    {
                        sunItem.IsChecked = true;
                    }
                    else
                    {
                        sunItem.IsChecked = false;
                    }
                    sunItem.Click += MultiAccountMenu_Click;
                }
            }
        }

        /// <summary>
        /// 获取线路菜单
        /// </summary>
        private void GetNetWorkMenuItems(MenuItem menu)
        {
            // Clears first because MultiAccountMenu_Click refills this submenu after a seat
            // switch. It lists the ApiInfos of the account's current counter and checks the entry
            // whose ApiID equals the account's.
            menu.Items.Clear();
            var company = CompanyCollection.Companies.FirstOrDefault(r => r.CompanyID == BrokerAccount.CompanyID);
            if (company == null || company.CounterList == null)
            {
                return;
            }
            var counter = company.CounterList.Find(o => o.CounterID == BrokerAccount.CounterID);
            if (counter == null || counter.ApiInfos == null)
            {
                return;
            }
            foreach (var item in counter.ApiInfos)
            {
                MenuItem sunItem = new MenuItem();
                sunItem.Header = item.ApiName;
                sunItem.Tag = item;
                menu.Items.Add(sunItem);
                if (item.ApiID.Equals(BrokerAccount.ApiID))
                {
                    sunItem.IsChecked = true;
                }
                else
                {
                    sunItem.IsChecked = false;
                }
                sunItem.Click += MultiApiMenu_Click;
            }
        }

        /// <summary>
        /// 查找菜单项
        /// </summary>
        private MenuItem FindMenuItem(MultiTradeOperation nultiTradeOperationEnum)
        {
            // Searches the top-level items in order. The cast expects every Tag to be a
            // MultiTradeOperation, which holds for items built by
            // GetMenuItemByMultiTradeOperationEnum. Returns null when the operation is not in
            // MenuSource.
            MenuItem targetMenuItem = null;
            foreach (MenuItem item in _menu.Items)
            {
                if ((MultiTradeOperation)(item.Tag) == nultiTradeOperationEnum)
                {
                    targetMenuItem = item;
                    break;
                }
            }
            return targetMenuItem;
        }


        /// <summary>
        /// 单选
        /// </summary>
        private void RidioCheckMenu(MenuItem parent, MenuItem child)
        {
            // Gives the submenu radio behaviour: only the clicked child ends up checked.
            foreach (MenuItem item in parent.Items)
            {
                if (item == child)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        private void MultiApiMenu_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            // The check mark moves before the service call, while BrokerAccount.ApiID changes only
            // when SetAccountApi returns ErrorNo 0.
            RidioCheckMenu(FindMenuItem(MultiTradeOperation.SwitchingGateWay), menu);
            var apiInfo = menu.Tag as ApiInfo;

            if (AppService.GetService<ITradeAccountService>().SetAccountApi(BrokerAccount, apiInfo.ApiID).ErrorNo == 0)
            {
                BrokerAccount.ApiID = apiInfo.ApiID;
            }
        }

        private void MultiAccountMenu_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            RidioCheckMenu(FindMenuItem(MultiTradeOperation.SwitchingSeat), menu);
            var counter = menu.Tag as Counter;
            // CounterName changes before the service call, while the account's CounterID and ApiID
            // change only on ErrorNo 0.
            CounterName = counter.CounterName;
            // Switching seat also selects the counter's first ApiInfo as the gateway, and on
            // success the gateway submenu is rebuilt for the new counter. For example, choosing a
            // counter with gateways A and B sets ApiID to A and checks A.
            if (AppService.GetService<ITradeAccountService>().SetAccountCounter(BrokerAccount, counter.CounterID, counter.ApiInfos[0].ApiID).ErrorNo == 0)
            {
                BrokerAccount.CounterID = counter.CounterID;
                BrokerAccount.ApiID = counter.ApiInfos[0].ApiID;
                var menuSwitchingGateWay = FindMenuItem(MultiTradeOperation.SwitchingGateWay);
                if (menuSwitchingGateWay != null)
                {
                    GetNetWorkMenuItems(menuSwitchingGateWay);
                }
            }
        }

        /// <summary>
        /// 银期转账
        /// </summary>
        private void BankTransfer(MenuItem menu)
        {
            if (IsLogined() == true)
            {
                // Only one transfer window is kept: an already open window is activated instead of
                // creating another.
                var win = AppManager.GetInstance().GetOpenedWin<TranferAccountWindow>();
                if (win == null)
                {
                    // Sends a Cbas action for this menu use before the window is created.
                    CbasControl.SendActionAnywhere(87, "Product.FutureTrade", Privotec.Cbas.CbasKeyInput.NoneKey, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.Alway, null, "银期转账", "标题栏");
                    win = new TranferAccountWindow(this.GetOwnerWindow(), BrokerAccount);
                    win.Show();
                }
                else
                {
                    win.Activate();
                }
            }
            else
            {
                MessageTipWindowShow.GlobalTipShow("请先登录交易账户", "GeometryGroup.Warning");
            }
        }

        /// <summary>
        /// 结算查询密码修改
        /// </summary>
        private void BillAndPassword(MenuItem menu)
        {
            if (IsLogined() == true)
            {
                // Unlike the transfer window, a new settlement window opens on each click.
                SettleQryAndMfyPwdWindow settleQryAndMfyPwd = new SettleQryAndMfyPwdWindow(this.GetOwnerWindow(), BrokerAccount);
                settleQryAndMfyPwd.Show();
            }
            else
            {
                MessageTipWindowShow.GlobalTipShow("请先登录交易账户", "GeometryGroup.Warning");
            }

        }

        /// <summary>
        /// 中金保证金市场监控
        /// </summary>
        private void ChinaMarginMarketMonitoring(MenuItem menu)
        {
            if (IsLogined() == true)
            {
                // Nothing happens when a CFMMCWindow is already open, and that window is not
                // activated.
                if (AppManager.GetInstance().GetOpenedWin<CFMMCWindow>() == null)
                {
                    var cFMMCWindow = new CFMMCWindow(BrokerAccount, this.GetOwnerWindow());
                    cFMMCWindow.Show();
                }
            }
            else
            {
                MessageTipWindowShow.GlobalTipShow("请先登录交易账户", "GeometryGroup.Warning");
            }
        }

        /// <summary>
        /// 置顶账户
        /// </summary>
        private void UpToTop(MenuItem menu)
        {
            // Moves the account to the top through the account service; this item is hidden for
            // the main account.
            AppService.GetService<ITradeAccountService>().UpTop(BrokerAccount);
        }

        /// <summary>
        /// 修改密码菜单项
        /// </summary>
        private void UpdatePassword(MenuItem menu)
        {
            // Login is not checked here because the preview handler disables this item while
            // logged in. The password is saved on the account and in the service only when the
            // dialog returns Btn2.
            ModifyPasswordWindow win = new ModifyPasswordWindow(this.GetOwnerWindow());
            if (win.ShowDialog() == StandardDialogResult.Btn2)
            {
                BrokerAccount.Password = win.Password;
                AppService.GetService<ITradeAccountService>().SetAccounPassword(BrokerAccount, win.Password);
            }
        }

        /// <summary>
        /// 移除交易组
        /// </summary>
        private void RemoveTransactionGroup(MenuItem menu)
        {
            AppService.GetService<ITradeAccountService>().SetAccountGroup(BrokerAccount, "");
        }

        /// <summary>
        /// 移除账户
        /// </summary>
        private void RemoveAccount(MenuItem menu)
        {
            // Removes the instance the service holds for this account, if one exists. The Cbas
            // event is sent whether or not an account was found.
            var account = AppService.GetService<ITradeAccountService>().GetAccount(BrokerAccount);
            if (account != null)
            {
                AppService.GetService<ITradeAccountService>().Remove(account);
            }
            CbasCenter.SendCbas((int)(Cbas.AddTradeCenter_AllAccount), FKeyInput.Mouse, FMouseInput.none,
                new string[]{ "交易组管理","所有交易账户", "移除账户" });
        }

        /// <summary>
        /// 判断账号是否已经登录
        /// </summary>
        private bool IsLogined()
        {
            // Logged in means that a trade caller exists for the account under the
            // MultitTradeContr usage.
            return AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(BrokerAccount, UseTraderMember.MultitTradeContr);
        }
    }
}
