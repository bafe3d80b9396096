/*
 * Shows a trade query table inside a trade widget, with an account selector, a group/variety
 * control and a product-class combo box. AddQryControl creates the table when trade callers exist
 * at load time, or after RefreshUI reports a login. RefreshUI removes and disposes it on logout,
 * so handlers null-check it. The combo entries depend on the broker account: Combination is listed
 * only when that account's counter type supports arbitrage, and the list is rebuilt on every
 * account change. GetOtherConfig and SetOtherConfig persist the table layout as "key,xml" through
 * QueryConfigsManager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Flight.API;
using Privotec.Interface;
using Jalsavan.Sdk;
using Flight.BusinessModule;
using Flight.Base;
using Privotec.UI.Controls;
using Privotec.Sdk;
using System.Linq;
using Privotec.UI;

namespace Flight.Product.CustomControls
{
    public class QryTradeCustom : TradeCustomControl, IDiyMenuItemSettable, IDiyConfig
    {

        /// <summary>
        /// Rebuilt by InitMenuItems on every read; the setter ignores values assigned to it.
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                InitMenuItems();
                return _menuItems;
            }
            set
            {
            }
        }

        /// <summary>
        /// Null until AddQryControl runs and reset to null on logout, so each handler checks it.
        /// </summary>
        private QryTradeControl _qryControl;

        /// <summary>
        /// Layout-node key in QueryConfigsManager; empty until generated in AddQryControl or
        /// restored by SetOtherConfig.
        /// </summary>
        string _widgetConfigKey = string.Empty;

        string _xmlNodeString = string.Empty;

        private List<DiyMenuItem> _menuItems = new List<DiyMenuItem>();
        /// <summary>
        /// 主面板
        /// </summary>
        private Grid mainGrid = new Grid();

        public QryTradeCustom()
        {
            // The mantle grid wraps mainGrid and becomes the child first; the other controls are
            // then added into mainGrid.
            Grid mantleGrid = SetLockAndUnloginMantle(mainGrid);
            this.Child = mantleGrid;

            //账户组控件
            _accountControl = new MultiAccountsControl()
            {
                Height = 25,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(8, 0, 0, 0)
            };

            mainGrid.Children.Add(_accountControl);
            _accountControl.SelectorChanged += AccountControl_SelectorChanged;

            // Created here and initialised with the current account group and the Detail grouping.
            _groupControl = new TableGroupControl {  HorizontalAlignment = System.Windows.HorizontalAlignment.Right, VerticalAlignment = System.Windows.VerticalAlignment.Top,};          
            _groupControl.InitAccount(_accountControl.SelectedGroup, MultiDataGroupType.Detail);
            _groupControl.AccountsGroupChanged += new Action<MultiDataGroupType, BrokerAccount>(GroupControl_AccountsGroupChanged);
            _groupControl.VarietySelectionChanged += new Action<string>(GroupControl_VarietySelectionChanged);

            //产品选择控件
            _productComb = new ComboBox
            {
                DisplayMemberPath = "Key",
                SelectedValuePath = "Value",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Width = 55
            };
            // A null ItemsSource leaves SelectedValue null, so UpdateProductCombItems simply
            // selects the first entry.
            _productComb.ItemsSource = null;
            // Filled before SelectionChanged is subscribed, so this first fill does not reach
            // OnProductClassChanged.
            UpdateProductCombItems();
            _productComb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(OnProductClassChanged);

            // With LastChildFill off, the group control and combo box keep their own widths inside
            // this right-aligned panel.
            DockPanel dockPanel = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new Thickness(0,2,12,0),
            };
            mainGrid.Children.Add(dockPanel);

            dockPanel.AddChild(_groupControl, Dock.Right);
            dockPanel.AddChild(_productComb, Dock.Left);

            LinkageManager.GetInstance().AddProductClassLinkWidget(this);

            this.Loaded += QryTradeCustom_Loaded;
        }

        /// <summary>
        /// 品种变更
        /// </summary>
        /// <param name="varietyCode"></param>
        private void GroupControl_VarietySelectionChanged(string varietyCode)
        {
            _qryControl?.SetVariety(varietyCode);
        }

        private void AccountControl_SelectorChanged(MultiAccountsControl accountControl)
        {
            _groupControl.UpdateItems(accountControl.SelectedGroup);
            _qryControl?.ChangeAccount(accountControl.SelectedGroup, accountControl.SelectedAccount);
            // Rebuilt after each account change, because whether Combination is offered depends on
            // the account.
            UpdateProductCombItems();
        }

        private void UpdateProductCombItems()
        {
            // Falls back to the main broker account when none is selected; with neither, arbitrage
            // counts as unsupported.
            BrokerAccount currBrokerAccount = _accountControl?.SelectedAccount;
            if (currBrokerAccount == null)
            {
                currBrokerAccount = AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount();
            }
            bool setSupportArbitrage = currBrokerAccount != null ? TradeHelper.SupportArbitrage(new List<CounterType> { currBrokerAccount.GetCounterType() }) : false;
            Dictionary<string, ProductClass> selProductDic = new Dictionary<string, ProductClass>();
            selProductDic.Add("全部", ProductClass.All);
            selProductDic.Add(ProductClass.Options.GetEnumDescription(), ProductClass.Options);
            selProductDic.Add(ProductClass.Futures.GetEnumDescription(), ProductClass.Futures);
            if (setSupportArbitrage)
            {
                selProductDic.Add(ProductClass.Combination.GetEnumDescription(), ProductClass.Combination);
            }
            // The previous value is captured before ItemsSource is replaced, because replacing it
            // and selecting index 0 change SelectedValue.
            bool isNotChangeSelectVal = _productComb.SelectedValue == null;
            var currSeletedVal = _productComb.SelectedValue;
            _productComb.ItemsSource = selProductDic;
            _productComb.SelectedIndex = 0;
            // Restores the previous selection only if it is still listed. For example, Combination
            // selected and a new account without arbitrage leaves index 0 selected. These changes
            // raise SelectionChanged once it is subscribed.
            if (!isNotChangeSelectVal && selProductDic.ContainsValue((ProductClass)currSeletedVal))
            {
                _productComb.SelectedValue = currSeletedVal;
            }
        }

        private void GroupControl_AccountsGroupChanged(MultiDataGroupType groupType, BrokerAccount account)
        {
            _qryControl?.SetGroupType(groupType, account);
        }

        private void QryTradeCustom_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var callerService = AppService.GetService<ITradeCallerManagerService>();
            // Builds the table only if it does not exist yet, so repeated Loaded events add
            // nothing.
            if (callerService.GetTradeCallersCount() > 0 && _qryControl == null)
            {
                AddQryControl();
            }
        }

        private void OnProductClassChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var cb = sender as System.Windows.Controls.ComboBox;
            UpdateControlProductClass(cb);
        }

        private void UpdateControlProductClass(ComboBox cb)
        {
            if (_productComb?.SelectedItem is KeyValuePair<string, ProductClass> kv)
            {
                // If TradeViewContext has a position filter registered under the selected display
                // text, it is passed to the table.
                if (TradeViewContext.Current.GetPositionFilter(kv.Key, out var pf))
                {
                    if (_qryControl != null)
                        _qryControl.SetCustomProductClassFilter(pf);
                }
            }
            // The selected ProductClass is parsed back from its name. Linkage and
            // SetContainerProductClass run whenever the table exists and the parse succeeds; no
            // parent-container check is made here.
            if (_qryControl != null && Enum.TryParse(cb.SelectedValue?.ToString(), out ProductClass productClass))
            {
                _qryControl.UpdateProductClass(productClass);
                if (IsProductClassLink)
                {
                    ProductLinkageParam.ProductClass = productClass;
                    LinkageManager.GetInstance().NotifyProductClassLinkage(ProductLinkageParam);
                }
                SetContainerProductClass(productClass);
            }
        }

        /// <summary>
        /// 添加成交查询表格
        /// </summary>
        private void AddQryControl()
        {
            if (String.IsNullOrEmpty(_widgetConfigKey))
            {
                _widgetConfigKey = $"diy-{Guid.NewGuid()}";
            }
            // The 25-pixel top margin keeps the table below the account selector, which is 25
            // pixels high.
            _qryControl = new QryTradeControl(_widgetConfigKey,
                _accountControl.SelectedGroup, _accountControl.SelectedAccount, _groupControl.GroupType,_groupControl)
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(0, 25, 0, 0),
            };
            _qryControl.SymbolSelectionChanged += QryControl_SymbolSelectionChanged;
            mainGrid.Children.Add(_qryControl);
            // Applies the current combo selection to the new table, since it may have changed
            // while no table existed.
            UpdateControlProductClass(_productComb);
        }

        private void QryControl_SymbolSelectionChanged(string symbol)
        {
            UpdateParentSecurity(symbol);
        }

        /// <summary>
        /// Besides disposing the table and leaving linkage, this removes the stored layout node for
        /// this widget's key.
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

        /// <summary>
        /// On login a missing table is built; on logout it is removed from the grid, disposed and
        /// cleared so a later login can rebuild it.
        /// </summary>
        public override void RefreshUI(bool traderLogined)
        {
            if (traderLogined && _qryControl == null)
            {
                AddQryControl();
            }
            else if (!traderLogined && _qryControl != null)
            {
                mainGrid.Children.Remove(_qryControl);
                _qryControl?.Dispose();
                _qryControl = null;
            }
        }

        /// <summary>
        /// No items without trade callers; the trade settings item appears only for the Exchange
        /// product type, followed by the multi-account item.
        /// </summary>
        void InitMenuItems()
        {
            _menuItems.Clear();
            ITradeCallerManagerService callerService = AppService.GetService<ITradeCallerManagerService>();
            if (callerService.GetTradeCallersCount() == 0)
            {
                return;
            }

            if (ApiController.Instance.ProductType == ProductType.Exchange)
            {
                DiyMenuItem addNode = new DiyMenuItem("交易设置", false, CustomHelper.DoTradeSetting(_accountControl.SelectedAccount));
                _menuItems.Add(addNode);
            }
            _menuItems.Add(CustomHelper.CreateMultiAccountMenuItem());
        }

        public override string GetOtherConfig()
        {
            if (string.IsNullOrEmpty(_widgetConfigKey))
            {
                return null;
            }

            // Refreshes the stored column widths so the XML read next includes them.
            QueryConfigsManager.Instance.UpdateColumnWidth(_widgetConfigKey);

            var config = QueryConfigsManager.Instance.GetWidgetNodeXml(_widgetConfigKey);
            if (string.IsNullOrEmpty(config))
            {
                return null;
            }

            // Produces "key,xml", which SetOtherConfig splits at the first comma.
            return _widgetConfigKey + "," + config;
        }

        public override void SetOtherConfig(string config)
        {
            if (string.IsNullOrEmpty(config))
            {
                return;
            }

            // The format is read back as two parts split at the first comma; commas inside the
            // XML stay part of the second part.
            var nodes = config.Split(new[] { ',' }, 2);
            if (nodes.Length == 2)
            {
                // A key already held by another widget is replaced with a fresh one so layouts are
                // not shared; the XML still loads under the chosen key.
                if (QueryConfigsManager.Instance.DiyWidgtConfigKeys.Contains(nodes[0]))
                {
                    _widgetConfigKey = $"diy-{Guid.NewGuid()}";
                }
                else
                {
                    _widgetConfigKey = nodes[0];
                }

                _xmlNodeString = nodes[1];

                QueryConfigsManager.Instance.AddWidgetNodeFromXml(_widgetConfigKey, _xmlNodeString);
            }
        }
    }
}
