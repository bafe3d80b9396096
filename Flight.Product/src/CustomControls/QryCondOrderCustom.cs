/*
 * Hosts a conditional-order query grid under a 25-pixel top bar holding an account selector, a
 * group and variety selector, a product class combo and a status filter. The grid and status
 * filter exist only while a trade caller is logged in: Loaded or RefreshUI(true) builds them, and
 * RefreshUI(false) removes and disposes them. Changes in the bar go down to the grid, and symbol
 * selections in the grid go up through UpdateParentSecurity. Column and layout settings are kept
 * by QueryConfigsManager under _widgetConfigKey, and are saved and restored as a "key,xml" string.
 * Selecting the Combination product class shows an unsupported cover instead of applying the
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// 条件单查询
    /// </summary>
    public class QryCondOrderCustom : TradeCustomControl, IDiyMenuItemSettable, ISecuritySettable
    {
        //字段
        private Security _security;
        /// <summary>
        /// Null until AddCondOrderQryControl runs, and set back to null on logout in RefreshUI.
        /// </summary>
        private QryCondOrderControl _qryCondOrderControl;


        /// <summary>
        /// Key for this widget's node in QueryConfigsManager; it stays empty until SetOtherConfig
        /// or AddCondOrderQryControl sets it, is passed to the grid, and is removed again in
        /// Dispose.
        /// </summary>
        private string _widgetConfigKey = string.Empty;
        private string _xmlNodeString = string.Empty;

        private List<DiyMenuItem> _menuItems = new List<DiyMenuItem>();
        private Grid _mainGrid = new Grid();
        //当前布局
        private DockPanel _dockPanel;
        /// <summary>
        /// Whether the grid's bottom button bar is shown; the menu toggles it, and each newly built
        /// grid receives it.
        /// </summary>
        private bool _visibleBottomBtn = true;
        private DiyMenuItem _menuBottomBtn;
        /// <summary>
        /// Status filter, rebuilt with every grid, docked into the top bar and removed again on
        /// logout.
        /// </summary>
        private QuerySelectControl _qscSupportCondiOrder;


        /// <summary>
        /// 自定义数据模块的菜单项
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                // The menu is rebuilt on every read, so it follows the current login count and the
                // currently selected account.
                InitMenuItems();
                return _menuItems;
            }
            set
            {
                //不可设置
            }
        }

        /// <summary>
        /// 自定义控件基础属性
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Setting the same security again skips the refresh of the grid's link symbol.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                UpdateCurrentCode(value);
            }
        }

        public QryCondOrderCustom()
        {
            // Top bar, 25 high; the grid later gets a top margin of 25 so it sits below the bar.
            _dockPanel = new DockPanel()
            {
                Height = 25,
                VerticalAlignment = VerticalAlignment.Top,
                LastChildFill = true
            };
            _mainGrid.Children.Add(_dockPanel);
            _accountControl = new MultiAccountsControl()
            {
                Height = 25,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(8, 0, 0, 0)
            };
            _dockPanel.AddChild(_accountControl, Dock.Left);
            // A change of group or account updates the group control and the grid through
            // AccountControl_SelectorChanged.
            _accountControl.SelectorChanged += AccountControl_SelectorChanged;

            CreateSelectControl();

            //事件
            _groupControl.AccountsGroupChanged += GroupControl_AccountsGroupChanged;
            _groupControl.VarietySelectionChanged += GroupControl_VarietySelectionChanged;

            _productComb = new ComboBox
            {
                DisplayMemberPath = "Key",
                SelectedValuePath = "Value",
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 55
            };
            // Keys are the texts shown in the combo and values the enum; "全部" maps to All, and the
            // other keys are the enum descriptions.
            Dictionary<string, ProductClass> productClassList = new Dictionary<string, ProductClass>
            {
                { "全部", ProductClass.All },
                { ProductClass.Futures.GetEnumDescription(), ProductClass.Futures },
                { ProductClass.Options.GetEnumDescription(), ProductClass.Options }
            };
            _productComb.ItemsSource = productClassList;
            // The first item is selected before SelectionChanged is attached, so building the
            // combo does not run OnProductClassChanged.
            _productComb.SelectedIndex = 0;
            _productComb.SelectionChanged += OnProductClassChanged;

            _dockPanel.AddChild(_groupControl, Dock.Right);
            _dockPanel.AddChild(_productComb, Dock.Right);
            // The main grid is wrapped in a root grid with the lock and logged-out covers, and the
            // unsupported-trade panel is placed over it.
            Grid rootGrid = SetLockAndUnloginMantle(_mainGrid);
            rootGrid.Children.Add(GetUnSupportTradePanel());
            this.Child = rootGrid;

            // Registers this widget for product class linkage; Dispose unregisters it.
            LinkageManager.GetInstance().AddProductClassLinkWidget(this);
            this.Loaded += QryCondOrderCustom_Loaded;
        }


        private void CreateSupportCondiOrderSelectControl()
        {
            // Three statuses, with Running checked at first.
            _qscSupportCondiOrder = new QuerySelectControl(new List<SelectModel>() {
                new SelectModel() { Text = "未触发", Tag = ConditionStatus.Running, IsCheck =true },
                new SelectModel() { Text = "已触发", Tag = ConditionStatus.Triggered },

                new SelectModel() { Text = "已失效", Tag = ConditionStatus.Error }
            });
            // The grid reports a count per status, and the handler rewrites that label; for
            // example Triggered with 3 becomes "已触发(3)".
            _qryCondOrderControl.SetSelectText += QryCondOrderControl_SetSelectText;
            _qscSupportCondiOrder.SelectChanged += QscSupportCondiOrder_SelectChanged;
        }

        private void QscSupportCondiOrder_SelectChanged(object obj)
        {
            // obj is the Tag of the chosen entry, which is always a ConditionStatus here.
            _qryCondOrderControl.SetFilter((ConditionStatus)obj);
        }

        private void QryCondOrderControl_SetSelectText(ConditionStatus status, int count)
        {
            List<SelectModel> selectList = new List<SelectModel>();
            if (status == ConditionStatus.Running)
            {
                selectList.Add(new SelectModel()
                {
                    Text = $"未触发({count})",
                    Tag = ConditionStatus.Running
                });
            }
            else if (status == ConditionStatus.Triggered)
            {
                selectList.Add(new SelectModel()
                {
                    Text = $"已触发({count})",
                    Tag = ConditionStatus.Triggered
                });
            }
            else if (status == ConditionStatus.Error)
            {
                selectList.Add(new SelectModel()
                {
                    Text = $"已失效({count})",
                    Tag = ConditionStatus.Error
                });
            }
            // Only one entry is sent per call; any other status sends an empty list.
            _qscSupportCondiOrder.SetText(selectList);
        }

        private void GroupControl_VarietySelectionChanged(string varietyCode)
        {
            _qryCondOrderControl?.SetVariety(varietyCode);
        }

        private void GroupControl_AccountsGroupChanged(MultiDataGroupType groupType, BrokerAccount account)
        {
            _qryCondOrderControl?.SetGroupType(groupType, account);
        }

        private void AccountControl_SelectorChanged(MultiAccountsControl accountControl)
        {
            // The group control's items are refreshed for the new group before the grid switches
            // account.
            _groupControl.UpdateItems(accountControl.SelectedGroup, null);
            _qryCondOrderControl?.ChangeAccount(accountControl.SelectedGroup, accountControl.SelectedAccount);
        }

        private void OnProductClassChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            UpdateControlProductClass(comboBox);
        }

        /// <summary>
        /// Two steps: the selected display key picks a product class filter from TradeViewContext,
        /// then SelectedValue is parsed back to the enum (for example Futures goes through the
        /// string "Futures"); the class is set on the grid, sent to linked widgets when
        /// IsProductClassLink is true, and passed to the container.
        /// </summary>
        private void UpdateControlProductClass(ComboBox cb)
        {
            //过滤器处理
            object obj = this._productComb?.SelectedItem;
            if (obj is KeyValuePair<string, ProductClass> selectedItem)
            {
                if (TradeViewContext.Current.GetPositionFilter(selectedItem.Key, out var productClassFilter))
                {
                    if (this._qryCondOrderControl != null)
                    {
                        this._qryCondOrderControl.SetCustomProductClassFilter(productClassFilter);
                    }
                }
            }

            if (this._qryCondOrderControl != null && cb.SelectedValue != null)
            {
                // Both steps need the grid; with no grid, nothing is applied, and
                // AddCondOrderQryControl calls this method again once the grid exists.
                if (Enum.TryParse(cb.SelectedValue.ToString(), out ProductClass productClass))
                {
                    this._qryCondOrderControl.UpdateProductClass(productClass);
                    #region 联动业务模块
                    if (this.IsProductClassLink)
                    {
                        this.ProductLinkageParam.ProductClass = productClass;
                        LinkageManager.GetInstance().NotifyProductClassLinkage(ProductLinkageParam);
                    }
                    #endregion
                    SetContainerProductClass(productClass);
                }
            }

        }

        private void AddCondOrderQryControl()
        {
            if (string.IsNullOrEmpty(_widgetConfigKey))
            {
                //没有WidgetConfigKey，一定是新增的diy组件
                _widgetConfigKey = $"diy-{Guid.NewGuid()}";
            }

            // The grid starts with the selections the bar holds now: group, account, group type
            // and the group control itself.
            _qryCondOrderControl = new QryCondOrderControl(_widgetConfigKey, _accountControl.SelectedGroup,
                _accountControl.SelectedAccount, _groupControl.GroupType, _groupControl)
            {
                Margin = new Thickness(0, 25, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch
            };
            _mainGrid.Children.Add(_qryCondOrderControl);
            _qryCondOrderControl.SymbolSelectionChanged += QryCondOrderControl_SymbolSelectionChanged;
            // Must run after the grid exists, because it subscribes to the grid's SetSelectText.
            CreateSupportCondiOrderSelectControl();
            _dockPanel.AddChild(_qscSupportCondiOrder, Dock.Right);
            _qryCondOrderControl.VisibleBtnBar(_visibleBottomBtn);
            // Replays the current product class and security, since changes made while no grid
            // existed never reached it.
            UpdateControlProductClass(_productComb);
            UpdateCurrentCode(security);
        }

        private void QryCondOrderControl_SymbolSelectionChanged(string symbol)
        {
            UpdateParentSecurity(symbol);
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // Base cleanup runs first, then the grid is disposed and the linkage registration
            // removed.
            _qryCondOrderControl?.Dispose();

            LinkageManager.GetInstance().RemoveProductClassLinkWidget(this);
            if (!string.IsNullOrEmpty(_widgetConfigKey))
            {
                // The widget's config node goes only when a key was set.
                QueryConfigsManager.Instance.RemoveWidgetNode(_widgetConfigKey, true);
            }
        }

        public override void RefreshUI(bool traderLogined)
        {
            // A login builds the grid only once; a logout removes the grid and status filter,
            // disposes the grid and clears the field, so the next login rebuilds both with the
            // same _widgetConfigKey.
            if (traderLogined && _qryCondOrderControl == null)
            {
                AddCondOrderQryControl();
            }
            else if (!traderLogined && _qryCondOrderControl != null)
            {
                _mainGrid.Children.Remove(_qryCondOrderControl);
                if (_qscSupportCondiOrder != null)
                {
                    _dockPanel.Children.Remove(_qscSupportCondiOrder);
                }
                _qryCondOrderControl?.Dispose();
                _qryCondOrderControl = null;
            }
        }

        private void InitMenuItems()
        {
            _menuItems.Clear();

            // With no trade callers logged in, the menu stays empty.
            var callers = AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount();
            //未登录账户不能显示菜单项
            if (callers == 0)
            {
                return;
            }
            if (ApiController.Instance.ProductType == API.ProductType.Trade)
            {
                // Condition settings appear only in the Trade product type, bound to the account
                // selected when the menu is built.
                var item = new DiyMenuItem("条件单设置", false, CustomHelper.DoConditionSetting(this._accountControl.SelectedAccount));
                _menuItems.Add(item);
            }
            _menuItems.Add(CustomHelper.CreateMultiAccountMenuItem());
            // The item's checked state mirrors _visibleBottomBtn, and HiddenBottomBtn updates it
            // after each toggle.
            _menuBottomBtn = new DiyMenuItem("底部按钮", _visibleBottomBtn, HiddenBottomBtn);
            _menuItems.Add(_menuBottomBtn);
        }

        private void HiddenBottomBtn()
        {
            this._visibleBottomBtn = !_visibleBottomBtn;
            this._qryCondOrderControl.VisibleBtnBar(_visibleBottomBtn);
            _menuBottomBtn.IsChecked = _visibleBottomBtn;
        }

        /// <summary>
        /// Resolves the security through GetCode and gives its InstrumentId to the grid as the
        /// linked symbol; with no grid yet it does nothing, and AddCondOrderQryControl calls it
        /// again later.
        /// </summary>
        private async Task UpdateCurrentCode(Security security)
        {
            if (this._qryCondOrderControl != null)
            {
                var code = await GetCode(security);
                this._qryCondOrderControl.CurrentLinkSymbol = code.InstrumentId;
            }
        }

        private void QryCondOrderCustom_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once; the null check keeps a second grid from being
            // built.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0 && _qryCondOrderControl == null)
            {
                AddCondOrderQryControl();
            }
        }

        public override string GetOtherConfig()
        {
            // Without a key there is no node to save, so null is returned.
            if (string.IsNullOrEmpty(_widgetConfigKey))
            {
                return null;
            }

            // Column widths are written into the node before its XML is read.
            QueryConfigsManager.Instance.UpdateColumnWidth(_widgetConfigKey);
            string xmlNodeStr = QueryConfigsManager.Instance.GetWidgetNodeXml(_widgetConfigKey);
            if (string.IsNullOrEmpty(xmlNodeStr))
            {
                return null;
            }
            // The format is "key,xml", which SetOtherConfig reads back by splitting at the first comma.
            return _widgetConfigKey + "," + xmlNodeStr;
        }

        public override void SetOtherConfig(string config)
        {
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            string[] configs = config.Split(new[] { ',' }, 2);
            // Split at the first comma only, so commas inside the XML stay part of the second
            // part.
            if (configs.Length == 2)
            {
                //因为旧版本这里没有使用唯一的Key，所以要判断是否diy组件老的保存，如果是则使用唯一的Key
                if (QueryConfigsManager.Instance.DiyWidgtConfigKeys.Contains(configs[0]))
                {
                    _widgetConfigKey = $"diy-{Guid.NewGuid()}";
                }
                else
                {
                    _widgetConfigKey = configs[0];
                }

                _xmlNodeString = configs[1];
                // Registers the node before the grid exists, so the grid built later finds its
                // settings under _widgetConfigKey.
                QueryConfigsManager.Instance.AddWidgetNodeFromXml(_widgetConfigKey, _xmlNodeString);
            }
        }

        public override void SetProductClass(ProductClass productClass)
        {
            // 套利不支持条件单
            if (productClass == ProductClass.Combination)
            {
                // For Combination the cover is shown and base.SetProductClass is not called, so
                // the class is not applied.
                UpdateUnSupportCoverText("套利合约不支持条件单");
                UpdateUnSupportVisibility(Visibility.Visible);
            }
            else
            {
                UpdateUnSupportVisibility(Visibility.Collapsed);
                base.SetProductClass(productClass);
            }
        }
    }
}
