/*
 * Builds a tabbed trading query panel. Its tabs cover positions, exercise, orders, trades,
 * conditional orders, stop orders, funds, profit chart and contracts, and each tab hosts a child
 * widget inside one WidgetContainer. A ComboBox embedded in the positions tab header picks a
 * position dimension; that choice is pushed into the shared TradeViewContext filter and into the
 * position widget. The selected tab decides which selector control sits in the container's
 * right-hand border, and the border's width decides that control's layout. Service and
 * view-context events drive tab visibility and per-account notice dots: main-account changes,
 * product-class changes, order creation, and switches between merged and normal view. Dispose
 * unsubscribes those handlers and restores the global position filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using static Flight.BusinessModule.QueryConfigsManager;

namespace Flight.Product
{
    /// <summary>
    /// Hosts the query tabs and must be disposed so the service and TradeViewContext subscriptions
    /// made in the constructor are released.
    /// </summary>
    public class QueryOperationWidget : Flight.Product.Controls.Widget, IDisposable
    {
        private QryOrderWidget orderWidget;
        private QryPositionWidget positionWidget;
        private QryTradeWidget tradeWidget;
        private QryAssetWidget assetWidget;
        private QryContractWidget contractWidget;
        private QryExecOrderWidget execOrderWidget;
        /// <summary>
        /// Created through ModuleHost by key and typed only as the base widget, so the code casts
        /// it to ITradeAccountInterface whenever the account must be set.
        /// </summary>
        private Privotec.Sdk.ModuleModel.Widget qryProfitWidget;
        private WidgetContainer mainContainer;
        /// <summary>
        /// Positions tab; its header carries _productComb, and it is the first tab added, so it
        /// sits at index 0 of mainContainer.
        /// </summary>
        private TabItemAnimation _tabPostion;
        private TabItemAnimation _tabExecOrder;
        private TabItemAnimation tabAsset;
        private TabItemAnimation tabStopOrder;
        private TabItemAnimation tabCondOrder;
        private TabItemAnimation tabContract;
        private QryStopOrderWidget stopOrderWidget;
        private QryCondOrderWidget condOrderWidget;
        private QuerySelectControl qscPosition;
        private QuerySelectControl qscOrder;
        private QuerySelectControl qscTrade;
        private QuerySelectControl qscSupportCondiOrder;
        private QuerySelectControl qscStopOrder;
        private System.Windows.Controls.Border borderSelect;
        private VarietyFilterControl _varietyFilterControl;
        private StackPanel _positionFilterPanel;
        /// <summary>
        /// Snapshot of the positions the variety list was last built from; starts empty rather than
        /// null and is compared by symbol set to skip redundant rebuilds.
        /// </summary>
        private List<PositionInfo> _lastPositionSource = new List<PositionInfo>();
        /// <summary>
        /// Per-account "new conditional order" dot flags, kept so RefreshRedPoint can restore the
        /// right dot after the main account changes.
        /// </summary>
        private Dictionary<BrokerAccount, bool> _conditionRedPointDic = new Dictionary<BrokerAccount, bool>();
        /// <summary>
        /// Per-account stop-order dot flags, handled the same way as the conditional-order flags.
        /// </summary>
        private Dictionary<BrokerAccount, bool> _stopLossRedPointDic = new Dictionary<BrokerAccount, bool>();
        /// <summary>
        /// Header name of the last tab reported through CbasCenter; only a change of name triggers
        /// another report.
        /// </summary>
        private string selectedTabItem = "";
        /// <summary>
        /// Product class that drives tab visibility; set by Instance_ProductClassChanged and
        /// reloaded from UserManager in SwitchToNormalMode.
        /// </summary>
        private ProductClass _currentProductClass = ProductClass.Spot;
        private ComboBox _productComb;
        /// <summary>
        /// Maps combo display text to ProductClass; rebuilt on every main-account change so the
        /// Combination entry follows the new account's arbitrage support.
        /// </summary>
        private Dictionary<string, ProductClass> _dicPositionClass;
        /// <summary>
        /// Set when a merged-mode click on the combo body forces the first entry; while set,
        /// further clicks open the dropdown normally. Cleared after SwitchToMergedMode and whenever
        /// a tab other than positions is selected.
        /// </summary>
        private bool _isProductCombMergedToggled;
        /// <summary>
        /// True only while SwitchToMergedMode runs, so Current_ActiveProductClassChanged ignores
        /// class changes raised during that switch.
        /// </summary>
        private bool _enteringMergedMode;
        /// <summary>
        /// Cached measured width of the variety filter; 0 means "not measured yet" and forces a
        /// fresh measure on the next layout pass.
        /// </summary>
        private double _varietyFilterControlFixedWidth;

        /// <summary>
        /// 构建当前上下文可用的持仓维度字典
        /// 含：全部持仓、现货持仓、期权持仓、套利持仓（仅支持套利的券商）
        /// </summary>
        private Dictionary<string, ProductClass> BuildPositionClassDict()
        {
            // May be null when no account is active; showArbitrage then stays false.
            var brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();

            // 只有在有券商账户且该券商支持套利时才展示套利持仓
            bool showArbitrage = brokerAccount != null &&
                TradeHelper.SupportArbitrage(new List<CounterType> { brokerAccount.GetCounterType() });

            // Insertion order is the combo order, so the "all positions" entry is always index 0;
            // merged-mode code selects and tests SelectedIndex 0 on that basis.
            var dict = new Dictionary<string, ProductClass>
            {
                { $"全部持仓", ProductClass.All },
                { $"{ProductClass.Spot.GetEnumDescription()}持仓", ProductClass.Spot },
                { $"{ProductClass.Options.GetEnumDescription()}持仓", ProductClass.Options },
            };

            if (showArbitrage)
            {
                // The dictionary therefore holds three entries, or four when the main account's
                // counter supports arbitrage.
                dict.Add($"{ProductClass.Combination.GetEnumDescription()}持仓", ProductClass.Combination);
            }

            return dict;
        }

        /// <summary>
        /// Builds every child widget and tab, then subscribes to events, then applies the account's
        /// default product class, and finally pushes the initial combo selection into
        /// TradeViewContext. Mode-specific layout is deferred to Loaded.
        /// </summary>
        public QueryOperationWidget()
        {
            // Each account-bound query widget receives the main account as it stands at
            // construction time.
            orderWidget = new QryOrderWidget(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            positionWidget = new QryPositionWidget(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            tradeWidget = new QryTradeWidget(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            assetWidget = new QryAssetWidget()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            contractWidget = new QryContractWidget(QueryWidgetName.ContractWidget.ToString())
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            execOrderWidget = new QryExecOrderWidget(QueryWidgetName.ExecOrderWidget.ToString())
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            // The profit chart widget comes from the module host rather than a concrete class,
            // which is why MainContainer_SelectionChanged recognises it only by its base type.
            qryProfitWidget = ModuleHost.CreateWidget(WidgetKeys.PositionProfit);

            mainContainer = new WidgetContainer();

            borderSelect = new System.Windows.Controls.Border();
            // Items are the KeyValuePair entries of _dicPositionClass; "Key" is shown and "Value"
            // is the ProductClass, so assigning SelectedValue a ProductClass selects the matching
            // entry.
            _productComb = new ComboBox
            {
                DisplayMemberPath = "Key",
                SelectedValuePath = "Value",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 80
            };

            // 获取可用的持仓维度列表
            _dicPositionClass = BuildPositionClassDict();
            _productComb.ItemsSource = _dicPositionClass;
            // Set before the SelectionChanged handler is attached, so this first selection runs no
            // handler.
            _productComb.SelectedIndex = 0;
            _productComb.PreviewMouseDown += ProductComb_PreviewMouseDown;
            _productComb.SelectionChanged += ProductComb_SelectionChanged;

            // ===== 去掉 ComboBox 标准外观，融入 Tab header =====
            _productComb.BorderThickness = new System.Windows.Thickness(0);
            // Border and background are removed so the combo blends into the tab header it is
            // placed in.
            _productComb.SetBackgroundKey(BrushKeys.Transparent);

            // This overload places the combo in the tab header next to the "持仓" text, which merged
            // mode later hides with ChangeHeaderTextVisiable.
            _tabPostion = new TabItemAnimation("持仓", _productComb, positionWidget, mainContainer);
            mainContainer.Items.Add(_tabPostion);

            _tabExecOrder = new TabItemAnimation("行权", execOrderWidget, mainContainer);
            mainContainer.Items.Add(_tabExecOrder);
            // Hidden until the product class is Options or the view switches to merged mode.
            _tabExecOrder.Visibility = Visibility.Collapsed;

            var tabOrder = new TabItemAnimation("委托", orderWidget, mainContainer);
            mainContainer.Items.Add(tabOrder);

            var tabTrade = new TabItemAnimation("成交", tradeWidget, mainContainer);
            mainContainer.Items.Add(tabTrade);

            condOrderWidget = new QryCondOrderWidget(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            tabCondOrder = new TabItemAnimation("条件单", condOrderWidget, mainContainer);
            mainContainer.Items.Add(tabCondOrder);
            // Collapsed by default and shown only if the condition service reports
            // conditional-order support for the main account.
            tabCondOrder.Visibility = Visibility.Collapsed;
            if (AppService.GetService<IConditionSwitchService>().SupportCondiOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                tabCondOrder.Visibility = Visibility.Visible;

            }

            stopOrderWidget = new QryStopOrderWidget(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            tabStopOrder = new TabItemAnimation("损盈单", stopOrderWidget, mainContainer);
            mainContainer.Items.Add(tabStopOrder);
            // Same pattern as the conditional tab, but gated by CanUseStopOrder.
            tabStopOrder.Visibility = Visibility.Collapsed;
            if (AppService.GetService<IConditionSwitchService>().CanUseStopOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                tabStopOrder.Visibility = Visibility.Visible;
            }
            tabAsset = new TabItemAnimation("资金", assetWidget, mainContainer);
            mainContainer.Items.Add(tabAsset);

            var tabProfit = new TabItemAnimation("收益图", qryProfitWidget, mainContainer);
            (qryProfitWidget as ITradeAccountInterface).Account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            mainContainer.Items.Add(tabProfit);

            // 合约
            tabContract = new TabItemAnimation("合约", contractWidget, mainContainer);
            mainContainer.Items.Add(tabContract);

            Content = mainContainer;

            // Subscribed only after all tabs are added, so the adds above do not reach the
            // handler.
            mainContainer.SelectionChanged += MainContainer_SelectionChanged;


            AppService.GetService<IConsoleEventService>().OnStopOrderCreated += Instance_OnStopOrderCreated;
            AppService.GetService<IConsoleEventService>().OnCondiOrderCreated += Instance_OnCondiOrderCreated;
            AppService.GetService<IConsoleEventService>().ProductClassChanged += Instance_ProductClassChanged;

            //默认如果当前券商账户的默认主体不是现货，直接切换到对应主体
            BrokerAccount brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            // Spot is already the field default, so only a different default class needs
            // Instance_ProductClassChanged to adjust the tab visibility now.
            if (brokerAccount != null)
            {
                ProductClass productClass = TradeHelper.GetDefaultProductClass(brokerAccount.GetCounterType());
                if (productClass != ProductClass.Spot)
                {
                    Instance_ProductClassChanged(productClass);
                }
            }

            // borderSelect is the right-side header slot whose Child is swapped by the
            // Create*SelectControl methods as tabs change.
            mainContainer.RightSettingContent = borderSelect;
            mainContainer.RightHeaderWidthChanged += MainContainer_RightHeaderWidthChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;

            // ====== 订阅持仓数据源变更，动态生成品种列表 ======
            positionWidget.VarietySourceChanged += PositionWidget_VarietySourceChanged;

            // TradeViewContext.Current is shared state; Dispose unsubscribes from the same
            // instance.
            var viewContext = TradeViewContext.Current;
            viewContext.ViewModeChanged += OnViewModeChanged;
            viewContext.ActiveProductClassChanged += Current_ActiveProductClassChanged;

            // Loaded applies merged or normal layout once the visual tree exists, since both
            // switches measure and resize header parts.
            Loaded += QueryOperationWidget_Loaded;

            //设置默认主体类型
            SetProductType();
            // Called with null arguments because the handler reads only _productComb; this pushes
            // the initial combo entry into the global filter when it differs from the current one.
            ProductComb_SelectionChanged(null, null);
        }

        /// <summary>
        /// Mirrors an externally raised active product class into the combo. It returns early while
        /// the combo is missing, while merged mode is being entered, or when merged mode shows the
        /// "all" entry.
        /// </summary>
        private void Current_ActiveProductClassChanged(ActiveProductClassChangedEventArgs args)
        {
            if (_productComb == null)
            {
                return;
            }
            if (_enteringMergedMode)
            {
                return;
            }
            // 合并模式下选中"全部持仓"时，不应被非用户来源的切换覆盖
            if (_productComb?.SelectedIndex == 0 && TradeViewContext.Current.IsMergedMode)
            {
                return;
            }
            // FirstOrDefault on a dictionary yields a default KeyValuePair with a null Key when
            // nothing matches, e.g. Futures, which is never added to _dicPositionClass; that class
            // is then ignored.
            var item = _dicPositionClass.FirstOrDefault(kvp => kvp.Value == args.ProductClass);
            if (item.Key != null)
            {
                TradeViewContext.Current.UpdateSelectedPositionClass(item.Value);
                // Assigning SelectedItem raises SelectionChanged when the item differs, so the
                // filter update runs through ProductComb_SelectionChanged.
                _productComb.SelectedItem = item;
                // ProductComb_SelectionChanged 会通过 SelectionChanged 事件自动触发
            }
        }

        /// <summary>
        /// Turns the combo entry into a position filter. The "持仓" suffix is stripped from the key
        /// to form the lookup name, so "全部持仓" looks up "全部". All work is skipped unless a filter is
        /// found and it differs from the current one, which makes repeated calls for the same entry
        /// no-ops.
        /// </summary>
        private void ProductComb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _ = _productComb?.SelectedItem;
            if (_productComb?.SelectedItem is KeyValuePair<string, ProductClass> kvp)
            {
                if (TradeViewContext.Current.GetPositionFilter(kvp.Key.Replace("持仓", ""), out var filter) && filter != TradeViewContext.Current.ProductClassFilter)
                {
                    // Order matters: the global filter is set first, then the position widget is
                    // refiltered, then the variety choice is reset so it matches the newly
                    // filtered positions.
                    TradeViewContext.Current.SetProductClassFilter(filter);
                    positionWidget.SetPositionFilter(filter);
                    ResetVarietySelection();    // 统一重置品种选择

                    TradeViewContext.Current.UpdateSelectedPositionClass(kvp.Value);
                    // Reported with source User, unlike changes that arrive through
                    // Current_ActiveProductClassChanged.
                    TradeViewContext.Current.UpdateActiveProductClass(kvp.Value, ProductClassChangeSource.User);

                    if (qscPosition != null)
                    {
                        // Combination hides the summary/detail selector; Hidden rather than
                        // Collapsed keeps its space in the header.
                        qscPosition.Visibility = (kvp.Value == ProductClass.Combination) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
                    }

                    if (_varietyFilterControl != null)
                    {
                        _varietyFilterControl.IsEnabled = kvp.Value != ProductClass.Combination;
                    }

                    // The selected entry's text width changes the header, so the tab panel is
                    // remeasured against its remaining width and current height.
                    _tabPostion?.TabPanel?.ForceMeasure(new Size(_tabPostion.TabPanel.ActualRemainForLayout, _tabPostion.TabPanel.ActualHeight));

                    CbasCenter.SendCbas(24, FKeyInput.MenuMouse, FMouseInput.LeftClick, "持仓合并显示", kvp.Key.Replace("持仓", ""));
                }
            }
        }

        /// <summary>
        /// Any click on the combo first switches to the positions tab. In merged mode, the first
        /// click that lands outside the rightmost 18 pixels selects the "all" entry and marks the
        /// event handled so the combo does not process it. Example: with ActualWidth 80, a click at
        /// X=30 is caught, while a click at X=70 is not (70 is not below 62).
        /// </summary>
        private void ProductComb_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (mainContainer.SelectedItem != _tabPostion)
                mainContainer.SelectedIndex = mainContainer.Items.IndexOf(_tabPostion);
            if (TradeViewContext.Current.IsMergedMode)
            {
                var pos = e.GetPosition(_productComb);
                if (!_isProductCombMergedToggled && pos.X < _productComb.ActualWidth - 18 && pos.Y <= _productComb.ActualHeight)
                {
                    _isProductCombMergedToggled = true;
                    _productComb.SelectedIndex = 0;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Loaded can fire again when the widget is re-added to a visual tree, and each time the
        /// layout for the current view mode is reapplied.
        /// </summary>
        private void QueryOperationWidget_Loaded(object sender, RoutedEventArgs e)
        {
            if (TradeViewContext.Current.IsMergedMode)
            {
                SwitchToMergedMode();
                return;
            }
            else
            {
                SwitchToNormalMode();
                return;
            }
        }

        /// <summary>
        /// Queues the switch on this widget's Dispatcher, so it runs on the UI thread after the
        /// event call returns.
        /// </summary>
        private void OnViewModeChanged(TradeViewMode mode)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (mode == TradeViewMode.Merged)
                {
                    SwitchToMergedMode();
                    return;
                }
                else
                {
                    SwitchToNormalMode();
                    return;
                }
            });
        }

        /// <summary>
        /// Merged view shows every tab regardless of product class and resets the combo to "all".
        /// The stop and conditional tabs are shown if the account supports either conditional
        /// orders or options. The guard flag is cleared in finally, so an exception cannot leave
        /// Current_ActiveProductClassChanged permanently muted.
        /// </summary>
        private void SwitchToMergedMode()
        {
            _enteringMergedMode = true;
            try
            {
                _tabExecOrder.Visibility = Visibility.Visible;
                var visibility = AppService.GetService<IConditionSwitchService>().SupportCondiOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                    || AppService.GetService<IConditionSwitchService>().SupportOption(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                    ? Visibility.Visible : Visibility.Collapsed;
                if (tabStopOrder != null)
                {
                    tabStopOrder.Visibility = visibility;
                }
                if (tabCondOrder != null)
                {
                    tabCondOrder.Visibility = visibility;
                }
                if (tabContract != null)
                {
                    tabContract.Visibility = Visibility.Visible;
                }
                if (tabAsset != null)
                {
                    tabAsset.Visibility = Visibility.Visible;
                }
                _tabPostion.ChangeHeaderTextVisiable(false);
                // Remeasures with the current size, because hiding the header text and changing
                // tab visibility alter the header width.
                mainContainer.Measure(new Size(mainContainer.ActualWidth, mainContainer.ActualHeight));
                _tabExecOrder.Visibility = Visibility.Visible;
                if (qscPosition != null)
                {
                    qscPosition.Visibility = Visibility.Visible;
                }
                if (_varietyFilterControl != null)
                {
                    _varietyFilterControl.IsEnabled = true;
                }
                // Selecting index 0 raises SelectionChanged and can update the active class; any
                // ActiveProductClassChanged raised while this runs is ignored by the guard.
                _productComb.SelectedIndex = 0;
            }
            finally
            {
                _enteringMergedMode = false;
            }
            _isProductCombMergedToggled = false;
        }

        /// <summary>
        /// Restores the header text, reloads the product class from UserManager, and reapplies tab
        /// visibility for it.
        /// </summary>
        private void SwitchToNormalMode()
        {
            _tabPostion.ChangeHeaderTextVisiable(true);
            _currentProductClass = UserManager.Current.ProductClass;
            RefreshUI();
        }

        /// <summary>
        /// Apply variety filter to positions.
        /// </summary>
        public void UpdateVarietySelection(HashSet<string> varieties, bool selectAll)
        {
            positionWidget.ApplyVarietyFilter(varieties, selectAll);
        }

        /// <summary>
        /// Does nothing until the variety control exists, which happens the first time the
        /// positions tab is selected; afterwards it resets the control and applies its selection
        /// with selectAll true.
        /// </summary>
        private void ResetVarietySelection()
        {
            if (_varietyFilterControl == null)
                return;

            _varietyFilterControl.Reset();
            UpdateVarietySelection(_varietyFilterControl.GetSelectedVarieties(), true);
        }

        /// <summary>
        /// A null list is treated as empty. Only the set of distinct symbols is compared, so
        /// position or quantity changes alone keep the current list. Example: old {A, B} and new
        /// {B, A, A} give equal sets and the method returns.
        /// </summary>
        private void PositionWidget_VarietySourceChanged(List<PositionInfo> positions)
        {
            var newSource = positions ?? new List<PositionInfo>();

            // 持仓数量和品种相同不需要更新品种列表
            if (_lastPositionSource != null)
            {
                var oldSymbols = new HashSet<string>(_lastPositionSource.Select(p => p.Symbol));
                var newSymbols = new HashSet<string>(newSource.Select(p => p.Symbol));
                if (oldSymbols.Count == newSymbols.Count && oldSymbols.SetEquals(newSymbols))
                    return;
            }

            // Copies the list, so later changes to the caller's list do not alter the snapshot
            // used for the next comparison.
            _lastPositionSource = new List<PositionInfo>(newSource);
            UpdateVarietyFilterOptions();
        }

        /// <summary>
        /// Rebuilds the variety options from the snapshot and clears the cached width so
        /// UpdatePositionHeaderLayout measures the new content; before the control exists only the
        /// snapshot is kept.
        /// </summary>
        private void UpdateVarietyFilterOptions()
        {
            if (_varietyFilterControl != null)
            {
                _varietyFilterControl.UpdateVarieties(_lastPositionSource);
                _varietyFilterControlFixedWidth = 0;
            }
        }

        /// <summary>
        /// On an account switch this restores that account's notice dots, reapplies tab visibility
        /// for the current class, and lets merged mode override that visibility. It then rebinds
        /// the profit widget and updates arbitrage support on the variety filter. Finally it clears
        /// old varieties, rebuilds the combo entries and selects the new account's default class.
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            RefreshRedPoint(brokerAccount);
            RefreshUI();

            if (TradeViewContext.Current.IsMergedMode)
            {
                SwitchToMergedMode();
            }

           (qryProfitWidget as ITradeAccountInterface).Account = brokerAccount;
            if (_varietyFilterControl != null)
            {
                var mainAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                if (mainAccount != null)
                {
                    _varietyFilterControl.SupportArbitrage = TradeHelper.SupportArbitrage(new List<CounterType> { mainAccount.GetCounterType() });
                }
            }

            // 重置品种选择，避免老账户持仓残留
            ResetVarietySelection();

            // 切换账户后刷新持仓维度下拉列表
            _dicPositionClass = BuildPositionClassDict();
            // A new dictionary lets the Combination entry appear or disappear according to the new
            // account.
            _productComb.ItemsSource = _dicPositionClass;

            SetProductType();
        }

        /// <summary>
        /// 根据券商账户默认设置持仓品种（通过下拉框触发 SelectionChanged 链路）
        /// </summary>
        private void SetProductType()
        {
            if (!TradeViewContext.Current.IsMergedMode)
            {
                BrokerAccount brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                if (brokerAccount != null)
                {
                    ProductClass productClass = TradeHelper.GetDefaultProductClass(brokerAccount.GetCounterType());
                    _productComb.SelectedValue = productClass;
                }
            }
        }

        /// <summary>
        /// Reapplies the tab visibility rules for the stored product class.
        /// </summary>
        private void RefreshUI()
        {
            Instance_ProductClassChanged(_currentProductClass);
        }

        /// <summary>
        /// Shows each tab's stored dot for the account; an account with no stored entry shows no
        /// dot.
        /// </summary>
        private void RefreshRedPoint(BrokerAccount brokerAccount)
        {
            if (_conditionRedPointDic.ContainsKey(brokerAccount))
            {
                tabCondOrder.ShowNoticePoint(_conditionRedPointDic[brokerAccount]);
            }
            else
            {
                tabCondOrder.ShowNoticePoint(false);
            }
            if (_stopLossRedPointDic.ContainsKey(brokerAccount))
            {
                tabStopOrder.ShowNoticePoint(_stopLossRedPointDic[brokerAccount]);
            }
            else
            {
                tabStopOrder.ShowNoticePoint(false);
            }
        }

        private void MainContainer_RightHeaderWidthChanged(double oriWidth, double newWidth)
        {
            SetControlType(newWidth);
        }

        /// <summary>
        /// Chooses the layout target from whatever control currently sits in borderSelect.
        /// Positions are recognised either directly or inside the filter panel. The other selectors
        /// switch to LeftRight when the width exceeds their RadioDockPanelWidth and to TopDown
        /// otherwise; with RadioDockPanelWidth 200, a width of 250 gives LeftRight and 150 gives
        /// TopDown.
        /// </summary>
        private void SetControlType(double rightWidth)
        {
            if (borderSelect.Child == qscPosition || (_positionFilterPanel != null && borderSelect.Child == _positionFilterPanel && _positionFilterPanel.Children.Contains(qscPosition)))
            {
                UpdatePositionHeaderLayout(rightWidth);
            }
            else if (borderSelect.Child == qscOrder)
            {
                qscOrder?.SetShowType(rightWidth > qscOrder.RadioDockPanelWidth ? SelectType.LeftRight : SelectType.TopDown);
            }
            else if (borderSelect.Child == qscTrade)
            {
                qscTrade?.SetShowType(rightWidth > qscTrade.RadioDockPanelWidth ? SelectType.LeftRight : SelectType.TopDown);
            }
            else if (borderSelect.Child == qscSupportCondiOrder)
            {
                qscSupportCondiOrder?.SetShowType(rightWidth > qscSupportCondiOrder.RadioDockPanelWidth ? SelectType.LeftRight : SelectType.TopDown);
            }
            else if (borderSelect.Child == qscStopOrder)
            {
                qscStopOrder?.SetShowType(rightWidth > qscStopOrder.RadioDockPanelWidth ? SelectType.LeftRight : SelectType.TopDown);
            }
        }

        /// <summary>
        /// Shows the variety filter only when the right width exceeds the selector's ComboBoxWidth
        /// plus the filter's width. Example: ComboBoxWidth 120, filter 90 and rightWidth 200 give
        /// 200 &gt; 210 false, so the filter collapses.
        /// </summary>
        private void UpdatePositionHeaderLayout(double rightWidth)
        {
            if (qscPosition == null)
                return;

            // The cached width is preferred because in WPF a collapsed element measures to zero
            // width, which would distort the comparison once the filter has been hidden.
            var varietyFilterWidth = _varietyFilterControlFixedWidth > 0 ? _varietyFilterControlFixedWidth : GetDesiredWidth(_varietyFilterControl);

            bool showVarietyFilter = _varietyFilterControl != null && rightWidth > qscPosition.ComboBoxWidth + varietyFilterWidth;
            if (_varietyFilterControl != null)
            {
                _varietyFilterControl.Visibility = showVarietyFilter ? Visibility.Visible : Visibility.Collapsed;
                if (showVarietyFilter && _varietyFilterControlFixedWidth <= 0)
                {
                    // Cached only while the filter is visible, so the value reflects its real
                    // content width.
                    _varietyFilterControlFixedWidth = GetDesiredWidth(_varietyFilterControl);
                }
            }

            qscPosition.SetShowType(rightWidth > qscPosition.RadioDockPanelWidth ? SelectType.LeftRight : SelectType.TopDown);
        }

        /// <summary>
        /// Measuring with infinite space yields the element's natural unconstrained width; a null
        /// element counts as 0.
        /// </summary>
        private double GetDesiredWidth(FrameworkElement element)
        {
            if (element == null)
                return 0;
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return element.DesiredSize.Width;
        }

        /// <summary>
        /// Lazily builds the position selector, the variety filter and the panel holding both; each
        /// is created at most once, so repeated tab selections reuse them. The variety filter is
        /// added first and therefore sits left of the summary/detail selector.
        /// </summary>
        private void CreatePositionSelectControl()
        {
            if (qscPosition == null)
            {
                // "Summary" is checked by default for positions.
                qscPosition = new QuerySelectControl(new List<SelectModel>()
                {
                    new SelectModel(){ Text = "汇总", Tag = ShowType.Sumary, IsCheck = true },
                    new SelectModel(){ Text = "明细", Tag = ShowType.Detail },
                });
                qscPosition.IsAutoSize = false;
                qscPosition.SelectChanged += QscPosition_SelectChanged;
                // Matches the Combination rule applied elsewhere: hidden but still taking space.
                if (_currentProductClass == ProductClass.Combination)
                {
                    qscPosition.Visibility = Visibility.Hidden;
                }
                else
                {
                    qscPosition.Visibility = Visibility.Visible;
                }
            }

            if (_varietyFilterControl == null)
            {
                _varietyFilterControl = new VarietyFilterControl();
                _varietyFilterControl.VarietySelectionChanged += VarietyFilterContral_VarietySelectionChanged;
                var mainAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                if (mainAccount != null)
                {
                    bool supportArbitrage = TradeHelper.SupportArbitrage(new List<CounterType> { mainAccount.GetCounterType() });
                    _varietyFilterControl.SupportArbitrage = supportArbitrage;
                }
            }

            if (_positionFilterPanel == null)
            {
                _positionFilterPanel = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }

            if (!_positionFilterPanel.Children.Contains(_varietyFilterControl))
            {
                _positionFilterPanel.Children.Add(_varietyFilterControl);
            }
            if (!_positionFilterPanel.Children.Contains(qscPosition))
            {
                // Margin is cleared because the panel, not the selector, now positions it.
                qscPosition.Margin = new System.Windows.Thickness(0);
                _positionFilterPanel.Children.Add(qscPosition);
            }

            borderSelect.Child = _positionFilterPanel;
        }

        private void QscPosition_SelectChanged(object obj)
        {
            // obj is the Tag of the chosen SelectModel, a ShowType here.
            positionWidget.SetShowType((ShowType)obj);
        }

        private void VarietyFilterContral_VarietySelectionChanged(HashSet<string> selectedVarieties, bool selectAll)
        {
            // A null selection becomes an empty set before it is forwarded.
            UpdateVarietySelection(selectedVarieties ?? new HashSet<string>(), selectAll);
        }

        /// <summary>
        /// Created once with "可撤" (FilterType.IsOpen) checked; the count-text subscription sits
        /// inside the null check, so it is attached only once.
        /// </summary>
        private void CreateOrderSelectControl()
        {
            if (qscOrder == null)
            {
                qscOrder = new QuerySelectControl(new List<SelectModel>()
                {
                    new SelectModel(){ Text = "全部", Tag = FilterType.All },
                    new SelectModel(){ Text = "可撤", Tag = FilterType.IsOpen, IsCheck =true },
                    new SelectModel(){ Text = "已撤", Tag = FilterType.Canceled },
                    new SelectModel(){ Text = "成交", Tag = FilterType.Filled }
                });
                qscOrder.IsAutoSize = false;
                qscOrder.SelectChanged += QscOrder_SelectChanged;
                orderWidget.SetSelectText += OrderWidget_SetSelectText;
            }

            borderSelect.Child = qscOrder;
        }

        /// <summary>
        /// Rebuilds a single entry's text with its count, e.g. IsOpen with count 3 gives "可撤(3)";
        /// any other status passes an empty list. The handler is attached only after qscOrder
        /// exists.
        /// </summary>
        private void OrderWidget_SetSelectText(FilterType status, int count)
        {
            List<SelectModel> listModel = new List<SelectModel>();
            if (status == FilterType.All)
            {
                listModel.Add(new SelectModel() { Text = $"全部({count})", Tag = FilterType.All });
            }
            else if (status == FilterType.IsOpen)
            {
                listModel.Add(new SelectModel() { Text = $"可撤({count})", Tag = FilterType.IsOpen });
            }
            else if (status == FilterType.Canceled)
            {
                listModel.Add(new SelectModel() { Text = $"已撤({count})", Tag = FilterType.Canceled });
            }
            else if (status == FilterType.Filled)
            {
                listModel.Add(new SelectModel() { Text = $"成交({count})", Tag = FilterType.Filled });
            }
            qscOrder.SetText(listModel);
        }

        private void QscOrder_SelectChanged(object obj)
        {
            // obj is the selected entry's FilterType tag.
            orderWidget.SetFilter((FilterType)obj);
        }

        /// <summary>
        /// Trades default to the "detail" view, unlike positions, which default to "summary".
        /// </summary>
        private void CreateTradeSelectControl()
        {
            if (qscTrade == null)
            {
                qscTrade = new QuerySelectControl(new List<SelectModel>()
                {
                    new SelectModel(){ Text = "汇总", Tag = ShowType.Sumary },
                    new SelectModel(){ Text = "明细", Tag = ShowType.Detail, IsCheck =true },
                });
                qscTrade.IsAutoSize = false;
                qscTrade.SelectChanged += QscTrade_SelectChanged;
            }

            borderSelect.Child = qscTrade;
        }

        private void QscTrade_SelectChanged(object obj)
        {
            tradeWidget.SetShowType((ShowType)obj);
        }

        /// <summary>
        /// Conditional orders default to the Running (not yet triggered) filter.
        /// </summary>
        private void CreateSupportCondiOrderSelectControl()
        {
            if (qscSupportCondiOrder == null)
            {
                qscSupportCondiOrder = new QuerySelectControl(new List<SelectModel>()
                {
                    new SelectModel(){ Text = "未触发", Tag = ConditionStatus.Running, IsCheck = true },
                    new SelectModel(){ Text = "已触发", Tag = ConditionStatus.Triggered },
                    new SelectModel(){ Text = "已失效", Tag = ConditionStatus.Expired},
                });
                qscSupportCondiOrder.IsAutoSize = false;
                condOrderWidget.SetSelectText += CondOrderWidget_SetSelectText;
                qscSupportCondiOrder.SelectChanged += QscSupportCondiOrder_SelectChanged;
            }

            borderSelect.Child = qscSupportCondiOrder;
        }

        private void QscSupportCondiOrder_SelectChanged(object obj)
        {
            condOrderWidget.SetFilter((ConditionStatus)obj);
        }

        /// <summary>
        /// Same count-label scheme as the order selector, applied to the three ConditionStatus
        /// values.
        /// </summary>
        private void CondOrderWidget_SetSelectText(ConditionStatus status, int count)
        {
            List<SelectModel> listModel = new List<SelectModel>();
            if (status == ConditionStatus.Running)
            {
                listModel.Add(new SelectModel() { Text = $"未触发({count})", Tag = ConditionStatus.Running });
            }
            else if (status == ConditionStatus.Triggered)
            {
                listModel.Add(new SelectModel() { Text = $"已触发({count})", Tag = ConditionStatus.Triggered });
            }
            else if (status == ConditionStatus.Expired)
            {
                listModel.Add(new SelectModel() { Text = $"已失效({count})", Tag = ConditionStatus.Expired });
            }
            qscSupportCondiOrder.SetText(listModel);
        }

        /// <summary>
        /// Stop orders use the same three ConditionStatus filters, with Running checked by default.
        /// </summary>
        private void CreateStopOrderSelectControl()
        {
            if (qscStopOrder == null)
            {
                qscStopOrder = new QuerySelectControl(new List<SelectModel>()
                {
                    new SelectModel(){ Text = "未触发", Tag = ConditionStatus.Running, IsCheck = true },
                    new SelectModel(){ Text = "已触发", Tag = ConditionStatus.Triggered  },
                    new SelectModel(){ Text = "已失效", Tag = ConditionStatus.Expired },

                });
                qscStopOrder.IsAutoSize = false;
                stopOrderWidget.SetSelectText += StopOrderWidget_SetSelectText;
                qscStopOrder.SelectChanged += QscStopOrder_SelectChanged;
            }

            borderSelect.Child = qscStopOrder;
        }

        private void QscStopOrder_SelectChanged(object obj)
        {
            stopOrderWidget.SetFilter((ConditionStatus)obj);
        }

        /// <summary>
        /// Same count-label scheme for stop orders; unlisted statuses produce an empty list.
        /// </summary>
        private void StopOrderWidget_SetSelectText(ConditionStatus status, int count)
        {
            List<SelectModel> listModel = new List<SelectModel>();
            if (status == ConditionStatus.Running)
            {
                listModel.Add(new SelectModel() { Text = $"未触发({count})", Tag = ConditionStatus.Running });
            }
            else if (status == ConditionStatus.Triggered)
            {
                listModel.Add(new SelectModel() { Text = $"已触发({count})", Tag = ConditionStatus.Triggered });
            }
            else if (status == ConditionStatus.Expired)
            {
                listModel.Add(new SelectModel() { Text = $"已失效({count})", Tag = ConditionStatus.Expired });
            }
            qscStopOrder.SetText(listModel);
        }

        /// <summary>
        /// Applies per-class tab visibility in normal view. The class is stored before the
        /// merged-mode return, so a later RefreshUI uses it. At the end the positions tab is
        /// reselected.
        /// </summary>
        private void Instance_ProductClassChanged(ProductClass productClass)
        {
            _currentProductClass = productClass;
            // 合并视图下产品类型切换不影响标签栏
            if (TradeViewContext.Current.IsMergedMode)
            {
                return;
            }
            // The exercise tab is shown only for Options.
            var visibility = productClass == ProductClass.Options
                ? Visibility.Visible
                : Visibility.Collapsed;
            _tabExecOrder.Visibility = visibility;

            // Stop and conditional tabs show for Spot with conditional-order support or for
            // Options with option support; Futures and Combination always collapse them.
            var visibilityProductClass = productClass == ProductClass.Spot && AppService.GetService<IConditionSwitchService>().SupportCondiOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                                    || (productClass == ProductClass.Options && AppService.GetService<IConditionSwitchService>().SupportOption(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
                ? Visibility.Visible : Visibility.Collapsed;
            if (tabStopOrder != null)
            {
                tabStopOrder.Visibility = visibilityProductClass;
            }
            if (tabCondOrder != null)
            {
                tabCondOrder.Visibility = visibilityProductClass;
            }
            if (qscPosition != null)
            {
                if (_currentProductClass == ProductClass.Combination)
                {
                    qscPosition.Visibility = Visibility.Hidden;
                }
                else
                {
                    qscPosition.Visibility = Visibility.Visible;
                }
            }
            // Combination and Futures disable the variety filter.
            if (_currentProductClass == ProductClass.Combination || _currentProductClass == ProductClass.Futures)
            {
                tabContract.Visibility = Visibility.Collapsed;
                if (_varietyFilterControl != null)
                {
                    _varietyFilterControl.IsEnabled = false;
                }
            }
            else
            {
                tabContract.Visibility = Visibility.Visible;
                if (_varietyFilterControl != null)
                {
                    _varietyFilterControl.IsEnabled = true;
                }
            }
            if (_currentProductClass == ProductClass.Futures)
            {
                // Futures hides the funds tab; Hidden keeps its slot in the header.
                tabAsset.Visibility = Visibility.Hidden;
            }
            else
            {
                tabAsset.Visibility = Visibility.Visible;
            }
            // Final contract-tab visibility is set here: collapsed only for Combination and
            // visible for every other class, including Futures.
            var contractVisibility = productClass == ProductClass.Combination ? Visibility.Collapsed : Visibility.Visible;
            tabContract.Visibility = contractVisibility;

            // 改变tab选择
            if (mainContainer.SelectedIndex != 0)
                mainContainer.SelectedIndex = 0;
        }

        /// <summary>
        /// Puts the matching selector into the right-hand slot for the selected tab. Opening the
        /// stop or conditional tab clears that tab's dot for the current account, both in the
        /// stored flags and on screen.
        /// </summary>
        private void MainContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mainContainer.SelectedItem == null) return;
            TabItemAnimation tabItemAnimation = mainContainer.SelectedItem as TabItemAnimation;
            // The merged-mode click flag survives only while the positions tab stays selected.
            _isProductCombMergedToggled = tabItemAnimation.Content is QryPositionWidget && _isProductCombMergedToggled;
            if (tabItemAnimation.Content is QryStopOrderWidget)
            {
                CreateStopOrderSelectControl();
                //清除损盈单红点
                AddOrUpdateStopLossRedPointStatus(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), false);
                tabStopOrder?.ShowNoticePoint(false);
            }
            else if (tabItemAnimation.Content is QryCondOrderWidget)
            {
                CreateSupportCondiOrderSelectControl();
                //清除条件单红点
                AddOrUpdateConditionRedPointStatus(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), false);
                tabCondOrder?.ShowNoticePoint(false);
            }
            else if (tabItemAnimation.Content is QryPositionWidget)
            {
                CreatePositionSelectControl();
            }
            else if (tabItemAnimation.Content is QryOrderWidget)
            {
                CreateOrderSelectControl();
            }
            else if (tabItemAnimation.Content is QryTradeWidget)
            {
                CreateTradeSelectControl();
            }
            else if (tabItemAnimation.Content is Privotec.Sdk.ModuleModel.Widget)
            {
                (qryProfitWidget as ITradeAccountInterface).Account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                borderSelect.Child = null;
            }
            else
            {
                borderSelect.Child = null;
            }
            // Waits one second on the UI dispatcher, then applies the width-based layout to the
            // newly placed control using the container's RightLeftSize.
            Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                await Task.Delay(1000);
                SetControlType(mainContainer.RightLeftSize);
            });

            // Only a change of tab header is reported; reselecting the same tab sends nothing.
            if (selectedTabItem != tabItemAnimation.GetHeaderName())
            {
                selectedTabItem = tabItemAnimation.GetHeaderName();
                CbasCenter.SendCbas(18, FKeyInput.MenuMouse, FMouseInput.LeftClick, _currentProductClass.GetEnumDescription(), (mainContainer.SelectedItem as TabItemAnimation).GetHeaderName(), "列表");
            }
        }

        /// <summary>
        /// Insert-or-overwrite of the account's conditional-order dot flag.
        /// </summary>
        private void AddOrUpdateConditionRedPointStatus(BrokerAccount brokerAccount, bool isShow)
        {
            if (_conditionRedPointDic.ContainsKey(brokerAccount))
            {
                _conditionRedPointDic[brokerAccount] = isShow;
            }
            else
            {
                _conditionRedPointDic.Add(brokerAccount, isShow);
            }
        }

        /// <summary>
        /// Insert-or-overwrite of the account's stop-order dot flag.
        /// </summary>
        private void AddOrUpdateStopLossRedPointStatus(BrokerAccount brokerAccount, bool isShow)
        {
            if (_stopLossRedPointDic.ContainsKey(brokerAccount))
            {
                _stopLossRedPointDic[brokerAccount] = isShow;
            }
            else
            {
                _stopLossRedPointDic.Add(brokerAccount, isShow);
            }
        }

        /// <summary>
        /// Marks the stop-order dot for the current account only while the positions tab is
        /// selected; on any other tab the stored flag stays as it was.
        /// </summary>
        private void Instance_OnStopOrderCreated()
        {
            if (mainContainer.SelectedItem == null)
            {
                return;
            }
            TabItemAnimation tabItemAnimation = mainContainer.SelectedItem as TabItemAnimation;
            if (tabItemAnimation.Content is QryPositionWidget)
            {
                AddOrUpdateStopLossRedPointStatus(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), true);
                tabStopOrder?.ShowNoticePoint(true);
            }
        }

        /// <summary>
        /// Returns when the conditional-order tab is already selected; on any other tab the
        /// following block runs and marks that tab's dot for the current account.
        /// </summary>
        private void Instance_OnCondiOrderCreated()
        {
            if (mainContainer.SelectedItem == null)
            {
                return;
            }
            TabItemAnimation tabItemAnimation = mainContainer.SelectedItem as TabItemAnimation;
            if (tabItemAnimation.Content is QryCondOrderWidget) return;
            {
                AddOrUpdateConditionRedPointStatus(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), true);
                tabCondOrder?.ShowNoticePoint(true);
            }
        }

        /// <summary>
        /// In merged mode, resets the shared position filter to the "All" filter when it differs,
        /// since TradeViewContext outlives this widget. It then removes every handler attached in
        /// the constructor and in CreatePositionSelectControl.
        /// </summary>
        public void Dispose()
        {
            var viewContext = TradeViewContext.Current;
            // 关闭时恢复全局默认值，避免泄漏到其他地方
            if (viewContext.IsMergedMode &&
                viewContext.GetPositionFilter(ProductClass.All.GetEnumDescription(), out var defaultFilter) &&
                defaultFilter != viewContext.ProductClassFilter)
            {
                viewContext.SetProductClassFilter(defaultFilter);
            }
            AppService.GetService<IConsoleEventService>().OnStopOrderCreated -= Instance_OnStopOrderCreated;
            AppService.GetService<IConsoleEventService>().OnCondiOrderCreated -= Instance_OnCondiOrderCreated;
            AppService.GetService<IConsoleEventService>().ProductClassChanged -= Instance_ProductClassChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            positionWidget.VarietySourceChanged -= PositionWidget_VarietySourceChanged;
            // The variety control exists only if the positions tab was ever selected.
            if (_varietyFilterControl != null)
            {
                _varietyFilterControl.VarietySelectionChanged -= VarietyFilterContral_VarietySelectionChanged;
            }
            viewContext.ViewModeChanged -= OnViewModeChanged;
            viewContext.ActiveProductClassChanged -= Current_ActiveProductClassChanged;
        }
    }
}
