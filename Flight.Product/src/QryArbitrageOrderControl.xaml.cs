/*
 * Shows the arbitrage strategy orders of one broker account as a two-level grid, where each
 * strategy row is followed by its leg orders and rows can be expanded, searched and filtered by
 * order state. Data comes from order and strategy manager events. It is moved onto the UI thread
 * and merged into a flat master list guarded by a lock. Each change recomputes row visibility and
 * schedules DoFilter, which copies the visible rows into the collection bound to the grid.
 * ChangeAccount chooses the account, and Dispose must be called to detach from the singleton
 * managers.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.BusinessModule.DiyArbitrageTrade;
using Flight.Quote;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.UI;
using Privotec.UI.StandardWindows;
using StandardWindows = Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using static Jalsavan.Sdk.AppService;

namespace Flight.Product
{
    /// <summary>
    /// QryArbitrageOrderControl.xaml 的交互逻辑
    /// </summary>
    public partial class QryArbitrageOrderControl : UserControl, IDisposable, IExecuteOprate, IArrowOperate, IQuerySearch, IQueryOrderMatch
    {
        /// <summary>
        /// Current state filter applied by GetChildVisibility; it is set by Match.
        /// </summary>
        private FilterType _filterType;
        /// <summary>
        /// Pending background rebuild of the shown rows, kept so a newer DoFilter call can abort it
        /// before it runs.
        /// </summary>
        private DispatcherOperation _filterOperation;
        /// <summary>
        /// Guards the master list and each strategy row's Children; Monitor locks are reentrant, so
        /// AddOrUpdateChild can lock again inside AddOrUpdateOrderVM without blocking.
        /// </summary>
        private object _itemsUpdatedLock = new object();

        /// <summary>
        /// Master list in display order: every strategy row is immediately followed by its leg
        /// rows, and hidden rows stay in it.
        /// </summary>
        private List<DiyArbitrageOrderVM> _arbitrageOrderVMs = new List<DiyArbitrageOrderVM>();
        /// <summary>
        /// Holds only the visible rows of the master list, in the same order; it is the grid's
        /// ItemsSource and is rebuilt by DoFilter.
        /// </summary>
        private ObservableCollection<DiyArbitrageOrderVM> _arbitrageOrderVMsForShow = new ObservableCollection<DiyArbitrageOrderVM>();
        /// <summary>
        /// Account whose orders are shown; the event handlers drop notifications for any other
        /// account.
        /// </summary>
        private BrokerAccount _brokerAccount = new BrokerAccount();
        /// <summary>
        /// Text matched by GetIsSearchContains; an empty string matches every name, because
        /// Contains with an empty value returns true.
        /// </summary>
        private string _searchText = string.Empty;
        /// <summary>
        /// Binds the grid to the visible collection and subscribes to three singleton manager
        /// events; these subscriptions keep the control referenced until Dispose removes them.
        /// </summary>
        public QryArbitrageOrderControl()
        {
            InitializeComponent();
            _qryOrderDataGrid.ItemsSource = _arbitrageOrderVMsForShow;
            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged += Instance_OrderDataChanged;
            DiyArbiOrderManager.Instance.ArbitrageOrderListUpdatedNotify += Instance_ArbitrageOrderListUpdatedNotify;
            DiyArbiStrategyManager.Instance.StrategyStatusChanged += Instance_StrategyUpdated;
        }

        /// <summary>
        /// Full reload request from the order manager. InitData is queued on the dispatcher because
        /// the event can arrive off the UI thread and InitData clears the bound collection.
        /// </summary>
        private void Instance_ArbitrageOrderListUpdatedNotify(BrokerAccount account)
        {
            if (_brokerAccount != account)
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                InitData(account);
            });
        }

        /// <summary>
        /// Only the strategy row's status text changes here; leg rows are updated through order
        /// events.
        /// </summary>
        private void Instance_StrategyUpdated(DiyArbiStrategy obj)
        {
            if (_brokerAccount != obj.BrokerAccount)
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                var strategyVM = _arbitrageOrderVMs.FirstOrDefault(r => r.StrategyID == obj.ID && !r.IsDetail);

                if (strategyVM != null)
                {
                    strategyVM.StatusMsg = obj.Status.GetDescription();
                }
            });
        }

        /// <summary>
        /// Switching accounts discards all rows and rebuilds them from the managers' current data
        /// for the new account.
        /// </summary>
        public void ChangeAccount(BrokerAccount account)
        {
            _brokerAccount = account;
            InitData(account);
        }

        /// <summary>
        /// Rebuilds from scratch. Strategies are taken oldest first and each new block is inserted
        /// at the top, so the newest strategy ends up first. A strategy with no orders produces no
        /// row, since rows are created only per order.
        /// </summary>
        private void InitData(BrokerAccount account)
        {
            _arbitrageOrderVMs.Clear();
            _arbitrageOrderVMsForShow.Clear();
            var strategies = DiyArbiOrderManager.Instance.GetStrategyList(account).OrderBy(r => r.CreateTime).ToList();
            foreach (var strategy in strategies)
            {
                var orders = DiyArbiOrderManager.Instance.GetOrderInfoList(account, strategy.ID);
                foreach (var order in orders)
                {
                    AddOrUpdateOrderVM(account, strategy.ID, order);
                }
            }
        }

        #region 按钮事件

        /// <summary>
        /// Cancels every arbitrage order of the account after optional confirmation; a failure is
        /// only logged.
        /// </summary>
        private async void _btnCancelAll_Click(object sender, RoutedEventArgs e)
        {
            if (ConfigAccessor.Get<Jalsavan.Sdk.DiyArbitrageSettingConfig>().OrderConfirm)
            {
                StandardWindows.DialogWindowViewModel dwvm = new StandardWindows.DialogWindowViewModel()
                {
                    Title = ("撤销所有套利委托"),
                    ContentText = ("确认撤销所有套利委托？"),
                    LeftButtonText = ("确认撤销"),
                    CheckBoxVisibility = Visibility.Visible
                };
                var dgrw = new StandardWindows.DialogWindow(StandardWindows.DialogWindowType.NormalButton, dwvm);
                if (dgrw.ShowDialog() != StandardDialogResult.OKButton)
                {
                    return;
                }
                // Ticking the dialog's no-tip box turns confirmation off for later clicks;
                // OrderConfirm stays true only when the box is explicitly unchecked.
                ConfigAccessor.SetProperty<Jalsavan.Sdk.DiyArbitrageSettingConfig, bool>((s) => s.OrderConfirm, dgrw.CkbNoTip.IsChecked == false);
            }

            try
            {
                await DiyArbiOrderManager.Instance.CancelAllOrders(_brokerAccount);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"_btnCancelAll_Click error: {ex.Message}");
            }
        }

        /// <summary>
        /// Uses the same confirmation flow as the cancel-all button, then cancels all orders and
        /// closes unpaired positions.
        /// </summary>
        private async void _btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (ConfigAccessor.Get<Jalsavan.Sdk.DiyArbitrageSettingConfig>().OrderConfirm)
            {
                StandardWindows.DialogWindowViewModel dwvm = new StandardWindows.DialogWindowViewModel()
                {
                    Title = "全撤+平未配对持仓",
                    ContentText = ("确认撤销所有套利委托，并将所有未配对持仓合约进行平仓？"),
                    LeftButtonText = ("确认操作"),
                    CheckBoxVisibility = Visibility.Visible
                };
                var dgrw = new StandardWindows.DialogWindow(StandardWindows.DialogWindowType.NormalButton, dwvm);
                if (dgrw.ShowDialog() != StandardDialogResult.OKButton)
                {
                    return;
                }
                ConfigAccessor.SetProperty<Jalsavan.Sdk.DiyArbitrageSettingConfig, bool>((s) => s.OrderConfirm, dgrw.CkbNoTip.IsChecked == false);
            }

            // Orders are cancelled before unpaired positions are closed, so legs that fill
            // meanwhile are included in the close. A failure skips the rest and is logged.
            try
            {
                await DiyArbiOrderManager.Instance.CancelAllOrders(_brokerAccount);
                await DiyArbiPosManager.Instance.CleanLames(_brokerAccount);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"_btnClear_Click error: {ex.Message}");
            }
        }

        #endregion
        /// <summary>
        /// Handles one order change. The order is re-read from the trade data center so the row
        /// gets its latest state, and the change is dropped if the center does not know the order
        /// yet.
        /// </summary>
        private void Instance_OrderDataChanged(BrokerAccount account, string strategyID, OrderInfo order)
        {
            if (_brokerAccount != account)
                return;
            //委托数据已经有最新值
            var orders = Jalsavan.Sdk.AppService.TradeDataCenter.GetOrderInfos(account);
            var orderCenter = orders.Find(r => r.OrderID == order.OrderID);
            if (orderCenter == null)
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                AddOrUpdateOrderVM(account, strategyID, orderCenter);
                // 可能会影响整体撤单按钮状态
                UpdateBtnStatus();
            });
        }

        /// <summary>
        /// Merges one order into the master list. An unknown strategy gets a new block at the top:
        /// its children are inserted at index 0 from last to first, then the parent, giving
        /// [parent, child1, child2]. A known strategy gets the order added to or updated in its
        /// block. Orders whose strategy the strategy manager cannot find are ignored.
        /// </summary>
        private void AddOrUpdateOrderVM(BrokerAccount account, string strategyID, OrderInfo order)
        {
            var strategy = DiyArbiStrategyManager.Instance.GetStrategy(account, strategyID);
            if (strategy == null)
                return;
            lock (_itemsUpdatedLock)
            {
                var strategyVM = _arbitrageOrderVMs.FirstOrDefault(r => r.StrategyID == strategyID && !r.IsDetail);
                if (strategyVM == null)
                {
                    strategyVM = ConvertToOrderVM(strategy, order);
                    for (int i = strategyVM.Children.Count - 1; i >= 0; i--)
                    {
                        var orderVM = strategyVM.Children[i];
                        _arbitrageOrderVMs.Insert(0, orderVM);
                    }
                    _arbitrageOrderVMs.Insert(0, strategyVM);
                    // The parent row is visible when at least one child would pass search and
                    // filter, whether or not the parent is expanded.
                    strategyVM.RowVisibility = GetParentVisibility(strategyVM);
                }
                else
                {
                    var childVM = strategyVM.Children.FirstOrDefault(r => r.OrderID == order.OrderID);
                    AddOrUpdateChild(strategyVM, childVM, order);
                    strategyVM.RowVisibility = GetParentVisibility(strategyVM);
                }
            }

            DoFilter();
        }

        /// <summary>
        /// A new child is inserted right after the last row of its strategy block, found as the
        /// highest master-list index among the parent and its current children. For example, a
        /// block at indexes 0 to 2 puts the new child at 3. An existing child only has its state
        /// refreshed, after which the strategy's combined price is recalculated.
        /// </summary>
        private void AddOrUpdateChild(DiyArbitrageOrderVM orderVM, DiyArbitrageOrderVM child, OrderInfo order)
        {
            if (child == null)
            {
                var childVM = GetChildOrderVM(orderVM, order, orderVM.StrategyID);
                lock (_itemsUpdatedLock)
                {
                    int lastIndex = _arbitrageOrderVMs.IndexOf(orderVM);
                    foreach (var item in orderVM.Children)
                    {
                        var index = _arbitrageOrderVMs.IndexOf(item);
                        lastIndex = index > lastIndex ? index : lastIndex;
                    }
                    childVM.RowVisibility = GetChildVisibility(orderVM.IsExpand, childVM);
                    orderVM.Children.Add(childVM);
                    _arbitrageOrderVMs.Insert(lastIndex + 1, childVM);
                }
            }
            else
            {
                child.StatusMsg = order.Status.GetDescription();
                child.Status = order.Status;
                child.RowVisibility = GetChildVisibility(child.Parent.IsExpand, child);
                child.Filled = order.Filled;
                // Canceled is the unfilled remainder only for cancelled states. For example,
                // Quantity 5, Filled 2 and PartialCancelled give Canceled 3 and CanCancel 5 - 2 -
                // 3 = 0. A working order with the same numbers keeps Canceled 0 and CanCancel 3.
                child.Canceled = order.Status == OrderStatus.AllCancelled || order.Status == OrderStatus.PartialCancelled ? order.Quantity - order.Filled : 0;
                //现在策略订单全部可撤
                child.CanCancel = order.Quantity - order.Filled - child.Canceled;
                UpdateTotalOrderPrice(orderVM);
            }

        }
        /// <summary>
        /// Computes the strategy row's combined price from the average prices of its legs, or
        /// leaves it NaN when that cannot be done.
        /// </summary>
        private void UpdateTotalOrderPrice(DiyArbitrageOrderVM totalOrderVM)
        {
            // Reset first so every early return leaves the price blank rather than stale.
            totalOrderVM.Price = double.NaN;
            var strategy = DiyArbiStrategyManager.Instance.GetStrategy(totalOrderVM.BrokerAccount, totalOrderVM.StrategyID);
            if (strategy == null)
                return;
            //获取已报单的订单委托
            var orderedVMs = totalOrderVM.Children.FindAll(r => r.Status == OrderStatus.AllDealed || r.Status != OrderStatus.AllCancelled);
            if (orderedVMs == null || !orderedVMs.Any())
                return;
            // Net submitted volume per leg symbol, counting each order's quantity minus its
            // cancelled part.
            var codeVolumes = new Dictionary<string, int>();
            //获取每个合约已报单手数
            foreach (var orderGroup in orderedVMs.GroupBy(r => r.Symbol))
            {
                var orderCount = orderGroup.Sum(r => r.Quantity - r.Canceled);
                codeVolumes[orderGroup.Key] = orderCount;
            }
            //若存在跛脚，则不获取价格
            if (DiyArbiTradeHelper.GetLameParts(codeVolumes, strategy.GetOrderedList()) > 0)
                return;
            //获取每个合约已报单的均价
            var arbInfo = new DiyArbitrageParseInfo(strategy.Contract.Detail);
            foreach (var item in strategy.GetOrderedList())
            {
                var orderVMs = orderedVMs.FindAll(r => r.Symbol == item.OrderCode.InstrumentId);
                if (orderVMs != null)
                {
                    var allCount = 0;
                    var allPrice = 0.0;
                    foreach (var orderVM in orderVMs)
                    {
                        var count = orderVM.Quantity - orderVM.Canceled;
                        // Running volume-weighted average; for example, 2 lots at 100 then 1 lot
                        // at 103 give (100*2 + 103*1) / 3 = 101.
                        allPrice = (allPrice * allCount + orderVM.Price * count) / (allCount + count);
                        allCount += count;
                    }
                    var security = QuerySupport.ConvertSymbolToSecurity(item.OrderCode.InstrumentId);
                    arbInfo.AddSecurityPrice(security, allPrice);
                }
            }
            // With the leg prices filled in, the formula becomes an infix expression string, which
            // DataTable.Compute evaluates.
            if (!arbInfo.TryGetPriceInfixExp(out var priceExp))
                return;
            System.Data.DataTable dt = new System.Data.DataTable();
            var priceObject = dt.Compute(priceExp, "");
            if (double.TryParse(priceObject?.ToString(), out var price))
            {
                var security = DiyArbitrageHelper.GetSecurity(strategy.Contract.Code);

                // Rounded to the decimal places configured for the arbitrage contract's own
                // security.
                totalOrderVM.Price = Math.Round(price, (int)CodeDecimalHelper.GetCodeDecimal(security));
            }
        }

        /// <summary>
        /// Builds the strategy (parent) row from the strategy and, when an order is given, its
        /// first leg row; the row starts expanded.
        /// </summary>
        private DiyArbitrageOrderVM ConvertToOrderVM(DiyArbiStrategy strategy, OrderInfo order)
        {
            var vm = new DiyArbitrageOrderVM()
            {
                BrokerAccount = strategy.BrokerAccount,
                StrategyID = strategy.ID,
                CreateTime = DiyArbiStrategyDbManager.Instance.GetOrderTime(strategy.ID).ToString("HH:mm:ss"),
                Name = strategy.Contract.Name,
                StatusMsg = strategy.Status.GetDescription(),
                OrderSide = strategy.OrderSide,
                OffSet = strategy.Offset.GetDescription(),
                Quantity = strategy.Parts,
                Hedge = HedgeFlag.Speculation,
                Command = OrderCommand.Arbitrage,
                IsFollow = strategy.Contract.InitiativeFollowType == InitiativeFollowType.Follow || strategy.Contract.UnInitiativeFollowType != UnInitiativeFollowType.FollowMarket,
                IsExpand = true
            };
            // The parent's symbol column shows the formula text of the arbitrage contract rather
            // than a single instrument.
            var arbInfo = new DiyArbitrageParseInfo(strategy.Contract.Detail);
            vm.Symbol = arbInfo.GetInfixShowTip();
            vm.Children = new List<DiyArbitrageOrderVM>();
            if (order != null)
            {
                var childVM = GetChildOrderVM(vm, order, strategy.ID);
                vm.Children.Add(childVM);
            }
            return vm;
        }

        /// <summary>
        /// Builds one leg row from an order. Name and instrument id come from parsing the order's
        /// symbol, and visibility follows the parent's expansion and the current search and filter.
        /// </summary>
        private DiyArbitrageOrderVM GetChildOrderVM(DiyArbitrageOrderVM parent, OrderInfo order, string strategyID)
        {
            var code = new Code_F(order.Symbol);

            var vm = new DiyArbitrageOrderVM()
            {
                BrokerAccount = order.BrokerAccount,
                StrategyID = strategyID,
                OrderID = order.OrderID,
                CreateTime = order.OrderTime.ToString("HH:mm:ss"),
                Name = code.GetChineseName(),
                Symbol = code.InstrumentId,
                StatusMsg = order.Status.GetDescription(),
                Status = order.Status,
                OrderSide = order.OrderSide,
                OffSet = order.Offset.GetDescription(),
                Quantity = order.Quantity,
                CanCancel = order.Quantity - order.Filled,
                Filled = order.Filled,
                Hedge = order.HedgeFlag,
                Price = order.Price,
                IsDetail = true,
                Command = order.Command,
                Parent = parent
            };

            vm.RowVisibility = GetChildVisibility(parent.IsExpand, vm);
            vm.Canceled = order.Status == OrderStatus.AllCancelled || order.Status == OrderStatus.PartialCancelled ? order.Quantity - order.Filled : 0;
            return vm;
        }

        /// <summary>
        /// Enables cancel-all while any leg row is still in a working state; with no rows at all,
        /// the button keeps its current state.
        /// </summary>
        private void UpdateBtnStatus()
        {
            if (!_arbitrageOrderVMs.Any())
            {
                return;
            }
            var isEnable = _arbitrageOrderVMs.Any(r => r.IsDetail && r.Status != OrderStatus.AllCancelled
                         && r.Status != OrderStatus.AllDealed
                         && r.Status != OrderStatus.PartialCancelled);
            _btnCancelAll.IsEnabled = isEnable;
        }

        #region 订单表格事件

        /// <summary>
        /// Double-click cancels the row's orders: a leg row cancels that order, and a strategy row
        /// cancels all its open orders. Confirmation follows the DoubleClickConfirm setting, the
        /// same way as for the buttons.
        /// </summary>
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var currentRow = sender as DataGridRow;
            if (currentRow != null)
            {
                DiyArbitrageOrderVM vm = currentRow.DataContext as DiyArbitrageOrderVM;
                if (vm != null)
                {
                    if (ConfigAccessor.Get<Jalsavan.Sdk.DiyArbitrageSettingConfig>().DoubleClickConfirm)
                    {
                        StandardWindows.DialogWindowViewModel dwvm = new StandardWindows.DialogWindowViewModel()
                        {
                            Title = ("撤单确认"),
                            ContentText = vm.IsDetail ? ($"确认将 {vm.Name} 撤单吗？") : ($"确认将 {vm.Name} 的该条套利组合委托全部撤单吗？"),
                            LeftButtonText = ("确认撤单"),
                            CheckBoxVisibility = Visibility.Visible
                        };
                        var dgrw = new StandardWindows.DialogWindow(StandardWindows.DialogWindowType.NormalButton, dwvm);
                        if (dgrw.ShowDialog() != StandardDialogResult.OKButton)
                        {
                            return;
                        }
                        ConfigAccessor.SetProperty<Jalsavan.Sdk.DiyArbitrageSettingConfig, bool>((s) => s.DoubleClickConfirm, dgrw.CkbNoTip.IsChecked == false);
                    }

                    // Errors from cancelling are reported by OperateOrder itself as a failure tip.
                    OperateOrder(vm, OprateButtonType.CancelOrder);
                }
            }
        }

        /// <summary>
        /// A click on a strategy row that is already selected toggles its expansion. The first
        /// click only selects the row, because this preview handler runs before the grid changes
        /// its selection. Clicks in the operation column are ignored so the row buttons work
        /// without toggling.
        /// </summary>
        private void _qryOrderDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var cell = ((DependencyObject)e.OriginalSource);
            // Walks up the visual tree from the clicked element to the cell that contains it; a
            // click outside any cell ends with null.
            while (cell != null && !(cell is DataGridCell))
            {
                cell = VisualTreeHelper.GetParent(cell);
            }

            if (cell == null)
                return;
            if ((cell as DataGridCell).Column?.Header?.ToString().Contains("操作") == true)
            {
                return;
            }
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                var div = (cell as DataGridCell).DataContext as DiyArbitrageOrderVM;
                if (div == null || div.IsDetail || dataGrid.SelectedItem != div)
                {
                    return;
                }
                ExpandCollapsed(!div.IsExpand);
            }
        }

        #endregion

        /// <summary>
        /// Detaches the three manager events subscribed in the constructor.
        /// </summary>
        public void Dispose()
        {
            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged -= Instance_OrderDataChanged;
            DiyArbiOrderManager.Instance.ArbitrageOrderListUpdatedNotify -= Instance_ArbitrageOrderListUpdatedNotify;
            DiyArbiStrategyManager.Instance.StrategyStatusChanged -= Instance_StrategyUpdated;
        }


        /// <summary>
        /// Schedules one rebuild of the shown rows at Background priority. A rebuild still pending
        /// is aborted, so a burst of updates leads to a single pass.
        /// </summary>
        private void DoFilter()
        {
            if (_filterOperation != null && _filterOperation.Status == DispatcherOperationStatus.Pending)
            {
                _filterOperation.Abort();
            }
            _filterOperation = this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //使用arbitrageOrdersVMsForShow viewsource方式，会导致datagrid ui线程卡死一段时间
                lock (_itemsUpdatedLock)
                {
                    // Writes visible rows in place by position and removes hidden ones. For
                    // example, master [P, C1 hidden, C2] over shown [P, C1, C2]: P stays at 0, C1
                    // is removed, then C2 is written at 1, giving [P, C2].
                    for (int i = 0, index = 0; i < _arbitrageOrderVMs.Count; i++)
                    {
                        var temp = _arbitrageOrderVMs[i];
                        if (temp.RowVisibility == Visibility.Visible)
                        {
                            if (_arbitrageOrderVMsForShow.Count <= index)
                            {
                                _arbitrageOrderVMsForShow.Add(temp);
                            }
                            else
                            {
                                _arbitrageOrderVMsForShow[index] = temp;
                            }
                            index++;
                        }
                        else if (_arbitrageOrderVMsForShow.Contains(temp))
                        {
                            _arbitrageOrderVMsForShow.Remove(temp);
                        }
                    }
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Returns true only for a view model row that is currently visible.
        /// </summary>
        private bool FilterHandler(object item)
        {
            var vm = item as DiyArbitrageOrderVM;
            if (vm == null)
            {
                return false;
            }

            if (vm.RowVisibility == Visibility.Visible)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns Visible if any child passes search and filter with the parent treated as
        /// expanded. The loop also writes each intermediate result into the parent's RowVisibility,
        /// but callers overwrite it with the returned value.
        /// </summary>
        private Visibility GetParentVisibility(DiyArbitrageOrderVM strategyVM)
        {
            foreach (var item in strategyVM.Children)
            {
                strategyVM.RowVisibility = GetChildVisibility(true, item);
                if (strategyVM.RowVisibility == Visibility.Visible)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }
        /// <summary>
        /// Hides a child when its parent is collapsed or its names miss the search. Otherwise, All
        /// shows it, IsOpen needs a state other than AllCancelled, AllDealed and PartialCancelled,
        /// Canceled needs AllCancelled only, and Filled accepts AllDealed or PartialDealed.
        /// </summary>
        private Visibility GetChildVisibility(bool parentExpand, DiyArbitrageOrderVM childVm)
        {
            if (!parentExpand)
            {
                return Visibility.Collapsed;
            }
            if (!GetIsSearchContains(childVm))
            {
                return Visibility.Collapsed;
            }
            if (_filterType == FilterType.All)
            {
                return Visibility.Visible;
            }

            if ((_filterType == FilterType.IsOpen && childVm.Status != OrderStatus.AllCancelled
                  && childVm.Status != OrderStatus.AllDealed && childVm.Status != OrderStatus.PartialCancelled)
                                          || (_filterType == FilterType.Canceled && childVm.Status == OrderStatus.AllCancelled)
                                          || (_filterType == FilterType.Filled && (childVm.Status == OrderStatus.AllDealed || childVm.Status == OrderStatus.PartialDealed)))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }
        /// <summary>
        /// Parent rows always match. Leg rows match if the search text appears, ignoring case, in
        /// the full pinyin, the pinyin initials or the plain text of either the parent's name or
        /// the row's own name.
        /// </summary>
        private bool GetIsSearchContains(DiyArbitrageOrderVM vm)
        {
            if (!vm.IsDetail)
                return true;
            var partList = new List<string>();
            if (vm.Parent != null)
            {
                partList.Add(Privotec.Util.PinYin.PinYinClass.GetAllSpell(vm.Parent.Name));
                partList.Add(Privotec.Util.PinYin.PinYinClass.GetFirstSpell(vm.Parent.Name));
                partList.Add(vm.Parent.Name);
            }
            partList.Add(Privotec.Util.PinYin.PinYinClass.GetAllSpell(vm.Name));
            partList.Add(Privotec.Util.PinYin.PinYinClass.GetFirstSpell(vm.Name));
            partList.Add(vm.Name);

            var searchRes = false;
            foreach (var part in partList)
            {
                if (part.Contains(_searchText, StringComparison.OrdinalIgnoreCase))
                {
                    searchRes = true;
                    break;
                }
            }
            return searchRes;
        }

        #region IExecuteOprate
        /// <summary>
        /// Entry point for row operations; the work is queued on the dispatcher and acts on the
        /// grid's selected row.
        /// </summary>
        public void ExecuteOprate(string symbol, OprateButtonType oprateButtonType)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(async () =>
            {
                await ExecuteOprateCellClick(symbol, oprateButtonType);
            }));
        }
        private async Task ExecuteOprateCellClick(string symbol, OprateButtonType oprateButtonType)
        {
            // When nothing is selected, a warning tip is shown and no order is touched.
            if (this._qryOrderDataGrid.SelectedIndex == -1)
            {
                MessageTipWindowShow.GlobalTipShow("请选择具体合约", "GeometryGroup.Warning");
                return;
            }

            var vm = this._qryOrderDataGrid.SelectedValue as DiyArbitrageOrderVM;
            if (vm == null)
                return;

            OperateOrder(vm, oprateButtonType);
        }

        /// <summary>
        /// Collects the orders behind the row: a strategy row takes all its open orders from the
        /// order manager, and a leg row takes its single order from the trade data center. The
        /// orders are then handled one by one, stopping at the first error, which is shown as a
        /// failure tip.
        /// </summary>
        private async Task OperateOrder(DiyArbitrageOrderVM orderVM, OprateButtonType oprateButtonType)
        {
            var res = new ResultInfo();
            var orders = new List<OrderInfo>();
            if (!orderVM.IsDetail)
            {
                orders = DiyArbiOrderManager.Instance.GetOrderInfoList(orderVM.BrokerAccount, orderVM.StrategyID).FindAll(r => r.IsOpen());
            }
            else
            {
                var order = Jalsavan.Sdk.AppService.TradeDataCenter.GetOrderInfos(new List<BrokerAccount>() { orderVM.BrokerAccount }).Find(r => r.OrderID == orderVM.OrderID);
                if (order != null)
                {
                    orders.Add(order);
                }
            }
            switch (oprateButtonType)
            {
                case OprateButtonType.CancelOrder:
                    foreach (var order in orders)
                    {
                        res = await OrderOperation.CancelOrder(order);
                        if (res.IsError)
                            break;
                    }
                    break;
                case OprateButtonType.CptFollow:
                    foreach (var order in orders)
                    {
                        res = await FollowOrder(orderVM.StrategyID, order, OrderType.CPT);
                        if (res.IsError)
                            break;
                    }
                    break;
                case OprateButtonType.OverFollow:
                    foreach (var order in orders)
                    {
                        res = await FollowOrder(orderVM.StrategyID, order, OrderType.OVER);
                        if (res.IsError)
                            break;
                    }
                    break;
                case OprateButtonType.MarketFollow:
                    foreach (var order in orders)
                    {
                        res = await FollowOrder(orderVM.StrategyID, order, OrderType.MKT);
                        if (res.IsError)
                            break;
                    }
                    break;
            }
            if (res.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(res.ErrorMsg, TipIconKeys.Fail);
            }
        }

        /// <summary>
        /// Re-prices one leg order at the price that matches the follow type: the over price from
        /// TradeHelper for OVER, and a quote-based price for CPT and MKT. Without a price, the
        /// order is not sent and an error result is returned.
        /// </summary>
        private async Task<ResultInfo> FollowOrder(string strategyID, OrderInfo info, OrderType orderType)
        {
            var price = 0.0;
            if (orderType == OrderType.OVER)
            {
                var res2 = TradeHelper.TryGetOverPrice(new Code_F(info.Symbol), info.OrderSide, out price);
                if (res2.IsError)
                    return res2;
            }
            else if (!QuoteManager.Instance.GetOrderQuote(info.Symbol, orderType, info.OrderSide, out price))
                return new ResultInfo(-1, $"can not get {orderType} price");

            return await DiyArbiOrderManager.Instance.FollowOrder(strategyID, info, price);
        }


        /// <summary>
        /// Every row offers the same four operations, whatever the symbol.
        /// </summary>
        public List<OprateButtonType> GetRowOprateButtonType(string symbol)
        {
            return new List<OprateButtonType>()
            {
                OprateButtonType.CptFollow, OprateButtonType.OverFollow, OprateButtonType.MarketFollow, OprateButtonType.CancelOrder
            };
        }

        #endregion


        /// <summary>
        /// Acts on the row selected when the queued action runs, and only strategy rows can be
        /// expanded or collapsed. Children are re-evaluated against search and filter, not just
        /// shown or hidden.
        /// </summary>
        public void ExpandCollapsed(bool isExpand)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(async () =>
            {
                var strategyVM = _qryOrderDataGrid.SelectedValue as DiyArbitrageOrderVM;
                if (strategyVM == null || strategyVM.IsDetail)
                    return;
                lock (_itemsUpdatedLock)
                {
                    strategyVM.IsExpand = isExpand;
                    if (strategyVM.Children != null && strategyVM.Children.Any())
                    {
                        foreach (var child in strategyVM.Children)
                        {
                            child.RowVisibility = GetChildVisibility(isExpand, child);
                        }
                    }
                }

                DoFilter();
            }));
        }
        /// <summary>
        /// Stores the search text and re-evaluates every leg row and strategy row under the lock
        /// before the shown rows are rebuilt.
        /// </summary>
        public void Search(string searchText)
        {
            _searchText = searchText;
            lock (_itemsUpdatedLock)
            {
                foreach (var strategy in _arbitrageOrderVMs)
                {
                    if (!strategy.IsDetail)
                    {
                        foreach (var child in strategy.Children)
                        {
                            child.RowVisibility = GetChildVisibility(strategy.IsExpand, child);
                        }
                        strategy.RowVisibility = GetParentVisibility(strategy);
                    }
                }
            }
            DoFilter();
        }

        /// <summary>
        /// Sets the state filter, re-evaluates all rows and returns the number of leg rows that
        /// match filter and search. The count ignores whether their parents are collapsed, because
        /// visibility is tested with expanded set to true.
        /// </summary>
        public int Match(FilterType type)
        {
            _filterType = type;
            int count = 0;
            lock (_itemsUpdatedLock)
            {
                foreach (var strategy in _arbitrageOrderVMs)
                {
                    if (!strategy.IsDetail)
                    {
                        foreach (var child in strategy.Children)
                        {
                            child.RowVisibility = GetChildVisibility(strategy.IsExpand, child);
                            if (GetChildVisibility(true, child) == Visibility.Visible)
                            {
                                count++;
                            }
                        }
                        strategy.RowVisibility = GetParentVisibility(strategy);
                    }
                }
            }
            DoFilter();
            return count;
        }
    }
}
