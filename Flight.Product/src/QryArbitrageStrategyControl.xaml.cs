/*
 * Shows the arbitrage strategies of one broker account in a flat DataGrid, where each strategy row
 * is followed by one detail row per leg. ChangeAccount loads the rows through InitData,
 * AddOrUpdateStrategy and ConvertToStrategyVM. Afterwards, the three manager events keep them
 * current, each handler moving its work onto the Dispatcher. The context menu, the row buttons and
 * the settings item send commands back to DiyArbiStrategyManager. Search and ExpandCollapsed
 * change only RowVisibility on the shared view models. Dispose must be called to detach the
 * handlers from the singleton manager.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product;
using Privotec.Interface;
using Privotec.Util;
using Privotec.Util.PinYin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// QryArbitrageStrategyControl.xaml 的交互逻辑
    /// </summary>
    public partial class QryArbitrageStrategyControl : UserControl, IExecuteOprate, IArrowOperate, IQuerySearch, IDisposable
    {
        #region 私有变量

        /// <summary>
        /// Sort state written by _qryArbitrageDataGrid_Sorting. That handler marks the event
        /// handled, so these fields only record the column and direction; the grid's built-in sort
        /// does not reorder the rows.
        /// </summary>
        private DataGridColumn _sortedColumn;
        private bool sortDirectionAscending = true;
        private string sortedColumnID;

        /// <summary>
        /// 策略组列表
        /// </summary>
        private ObservableCollection<DiyArbitrageStrategyVM> _arbitrageStrategyVMs = new ObservableCollection<DiyArbitrageStrategyVM>();

        /// <summary>
        /// 账户
        /// </summary>
        private BrokerAccount _brokerAccount;

        /// <summary>
        /// 状态文本
        /// </summary>
        private readonly List<string> legStatusMsgList = new List<string>() { "待下单", "已下单", "已完成", "结束" };

        #endregion

        #region 构造函数 初始化

        /// <summary>
        /// 构造函数
        /// </summary>
        public QryArbitrageStrategyControl()
        {
            // Must run before anything touches _qryArbitrageDataGrid, because the grid is created
            // by the XAML.
            InitializeComponent();

            // The singleton manager keeps a reference to this control through these handlers until
            // Dispose removes them. Each handler drops events whose account differs from
            // _brokerAccount, so nothing is shown before ChangeAccount sets it.
            DiyArbiStrategyManager.Instance.StrategyStatusChanged += Instance_StrategyUpdated;

            DiyArbiStrategyManager.Instance.StrategyListUpdated += Instance_StrategyListUpdated;

            DiyArbiStrategyManager.Instance.StrategyRunning += Instance_StrategyRunning;

            // Rows are added and removed only through this ObservableCollection, so Insert and
            // Remove calls reach the grid without rebinding.
            _qryArbitrageDataGrid.ItemsSource = _arbitrageStrategyVMs;

            // The menu is built once here and then adjusted each time it opens.
            InitContextMenu();
        }

        /// <summary>
        /// 切换账户
        /// </summary>
        /// <param name="account"></param>
        public void ChangeAccount(BrokerAccount account)
        {
            // Set before InitData because the event handlers and the all-strategy menu commands
            // read _brokerAccount.
            _brokerAccount = account;

            InitData(account);
        }

        #endregion

        #region 业务方法

        /// <summary>
        /// 初始化表格数据
        /// </summary>
        private void InitData(BrokerAccount account)
        {
            // Clears parent and leg rows of the previous account together, since both live in the
            // same flat collection.
            _arbitrageStrategyVMs.Clear();

            var strategys = DiyArbiStrategyManager.Instance.GetStrategyList(account);

            foreach (var item in strategys)
            {
                // Each strategy's block is inserted at index 0, so the blocks end up in reverse
                // list order. For example, a list [A, B] is shown as B's rows above A's rows.
                AddOrUpdateStrategy(item);
            }
        }

        /// <summary>
        /// 初始化右键菜单
        /// </summary>
        private void InitContextMenu()
        {
            // 初始化右键菜单
            _qryArbitrageDataGrid.ContextMenu = new ContextMenu();
            // Visibility of the single-strategy items is recalculated on every opening from the
            // row selected at that moment.
            _qryArbitrageDataGrid.ContextMenuOpening += ContextMenu_ContextMenuOpening;
            // 添加菜单项和对应的事件处理器
            AddContextMenuItem("暂停", StrategyOperateType.Stop);
            // Items appear in the order of these calls. The Tag carries the operation that both
            // menu handlers parse back.
            AddContextMenuItem("启动", StrategyOperateType.Start);
            AddContextMenuItem("结束", StrategyOperateType.End);
            AddContextMenuItem("删除", StrategyOperateType.Delete);
            AddContextMenuItem("全部暂停", StrategyOperateType.StopAll);
            AddContextMenuItem("全部启动", StrategyOperateType.StartAll);
            AddContextMenuItem("全部结束", StrategyOperateType.EndAll);
            AddContextMenuItem("全部删除", StrategyOperateType.DeleteAll);
            AddContextMenuItem("交易参数设置", StrategyOperateType.Setting);
        }

        private void AddContextMenuItem(string header, StrategyOperateType operateType)
        {
            // The Tag keeps the enum value; ContextMenu_ContextMenuOpening and Item_Click recover
            // it with Enum.TryParse on its ToString text.
            var menuItem = new MenuItem { Header = header, Tag = operateType };
            menuItem.Click += Item_Click;
            _qryArbitrageDataGrid.ContextMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// 将策略模型转换为策略展示模型
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        private DiyArbitrageStrategyVM ConvertToStrategyVM(DiyArbiStrategy strategy)
        {
            // The parent row takes strategy-level values only; its Filled is set at the end from
            // the per-leg fills.
            DiyArbitrageStrategyVM result = new DiyArbitrageStrategyVM
            {
                BrokerAccount = strategy.BrokerAccount,
                Contract = strategy.Contract,
                ID = strategy.ID,
                Name = strategy.Contract.Name,
                StrategyStatus = strategy.Status,
                StrategyStatusMsg = strategy.Status.GetDescription(),
                CreateTime = strategy.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                OffSet = strategy.Offset.GetDescription(),
                OrderSide = strategy.OrderSide,
                Strategy = strategy.Contract.TradeStrategy.GetDescription(),
                PriceDiff = strategy.PriceDiff,
                Parts = strategy.Parts,
                TakeParts = strategy.IsTakeParts
            };
            // Leg rows are kept in Children and are also inserted into the flat grid collection as
            // the same objects. Setting a property on a child therefore updates its grid row.
            result.Children = new List<DiyArbitrageStrategyVM>();
            // Maps instrument id to filled quantity for GetCompleteParts. When two legs share an
            // instrument, the later leg's count overwrites the earlier one.
            var tempDict = new Dictionary<string, int>();
            foreach (var item in strategy.OrderList)
            {
                // Legs with IsCalculate set get no row and add nothing to tempDict.
                // Instance_StrategyRunning skips them in the same way, because it finds no child
                // for them.
                if (!item.IsCalculate)
                {
                    // A leg row carries the parent's ID and is told apart by IsDetail. It starts
                    // Hidden, so groups open collapsed. TotalQuantity is parts times leg quantity;
                    // for example, 3 parts of a 2-lot leg give 6.
                    DiyArbitrageStrategyVM diyArbitrageStrategyVM = new DiyArbitrageStrategyVM
                    {
                        BrokerAccount = strategy.BrokerAccount,
                        Contract = strategy.Contract,
                        ID = strategy.ID,
                        Name = item.OrderCode.InstrumentId,
                        StrategyStatus = strategy.Status,
                        OffSet = item.Offset.GetDescription(),
                        OrderSide = item.OrderSide,
                        Strategy = strategy.Contract.TradeStrategy.GetDescription(),
                        PriceDiff = strategy.PriceDiff,
                        Parts = strategy.Parts,
                        TakeParts = strategy.IsTakeParts,
                        RowVisibility = Visibility.Hidden,
                        IsDetail = true,
                        Hedge = item.HedgeFlag,
                        Command = item.OrderCommand,
                        IsInitiative = item.IsInitiative,
                        TotalQuantity = strategy.Parts * item.Quantity,
                        Filled = item.TotalFilled,

                    };
                    // DateTime.MinValue means the leg has no order time yet, so its CreateTime
                    // stays unset.
                    if (item.OrderTime != DateTime.MinValue)
                    {
                        diyArbitrageStrategyVM.CreateTime = item.OrderTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }

                    // Status text comes from the target, ordered and filled counts; see
                    // GetChildStatusMsg for the cases.
                    diyArbitrageStrategyVM.StrategyStatusMsg = GetChildStatusMsg(strategy.Status, diyArbitrageStrategyVM.TotalQuantity
                        , item.TotalOrdered, item.TotalFilled);

                    //策略改为主动腿/非主动腿
                    if (strategy.Contract.TradeStrategy == ArbitrageTradeStrategy.PriceInvariantArbitrage)
                    {
                        // For price-invariant arbitrage, every leg shows the strategy's own
                        // description instead of an active or passive leg label.
                        diyArbitrageStrategyVM.Strategy = ArbitrageTradeStrategy.PriceInvariantArbitrage.GetEnumDescription();
                    }
                    else
                    {
                        // Otherwise, the column shows whether this leg is the active leg or a
                        // passive leg.
                        diyArbitrageStrategyVM.Strategy = item.IsInitiative ? "主动腿" : "非主动腿";
                    }

                    result.Children.Add(diyArbitrageStrategyVM);

                    tempDict[item.OrderCode.InstrumentId] = item.TotalFilled;
                }
            }
            // The parent's Filled is the helper's result from the per-instrument fills and the
            // strategy's ordered list, not a plain sum of the leg fills.
            int filled = Flight.BusinessModule.DiyArbitrageTrade.DiyArbiTradeHelper.GetCompleteParts(tempDict, strategy.GetOrderedList());
            result.Filled = filled;
            return result;
        }

        /// <summary>
        /// 存在则更新，不存在则新增
        /// </summary>
        /// <param name="strategy"></param>
        private void AddOrUpdateStrategy(DiyArbiStrategy strategy)
        {
            // Only parent rows are matched, because leg rows carry the same ID.
            var vm = _arbitrageStrategyVMs.FirstOrDefault(r => r.ID == strategy.ID && !r.IsDetail);
            if (vm == null)
            {
                // The loop walks the children backwards and inserts each at index 0, then puts the
                // parent at index 0. Example: children [L1, L2] give [L2], then [L1, L2], then [P,
                // L1, L2], so the legs keep their original order under the parent.
                var strategyVM = ConvertToStrategyVM(strategy);
                //主策略脚下的单腿展示，从大到小排序
                for (int i = strategyVM.Children.Count - 1; i >= 0; i--)
                {
                    var item = strategyVM.Children[i];
                    _arbitrageStrategyVMs.Insert(0, item);
                }
                _arbitrageStrategyVMs.Insert(0, strategyVM);
            }
            else
            {
                // An existing row gets only its status refreshed here. Fill counts and order times
                // are refreshed by Instance_StrategyRunning.
                vm.StrategyStatus = strategy.Status;
                vm.StrategyStatusMsg = strategy.Status.GetDescription();

                //策略状态为已完成，子项状态也置为已完成
                if (strategy.Status == SmartTradeStrategyStatusType.Finish)
                {
                    foreach (var childStrategy in vm.Children)
                    {
                        childStrategy.StrategyStatus = strategy.Status;
                        // With Finish, GetChildStatusMsg returns the fourth text whatever the
                        // counts are, so passing 0 is enough.
                        childStrategy.StrategyStatusMsg = GetChildStatusMsg(strategy.Status, 0);
                    }
                }
            }
        }

        /// <summary>
        /// 获取子项状态描述
        /// </summary>
        /// <param name="strategyStatus"></param>
        /// <param name="quantity"></param>
        /// <param name="ordered"></param>
        /// <param name="filled"></param>
        /// <returns></returns>
        private string GetChildStatusMsg(SmartTradeStrategyStatusType strategyStatus, int quantity = 0,
            int ordered = 0, int filled = 0)
        {
            // Decision order: a finished strategy gives index 3. Otherwise, nothing ordered gives
            // index 0, filled equal to quantity gives index 2, and anything else gives index 1.
            // Example: quantity 6, ordered 4, filled 2 gives index 1; quantity 6, ordered 6,
            // filled 6 gives index 2.
            string strategyStatusMsg = "";

            if (strategyStatus == SmartTradeStrategyStatusType.Finish)
            {
                strategyStatusMsg = legStatusMsgList[3];
            }
            else
            {
                if (ordered == 0)
                {
                    strategyStatusMsg = legStatusMsgList[0];
                }
                else
                {
                    if (quantity == filled)
                    {
                        strategyStatusMsg = legStatusMsgList[2];
                    }
                    else
                    {
                        strategyStatusMsg = legStatusMsgList[1];
                    }
                }
            }

            return strategyStatusMsg;
        }

        #endregion

        #region 触发事件

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The handler is attached to the grid, so sender is that grid and its menu is the one
            // built in InitContextMenu.
            var contextMenu = (sender as DataGrid)?.ContextMenu;
            if (contextMenu == null) return;

            // The selected item may be a parent row, a leg row or nothing.
            var selectedStrategy = _qryArbitrageDataGrid.SelectedItem as DiyArbitrageStrategyVM;

            foreach (MenuItem menuItem in contextMenu.Items)
            {
                // Only the four single-strategy items are switched; the all-strategy and settings
                // items stay visible at all times.
                if (Enum.TryParse(menuItem.Tag.ToString(), out StrategyOperateType operateType))
                {
                    switch (operateType)
                    {
                        case StrategyOperateType.Start:
                            // Start is hidden when nothing is selected, when a leg row is
                            // selected, or when the strategy is already running or finished.
                            menuItem.Visibility = selectedStrategy == null
                                || selectedStrategy.IsDetail
                                || selectedStrategy.StrategyStatus == SmartTradeStrategyStatusType.Running
                                || selectedStrategy.StrategyStatus == SmartTradeStrategyStatusType.Finish
                                ? Visibility.Collapsed : Visibility.Visible;
                            break;

                        case StrategyOperateType.Stop:
                            // Stop is hidden for no selection, a leg row, or a paused or finished
                            // strategy.
                            menuItem.Visibility = selectedStrategy == null
                                || selectedStrategy.IsDetail
                                || selectedStrategy.StrategyStatus == SmartTradeStrategyStatusType.Pause
                                || selectedStrategy.StrategyStatus == SmartTradeStrategyStatusType.Finish
                                ? Visibility.Collapsed : Visibility.Visible;
                            break;

                        case StrategyOperateType.End:
                            // End is hidden only for no selection, a leg row, or a finished
                            // strategy.
                            menuItem.Visibility = selectedStrategy == null
                                || selectedStrategy.IsDetail
                                || selectedStrategy.StrategyStatus == SmartTradeStrategyStatusType.Finish
                                ? Visibility.Collapsed : Visibility.Visible;
                            break;

                        case StrategyOperateType.Delete:
                            // Delete is offered for any selected parent row, whatever its status.
                            menuItem.Visibility = selectedStrategy == null
                                || selectedStrategy.IsDetail
                                ? Visibility.Collapsed : Visibility.Visible;
                            break;
                    }
                }
            }
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem)) return;

            // The selection is read at click time.
            var selectedStrategy = _qryArbitrageDataGrid.SelectedItem as DiyArbitrageStrategyVM;

            if (Enum.TryParse(menuItem.Tag?.ToString(), out StrategyOperateType operateType))
            {
                switch (operateType)
                {
                    case StrategyOperateType.Start:
                        if (selectedStrategy == null)
                        {
                            break;
                        }
                        DiyArbiStrategyManager.Instance.SetStrategyStatus(
                            selectedStrategy.BrokerAccount, selectedStrategy.ID, SmartTradeBtnType.Start);
                        break;

                    case StrategyOperateType.Stop:
                        // Relies on ContextMenu_ContextMenuOpening showing this item only while a
                        // parent row is selected.
                        DiyArbiStrategyManager.Instance.SetStrategyStatus(
                            selectedStrategy.BrokerAccount, selectedStrategy.ID, SmartTradeBtnType.Stop);
                        break;

                    case StrategyOperateType.End:
                        DiyArbiStrategyManager.Instance.SetStrategyStatus(
                            selectedStrategy.BrokerAccount, selectedStrategy.ID, SmartTradeBtnType.End);
                        break;

                    case StrategyOperateType.Delete:
                        // The status is set before the strategy is removed from the manager. Grid
                        // rows leave only in Instance_StrategyListUpdated, when a list without
                        // this ID arrives.
                        DiyArbiStrategyManager.Instance.SetStrategyStatus(
                            selectedStrategy.BrokerAccount, selectedStrategy.ID, SmartTradeBtnType.Delete);
                        DiyArbiStrategyManager.Instance.DeleteStrategy(
                            selectedStrategy.BrokerAccount, selectedStrategy.ID);
                        break;

                    case StrategyOperateType.StartAll:
                        // The all-strategy commands act on the control's current account, not on
                        // the selection.
                        DiyArbiStrategyManager.Instance.SetAllStrategyStatus(_brokerAccount, SmartTradeBtnType.Start);
                        break;

                    case StrategyOperateType.StopAll:
                        DiyArbiStrategyManager.Instance.SetAllStrategyStatus(_brokerAccount, SmartTradeBtnType.StopAll);
                        break;

                    case StrategyOperateType.EndAll:
                        DiyArbiStrategyManager.Instance.SetAllStrategyStatus(_brokerAccount, SmartTradeBtnType.EndAll);
                        break;

                    case StrategyOperateType.DeleteAll:
                        DiyArbiStrategyManager.Instance.SetAllStrategyStatus(_brokerAccount, SmartTradeBtnType.DeleteAll);
                        DiyArbiStrategyManager.Instance.DeleteAllStrategy(_brokerAccount);
                        break;
                    case StrategyOperateType.Setting:
                        // Opens the settings window through the service locator; the flag passed
                        // is false.
                        Jalsavan.Sdk.AppService.GetService<ITradeEntryService>().ShowDiySettingWindow(false);
                        break;
                }
            }
        }

        private void Instance_StrategyUpdated(DiyArbiStrategy strategy)
        {
            // Events for other accounts are ignored, so one manager can serve several controls.
            if (_brokerAccount != strategy.BrokerAccount)
            {
                return;
            }

            // Queues the update on the UI thread, because the collection bound to the grid must be
            // changed there. The handler returns before the update runs.
            this.Dispatcher.InvokeAsync(() =>
            {
                AddOrUpdateStrategy(strategy);
            });
        }

        private void Instance_StrategyListUpdated(BrokerAccount account, List<DiyArbiStrategy> list)
        {
            if (_brokerAccount != account)
            {
                return;
            }

            this.Dispatcher.InvokeAsync(() =>
            {
                // First adds new strategies and refreshes the status of existing ones.
                foreach (var strategy in list)
                {
                    AddOrUpdateStrategy(strategy);
                }

                // Then drops parent rows whose ID is missing from the list. Rows are collected
                // first, because removing items while enumerating an ObservableCollection throws
                // InvalidOperationException.
                List<DiyArbitrageStrategyVM> removeVMs = new List<DiyArbitrageStrategyVM>();
                foreach (var posVM in _arbitrageStrategyVMs)
                {
                    // Leg rows are skipped here, because they are removed together with their
                    // parent.
                    var posM = list.Find(r => r.ID == posVM.ID && !posVM.IsDetail);
                    if (posM == null && !posVM.IsDetail)
                    {
                        removeVMs.Add(posVM);
                    }
                }
                foreach (var item in removeVMs)
                {
                    _arbitrageStrategyVMs.Remove(item);
                    // The leg rows are removed by reference through the parent's Children list,
                    // since they sit as separate items in the flat collection.
                    foreach (var child in item.Children)
                    {
                        _arbitrageStrategyVMs.Remove(child);
                    }
                }
            });
        }

        /// <summary>
        /// Like the other handlers, this one updates the view models only through the
        /// dispatcher.
        /// </summary>
        private void Instance_StrategyRunning(DiyArbiStrategy strategy)
        {
            if (strategy.BrokerAccount != _brokerAccount)
            {
                return;
            }

            this.Dispatcher.InvokeAsync(() =>
            {
            // Looks up the parent row on the UI thread at run time, so it sees rows added by
            // earlier queued updates.
            var vm = _arbitrageStrategyVMs.FirstOrDefault(r => r.BrokerAccount == strategy.BrokerAccount
                && r.ID == strategy.ID && !r.IsDetail);

            // A strategy that has no row yet is not added here; its progress is dropped until
            // another event creates the row.
            if (vm == null)
            {
                return;
            }

            var tempDict = new Dictionary<string, int>();
            foreach (var leg in strategy.OrderList)
            {
                // Legs are matched by instrument id, because Name holds the instrument id on leg
                // rows.
                var child = vm.Children.Find(r => r.Name == leg.OrderCode.InstrumentId);
                if (child != null)
                {
                    if (leg.OrderTime != DateTime.MinValue)
                    {
                        child.CreateTime = leg.OrderTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    child.Filled = leg.TotalFilled;
                    // Uses the parent row's status, so once AddOrUpdateStrategy has marked it
                    // Finish, the legs keep the finished text.
                    child.StrategyStatusMsg = GetChildStatusMsg(vm.StrategyStatus, child.TotalQuantity, leg.TotalOrdered, leg.TotalFilled);
                    tempDict[leg.OrderCode.InstrumentId] = leg.TotalFilled;
                }
            }
            // Recomputes the parent's Filled the same way as ConvertToStrategyVM.
            int filled = Flight.BusinessModule.DiyArbitrageTrade.DiyArbiTradeHelper.GetCompleteParts(tempDict, strategy.GetOrderedList());
            vm.Filled = filled;
            });
        }
        private void _qryArbitrageDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Cancels the grid's own sort for every column; only the two columns below have a
            // direction recorded.
            e.Handled = true;

            var column = e.Column;

            if (column.SortMemberPath != "StrategyStatusMsg"
                && column.SortMemberPath != "CreateTime")
            { 
                return;
            }
            _sortedColumn = column;
            // Toggles the arrow: an unsorted or ascending column becomes descending, and a
            // descending column becomes ascending. Example: clicks on a fresh column give
            // descending, then ascending, then descending.
            column.SortDirection = column.SortDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            if (column.SortDirection == ListSortDirection.Ascending)
            {
                sortDirectionAscending = true;
            }
            else
            {
                sortDirectionAscending = false;
            }
        }

        private void _qryArbitrageDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the clicked element to its cell; a press outside any
            // cell leaves the method.
            DependencyObject originalSource = (DependencyObject)e.OriginalSource;

            while (originalSource != null && !(originalSource is DataGridCell))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }

            if (originalSource == null)
            {
                return;
            }

            DataGridCell cell = originalSource as DataGridCell;
            // Presses in the operation-button column are ignored, so they do not toggle the group.
            if (cell.Column?.Header?.ToString()?.Contains("操作") == true)
            {
                return;
            }

            if (sender is DataGrid g)
            {
                if (!(cell.DataContext is DiyArbitrageStrategyVM vm))
                {
                    return;
                }

                // The preview event fires before the selection changes, so the first press only
                // selects a parent row. A later press on the already selected parent toggles its
                // legs.
                if (!vm.IsDetail)
                {
                    if (g.SelectedItem == vm)
                    {
                        //双击收起分组
                        ExpandCollapsed(!vm.IsExpand);
                    }
                }
            }
        }

        /// <summary>
        /// 执行行操作
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="oprateButtonType"></param>
        public void ExecuteOprate(string symbol, OprateButtonType oprateButtonType)
        {
            // The symbol is not used; the target row is taken from the mouse position instead.
            ExecuteOprateCellClick(oprateButtonType);
        }

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="oprateButtonType"></param>
        private void ExecuteOprateCellClick(OprateButtonType oprateButtonType)
        {
            // Hit-tests at the pointer and takes the view model from the hit element's
            // DataContext. A leg row carries its parent's account and ID, so a button on a leg row
            // acts on the whole strategy.
            Point mousePosition = Mouse.GetPosition(_qryArbitrageDataGrid);
            var vm = _qryArbitrageDataGrid.InputHitTest(mousePosition) as FrameworkElement;
            if (vm == null)
            {
                return;
            }
            var detailStategy = vm.DataContext as DiyArbitrageStrategyVM;
            if (detailStategy == null)
            {
                return;
            }


            switch (oprateButtonType)
            {
                // Pause maps to the manager's Stop command.
                case OprateButtonType.Pause:
                    DiyArbiStrategyManager.Instance.SetStrategyStatus(
                            detailStategy.BrokerAccount, detailStategy.ID, SmartTradeBtnType.Stop);
                    break;

                case OprateButtonType.Start:
                    DiyArbiStrategyManager.Instance.SetStrategyStatus(
                            detailStategy.BrokerAccount, detailStategy.ID, SmartTradeBtnType.Start);
                    break;

                case OprateButtonType.End:
                    DiyArbiStrategyManager.Instance.SetStrategyStatus(
                            detailStategy.BrokerAccount, detailStategy.ID, SmartTradeBtnType.End);
                    break;

                case OprateButtonType.Delete:
                    DiyArbiStrategyManager.Instance.SetStrategyStatus(
                            detailStategy.BrokerAccount, detailStategy.ID, SmartTradeBtnType.Delete);
                    DiyArbiStrategyManager.Instance.DeleteStrategy(
                        detailStategy.BrokerAccount, detailStategy.ID);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 行操作按钮
        /// </summary>
        /// <returns></returns>
        public List<OprateButtonType> GetRowOprateButtonType(string symbol)
        {
            // Every row gets the same four buttons, whatever its symbol or status.
            List<OprateButtonType> oprateButtons = new List<OprateButtonType>();

            oprateButtons.Add(OprateButtonType.Pause);
            oprateButtons.Add(OprateButtonType.Start);
            oprateButtons.Add(OprateButtonType.End);
            oprateButtons.Add(OprateButtonType.Delete);

            return oprateButtons;
        }

        #endregion

        #region
        public void ExpandCollapsed(bool isExpand)
        {
            // Queued at Background priority, so it runs after input work already queued. It acts
            // on the grid's SelectedValue at that time, not on a row passed in.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(async () =>
            {
                var strategyVM = _qryArbitrageDataGrid.SelectedValue as DiyArbitrageStrategyVM;
                if (strategyVM == null)
                {
                    return;
                }
                // The flag is stored on the parent so the next toggle inverts it. Only the
                // children's RowVisibility changes; the parent row stays visible.
                strategyVM.IsExpand = isExpand;
                if (strategyVM.Children != null && strategyVM.Children.Any())
                {
                    foreach (var vm in strategyVM.Children)
                    {
                        vm.RowVisibility = (isExpand == true) ? Visibility.Visible : Visibility.Hidden;
                    }
                }
            }));
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="searchText"></param>
        public void Search(string searchText)
        {
            // Only parent rows are tested; a group matches when its own name or any leg name
            // matches.
            foreach (var strategyVM in _arbitrageStrategyVMs)
            {
                if (!strategyVM.IsDetail)
                {
                    #region 每组搜索

                    // The candidates for each name are its full pinyin spelling, its initials and
                    // the raw name.
                    List<string> matchNames = new List<string>();
                    foreach (var childVM in strategyVM.Children)
                    {
                        matchNames.Add(childVM.Name.GetAllSpell());
                        matchNames.Add(childVM.Name.GetFirstSpell());
                        matchNames.Add(childVM.Name);
                    }
                    strategyVM.Name.GetAllSpell();
                    strategyVM.Name.GetFirstSpell();
                    matchNames.Add(strategyVM.Name.GetAllSpell());
                    matchNames.Add(strategyVM.Name.GetFirstSpell());
                    matchNames.Add(strategyVM.Name);
                    var isMatch = false;
                    foreach (var matchName in matchNames)
                    {
                        // Case-insensitive substring match; the first hit ends the loop.
                        if (matchName.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                        {
                            isMatch = true;
                            break;
                        }
                    }

                    // 匹配，显示
                    if (string.IsNullOrEmpty(searchText) | isMatch)
                    {
                        strategyVM.RowVisibility = Visibility.Visible;
                    }
                    else
                    {
                        // 不匹配，隐藏
                        strategyVM.RowVisibility = Visibility.Hidden;
                        foreach (var childVM in strategyVM.Children)
                        {
                            childVM.RowVisibility = Visibility.Hidden;
                        }
                    }
                    #endregion
                }
            }
        }

        public void Dispose()
        {
            // Detaches from the singleton manager. Until then, the manager keeps this control
            // alive and its handlers keep running.
            DiyArbiStrategyManager.Instance.StrategyStatusChanged -= Instance_StrategyUpdated;

            DiyArbiStrategyManager.Instance.StrategyListUpdated -= Instance_StrategyListUpdated;

            DiyArbiStrategyManager.Instance.StrategyRunning -= Instance_StrategyRunning;
        }
        #endregion
    }
}
