/*
 * Shows a stop-order query table inside a trade widget. A top bar holds an account selector, a
 * group/variety control and a product-class combo box, and gets a status selector once the table
 * exists. AddQryControl creates the table when trade callers exist at load time, or when RefreshUI
 * reports a login. RefreshUI removes and disposes it on logout, so every handler null-checks it.
 * Account, group, variety, product-class and status changes are sent to the table, and its
 * per-status counts come back as labels on the status selector. GetOtherConfig and SetOtherConfig
 * save and restore the table layout as "key,xml" through QueryConfigsManager under a per-widget
 * key.
 */
using Flight.API;
using Flight.BusinessModule;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.UI;

namespace Flight.Product.CustomControls
{
    public class QryStopOrderCustom : TradeCustomControl, IDiyMenuItemSettable, IDiyConfig
    {
        /// <summary>
        /// Null until AddQryControl runs, and set back to null by RefreshUI on logout, so each use
        /// checks it first.
        /// </summary>
        private QryStopOrderControl _qryStopOrderControl;

        /// <summary>
        /// Rebuilt by InitMenuItems on every read, so the menu follows the current login and
        /// account; values assigned to the setter are ignored.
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
        /// Key of this widget's layout node in QueryConfigsManager. It stays empty until
        /// AddQryControl generates one or SetOtherConfig restores one, and GetOtherConfig and
        /// Dispose skip their config work while it is empty.
        /// </summary>
        string _widgetConfigKey = string.Empty;

        /// <summary>
        /// Holds the XML part of the string last passed to SetOtherConfig.
        /// </summary>
        string _xmlNodeString = string.Empty;

        private List<DiyMenuItem> _menuItems = new List<DiyMenuItem>();
        /// <summary>
        /// 隐藏底部按钮
        /// </summary>
        private DiyMenuItem _menuBottomBtn;
        /// <summary>
        /// 主面板
        /// </summary>
        private Grid _mainGrid = new Grid();
        /// <summary>
        /// 顶部面板
        /// </summary>
        private DockPanel _dockPanel;
        /// <summary>
        /// 底部按钮显示标识
        /// </summary>
        private bool _visibleBottomBtn = true;
        /// <summary>
        /// 委托状态查询 选择器
        /// </summary>
        private QuerySelectControl _qscStopOrder;

        /// <summary>
        /// Builds only the top bar; the table and the status selector are added later by
        /// AddQryControl, once trading is available.
        /// </summary>
        public QryStopOrderCustom()
        {
            //账户组控件
            _dockPanel = new DockPanel()
            {
                Height = 25,
                VerticalAlignment = VerticalAlignment.Top,
                LastChildFill = true
            };

            // The 25-pixel-high bar goes into the main grid first, and the table added later uses
            // a 25-pixel top margin to sit below it.
            _mainGrid.Children.Add(_dockPanel);

            _accountControl = new MultiAccountsControl()
            {
                Height = 25,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(8, 0, 0, 0)
            };
            _dockPanel.AddChild(_accountControl, Dock.Left);
            _accountControl.SelectorChanged += AccountControl_SelectorChanged;

            // The next lines subscribe to _groupControl, so it has to be set by the time this call
            // returns.
            CreateSelectControl();
            _groupControl.AccountsGroupChanged += new Action<MultiDataGroupType, BrokerAccount>(GroupControl_AccountsGroupChanged);
            _groupControl.VarietySelectionChanged += new Action<string>(GroupControl_VarietySelectionChanged);

            //产品选择控件
            _productComb = new ComboBox()
            {
                DisplayMemberPath = "Key",
                SelectedValuePath = "Value",
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 55
            };
            // Keys are display texts and values are ProductClass members, which DisplayMemberPath
            // "Key" and SelectedValuePath "Value" bind to. Combination is never listed in this
            // widget.
            Dictionary<string, ProductClass> dict = new Dictionary<string, ProductClass>();
            dict.Add("全部", ProductClass.All);
            dict.Add(ProductClass.Options.GetEnumDescription(), ProductClass.Options);
            dict.Add(ProductClass.Futures.GetEnumDescription(), ProductClass.Futures);
            _productComb.ItemsSource = dict;
            // Set before SelectionChanged is subscribed, so this first selection does not reach
            // OnProductClassChanged.
            _productComb.SelectedIndex = 0;
            _productComb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(OnProductClassChanged);

            _dockPanel.AddChild(_groupControl, Dock.Right);
            _dockPanel.AddChild(_productComb, Dock.Right);

            // The returned grid, not _mainGrid, becomes the control's child; the unsupported-trade
            // panel is added to it after the main content.
            Grid mantleGrid = SetLockAndUnloginMantle(_mainGrid);
            mantleGrid.Children.Add(this.GetUnSupportTradePanel());
            this.Child = mantleGrid;

            // Registers this instance for product-class linkage; Dispose removes the same
            // instance.
            LinkageManager.GetInstance().AddProductClassLinkWidget(this);
            // Loaded covers trade callers that already exist when the widget appears; RefreshUI
            // covers later logins.
            this.Loaded += QryStopOrderCustom_Loaded;
        }

        /// <summary>
        /// 创建头部选择器
        /// </summary>
        private void CreateStopOrderSelectControl()
        {
            // Each Tag is the ConditionStatus that QscStopOrder_SelectChanged casts back; Running
            // starts checked.
            _qscStopOrder = new QuerySelectControl(new List<SelectModel>
            {
                new SelectModel{Text="未触发",Tag = ConditionStatus.Running,IsCheck=true},
                new SelectModel{Text="已触发",Tag = ConditionStatus.Triggered},
                new SelectModel{Text="已失效",Tag = ConditionStatus.Error},
            });
            // Subscribes to the table created in AddQryControl, so this method must run after
            // _qryStopOrderControl is assigned. RefreshUI recreates both controls on each
            // re-login, and this runs again each time.
            _qryStopOrderControl.SetSelectText += QryStopOrderControl_SetSelectText;
            _qscStopOrder.SelectChanged += QscStopOrder_SelectChanged;
        }

        /// <summary>
        /// Relabels one status entry with its count: Triggered with a count of 3 gives a label
        /// ending in "(3)". A status other than the three gives an empty list to SetText.
        /// </summary>
        private void QryStopOrderControl_SetSelectText(ConditionStatus status, int count)
        {
            var selcllist = new List<SelectModel>();
            if (status == ConditionStatus.Running)
            {
                selcllist.Add(new SelectModel { Text = $"未触发({count})", Tag = ConditionStatus.Running });
            }
            else if (status == ConditionStatus.Triggered)
            {
                selcllist.Add(new SelectModel { Text = $"已触发({count})", Tag = ConditionStatus.Triggered });
            }
            else if (status == ConditionStatus.Error)
            {
                selcllist.Add(new SelectModel { Text = $"已失效({count})", Tag = ConditionStatus.Error });
            }
            _qscStopOrder.SetText(selcllist);
        }

        private void QscStopOrder_SelectChanged(object obj)
        {
            // obj is the Tag of the chosen SelectModel, which CreateStopOrderSelectControl sets to
            // a ConditionStatus.
            _qryStopOrderControl.SetFilter((ConditionStatus)obj);
        }
        /// <summary>
        /// 品种变更
        /// </summary>
        /// <param name="varietyCode"></param>
        private void GroupControl_VarietySelectionChanged(string varietyCode)
        {
            _qryStopOrderControl?.SetVariety(varietyCode);
        }

        /// <summary>
        /// 账户组变化事件
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="account"></param>
        private void GroupControl_AccountsGroupChanged(MultiDataGroupType groupType, BrokerAccount account)
        {
            _qryStopOrderControl?.SetGroupType(groupType, account);
        }

        private void AccountControl_SelectorChanged(MultiAccountsControl accountControl)
        {
            // The group control is updated even before the table exists, so AddQryControl later
            // reads the current group type from it.
            _groupControl.UpdateItems(accountControl.SelectedGroup);
            _qryStopOrderControl?.ChangeAccount(accountControl.SelectedGroup, accountControl.SelectedAccount);
        }

        private void QryStopOrderCustom_Loaded(object sender, RoutedEventArgs e)
        {
            var callerService = AppService.GetService<ITradeCallerManagerService>();
            // Builds the table only when none exists, so a repeated Loaded event does not add a
            // second one.
            if (callerService.GetTradeCallersCount() > 0 && _qryStopOrderControl == null)
            {
                AddQryControl();
            }
        }

        private void OnProductClassChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            UpdateControlProductClass(cb);
        }

        private void UpdateControlProductClass(ComboBox cb)
        {
            // If TradeViewContext has a position filter registered under the selected display
            // text, it is passed to the table before the enum value is handled.
            if (_productComb?.SelectedItem is KeyValuePair<string, ProductClass> kv)
            {
                if (TradeViewContext.Current.GetPositionFilter(kv.Key, out var pf))
                {
                    if (_qryStopOrderControl != null)
                        _qryStopOrderControl.SetCustomProductClassFilter(pf);
                }
            }
            // SelectedValue is the ProductClass from the dictionary; its name is parsed back into
            // the enum, e.g. Futures becomes ProductClass.Futures.
            if (_qryStopOrderControl != null && Enum.TryParse(cb.SelectedValue.ToString(), out ProductClass productClass))
            {
                _qryStopOrderControl.UpdateProductClass(productClass);
                // Linkage notification and the container update run only while the widget has a
                // parent container.
                if (GetParentContainer() != null)
                {
                    if (IsProductClassLink)
                    {
                        ProductLinkageParam.ProductClass = productClass;
                        LinkageManager.GetInstance().NotifyProductClassLinkage(ProductLinkageParam);
                    }
                    SetContainerProductClass(productClass);
                }
            }
        }

        /// <summary>
        /// 添加损盈单查询表格
        /// </summary>
        private void AddQryControl()
        {
            // Keeps a key restored by SetOtherConfig; otherwise creates a new one of the form
            // "diy-" plus a GUID.
            if (String.IsNullOrEmpty(_widgetConfigKey))
            {
                _widgetConfigKey = $"diy-{Guid.NewGuid()}";
            }

            // The table gets the current account group, account and group type, plus the group
            // control itself.
            _qryStopOrderControl = new QryStopOrderControl(_widgetConfigKey, _accountControl.SelectedGroup,
                 _accountControl.SelectedAccount, _groupControl.GroupType,_groupControl)
            {
                Margin = new Thickness(0, 25, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch
            };
            _qryStopOrderControl.SymbolSelectionChanged += QryStopOrderControl_SymbolSelectionChanged;
            _mainGrid.Children.Add(_qryStopOrderControl);
            //创建委托状态选择器
            CreateStopOrderSelectControl();
            // 添加委托选择器到顶部面板
            _dockPanel.AddChild(_qscStopOrder, Dock.Right);
            // 是否显示底部按钮面板
            _qryStopOrderControl.VisibleBtnBar(_visibleBottomBtn);
            // Pushes the current combo selection into the new table, because the combo may have
            // changed while no table existed.
            UpdateControlProductClass(_productComb);
        }

        private void QryStopOrderControl_SymbolSelectionChanged(string symbol)
        {
            UpdateParentSecurity(symbol);
        }

        /// <summary>
        /// Also removes this widget's layout node under its key, after disposing the table and
        /// leaving linkage.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _qryStopOrderControl?.Dispose();
            LinkageManager.GetInstance().RemoveProductClassLinkWidget(this);
            if (!string.IsNullOrEmpty(_widgetConfigKey))
            {
                QueryConfigsManager.Instance.RemoveWidgetNode(_widgetConfigKey, true);
            }
        }

        /// <summary>
        /// On logout, both the table and the status selector are detached and the table is
        /// disposed. On login, AddQryControl rebuilds both, with a new status selector and fresh
        /// subscriptions.
        /// </summary>
        public override void RefreshUI(bool traderLogined)
        {
            if (traderLogined && _qryStopOrderControl == null)
            {
                AddQryControl();
            }
            else if (!traderLogined && _qryStopOrderControl != null)
            {
                _mainGrid.Children.Remove(_qryStopOrderControl);
                _dockPanel.Children.Remove(_qscStopOrder);
                _qryStopOrderControl?.Dispose();
                _qryStopOrderControl = null;
            }
        }

        /// <summary>
        /// Leaves the menu empty when there are no trade callers. The stop-order settings item
        /// appears only for the Exchange product type. The bottom-button item is recreated each
        /// time, checked according to the current visibility flag.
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
                DiyMenuItem addNode = new DiyMenuItem("损盈单设置", false, CustomHelper.DoStopOrderSetting(_accountControl.SelectedAccount));
                _menuItems.Add(addNode);
            }
            _menuItems.Add(CustomHelper.CreateMultiAccountMenuItem());

            //底部按钮
            _menuBottomBtn = new DiyMenuItem("底部按钮", _visibleBottomBtn, HiddenBottomBtn);

            _menuItems.Add(_menuBottomBtn);
        }

        /// <summary>
        /// 隐藏底部按钮
        /// </summary>
        private void HiddenBottomBtn()
        {
            // Flips the flag that AddQryControl also reads, so the choice survives a logout and
            // re-login.
            _visibleBottomBtn = !_visibleBottomBtn;
            _qryStopOrderControl.VisibleBtnBar(_visibleBottomBtn);
            _menuBottomBtn.IsChecked = _visibleBottomBtn;
        }

        /// <summary>
        /// Returns null when there is no key or no stored XML; the column widths are refreshed
        /// first so the saved XML includes them.
        /// </summary>
        public override string GetOtherConfig()
        {
            if (string.IsNullOrEmpty(_widgetConfigKey))
            {
                return null;
            }

            // 更新表格状态后 再保存配置
            QueryConfigsManager.Instance.UpdateColumnWidth(_widgetConfigKey);

            var config = QueryConfigsManager.Instance.GetWidgetNodeXml(_widgetConfigKey);
            if (string.IsNullOrEmpty(config))
            {
                return null;
            }

            // Produces "key,xml", e.g. "diy-…,<…>", which SetOtherConfig splits back at the first
            // comma.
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
                // If the saved key is already among the known widget keys, a new key is generated
                // so two widgets don't share one layout node; the XML is still loaded under
                // whichever key is chosen.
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

        /// <summary>
        /// 产品类型变化
        /// </summary>
        /// <param name="productClass"></param>
        public override void SetProductClass(ProductClass productClass)
        {
            // For Combination, the cover is shown with its message and the base handling is
            // skipped. For any other class, the cover is hidden and the base class takes over.
            if (productClass == ProductClass.Combination)
            {
                UpdateUnSupportCoverText("套利合约不支持损盈单");
                UpdateUnSupportVisibility(System.Windows.Visibility.Visible);
            }
            else
            {
                UpdateUnSupportVisibility(System.Windows.Visibility.Collapsed);
                base.SetProductClass(productClass);
            }
        }
    }
}
