/*
 * Shows trading accounts in a grid, either all of them or only those of the trade group selected
 * in the side list, and lets the user manage groups, set a group's order strategy and log accounts
 * in. Groups are kept in two collections: _tradeGroups backs the side list, and _cbTradeGroups,
 * which starts with a "无" placeholder, feeds each row's group combo box. Choosing "all accounts"
 * or a group sets _groupID and calls RefreshDataGirdView, which rebuilds _tradeAccounts and the
 * row models in _tradeGroupView from the account service. Account, group, asset and connection
 * events from the services update rows or lists, mostly by passing work to the UI dispatcher, and
 * Dispose detaches those handlers. "Login all" hands the shown accounts to a TradeLoginManager,
 * whose events move each row's TraderStatus between 0, 1 and 2.
 */
using CefSharp;
using Flight.API;
using Flight.Base;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.CompositeControl.SystemSetting;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Border = System.Windows.Controls.Border;
using TextBox = System.Windows.Controls.TextBox;
using Flight.Sdk.Business;
using System.Collections.ObjectModel;
using Flight.BusinessModule;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using Flight.TradeCenter;

namespace Flight.Product.MultiTrade
{
    /// <summary>
    /// 多账户
    /// </summary>
    public partial class MultiAccountWindow : TradeWindow, IDisposable
    {
        /// <summary>
        /// 选中的交易组ID
        /// </summary>
        private string _groupID = string.Empty;
        /// <summary>
        /// Groups shown in the side list, in display order; a pinned group is moved to index 0.
        /// </summary>
        private ObservableCollection<Base.TradeGroup> _tradeGroups = new ObservableCollection<Base.TradeGroup>();
        /// <summary>
        /// Row models bound to the grid. RefreshDataGirdView clears and refills them, and asset and
        /// login events change them in place.
        /// </summary>
        private ObservableCollection<ViewTradeGroup> _tradeGroupView = new ObservableCollection<ViewTradeGroup>();
        /// <summary>
        /// Strategy choices for cbOrderStrategy, filled by CreateOrderStrategys.
        /// </summary>
        private ObservableCollection<OrderStrategy> _orderStrategys = new ObservableCollection<OrderStrategy>();
        /// <summary>
        /// Accounts behind the rows now shown. Every refresh reassigns this list, and "login all"
        /// logs in exactly these accounts.
        /// </summary>
        private List<TradeAccount> _tradeAccounts = new List<TradeAccount>();
        /// <summary>
        /// Same groups as _tradeGroups plus a leading "无" entry with an empty GroupID. A group's
        /// index here is one higher than in _tradeGroups.
        /// </summary>
        private ObservableCollection<TradeGroup> _cbTradeGroups = new ObservableCollection<TradeGroup>();
        /// <summary>
        /// Grid data context. InitDataGrid replaces it on Loaded, and SetMenu then writes the row
        /// operation menu into the new instance.
        /// </summary>
        private MultiAccountViewModel _multiAccountViewModelViewModel = new MultiAccountViewModel();

        /// <summary>
        /// Set anew on each "login all" click and disposed in Dispose when present.
        /// </summary>
        private TradeLoginManager _loginTradeHelper;

        /// <summary>
        /// Right-click menu for a group, holding the pin-to-top and delete items built by
        /// CreateGroupMenu.
        /// </summary>
        ContextMenu rightMenu = new ContextMenu();

        /// <summary>
        /// 构造函数
        /// </summary>
        public MultiAccountWindow() : base(false)
        {
            CreateGroupMenu();
            EnableDragging();
            HideCaptionBar();
            // The named controls used below, such as listViewMenu, cbOrderStrategy and the lock
            // icons, exist only after InitializeComponent. That is why every step that touches
            // them comes after this call.
            InitializeComponent();

            // The saved trade-lock setting decides which lock icon and text SetTradeLockStatus
            // shows.
            bool result = Convert.ToBoolean(personal_center.instance.GetValue("basic_set/trade_safe/lock_trade"));
            SetTradeLockStatus(result);
            CreateOrderStrategys();
            // The window is centred on the application's main window, which owns it.
            Owner = System.Windows.Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            //监听账户变动
            AppService.GetService<ITradeAccountService>().AccountChanged += AccountChanged;
            //分组管理
            AppService.GetService<ITradeGroupService>().AddTradeGroupEvent += TradeGroupManager_AddTradeGroupEvent;

            // Placeholder with an empty GroupID, so a row's combo can show "no group". It goes
            // only into the combo list, never into the side list.
            _cbTradeGroups.Add(new TradeGroup() { GroupID = "", GroupName = "无", OrderStrategy = TradeGroupStrategy.Clone });
            // When GetGroups returns null, both lists keep only what they already hold.
            AppService.GetService<ITradeGroupService>().GetGroups()?.ForEach(x =>
            {
                _tradeGroups.Add(x);
                _cbTradeGroups.Add(x);
            });

            // The side list binds to _tradeGroups, so adding, removing or moving a group there
            // updates the menu.
            listViewMenu.DataContext = _tradeGroups;
            // Loading the rows waits for Loaded, because row models need the company list, which
            // the Loaded handler fetches first when it is missing.
            Loaded += MultiAccountWindow_Loaded;

            //资产变动回调
            AppService.TradeDataCenter.OnAssetInfoChanged += AssestCenter_OnAssetInfoChanged;
            //Trader链接断开回调
            AppService.GetService<ITradeCallerManagerService>().TraderChanged += Trader_TradeCallerChanged;

            // For this product type, the help icon, trade-lock panel, login-all button and
            // add-account button are hidden. SetMenu also leaves out RemoveAccount for the same
            // type.
            if (ApiController.Instance.ProductType == ProductType.PrivotecOtc)
            {
                iconQuestion.Visibility = Visibility.Hidden;
                stackTradeLock.Visibility = Visibility.Hidden;
                borderLoginAll.Visibility = Visibility.Hidden;
                borderAddAcount.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The group-added event may be raised off the UI thread, so both lists are changed through
        /// the dispatcher. A group whose ID is already listed is ignored, for example one that
        /// btnAddGroup_Click has already inserted.
        /// </summary>
        private void TradeGroupManager_AddTradeGroupEvent(TradeGroup tradeGroup)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var tradeGroupTmp = _tradeGroups.FirstOrDefault(o => o.GroupID == tradeGroup.GroupID);
                if (tradeGroupTmp == null)
                {
                    _tradeGroups.Add(tradeGroup);
                    _cbTradeGroups.Add(tradeGroup);
                }
            });
        }

        /// <summary>
        /// Both items act on _groupID, which is the group currently selected in the side list.
        /// </summary>
        private void CreateGroupMenu()
        {
            MenuItem item1 = new MenuItem();
            item1.Height = 32;
            item1.Header = "置顶";
            item1.Click += MenuItemTop_Click;
            rightMenu.Items.Add(item1);
            MenuItem item2 = new MenuItem();
            item2.Height = 32;
            item2.Header = "删除";
            item2.Click += MenuItemDelete_Click;
            rightMenu.Items.Add(item2);
        }

        /// <summary>
        /// Clearing first means a second call does not duplicate entries. One entry is made per
        /// strategy, in the order listed, with the name and description taken from that value's
        /// OrderStrategyAttribute. The enum is stored as an int, which is the kind of value
        /// listViewMenu_SelectionChanged assigns to SelectedValue.
        /// </summary>
        private void CreateOrderStrategys()
        {
            _orderStrategys.Clear();
            var data = new List<TradeGroupStrategy> { TradeGroupStrategy.Share, TradeGroupStrategy.Odds, TradeGroupStrategy.Hedge, TradeGroupStrategy.BackHand, TradeGroupStrategy.HandBack, TradeGroupStrategy.Clone };
            data.ForEach(o =>
            {
                var attr = o.GetEnumAttributes<OrderStrategyAttribute>();
                OrderStrategy orderStrategy = new OrderStrategy();
                orderStrategy.OrderStrategyValue = (int)o;
                orderStrategy.Name = attr.Name;
                orderStrategy.Description = attr.Description;
                _orderStrategys.Add(orderStrategy);
            });

            cbOrderStrategy.ItemsSource = _orderStrategys;
        }

        /// <summary>
        /// Nothing awaits this async void handler, so exceptions are caught and logged here. The
        /// company list must exist before rows are built, because GetViewTradeGroupModel searches
        /// it. Rows are filled before InitDataGrid hands the same collection to the grid, and the
        /// window then opens in the all-accounts layout and menu.
        /// </summary>
        private async void MultiAccountWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CompanyCollection.Companies == null)
                {
                    await QuerySupport.InitCompany();
                }
                RefreshDataGirdView();
                InitDataGrid();
                SelectAll();
                SetMenu(true);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "MultiAccountWindow.MultiAccountWindow_Loaded", "");
            }
        }

        /// <summary>
        /// Deletes the group selected in the side list, after the user confirms. The dialog text
        /// depends on whether any account in the group still has unfinished orders.
        /// </summary>
        private async void MenuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var tradeGroup = _tradeGroups.First(o => o.GroupID == _groupID);
                if (tradeGroup != null)
                {
                    var tradeAccounts = AppService.GetService<ITradeAccountService>().GetAccounts(tradeGroup.GroupID, null, true);
                    // Set to true at the first account with open orders, valid conditional orders
                    // or valid stop orders. The loop stops there, because one such account is
                    // enough to choose the warning text.
                    bool isExistStopOrder = false;
                    if (tradeAccounts != null && tradeAccounts.Count > 0)
                    {
                        foreach (var tradeAccount in tradeAccounts)
                        {
                            var existOrderInfos = AppService.TradeDataCenter.GetOpenOrderInfos(tradeAccount.BrokerAccount);
                            if (existOrderInfos != null && existOrderInfos.Count > 0)
                            {
                                isExistStopOrder = true;
                                break;
                            }

                            var existCondiOrderInfos = AppService.GetService<ICondiOrderOpService>().GetValidOrder(tradeAccount.BrokerAccount);
                            if (existCondiOrderInfos != null && existCondiOrderInfos.Count > 0)
                            {
                                isExistStopOrder = true;
                                break;
                            }

                            var existStopOrderInfos = AppService.GetService<IStopOrderOpService>().GetValidOrder(tradeAccount.BrokerAccount);
                            if (existStopOrderInfos != null && existStopOrderInfos.Count > 0)
                            {
                                isExistStopOrder = true;
                                break;
                            }
                        }
                    }

                    // The two branches differ only in their text. The warning adds that deleting
                    // the group will not stop those orders.
                    if (isExistStopOrder)
                    {
                        var windowModel = new DialogWindowViewModel()
                        {
                            ContentText = "确认删除\"" + tradeGroup.GroupName + "\"交易组吗？ 该交易组仍有交易(委托，条件单，损益单)未完成，删除组将不会终止交易",
                            LeftButtonText = "确认删除",
                            Title = "删除交易组"
                        };

                        var tempWindow = new DialogWindow(DialogWindowType.OkCancel, windowModel);
                        tempWindow.ShowDialog();

                        if (tempWindow.DialogResult != StandardDialogResult.OK)
                        {
                            return;
                        }
                    }
                    else
                    {
                        var windowModel = new DialogWindowViewModel()
                        {
                            ContentText = "确认删除\"" + tradeGroup.GroupName + "\"交易组吗？",
                            LeftButtonText = "确认删除",
                            Title = "删除交易组"
                        };
                        var tempWindow = new DialogWindow(DialogWindowType.OkCancel, windowModel);
                        tempWindow.ShowDialog();
                        if (tempWindow.DialogResult != StandardDialogResult.OK)
                        {
                            return;
                        }
                    }

                    // The service removal must succeed before the local lists change. On error, a
                    // warning tip shows the error message and both lists stay as they are.
                    var resultInfo = await AppService.GetService<ITradeGroupService>().RemoveGroup(tradeGroup.GroupID);
                    if (resultInfo.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow(resultInfo.ErrorMsg, "GeometryGroup.Warning", null, 3);
                        return;
                    }

                    // The group is removed from both lists, so the side menu and the grid combos
                    // stay in step.
                    _tradeGroups.Remove(tradeGroup);
                    _cbTradeGroups.Remove(tradeGroup);

                    // Returns to the all-accounts view. Clearing the list selection also fires
                    // listViewMenu_SelectionChanged, which switches the layout and menu back.
                    // _groupID is emptied before the reload, so every account is fetched.
                    itemMenuAllAccount.IsSelected = true;

                    listViewMenu.SelectedIndex = -1;
                    _groupID = string.Empty;
                    RefreshDataGirdView();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiAccountWindow.MenuItemDelete_Click", "");
            }
        }

        /// <summary>
        /// Pins the selected group by moving it to the front of both local lists first, then
        /// telling the service.
        /// </summary>
        private async void MenuItemTop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var tradeGroup = _tradeGroups.First(o => o.GroupID == _groupID);
                if (tradeGroup != null)
                {
                    _tradeGroups.Remove(tradeGroup);
                    _cbTradeGroups.Remove(tradeGroup);

                    _tradeGroups.Insert(0, tradeGroup);
                    // Index 1 rather than 0, because index 0 of the combo list is the "无"
                    // placeholder.
                    _cbTradeGroups.Insert(1, tradeGroup);

                    await AppService.GetService<ITradeGroupService>().UpTop(tradeGroup.GroupID);
                    // Selecting index 0 shows the pinned group, now first in the list, through
                    // listViewMenu_SelectionChanged.
                    listViewMenu.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiAccountWindow.MenuItemTop_Click", "");
            }
        }

        /// <summary>
        /// Runs when a row's group combo changes. The grid's selected index also indexes
        /// _tradeGroupView, whose row supplies the new GroupID. That ID is copied to the matching
        /// account in _tradeAccounts and saved through the account service. With no row selected,
        /// nothing happens.
        /// </summary>
        private void comboBoxWheel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dataGrid.SelectedIndex < 0) return;
            var itemView = _tradeGroupView[dataGrid.SelectedIndex];
            var account = _tradeAccounts.Find(o => o.BrokerAccount == itemView.BrokerAccount);
            account.GroupID = itemView.GroupID;
            //交易编组
            AppService.GetService<ITradeAccountService>().SetAccountGroup(account.BrokerAccount, itemView.GroupID);
        }

        /// <summary>
        /// Runs inside VerificationHelper.VerificationGuest. When the create dialog returns OK with
        /// a group, the group is added unless its ID is already listed, then selected in the side
        /// list with the menu expanded. The tracking call runs whatever the dialog returns.
        /// </summary>
        private void btnAddGroup_Click(object sender, RoutedEventArgs e)
        {
            VerificationHelper.VerificationGuest(() =>
            {
                var window = new CreateTradeGroupWindow(this);
                //加入交易组
                if (window.ShowDialog() == StandardDialogResult.OK && window.TradeGroup != null)
                {
                    var tempGropTemp = _tradeGroups.FirstOrDefault(o => o.GroupID == window.TradeGroup.GroupID);
                    if (tempGropTemp == null)
                    {
                        _tradeGroups.Add(window.TradeGroup);
                        _cbTradeGroups.Add(window.TradeGroup);
                        tempGropTemp = window.TradeGroup;
                    }
                    this.listViewMenu.SelectedValue = tempGropTemp;
                    this.expanderMenu.IsExpanded = true;
                }
                CbasCenter.SendCbas((Int32)CbasPoint.创建交易组按钮_按钮_进入弹窗, FKeyInput.Btn, FMouseInput.LeftClick, "交易组管理", "创建交易组");
            });
        }

        /// <summary>
        /// As a preview handler it runs while the press is tunnelling. It resets to the
        /// all-accounts view: the list selection is cleared, _groupID is emptied and every account
        /// is reloaded.
        /// </summary>
        private void itemMenuAllAccount_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            itemMenuAllAccount.IsSelected = true;

            listViewMenu.SelectedIndex = -1;
            _groupID = string.Empty;
            RefreshDataGirdView();
        }

        /// <summary>
        /// With no selection, this shows the all-accounts layout and menu, but it does not clear
        /// _groupID; callers that return to all accounts clear it themselves. With a group
        /// selected, it shows the add-existing and strategy controls, uses a smaller minimum height
        /// (391 instead of 451) and loads that group's rows.
        /// </summary>
        private void listViewMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listViewMenu.SelectedIndex < 0)
            {
                SelectAll();
                SetMenu();
                return;
            }
            SetMenu(false);
            borBtnAddExistingAccount.Visibility = Visibility.Visible;
            plOrderStrategy.Visibility = Visibility.Visible;
            scroviewer.MinHeight = 391;
            dataGrid.MinHeight = 391;
            itemMenuAllAccount.IsSelected = false;
            var tradeGroup = listViewMenu.SelectedItem as TradeGroup;
            if (tradeGroup != null)
            {
                // The handler is detached while the combo is set to the group's stored strategy.
                // Otherwise this change made by code would call UpdateGroupStrategy for a value
                // the service already has. It is reattached afterwards.
                cbOrderStrategy.SelectionChanged -= cbOrderStrategy_SelectionChanged;
                //交易方式
                cbOrderStrategy.SelectedValue = (int)tradeGroup.OrderStrategy;
                RefreshOrderStrategy();
                cbOrderStrategy.SelectionChanged += cbOrderStrategy_SelectionChanged;

                _groupID = tradeGroup.GroupID;
                RefreshDataGirdView();
            }
        }

        /// <summary>
        /// Every row whose AccountID equals the changed account's AccountID gets the new balance
        /// and available funds.
        /// </summary>
        private void AssestCenter_OnAssetInfoChanged(BrokerAccount account, AssetInfo assetInfo)
        {
            foreach (var item in this._tradeGroupView)
            {
                if (item.AccountID.Equals(account.AccountID))
                {
                    UpdateAssetInfo(item, assetInfo);
                }
            }
        }

        /// <summary>
        /// The connection change is handed to the UI dispatcher. isAdd is passed as the connected
        /// flag of Login_LoginSucceed.
        /// </summary>
        private void Trader_TradeCallerChanged(BrokerAccount account, bool isAdd)
        {
            Dispatcher.InvokeAsync(() => Login_LoginSucceed(account, isAdd));
        }

        /// <summary>
        /// Opens the group menu unless it is already open. Its actions use _groupID, so they apply
        /// to the group selected in the side list.
        /// </summary>
        private void TextBlock_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!rightMenu.IsOpen)
            {
                rightMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Sets column visibility from the chosen strategy. Share shows the single-multiple column,
        /// Clone shows the split-share and account-for-all columns, and every other strategy hides
        /// all three. With no selected value, nothing changes.
        /// </summary>
        private void RefreshOrderStrategy()
        {
            if (cbOrderStrategy.SelectedValue == null) return;
            // SelectedValue holds the int form of the enum, so it is cast back to
            // TradeGroupStrategy.
            var value = (TradeGroupStrategy)(int)cbOrderStrategy.SelectedValue;
            if (value == TradeGroupStrategy.Share)
            {
                columnSingleMulitple.Visibility = Visibility.Visible;
            }
            else
            {
                columnSingleMulitple.Visibility = Visibility.Hidden;
            }
            if (value == TradeGroupStrategy.Clone)
            {
                columnSplitShare.Visibility = Visibility.Visible;
                columnAccountForAll.Visibility = Visibility.Visible;
            }
            else
            {
                columnSplitShare.Visibility = Visibility.Hidden;
                columnAccountForAll.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only user selections reach this handler, because listViewMenu_SelectionChanged detaches
        /// it while setting the value from code. It updates the columns, then saves the new
        /// strategy for the selected group.
        /// </summary>
        private async void cbOrderStrategy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var tradeGroup = listViewMenu.SelectedItem as TradeGroup;
                if (tradeGroup != null)
                {
                    RefreshOrderStrategy();
                    await AppService.GetService<ITradeGroupService>().UpdateGroupStrategy(tradeGroup.GroupID, (TradeGroupStrategy)cbOrderStrategy.SelectedValue);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiAccountWindow.cbOrderStrategy_SelectionChanged", "");
            }
        }

        /// <summary>
        /// A new view model receives the same collection instances by reference. Later clears and
        /// adds in _tradeGroupView and _cbTradeGroups therefore show in the grid without resetting
        /// DataContext.
        /// </summary>
        public void InitDataGrid()
        {
            _multiAccountViewModelViewModel = new MultiAccountViewModel();
            _multiAccountViewModelViewModel.TradeGroupView = this._tradeGroupView;
            _multiAccountViewModelViewModel.TradeGroups = this._cbTradeGroups;
            dataGrid.DataContext = _multiAccountViewModelViewModel;
        }

        /// <summary>
        /// All-accounts layout: the group-only button, strategy panel and strategy columns are
        /// hidden, and the grid uses the larger minimum height of 451.
        /// </summary>
        private void SelectAll()
        {
            borBtnAddExistingAccount.Visibility = Visibility.Hidden;
            plOrderStrategy.Visibility = Visibility.Hidden;
            columnSingleMulitple.Visibility = Visibility.Hidden;
            columnSplitShare.Visibility = Visibility.Hidden;
            columnAccountForAll.Visibility = Visibility.Hidden;
            scroviewer.MinHeight = 451;
            dataGrid.MinHeight = 451;
        }

        /// <summary>
        /// Row operation menu. True, the default, gives the six shared operations plus
        /// RemoveAccount, except for the product type tested below. False gives the six plus
        /// Topping and RemoveTransactionGroup for the group view.
        /// </summary>
        private void SetMenu(bool isAll = true)
        {
            if (isAll)
            {
                var tempSource = new List<MultiTradeOperation>()
                {
                    MultiTradeOperation.SwitchingSeat,
                    MultiTradeOperation.SwitchingGateWay,
                    MultiTradeOperation.BankTransfer,
                    MultiTradeOperation.BillAndPassword,
                    MultiTradeOperation.ChinaMarginMarketMonitoring,
                    MultiTradeOperation.UpdatePassword
                };
                if (ApiController.Instance.ProductType != ProductType.PrivotecOtc)
                {
                    tempSource.Add(MultiTradeOperation.RemoveAccount);
                }
                _multiAccountViewModelViewModel.MenuSource = tempSource;
            }
            else
            {
                _multiAccountViewModelViewModel.MenuSource = new List<MultiTradeOperation>()
                {
                    MultiTradeOperation.SwitchingSeat,
                    MultiTradeOperation.SwitchingGateWay,
                    MultiTradeOperation.BankTransfer,
                    MultiTradeOperation.BillAndPassword,
                    MultiTradeOperation.ChinaMarginMarketMonitoring,
                    MultiTradeOperation.UpdatePassword,
                    MultiTradeOperation.Topping,
                    MultiTradeOperation.RemoveTransactionGroup
                };
            }
        }

        /// <summary>
        /// Opens the add-account dialog for the current _groupID, which is empty in the
        /// all-accounts view.
        /// </summary>
        private void btnAddAccount_Click(object sender, RoutedEventArgs e)
        {
            new MultiAddAccount(_groupID) { Topmost = true }.ShowDialog();
            CbasCenter.SendCbas((Int32)CbasPoint.添加账号按鈕_按钮_弹窗展示, FKeyInput.Btn, FMouseInput.LeftClick, "交易组管理", "添加新账户");
        }

        /// <summary>
        /// The login buttons are disabled while logging in. They are enabled again when there are
        /// no accounts, when LoginAccounts returns false, or in LoginComplete. Because only the
        /// shown accounts are passed, a selected group logs in just its own accounts.
        /// </summary>
        private async void btnLoginAll_Click(object sender, RoutedEventArgs e)
        {
            SetLoginingControlStatus(false);
            _loginTradeHelper = new TradeLoginManager();
            _loginTradeHelper.LoginSuccess += LoginTradeHelper_LoginSuccess;
            _loginTradeHelper.LoggingIn += LoginTradeHelper_LoggingIn;
            _loginTradeHelper.AccountLoginFailed += LoginTradeHelper_AccountLoginFailed;
            _loginTradeHelper.LoginComplete += LoginTradeHelper_LoginComplete;
            var accounts = this._tradeAccounts.Select(o => o.BrokerAccount).ToList();
            if (accounts.Count == 0)
            {
                MessageTipWindowShow.GlobalTipShow("请先添加交易账户", "GeometryGroup.Warning", null, 3);
                SetLoginingControlStatus(true);
                return;
            }
            if (!await _loginTradeHelper.LoginAccounts(accounts, false, true))
            {
                SetLoginingControlStatus(true);
            }
            CbasCenter.SendCbas((Int32)CbasPoint.登录全部账户按钮_按钮_点击登录, FKeyInput.Btn, FMouseInput.LeftClick, "交易组管理", "登录全部账户");
        }

        #region 登录事件
        /// <summary>
        /// Completion may arrive off the UI thread. BeginInvoke enables the buttons again and lists
        /// any failed accounts.
        /// </summary>
        private void LoginTradeHelper_LoginComplete(Dictionary<BrokerAccount, string> failedLoginAccounts)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetLoginingControlStatus(true);
                OpenFailedAccountWindow(failedLoginAccounts);
            }));
        }


        /// <summary>
        /// TraderStatus values used in this window are 0 for not logged in or failed, 1 for logging
        /// in and 2 for logged in. Only the first row for the account is updated.
        /// </summary>
        private void LoginTradeHelper_AccountLoginFailed(BrokerAccount account, string errorMessage)
        {
            var data = this._tradeGroupView.FirstOrDefault(X => X.BrokerAccount == account);
            if (data != null)
            {
                data.TraderStatus = 0;
            }
        }

        /// <summary>
        /// Marks the account's row as logging in (1).
        /// </summary>
        private void LoginTradeHelper_LoggingIn(BrokerAccount account)
        {
            var data = this._tradeGroupView.FirstOrDefault(X => X.BrokerAccount == account);
            if (data != null)
            {
                data.TraderStatus = 1;
            }
        }

        /// <summary>
        /// Marks the account's row as logged in (2).
        /// </summary>
        private void LoginTradeHelper_LoginSuccess(BrokerAccount account)
        {
            var data = this._tradeGroupView.FirstOrDefault(X => X.BrokerAccount == account);
            if (data != null)
            {
                data.TraderStatus = 2;
            }
        }

        /// <summary>
        /// Handles connection changes from TraderChanged. Connected sets status 2 and disconnected
        /// sets 0, and the row's funds are refreshed from the data centre's current asset info,
        /// which gives zeros when that info is null.
        /// </summary>
        private void Login_LoginSucceed(BrokerAccount account, bool connected)
        {
            foreach (var item in this._tradeGroupView)
            {
                if (item.AccountID.Equals(account.AccountID))
                {
                    item.TraderStatus = connected ? 2 : 0;

                    UpdateAssetInfo(item, AppService.TradeDataCenter.GetAssetInfo(account));
                }
            }
        }

        /// <summary>
        /// Enables or disables login-all, add-account and add-existing-account together, so no
        /// account changes during a batch login.
        /// </summary>
        private void SetLoginingControlStatus(Boolean isEnabled)
        {
            btnLoginAll.IsEnabled = isEnabled;
            btnAddAccount.IsEnabled = isEnabled;
            btnAddExistingAccount.IsEnabled = isEnabled;
        }

        /// <summary>
        /// The failure window opens only when at least one account failed.
        /// </summary>
        private void OpenFailedAccountWindow(Dictionary<BrokerAccount, string> failedLoginAccounts)
        {
            if (failedLoginAccounts.Count > 0)
                new MultiLoginFailedWindow(failedLoginAccounts, false).Show();
        }

        #endregion

        /// <summary>
        /// Full reload: the rows are cleared and every account is fetched. When a group is
        /// selected, the list is narrowed to that group and sorted by Sequence; the all-accounts
        /// view keeps the service's order. allPrcent is the sum of OrderShare over the shown
        /// accounts, so shares 1, 2 and 3 give a total of 6 and labels "1/6", "2/6" and "3/6".
        /// </summary>
        private void RefreshDataGirdView()
        {
            this._tradeGroupView.Clear();
            this._tradeAccounts = AppService.GetService<ITradeAccountService>().GetAccounts("", null, true).ToList();
            if (!string.IsNullOrWhiteSpace(_groupID))
            {
                _tradeAccounts = _tradeAccounts.FindAll(x => x.GroupID == _groupID).OrderBy(o => o.Sequence).ToList();
            }
            decimal allPrcent = _tradeAccounts.Sum(o => o.OrderShare);
            foreach (var item in _tradeAccounts)
            {
                if (item == null) continue;
                var viewModel = GetViewTradeGroupModel(item, allPrcent);
                this._tradeGroupView.Add(viewModel);
            }
            SetMainAccount();
        }

        /// <summary>
        /// 设置主账户
        /// </summary>
        private void SetMainAccount()
        {
            // Only in a group view is the first row, the lowest Sequence after sorting, flagged as
            // main. With _groupID empty, every row is cleared. An empty list is left alone.
            if (_tradeGroupView != null && _tradeGroupView.Count > 0)
            {
                for (int i = 0; i < _tradeGroupView.Count; i++)
                {
                    if (i == 0)
                    {
                        if (string.IsNullOrEmpty(_groupID))
                        {
                            _tradeGroupView[0].IsMain = false;
                        }
                        else
                        {
                            _tradeGroupView[0].IsMain = true;
                        }
                    }
                    else
                    {
                        _tradeGroupView[i].IsMain = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row. The counter name comes from the company list and is empty when the
        /// company or counter is not found. OrderMultiple is "0" for zero and otherwise has one
        /// decimal place, so 2 becomes "2.0". GroupID is empty when the account's group is not
        /// among the service's groups.
        /// </summary>
        private ViewTradeGroup GetViewTradeGroupModel(TradeAccount data, decimal allPrcent)
        {
            var viewModel = new ViewTradeGroup();
            viewModel.BrokerAccount = data.BrokerAccount;
            viewModel.UserName = data.UserName;
            viewModel.AccountID = data.BrokerAccount.AccountID;
            var company = CompanyCollection.Companies.Find(x => x.CompanyID == data.BrokerAccount.CompanyID);
            var counter = company?.CounterList?.Find(o => o.CounterID == data.BrokerAccount.CounterID);
            viewModel.CounterName = counter == null ? "" : counter.CounterName;
            viewModel.OrderMultiple = (data.OrderMultiple == 0 ? "0" : data.OrderMultiple.ToString("f1"));
            viewModel.OrderShare = data.OrderShare;
            viewModel.PrcentForALL = data.OrderShare.ToString() + "/" + allPrcent.ToString();
            var tradeGroup = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(x => x.GroupID == data.GroupID);
            viewModel.GroupID = tradeGroup?.GroupID ?? string.Empty;

            // Funds are read and status 2 is set only when a trade caller exists for the account's
            // AccountInfo member. Otherwise the status is 0 and the funds keep their defaults.
            if (AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(data.BrokerAccount, UseTraderMember.AccountInfo))
            {
                var asset = AppService.TradeDataCenter.GetAssetInfo(data.BrokerAccount);
                UpdateAssetInfo(viewModel, asset);
                viewModel.TraderStatus = 2;
            }
            else
            {
                viewModel.TraderStatus = 0;
            }

            return viewModel;
        }

        /// <summary>
        /// A null asset gives zeros. Values are floored to whole units, so 1234.56 becomes 1234 and
        /// -3.2 becomes -4.
        /// </summary>
        private void UpdateAssetInfo(ViewTradeGroup viewTradeGroup, AssetInfo asset)
        {
            //当前权益
            viewTradeGroup.CurrentBalance = asset == null ? 0 : Math.Floor(asset.CurrentBalance);

            //可用保证金
            viewTradeGroup.Available = asset == null ? 0 : Math.Floor(asset.Available);
        }

        private void IconClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Account changes trigger a full reload on the UI thread. The exception is a deleted
        /// account while the all-accounts view is shown (list index -1), which does not reload.
        /// </summary>
        private void AccountChanged(TradeAccount account, MutliTradeAccountOperate mutliTradeAccountOperateEnum)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (mutliTradeAccountOperateEnum == MutliTradeAccountOperate.DeleteAccount && this.listViewMenu.SelectedIndex == -1)
                    return;
                RefreshDataGirdView();

            });
        }

        /// <summary>
        /// Works only while a group is selected. The dialog adds existing accounts to _groupID and
        /// is owned by this window.
        /// </summary>
        private void btnAddExistingAccount_Click(object sender, RoutedEventArgs e)
        {
            if (this.listViewMenu.SelectedIndex < 0)
                return;
            new AddGroupAccountWindow(_groupID) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// The click is marked handled so parent mouse handlers do not also process it. The system
        /// settings open with focus on the trade-lock option, but only when they are not already
        /// visible.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (SystemSettingWindow.GetInstance().Visible == false)
            {
                SystemSettingWindow.GetInstance().ShowDialogWithLayer();
                SystemSettingWindow.GetInstance().PrivotecWindow.Topmost = true;
                SystemSettingWindow.GetInstance().SetTradeLockFocus();
            }
        }

        /// <summary>
        /// Goes through BeginInvoke, so it can be called from any thread. True shows the open-lock
        /// icon with "交易锁已开启", and false shows the closed-lock icon with "交易锁已关闭".
        /// </summary>
        public void SetTradeLockStatus(bool IsOpen)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsOpen)
                {
                    iconOpenLock.Visibility = Visibility.Visible;
                    iconCloseLock.Visibility = Visibility.Hidden;
                    tradeLockText.Text = "交易锁已开启";
                }
                else
                {
                    iconCloseLock.Visibility = Visibility.Visible;
                    iconOpenLock.Visibility = Visibility.Hidden;
                    tradeLockText.Text = "交易锁已关闭";
                }
            }));
        }

        /// <summary>
        /// When nothing, or only a grid cell, holds keyboard focus, a click moves focus to the
        /// scroll viewer. This takes focus out of the cell.
        /// </summary>
        private void TradeWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.FocusedElement == null || Keyboard.FocusedElement is DataGridCell)
            {
                scroviewer.Focus();
            }
        }

        /// <summary>
        /// Reuses an already open help window and restores it to normal size. Otherwise it creates
        /// one, 596 by 700 and owned by this window.
        /// </summary>
        private void IconQuestion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var win = AppManager.GetInstance().GetOpenedWin<WebWindow>();
            if (win == null)
            {
                win = new WebWindow("多账户交易使用说明", UrlType.MultAccountHelp, 596, 700) { Owner = this };
                win.Show();
            }
            else
            {
                win.WindowState = WindowState.Normal;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches the four service handlers attached in the constructor, so the services stop
        /// calling into this window. It then disposes the login manager if one was made. The same
        /// steps run for either value of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            AppService.TradeDataCenter.OnAssetInfoChanged -= AssestCenter_OnAssetInfoChanged;
            AppService.GetService<ITradeCallerManagerService>().TraderChanged -= Trader_TradeCallerChanged;
            AppService.GetService<ITradeAccountService>().AccountChanged -= AccountChanged;
            AppService.GetService<ITradeGroupService>().AddTradeGroupEvent -= TradeGroupManager_AddTradeGroupEvent;
            _loginTradeHelper?.Dispose();
        }
    }
}
