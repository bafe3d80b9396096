/*
 * Builds an order query widget: a 25-pixel top bar holds an account selector, an order-status
 * filter, a product-class combo box and a group/variety control. Below the bar sits a
 * QryOrderControl table, which exists only while a trade caller is available. Account changes
 * refresh the group control, the table and the combo items. Group, variety and product-class
 * changes reach the table only when it exists. The table is created on Loaded or RefreshUI(true)
 * and removed on RefreshUI(false). Its layout is stored under _widgetConfigKey, which
 * SetOtherConfig can restore before the table is created and GetOtherConfig writes out as
 * "key,xml".
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
namespace Flight.Product.CustomControls
{
    /// <summary>
    /// QryOrderCustom.xaml 的交互逻辑
    /// </summary>
    public class QryOrderCustom : TradeCustomControl, IDiyMenuItemSettable
    {
        /// <summary>
        /// Null until Loaded or RefreshUI(true) creates it, and null again after RefreshUI(false),
        /// so most handlers check it before forwarding.
        /// </summary>
        private QryOrderControl _qryControl;
        private DockPanel _dockPanel;
        /// <summary>
        /// Status filter whose labels QryControl_SetSelectText rewrites with row counts.
        /// </summary>
        private QuerySelectControl _qscOrder;
        /// <summary>
        ///  菜单 标准项
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            // The list is rebuilt on every read, so it reflects the current login state and the
            // currently selected account.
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

        /// <summary>
        /// Empty until SetOtherConfig restores a key or AddQryControl generates one. While it is
        /// empty, GetOtherConfig returns null and Dispose leaves the config store alone.
        /// </summary>
        private string _widgetConfigKey = string.Empty;
        private string _xmlNodeString= string.Empty;
        List<DiyMenuItem> _menuItems = new List<DiyMenuItem>();
        private Grid mainGrid = new Grid();
        public QryOrderCustom()
        {
            // The bar is 25 pixels high, and AddQryControl gives the table a top margin of 25, so
            // the two do not overlap inside mainGrid.
            _dockPanel = new DockPanel()
            {
                Height = 25,
                VerticalAlignment = VerticalAlignment.Top,
                LastChildFill = true,
                Margin = new Thickness(0, 0, 12, 0)
            };
            this.mainGrid.Children.Add(this._dockPanel);
       
            this.Child = SetLockAndUnloginMantle(mainGrid);

            _accountControl = new MultiAccountsControl()
            {
                Height= 25,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(8, 0, 0, 0)
            };
            this._dockPanel.AddChild(_accountControl, Dock.Left);

            _accountControl.SelectorChanged += AccountControl_SelectorChanged;

            _groupControl = new TableGroupControl()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            _groupControl.InitAccount(this._accountControl.SelectedGroup, MultiDataGroupType.Collection,null);
            _groupControl.AccountsGroupChanged += new Action<MultiDataGroupType, BrokerAccount>(GroupControl_AccountsGroupChanged);
            _groupControl.VarietySelectionChanged+= new Action<string>(GroupControl_VarietySelectionChanged);

            _productComb = new ComboBox
            {
                DisplayMemberPath = "Key",
                SelectedValuePath = "Value",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Width= 55,
            };
            _productComb.ItemsSource = null;
            UpdateProductCombItems();
            // Items are filled before this handler is attached, so the first fill does not run the
            // product-class update while no table exists.
            _productComb.SelectionChanged += OnProductClassChanged;

            CreateOrderSelectControl();
            _dockPanel.AddChild(this._groupControl, Dock.Right);
            _dockPanel.AddChild(_productComb, Dock.Right);
            // Added last with Dock.Left while LastChildFill is true, so the status filter takes
            // the width left between the account selector and the right-docked controls.
            _dockPanel.AddChild(_qscOrder, Dock.Left);

            // Registers for product-class linkage; Dispose removes the registration.
            LinkageManager.GetInstance().AddProductClassLinkWidget(this);

            this.Loaded += QryOrderCustom_Loaded;
        }

        /// <summary>
        /// Gets one status and its row count and passes a one-item list to the filter. For example,
        /// IsOpen with 7 gives the text "可撤(7)" tagged IsOpen. A status outside the four handled
        /// values passes an empty list.
        /// </summary>
        private void QryControl_SetSelectText(FilterType status, int count)
        {
            List<SelectModel> str = new List<SelectModel>();
            if (status == FilterType.All)
            {
                str.Add(new SelectModel { Text = $"全部({count})", Tag = FilterType.All });
            }
            else if (status == FilterType.IsOpen)
            {
                str.Add(new SelectModel { Text = $"可撤({count})", Tag = FilterType.IsOpen });
            }
            else if (status == FilterType.Canceled)
            {
                str.Add(new SelectModel {Text = $"已撤({count})", Tag = FilterType.Canceled});
            }
            else if (status == FilterType.Filled)
            {
                str.Add(new SelectModel { Text = $"成交({count})", Tag = FilterType.Filled});
            }

            _qscOrder.SetText(str);
        }

        private void CreateOrderSelectControl()
        {
            // Each item's Tag is the FilterType that QscOrder_SelectChanged casts back and hands
            // to the table. The IsOpen item is the one checked at creation.
            _qscOrder = new QuerySelectControl(new List<SelectModel>()
            {
                new SelectModel{Text = "全部", Tag = FilterType.All},
                new SelectModel{Text = "可撤", Tag = FilterType.IsOpen, IsCheck = true},
                new SelectModel{Text = "已撤", Tag = FilterType.Canceled},
                new SelectModel{Text = "成交", Tag = FilterType.Filled}
            });
            _qscOrder.SelectChanged += QscOrder_SelectChanged;
        }

        private void QscOrder_SelectChanged(object obj)
        {
            _qryControl.SetFilter((FilterType)obj);
        }

        private void GroupControl_VarietySelectionChanged(string varietyCode)
        {
            _qryControl?.SetVariety(varietyCode);
        }

        private void GroupControl_AccountsGroupChanged(MultiDataGroupType groupType, BrokerAccount account)
        {
            _qryControl?.SetGroupType(groupType, account);
        }
        
        private void AccountControl_SelectorChanged(MultiAccountsControl accountControl)
        {
            // The group control is updated first, then the table, then the combo items; rebuilding
            // the combo can change the selected product class.
            _groupControl.UpdateItems(accountControl.SelectedGroup, null);
            _qryControl?.ChangeAccount(accountControl.SelectedGroup, accountControl.SelectedAccount);
            UpdateProductCombItems();
        }

        /// <summary>
        /// Falls back to the main broker account when none is selected. With no account at all,
        /// arbitrage support stays false and the list has three entries.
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
            // Display text maps to product class. Combination is added only when the account's
            // counter supports arbitrage, giving four entries.
            Dictionary<string, ProductClass> productClasses = new Dictionary<string, ProductClass>() {
                { "全部" ,ProductClass.All},
                {ProductClass.Options.GetEnumDescription(),ProductClass.Options },
                {ProductClass.Futures.GetEnumDescription(),ProductClass.Futures}
            };
            if (isSupportArbitrage)
            {
                productClasses.Add(ProductClass.Combination.GetEnumDescription(), ProductClass.Combination);
            }

            // The current selection is saved, reset to the first entry (All), then restored if
            // that class is still listed. Example: Combination is selected and the user switches
            // to an account without arbitrage support; the list drops to three entries and the
            // selection stays on All.
            var currValue = _productComb.SelectedValue;
            _productComb.ItemsSource = productClasses;
            _productComb.SelectedIndex = 0;
            if (currValue != null && productClasses.ContainsValue((ProductClass)currValue))
            {
                _productComb.SelectedValue = currValue;
            }
        }

        private void QryOrderCustom_Loaded(object sender, RoutedEventArgs e)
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
            UpdateControlProductClass(cb);
        }

        private void UpdateControlProductClass(ComboBox cb)
        {
            // The display key looks up a custom position filter in the view context. The filter is
            // applied only when one is registered for that key and the table exists.
            if (_productComb?.SelectedItem is KeyValuePair<string, ProductClass> kv)
            {
                if (TradeViewContext.Current.GetPositionFilter(kv.Key, out IPositionFilter filter) && _qryControl != null)
                {
                    _qryControl.SetCustomProductClassFilter(filter);
                }
            }
            // SelectedValue is a boxed ProductClass, so ToString gives the enum name, which
            // TryParse turns back into the value. Nothing happens while the table is missing;
            // AddQryControl calls this again once it exists.
            if (_qryControl != null && cb.SelectedValue != null && Enum.TryParse(cb.SelectedValue.ToString(), out ProductClass productClass))
            {
                _qryControl.UpdateProductClass(productClass);
                if (IsProductClassLink)
                {
                    // The shared linkage parameter is set before the notification, so linked
                    // widgets receive the new class.
                    ProductLinkageParam.ProductClass = productClass;
                    LinkageManager.GetInstance().NotifyProductClassLinkage(ProductLinkageParam);
                }
                // 修改品种链接颜色未跟随组件位置改变
                SetContainerProductClass(productClass);
            }
        }

        private void AddQryControl()
        {
            // A key restored by SetOtherConfig is kept; otherwise a new "diy-" GUID key is made.
            // For a saved layout to apply, SetOtherConfig has to run before the table is first
            // created.
            if (string.IsNullOrEmpty(_widgetConfigKey))
            {
                _widgetConfigKey = $"diy-{Guid.NewGuid()}";
            }
            _qryControl = new QryOrderControl(_widgetConfigKey, _accountControl.SelectedGroup, _accountControl.SelectedAccount, _groupControl.GroupType, _groupControl)
            {
                Margin = new Thickness(0, 25, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch
            };
            _qryControl.SetSelectText += QryControl_SetSelectText;
            _qryControl.SymbolSelectionChanged += QryControl_SymbolSelectionChanged;
            mainGrid.Children.Add(_qryControl);

            // Applies the combo's current selection to the new table, because selections made
            // while no table existed were never forwarded.
            UpdateControlProductClass(_productComb);
        }

        private void QryControl_SymbolSelectionChanged(string symbol)
        {
            // Uses an explicit string-to-Code_F conversion, so the parent security follows the
            // symbol the table reports.
            UpdateParentSecurity((Code_F)symbol);
        }

        /// <summary>
        /// Unregisters from product-class linkage and deletes this widget's stored config node, but
        /// only if a key was ever assigned.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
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
                // Removed from the grid, disposed and set to null, so a later login builds a fresh
                // table through AddQryControl.
                mainGrid.Children.Remove(_qryControl);
                _qryControl?.Dispose();
                _qryControl = null;
            }
        }
        private void InitMenuItems()
        {
            // Cleared first because the list is rebuilt on every MenuItems read. With no trade
            // callers it stays empty; otherwise it holds one or two items.
            _menuItems.Clear();
            if (Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0)
            {
                return;
            }
            if (ApiController.Instance.ProductType == ProductType.Seat)
            {
                // The trade-settings item is bound to the account selected at the moment the menu
                // is built.
                DiyMenuItem tradeSet = new DiyMenuItem("交易设置", false, CustomHelper.DoTradeSetting(this._accountControl.SelectedAccount), null);
                _menuItems.Add(tradeSet);
            }
            _menuItems.Add(CustomHelper.CreateMultiAccountMenuItem()); // 【智能Diy 查询窗口】：补充"自动/手动加载"及"刷新查询"菜单。
        }

        public override string GetOtherConfig()
        {
            if (string.IsNullOrEmpty(_widgetConfigKey))
            {
                return null;
            }
            // Column widths are written into the stored node before it is read, so the returned
            // XML includes the current widths. Returns null when there is no key or no XML.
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
        /// Expects "key,xml", split at the first comma only, so commas inside the XML stay part of
        /// the second part.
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
                _xmlNodeString= ss[1];
                // The node is registered now; AddQryControl later builds the table with this key.
                QueryConfigsManager.Instance.AddWidgetNodeFromXml(_widgetConfigKey, _xmlNodeString);
            }
        }
    }
}
