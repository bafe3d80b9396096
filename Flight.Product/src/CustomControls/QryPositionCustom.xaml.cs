/*
 * Builds a position query widget. An account selector and a right-aligned bar, holding a
 * product-class combo box and a group/variety control, sit above a QryPositionControl table that
 * exists only while a trade caller is available. Account, group, variety and product-class changes
 * are forwarded to the table. Choosing a product class other than All also queues a
 * background-priority lookup that finds the first position of that class for the selected accounts
 * and pushes its symbol to the parent security. Rows picked in the table go to the parent through
 * UpdateParentSecurity, and securities assigned from outside reach the table as CurrentLinkSymbol.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Privotec.Core;
using Privotec.Interface;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Privotec.Sdk;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// QryPositionCustom.xaml 的交互逻辑
    /// </summary>
    public class QryPositionCustom : TradeCustomControl, IDiyMenuItemSettable, ISecuritySettable
    {
        /// <summary>
        /// The setter compares against this to ignore repeated assignments.
        /// </summary>
        private Security _security;
        /// <summary>
        /// Null until Loaded or RefreshUI(true) creates it, and null again after RefreshUI(false).
        /// Every call on it here is guarded by a null check.
        /// </summary>
        private QryPositionControl _qryControl;
        /// <summary>
        ///  菜单 标准项
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            // The list is rebuilt on each read from the current login state and selected account.
            get
            {
                InitMenuItems();
                return _menuItems;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Assigning a value equal to the current one (by ==) does nothing. A new value
                // starts UpdateCurrentCode, which the setter does not await, so CurrentLinkSymbol
                // may be set only after the setter returns.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                UpdateCurrentCode(value);
            }
        }
        /// <summary>
        /// Empty until SetOtherConfig restores a key or AddQryControl generates one. While it is
        /// empty, GetOtherConfig returns null and disposal leaves the config store alone.
        /// </summary>
        private string _widgetConfigKey = string.Empty;
        private string _xmlNodeString = string.Empty;
        List<DiyMenuItem> _menuItems = new List<DiyMenuItem>();
        private bool visibleBottomBtn = true;
        private Grid mainGrid = new Grid();
        public QryPositionCustom()
        {
            // mainGrid holds the account selector, the bar and later the table as overlapping
            // children. They are kept apart by alignment and by the table's top margin.
            this.Child = SetLockAndUnloginMantle(mainGrid);
            _accountControl = new MultiAccountsControl()
            {
                Height = 25,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(8, 0, 0, 0)
            };
            this.mainGrid.Children.Add(this._accountControl); //添加账户选择控件
            _accountControl.SelectorChanged += AccountControl_SelectorChanged;

            _groupControl = new TableGroupControl()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top
            };
            // Detail is the group type this widget starts with.
            _groupControl.InitAccount(this._accountControl.SelectedGroup, MultiDataGroupType.Detail, null);
            _groupControl.AccountsGroupChanged += new Action<MultiDataGroupType, BrokerAccount>(GroupControl_AccountsGroupChanged);
            _groupControl.VarietySelectionChanged += new Action<string>(GroupControl_VarietySelectionChanged);

            _productComb = new ComboBox
            {
                DisplayMemberPath = "Key",
                SelectedValuePath = "Value",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 55,
            };
            _productComb.ItemsSource = null;
            // Filled before the SelectionChanged handler is attached, so the initial selection
            // does not run the product-class update.
            UpdateProductCombItems();
            _productComb.SelectedIndex = 0;
            _productComb.SelectionChanged += OnProductClassChanged;

            // Right-aligned bar with LastChildFill false, so the combo box keeps its width of 55
            // instead of stretching.
            DockPanel dockPanel = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 2, 12, 0)
            };
            mainGrid.Children.Add(dockPanel);
            dockPanel.AddChild(_groupControl, Dock.Right);
            dockPanel.AddChild(_productComb, Dock.Left);

            LinkageManager.GetInstance().AddProductClassLinkWidget(this);

            this.Loaded += QryPositionCustom_Loaded;
        }

        private void GroupControl_VarietySelectionChanged(string varietyCode)
        {
            _qryControl?.SetVariety(varietyCode);
        }

        private void AccountControl_SelectorChanged(MultiAccountsControl accountControl)
        {
            // The group control is updated first, then the table, then the combo items; rebuilding
            // the combo can change the selected class.
            _groupControl.UpdateItems(accountControl.SelectedGroup, null);
            _qryControl?.ChangeAccount(accountControl.SelectedGroup, accountControl.SelectedAccount);
            UpdateProductCombItems();
        }

        /// <summary>
        /// Falls back to the main broker account when none is selected. With no account, arbitrage
        /// support is false and only three entries are built.
        /// </summary>
        private void UpdateProductCombItems()
        {
            var account = _accountControl?.SelectedAccount;
            if (account == null)
            {
                account = Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            }

            var isSupportArbitrage = false;
            if (account != null)
            {
                isSupportArbitrage = TradeHelper.SupportArbitrage(new List<CounterType> { account.GetCounterType() });
            }

            Dictionary<string, ProductClass> productClasses = new Dictionary<string, ProductClass>() {
                { "全部" ,ProductClass.All},
                { ProductClass.Options.GetEnumDescription(),ProductClass.Options },
                { ProductClass.Futures.GetEnumDescription(),ProductClass.Futures}
            };
            if (isSupportArbitrage)
            {
                productClasses.Add(ProductClass.Combination.GetEnumDescription(), ProductClass.Combination);
            }

            var currValue = _productComb.SelectedValue;
            _productComb.ItemsSource = productClasses;
            _productComb.SelectedIndex = 0;
            // Restores the previous class if it is still listed, else the selection stays on All.
            // Example: Combination is selected and the new account lacks arbitrage support; the
            // selection ends on All.
            if (currValue != null && productClasses.ContainsValue((ProductClass)currValue))
            {
                _productComb.SelectedValue = currValue;
            }
        }

        private void GroupControl_AccountsGroupChanged(MultiDataGroupType groupType, BrokerAccount account)
        {
            _qryControl?.SetGroupType(groupType, account);
        }

        private void QryPositionCustom_Loaded(object sender, RoutedEventArgs e)
        {
            // Creates the table at most once, and only when at least one trade caller exists.
            // Otherwise RefreshUI(true) creates it later.
            if (Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0 && _qryControl == null)
            {
                AddQryControl();
            }
        }

        private void OnProductClassChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            LogHelper.Trade.LogInfo($"QryPositionCustom.OnProductClassChanged selectedValue={cb?.SelectedValue}");
            UpdateControlProductClass(cb);
        }

        private void UpdateControlProductClass(ComboBox cb)
        {
            // The flag is read once on entry and passed to SyncFirstPositionToGroup, so the sync
            // decision uses the value as it was when this update started.
            var programmatically = IsProgrammaticallySettingProductClass;
            if (_productComb?.SelectedItem is KeyValuePair<string, ProductClass> kv)
            {
                // The display key selects a custom position filter. The lookup is logged whenever
                // one is found, but the filter is applied only if the table exists.
                if (TradeViewContext.Current.GetPositionFilter(kv.Key, out IPositionFilter filter))
                {
                    LogHelper.Trade.LogInfo("QryPositionCustom.UpdateControlProductClass key=" + kv.Key + " filter=" + filter?.GetType().Name);
                    if (_qryControl != null)
                    {
                        _qryControl.SetPositionFilter(filter);
                    }
                }
            }
            // SelectedValue is a boxed ProductClass whose ToString gives the enum name, which
            // TryParse turns back into the value. Nothing happens until the table exists;
            // AddQryControl calls this again once it does.
            if (_qryControl != null && cb.SelectedValue != null && Enum.TryParse(cb.SelectedValue.ToString(), out ProductClass productClass))
            {
                _qryControl.UpdateProductClass(productClass);
                _qryControl.SetCurrentCombProductClass(productClass);
                if (IsProductClassLink)
                {
                    ProductLinkageParam.ProductClass = productClass;
                    LinkageManager.GetInstance().NotifyProductClassLinkage(ProductLinkageParam);
                }
                // 修改品种链接颜色未跟随组件位置改变
                SetContainerProductClass(productClass);
                // Runs last, so the table and linked widgets already have the new class when the
                // first-position lookup is queued.
                SyncFirstPositionToGroup(productClass, programmatically);
            }
        }

        /// <summary>
        /// 持仓选中某个品种时，选中品种组件该品种的第一个持仓。
        /// params 与 初始化持仓表格时的条件一致:
        /// - 选中账户集合: _accountControl.GetSelectedAccounts()
        /// - 数据中心持仓: AppService.GetService&lt;ITradeDataCenterService&gt;().GetPositionInfos(selectedAccounts)
        /// - 第一个该品种持仓: TradeViewContext.Current.GetFirstPositionOfType(productClass, positions)
        /// </summary>
        private void SyncFirstPositionToGroup(ProductClass productClass, bool fromProgrammaticSet = false)
        {
            // 品种下拉框切换为全部时，不同步第一条持仓。
            if (productClass == ProductClass.All)
            {
                return;
            }

            // 程序化设置品种时不同步品种组件。
            if (fromProgrammaticSet)
            {
                return;
            }

            // 采用异步延迟方案：让位于持仓表行集合首次填充/聚合刷新，
            // 避免 FirstOrDefault 时序早于行集合就绪导致同步失效。
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Accounts and positions are read when the queued work runs, not when it is
                // queued. With no selected accounts, nothing is synced.
                try
                {
                    var selectedAccounts = _accountControl?.GetSelectedAccounts();
                    if (selectedAccounts == null || selectedAccounts.Count == 0)
                    {
                        return;
                    }

                    var tradeDataCenter = Jalsavan.Sdk.AppService.GetService<ITradeDataCenterService>();
                    var positions = tradeDataCenter.GetPositionInfos(selectedAccounts);
                    // A null result means no position of that class, and the parent security is
                    // left unchanged.
                    var firstPosition = TradeViewContext.Current.GetFirstPositionOfType(productClass, positions);
                    if (firstPosition != null)
                    {
                        var code = new Code_F(firstPosition.Symbol);
                        UpdateParentSecurity(code);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are caught and logged inside the callback, because it runs later on
                    // the dispatcher, outside any caller's try block.
                    LogHelper.Trade.LogError($"SyncFirstPositionToGroup failed. ProductClass={productClass}, Error={ex}");
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void AddQryControl()
        {
            // A key restored by SetOtherConfig is kept; otherwise a new "diy-" GUID key is made.
            // SetOtherConfig therefore has to run before the first table is created.
            if (string.IsNullOrEmpty(_widgetConfigKey))
            {
                _widgetConfigKey = $"diy-{Guid.NewGuid()}";
            }

            // The top margin of 25 keeps the table below the 25-pixel account selector.
            _qryControl = new QryPositionControl(_widgetConfigKey, _accountControl.SelectedGroup, _accountControl.SelectedAccount, _groupControl.GroupType, _groupControl)
            {
                Margin = new Thickness(0, 25, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch
            };
            this.mainGrid.Children.Add(_qryControl);
            // RefreshUI(false) removes this subscription before disposing the table.
            _qryControl.PositionSelectionChanged += PositionSelectionChanged;

            // Applies the combo's current selection to the new table, because changes made while
            // no table existed were not forwarded.
            UpdateControlProductClass(_productComb);
        }

        private void PositionSelectionChanged(PositionInfo position)
        {
            // Each row selection pushes its symbol, as a Code_F, to the parent security.
            Code_F code = new Code_F(position.Symbol);
            UpdateParentSecurity(code);
        }

        private async Task UpdateCurrentCode(Security security)
        {
            if (_qryControl != null)
            {
                // Runs only when the table exists. A security set before the table is created is
                // not replayed by AddQryControl.
                var code = await GetCode(security);
                _qryControl.CurrentLinkSymbol = code.InstrumentId;
            }
        }
        protected override void Dispose(bool isDisposing)
        {
            // Unregisters from linkage and deletes the stored config node, but only if a key was
            // ever assigned.
            base.Dispose(isDisposing);
            _qryControl?.Dispose();
            LinkageManager.GetInstance().RemoveProductClassLinkWidget(this);
            if (!string.IsNullOrEmpty(_widgetConfigKey))
            {
                QueryConfigsManager.Instance.RemoveWidgetNode(_widgetConfigKey, true);
            }
        }

        public override void RefreshUI(bool traderLogined)
        {
            if (traderLogined && _qryControl == null)
            {
                AddQryControl();
            }
            else if (!traderLogined && _qryControl != null)
            {
                // Removed from the grid and unsubscribed before disposal, then set to null so a
                // later login creates a fresh table.
                mainGrid.Children.Remove(_qryControl);
                _qryControl.PositionSelectionChanged -= PositionSelectionChanged;
                _qryControl?.Dispose();
                _qryControl = null;
            }
        }
        private void InitMenuItems()
        {
            // Cleared because the list is rebuilt on every read. With no trade callers it stays
            // empty; otherwise it holds one or two items.
            _menuItems.Clear();
            if (Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0)
            {
                return;
            }
            if (ApiController.Instance.ProductType == ProductType.Seat)
            {
                // Bound to the account selected when the menu is built.
                DiyMenuItem tradeSet = new DiyMenuItem("交易设置", false, CustomHelper.DoTradeSetting(this._accountControl.SelectedAccount), null);
                _menuItems.Add(tradeSet);
            }
            _menuItems.Add(CustomHelper.CreateMultiAccountMenuItem()); // 【智能Diy 查询窗口】：补充"自动/手动加载"及"刷新查询"菜单。
        }
        private void HiddenBottomBtn()
        {
            visibleBottomBtn = !visibleBottomBtn;
        }
        public override string GetOtherConfig()
        {
            if (string.IsNullOrEmpty(_widgetConfigKey))
            {
                return null;
            }
            // Current column widths are written into the node before it is read, so the saved XML
            // includes them. Returns null when there is no key or no XML.
            QueryConfigsManager.Instance.UpdateColumnWidth(this._widgetConfigKey);
            var config = QueryConfigsManager.Instance.GetWidgetNodeXml(_widgetConfigKey);
            if (string.IsNullOrEmpty(config))
            {
                return null;
            }
            // Example: key "diy-1" with XML "<a/>" yields "diy-1,<a/>", the form SetOtherConfig
            // parses.
            return _widgetConfigKey + "," + config;
        }

        /// <summary>
        /// Split at the first comma only; commas inside the XML stay part of the second part.
        /// </summary>
        public override void SetOtherConfig(string config)
        {
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            var ss = config.Split(new[] { ',' }, 2);
            if (ss.Length == 2)
            {
                // If the saved key is already registered as a diy widget key, a new GUID key
                // replaces it, so this widget does not share a node with another. Otherwise the
                // saved key is reused.
                if (QueryConfigsManager.Instance.DiyWidgtConfigKeys.Contains(ss[0]))
                {
                    _widgetConfigKey = $"diy-{Guid.NewGuid()}";
                }
                else
                {
                    _widgetConfigKey = ss[0];
                }
                _xmlNodeString = ss[1];
                // The node is registered now; AddQryControl later builds the table with this key.
                QueryConfigsManager.Instance.AddWidgetNodeFromXml(_widgetConfigKey, _xmlNodeString);
            }
        }
    }
}
