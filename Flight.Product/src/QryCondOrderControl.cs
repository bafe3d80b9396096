/*
 * Lists cloud conditional orders for the accounts the base class returns for futures, in a
 * DataGrid whose rows come from a DataTable. Request clears the cached order list and starts one
 * query per account without waiting. Each QryCondiOrder reply replaces that account's cached
 * orders, and each CondiOrderChanged push replaces one order by ConditionID. Every change ends in
 * UpdateCondOrderByUI. That method filters the cache through GetDisplayOrders, rebuilds and
 * re-sorts the table, then reports the row count. _updateLock guards the cache for the query
 * replies, the service pushes and the UI reads. Buttons and menu items carry a CondOrderOpType
 * tag. Operate picks the target orders, and Send issues the service calls one order at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using CbasCenter = Flight.Sdk.CbasCenter;

namespace Flight.Product
{
    /// <summary>
    /// 条件单查询控件: the cloud conditional orders of one account or of a trade group's accounts,
    /// shown by tab (not triggered, triggered, invalid, or all), with the operations of the bottom
    /// buttons and the context menu (CondOrderOpType) sent through the condition order service.
    /// </summary>
    public class QryCondOrderControl : QryMultiAccountControl, IDisposable
    {
        /// <summary>The count of rows the current tab shows, raised after each refresh.</summary>
        public event Action<ConditionStatus, int> SetSelectText;

        /// <summary>The contract of the selected row.</summary>
        public event Action<string> SymbolSelectionChanged;

        /// <summary>
        /// Compared with the CondOrderWidget name to decide IsDiyWidget; also the key under which
        /// column and sort settings are loaded.
        /// </summary>
        private readonly string widgetConfigKey;
        /// <summary>
        /// Not readonly because QueryStyle.GenerateDataGrid receives it by ref.
        /// </summary>
        private DataGrid dataGrid = new DataGrid { Name = "QryCondOrderControl" };
        /// <summary>
        /// One RowValue column per ColumnConfig, named by its Name; BuildRow fills cells by those
        /// same names.
        /// </summary>
        private readonly DataTable dataTable = new DataTable();
        private readonly DockPanel panelOperateBtns = new DockPanel { LastChildFill = false, Height = 38 };
        /// <summary>
        /// Guards _condiOrders and the table rebuild, since replies and service pushes may arrive
        /// off the UI thread while the grid reads the cache.
        /// </summary>
        private readonly object _updateLock = new object();
        /// <summary>
        /// Merged orders of every queried account. Pushed orders are kept only when they belong to
        /// the current tab, and queried ones are filtered again at display time.
        /// </summary>
        private List<CondiOrderInfo> _condiOrders = new List<CondiOrderInfo>();
        /// <summary>
        /// The tab being shown; Running stands for the not-triggered tab and is also the status
        /// sent with each query.
        /// </summary>
        private ConditionStatus _currentStatus = ConditionStatus.Running;
        private ProductClass _productClass = ProductClass.Futures;
        private IPositionFilter _customProductClassFilter;
        private string _currentLinkSymbol = string.Empty;
        /// <summary>
        /// Sort state; the column ID and direction are loaded from the saved config in the
        /// constructor and written back by DataGrid_Sorting.
        /// </summary>
        private DataGridColumn sortedColumn = null;
        private string sortedColumnID = null;
        private bool sortDirectionAscending = true;

        /// <summary>
        /// The Names here are the keys BuildRow writes and GetSelectedOrders reads ("编号" carries
        /// the ConditionID). SetFilter toggles "触发时间" and "执行结果"; other Collapsed columns stay
        /// hidden by default.
        /// </summary>
        private readonly ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
            new ColumnConfig(){ID=0,Name="编号",Width=60,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=1,Name="设置时间",Width=135,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=2,Name="状态",Width=60,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=3,Name="合约",Width=70,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,ColumnStyle=ColumnStyleType.CtrlToSkip},
            new ColumnConfig(){ID=4,Name="条件",Width=160,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=5,Name="买卖",Width=40,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=6,Name="开平",Width=40,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=7,Name="委托价",Width=80,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=8,Name="手数",Width=40,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=9,Name="有效期",Width=90,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=10,Name="触发时间",Width=135,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=11,Name="执行结果",Width=200,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=12,Name="账户",Width=146,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,SequenceNumber=0,Visibility=Visibility.Collapsed,ColumnStyle=ColumnStyleType.DblClickToSkip},
            new ColumnConfig(){ID=13,Name="期商账号",Width=1,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=14,Name="账户编号",Width=1,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=15,Name="品种",Width=65,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,SequenceNumber=3},
        };

        /// <summary>是否DIY小部件</summary>
        private bool IsDiyWidget => widgetConfigKey != QueryConfigsManager.QueryWidgetName.CondOrderWidget.ToString();

        public QryCondOrderControl(string configKey, TradeGroup group = null, BrokerAccount account = null,
            MultiDataGroupType groupType = MultiDataGroupType.Collection, TableGroupControl groupControl = null) : base(group, account, groupType, groupControl)
        {
            widgetConfigKey = configKey;
            // Loads saved column settings into columnConfigs and the saved sort through the ref
            // arguments; it runs before InitDataGrid so the grid is generated from them.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.CondOrderWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);

            var mainPanel = new DockPanel { LastChildFill = true };
            mainPanel.SetBackgroundKey(BrushKeys.F1);
            AddOperateButton(CondOrderOpType.Cancel);
            AddOperateButton(CondOrderOpType.Modify);
            AddOperateButton(CondOrderOpType.Start);
            AddOperateButton(CondOrderOpType.Pause);
            AddOperateButton(CondOrderOpType.ReActive);
            AddOperateButton(CondOrderOpType.Delete);
            // Docked before the grid is added, so the grid, added last to a LastChildFill panel,
            // takes the remaining space.
            mainPanel.AddChildFLight(panelOperateBtns, Dock.Bottom);

            InitDataGrid();
            mainPanel.Children.Add(dataGrid);
            Content = mainPanel;
            // No selection yet, so buttons are only shown or hidden for the starting Running tab
            // and all are enabled.
            SetOperateButtons();

            IsVisibleChanged += OnVisibleChanged;
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged += CondiOrderOp_CondiOrderChanged;
            AppService.GetService<IConditionRequestService>().Inited += CondiRequest_Inited;
            SetDataGrid(dataGrid, columnConfigs);
        }

        /// <summary>
        /// The contract linked from the owning widget: while set, only its orders are shown.
        /// </summary>
        public string CurrentLinkSymbol
        {
            get => _currentLinkSymbol;
            set
            {
                // Null is stored as empty, which GetDisplayOrders treats as no link filter.
                _currentLinkSymbol = value ?? string.Empty;
                // Only re-filters the cached orders; no new query is sent.
                UpdateCondOrderByUI();
            }
        }

        public void Dispose()
        {
            dataTable.Dispose();
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged -= CondiOrderOp_CondiOrderChanged;
            AppService.GetService<IConditionRequestService>().Inited -= CondiRequest_Inited;
        }

        /// <summary>
        /// Declared with `new`, so it runs only when called through this type; a hidden control is
        /// instead requeried when it is shown again.
        /// </summary>
        public new void ChangeAccount(TradeGroup group, BrokerAccount account)
        {
            base.ChangeAccount(group, account);
            if (IsVisible)
            {
                Request(nameof(ChangeAccount));
            }
        }

        public new void SetGroupType(MultiDataGroupType groupType, BrokerAccount account)
        {
            base.SetGroupType(groupType, account);
            // The group type only changes the display filter, so the cache is redrawn without a
            // query.
            UpdateCondOrderByUI();
        }

        public override void SetVariety(string varietyCode)
        {
            // The variety is read from GroupControl.VarietyCode inside GetDisplayOrders, not from
            // the argument.
            UpdateCondOrderByUI();
        }

        public void UpdateProductClass(ProductClass productClass)
        {
            // Used both as the product class sent with queries (except the merged standard widget)
            // and as the display filter in IsVisibleProductClass.
            _productClass = productClass;
            if (IsVisible)
            {
                Request(nameof(UpdateProductClass));
            }
        }

        /// <summary>设置自定义产品类型过滤条件，默认使用交易界面选中的产品类型</summary>
        public void SetCustomProductClassFilter(IPositionFilter filter)
        {
            // Consulted only by a DIY widget in IsVisibleProductClass; setting it does not redraw.
            _customProductClassFilter = filter;
        }

        /// <summary>设置过滤条件: which tab the grid shows, queried again.</summary>
        public void SetFilter(ConditionStatus conditionStatus)
        {
            _currentStatus = conditionStatus;
            bool pending = conditionStatus == ConditionStatus.Running;
            // Trigger time and result columns appear on every tab except not-triggered.
            QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, pending ? Visibility.Collapsed : Visibility.Visible, "触发时间", "执行结果");
            // Single selection on the not-triggered tab, extended selection on the others.
            dataGrid.SelectionMode = pending ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            SetOperateButtons();
            // Queries even when hidden, unlike ChangeAccount and UpdateProductClass.
            Request(nameof(SetFilter));
        }

        /// <summary>设置条件单按钮栏是否显示</summary>
        public void VisibleBtnBar(bool visable = true)
        {
            panelOperateBtns.Visibility = visable ? Visibility.Visible : Visibility.Collapsed;
        }

        public override void Request(string source)
        {
            lock (_updateLock)
            {
                // Replaced rather than cleared, then drawn at once, so the grid is empty until the
                // accounts' replies come back.
                _condiOrders = new List<CondiOrderInfo>();
            }
            UpdateCondOrderByUI();
            foreach (BrokerAccount account in GetAccounts(ProductClass.Futures))
            {
                // Not awaited: each account's reply is merged in when it arrives.
                QryCondiOrder(_currentStatus, account).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Queries the account's conditional orders of the status; the reply replaces that
        /// account's rows. Accounts the condition service has not initialized are skipped (they are
        /// queried again when it reports them initialized).
        /// </summary>
        public async Task QryCondiOrder(ConditionStatus status, BrokerAccount account)
        {
            if (account == null)
            {
                return;
            }
            // Accounts not yet initialized are skipped here; CondiRequest_Inited queries them once
            // the service reports them initialized.
            if (!AppService.GetService<IConditionRequestService>().GetInitedAccounts().Contains(account))
            {
                LogHelper.Trade.LogWarn($"{nameof(QryCondiOrder)} InitedAccounts is false {account}");
                return;
            }
            // The not-triggered tab looks back a year, the history tabs 30 days.
            int days = status == ConditionStatus.Running ? 365 : 30;
            // The standard widget in merged mode asks for every product class; otherwise only the
            // selected one.
            ProductClass productClass = !IsDiyWidget && TradeViewContext.Current.IsMergedMode ? ProductClass.All : _productClass;
            var res = await AppService.GetService<ICondiOrderOpService>().Get(account, status, days, string.Empty, productClass);
            if (res.IsError)
            {
                LogHelper.Trade.LogError("QryCondiOrder:" + res.ErrorMsg);
                return;
            }
            // A null payload counts as empty, so the account's old orders are still removed.
            var orders = res.Data ?? new List<CondiOrderInfo>();
            lock (_updateLock)
            {
                // Remove-then-add per account keeps repeated replies for the same account from
                // duplicating rows.
                _condiOrders.RemoveAll(x => x.BrokerAccount == account);
                _condiOrders.AddRange(orders);
            }
            // The cache was changed off the UI thread possibly, so the redraw is marshalled
            // through the dispatcher.
            await Dispatcher.InvokeAsync(() => UpdateCondOrderByUI());
        }

        /// <summary>
        /// Whether an order of the status belongs to the tab: not triggered (running, paused, valid,
        /// unverified), triggered (triggered or sent to the exchange in any fill state), invalid
        /// (every other end), or all. The trade window's tabs name them Untriggered, Matched and
        /// Expired, the DIY widget's Untouch, Distribute and Invalid.
        /// </summary>
        internal static bool IsInTab(ConditionStatus tab, ConditionStatus status)
        {
            bool pending = status == ConditionStatus.Running || status == ConditionStatus.Paused
                || status == ConditionStatus.Valid || status == ConditionStatus.Unverified;
            bool triggered = status == ConditionStatus.Triggered || status == ConditionStatus.HasOrder || status == ConditionStatus.PartTraded
                || status == ConditionStatus.AllTraded || status == ConditionStatus.NotTraded || status == ConditionStatus.PartCanceled;
            if (tab == ConditionStatus.Running)
            {
                return pending;
            }
            if (tab == ConditionStatus.Triggered || tab == ConditionStatus.Triggered)
            {
                return triggered;
            }
            if (tab == ConditionStatus.Error || tab == ConditionStatus.Expired)
            {
                return !pending && !triggered;
            }
            // Any other tab value, such as the all tab, accepts every status.
            return true;
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // No query while embedding or when the control is being hidden.
            if (AppManager.GetInstance().IsEmbeding || !(bool)e.NewValue)
            {
                return;
            }
            Request("OnVisible");
        }

        private void CondiRequest_Inited(BrokerAccount account, bool success)
        {
            // Only successful initializations of accounts this control shows; visibility is
            // checked again on the dispatcher because it may have changed by then.
            if (success && GetAccounts(ProductClass.Futures).Contains(account))
            {
                Dispatcher.InvokeAsync(() =>
                {
                    if (IsVisible)
                    {
                        QryCondiOrder(_currentStatus, account).ConfigureAwait(false);
                    }
                });
            }
        }

        private void CondiOrderOp_CondiOrderChanged(BrokerAccount account, CondiOrderInfo order)
        {
            // Pushes for accounts outside the current set are ignored.
            if (order == null || !GetAccounts(ProductClass.Futures).Contains(account))
            {
                return;
            }
            lock (_updateLock)
            {
                // Matched by ConditionID and removed first, so a status change that leaves the tab
                // drops the order. For example, a Running order that becomes Triggered disappears
                // from the not-triggered tab and is not reinserted.
                _condiOrders.RemoveAll(x => x.ConditionID == order.ConditionID);
                if (order.CondiOrderStatus != ConditionStatus.Deleted && IsInTab(_currentStatus, order.CondiOrderStatus))
                {
                    // Position 0 does not decide the displayed order; GetDisplayOrders sorts by
                    // ModifyTime.
                    _condiOrders.Insert(0, order);
                }
            }
            Dispatcher.InvokeAsync(() => UpdateCondOrderByUI());
        }

        #region 表格
        private void InitDataGrid()
        {
            Dictionary<string, string> columnsMap = new Dictionary<string, string> { { "账户", "期商账号" } };
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid, true, columnsMap);
            foreach (ColumnConfig config in columnConfigs)
            {
                dataTable.Columns.Add(new DataColumn(config.Name, typeof(RowValue)));
            }
            dataGrid.ItemsSource = dataTable.DefaultView;
            dataGrid.SelectionMode = DataGridSelectionMode.Single;
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;
            dataGrid.MouseDoubleClick += DataGrid_MouseDoubleClick;
            dataGrid.Sorting += DataGrid_Sorting;
            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
            dataGrid.ContextMenu = new ContextMenu();
            // One item for every CondOrderOpType value, including Refresh and the contract and all
            // variants; SetMenuItems decides visibility and enabling each time the menu opens.
            foreach (CondOrderOpType opType in Enum.GetValues(typeof(CondOrderOpType)))
            {
                var item = new MenuItem { Header = opType.GetEnumDescription(), Tag = opType };
                item.Click += (s, e) => Operate(opType);
                dataGrid.ContextMenu.Items.Add(item);
            }
            dataGrid.ContextMenu.Opened += (s, e) => SetMenuItems();
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // Reapplies the saved sort once the columns exist.
            RestoreSort(dataGrid, dataTable, columnConfigs, widgetConfigKey, sortedColumnID, sortDirectionAscending, ref sortedColumn, false);
        }

        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Remembers the clicked column and direction, so UpdateCondOrderByUI can re-sort after
            // each rebuild.
            sortedColumnID = SortByHeader(e, dataTable, columnConfigs, ref sortedColumn, out sortDirectionAscending, false);
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first selected order decides button enabling; with no selection every
            // visible button is enabled.
            var order = GetSelectedOrders().FirstOrDefault();
            SetOperateButtons(order);
            if (order != null)
            {
                SymbolSelectionChanged?.Invoke(order.Symbol);
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on a not-triggered order opens it for modification.
            if (_currentStatus == ConditionStatus.Running && GetSelectedOrders().Count > 0)
            {
                Operate(CondOrderOpType.Modify);
            }
        }

        private void UpdateCondOrderByUI()
        {
            lock (_updateLock)
            {
                if (SelectedGroup != null)
                {
                    // The variety list comes from all cached orders, not only those displayed.
                    GroupControl?.UpdateVarietyList(_condiOrders.Select(x => x.Symbol).ToList());
                }
                // Load mode suspends the table's notifications and index maintenance while all
                // rows are rewritten.
                dataTable.BeginLoadData();
                QueryStyle.UpdateDataTable(dataTable, GetDisplayOrders(), BuildRow);
                if (sortedColumn != null)
                {
                    // The rebuilt rows lose their order, so the remembered sort is applied again.
                    QueryStyle.SortDataTable(dataTable, sortedColumn, ref sortedColumn, columnConfigs, false);
                }
                dataTable.EndLoadData();
            }
            // Raised outside the lock with the count of rows actually displayed.
            SetSelectText?.Invoke(_currentStatus, dataTable.Rows.Count);
        }

        /// <summary>
        /// The orders the grid shows: those of the tab and the visible product classes, newest
        /// first, narrowed to the selected account, the group's variety and the linked contract.
        /// </summary>
        private List<CondiOrderInfo> GetDisplayOrders()
        {
            var orders = _condiOrders.Where(x => IsInTab(_currentStatus, x.CondiOrderStatus) && IsVisibleProductClass(x.ProductClass))
                .OrderByDescending(x => x.ModifyTime).ToList();
            // In Specified group mode only the selected account's orders remain.
            if (DataGroupType == MultiDataGroupType.Specified && SelectedAccount != null)
            {
                orders = orders.FindAll(x => x.BrokerAccount == SelectedAccount);
            }
            if (SelectedGroup != null && !string.IsNullOrEmpty(GroupControl?.VarietyCode))
            {
                // The variety is derived from each order's symbol through Code_F and compared with
                // the group control's code.
                orders = orders.FindAll(x => new Code_F(x.Symbol).GetVarietyCode() == GroupControl.VarietyCode);
            }
            if (!string.IsNullOrEmpty(_currentLinkSymbol))
            {
                orders = orders.FindAll(x => x.Symbol == _currentLinkSymbol);
            }
            return orders;
        }

        private bool IsVisibleProductClass(ProductClass productClass)
        {
            if (IsDiyWidget && _customProductClassFilter != null)
            {
                // For a DIY widget with its own filter, a MergedPositionFilter accepts every
                // class; any other filter decides per class.
                return _customProductClassFilter is MergedPositionFilter || _customProductClassFilter.IncludesProductClass(productClass);
            }
            if (!IsDiyWidget && TradeViewContext.Current.IsMergedMode)
            {
                return true;
            }
            // Otherwise only orders of exactly the selected product class are shown.
            return _productClass == productClass;
        }

        private void BuildRow(DataRow row, CondiOrderInfo data)
        {
            // Every cell uses this brush except the side column and a failed result.
            string brushKey = BrushKeys.C1;
            row["账户编号"] = new RowValue(data.BrokerAccount.GetUniqueAccountID(), brushKey);
            row["期商账号"] = new RowValue(CompanyCollection.GetBrokerAccountName(data.BrokerAccount), brushKey);
            row["账户"] = new RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(data.BrokerAccount), brushKey);
            row["编号"] = new RowValue(data.ConditionID, brushKey);
            row["设置时间"] = new RowValue(data.ModifyTime.ToString("yyyy-MM-dd HH:mm:ss"), brushKey);
            row["状态"] = new RowValue(data.CondiOrderStatus.GetEnumDescription(), brushKey);
            row["合约"] = new RowValue(data.Symbol, brushKey);
            row["品种"] = new RowValue(new Code_F(data.Symbol).GetVarietyChineseName(), brushKey);
            string condition = $"{data.ConditionType.GetEnumDescription()} {data.Condition}";
            if (!string.IsNullOrEmpty(data.ConditionAdded))
            {
                condition += $" {data.ConditionAdded}";
            }
            row["条件"] = new RowValue(condition, brushKey);
            row["买卖"] = new RowValue(data.OrderSide.GetEnumDescription(), QueryStyle.GetBrushKey(data.OrderSide));
            row["开平"] = new RowValue(data.Offset.GetEnumDescription(), brushKey);
            // A limit order shows its price; other order types show their type's name.
            string price = data.OrderType == OrderType.LMT ? $"指定价：{data.OrderPrice}" : Flight.Base.CondiOrderData.GetOrderType(data.OrderType);
            row["委托价"] = new RowValue(price, brushKey);
            row["手数"] = new RowValue(data.Volume, brushKey);
            row["有效期"] = new RowValue(Flight.Base.CondiOrderData.GetValidDay(data.ValidDays), brushKey);
            row["触发时间"] = new RowValue(data.TriggerTime, brushKey);
            // The result cell is written only for statuses outside the not-triggered group. For
            // example, AllTraded with no ErrorMsg shows the status text, and one with an ErrorMsg
            // shows the failure prefix and message in the DataFall brush.
            if (!IsInTab(ConditionStatus.Running, data.CondiOrderStatus))
            {
                bool failed = !string.IsNullOrEmpty(data.ErrorMsg);
                row["执行结果"] = new RowValue(failed ? "委托失败：" + data.ErrorMsg : data.CondiOrderStatus.GetEnumDescription(),
                    failed ? BrushKeys.DataFall : brushKey);
            }
        }
        #endregion

        #region 操作
        private void AddOperateButton(CondOrderOpType opType)
        {
            // The Tag lets SetOperateButtons find each button's operation type.
            var btn = new OperateButton
            {
                Content = opType.GetEnumDescription().Trim(),
                Tag = opType,
                Focusable = false,
                Margin = new Thickness(4, 0, 4, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            btn.Click += (s, e) => Operate(opType);
            panelOperateBtns.AddChildFLight(btn, Dock.Right);
        }

        /// <summary>
        /// The not-triggered tab offers pause, start, modify and cancel; the history tabs delete,
        /// and the invalid tab also reactivates. A selected running order cannot be started, nor a
        /// paused one paused.
        /// </summary>
        private void SetOperateButtons(CondiOrderInfo selected = null)
        {
            foreach (var child in panelOperateBtns.Children)
            {
                if (child is Button btn && btn.Tag is CondOrderOpType opType)
                {
                    btn.Visibility = IsOperationOfTab(opType) ? Visibility.Visible : Visibility.Collapsed;
                    // For example, a selected Paused order disables Pause but leaves Start
                    // enabled; with no selection, both comparisons fail and the button is enabled.
                    btn.IsEnabled = !(selected?.CondiOrderStatus == ConditionStatus.Paused && opType == CondOrderOpType.Pause)
                        && !(selected?.CondiOrderStatus == ConditionStatus.Running && opType == CondOrderOpType.Start);
                }
            }
        }

        private void SetMenuItems()
        {
            bool hasSelection = GetSelectedOrders().Count > 0;
            foreach (var item in dataGrid.ContextMenu.Items)
            {
                if (item is MenuItem menuItem && menuItem.Tag is CondOrderOpType opType)
                {
                    menuItem.Visibility = IsOperationOfTab(opType) ? Visibility.Visible : Visibility.Collapsed;
                    // Refresh is always enabled. Other items need rows, plus a selection unless
                    // they act on all. With rows but nothing selected, CancelAll is enabled and
                    // Cancel is not.
                    menuItem.IsEnabled = opType == CondOrderOpType.Refresh || (dataTable.Rows.Count > 0 && (hasSelection || IsAllOperation(opType)));
                }
            }
        }

        private bool IsOperationOfTab(CondOrderOpType opType)
        {
            if (opType == CondOrderOpType.Refresh)
            {
                return true;
            }
            // Delete, DeleteAll and ReActive are the history operations.
            bool historyOperation = opType == CondOrderOpType.Delete || opType == CondOrderOpType.DeleteAll || opType == CondOrderOpType.ReActive;
            if (_currentStatus == ConditionStatus.Running)
            {
                // On the not-triggered tab everything but the history operations is offered.
                return !historyOperation;
            }
            if (opType == CondOrderOpType.ReActive)
            {
                return _currentStatus == ConditionStatus.Error || _currentStatus == ConditionStatus.Expired;
            }
            // On any other history tab, only Delete and DeleteAll remain.
            return historyOperation;
        }

        private static bool IsAllOperation(CondOrderOpType opType)
        {
            return opType == CondOrderOpType.PauseAll || opType == CondOrderOpType.StartAll
                || opType == CondOrderOpType.CancelAll || opType == CondOrderOpType.DeleteAll;
        }

        private List<CondiOrderInfo> GetSelectedOrders()
        {
            var selected = new List<CondiOrderInfo>();
            lock (_updateLock)
            {
                foreach (object item in dataGrid.SelectedItems)
                {
                    // Each selected row is matched to the cached order by the string form of its
                    // "编号" cell; rows with no matching ConditionID are skipped.
                    string id = (item as DataRowView)?.Row["编号"]?.ToString();
                    var order = _condiOrders.Find(x => x.ConditionID == id);
                    if (order != null)
                    {
                        selected.Add(order);
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Async void, so every failure is caught and logged here instead of escaping to the
        /// dispatcher.
        /// </summary>
        private async void Operate(CondOrderOpType opType)
        {
            try
            {
                // Reported for every operation before any branch runs.
                CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "条件单", opType.GetEnumDescription().Trim());
                if (opType == CondOrderOpType.Refresh)
                {
                    Request(nameof(CondOrderOpType.Refresh));
                    return;
                }
                List<CondiOrderInfo> shown;
                lock (_updateLock)
                {
                    // Taken under the lock because GetDisplayOrders enumerates the cache. The all
                    // variants act on exactly what the grid shows, with every filter applied.
                    shown = GetDisplayOrders();
                }
                if (IsAllOperation(opType))
                {
                    await Send(opType, shown);
                    return;
                }
                var selected = GetSelectedOrders();
                if (selected.Count == 0)
                {
                    MessageTipWindowShow.GlobalTipShow("请选择指定的云条件单");
                    return;
                }
                switch (opType)
                {
                    case CondOrderOpType.Modify:
                    case CondOrderOpType.ReActive:
                        // The window edits a deep copy, so the cached order is untouched until the
                        // service reports the change.
                        var order = FlightHelpers.DeepCopy(selected.First());
                        var window = new SetCondOrderWindow(order, opType == CondOrderOpType.Modify ? SetCondOrderType.Modify : SetCondOrderType.ReActive, SelectedGroup != null);
                        window.Owner = GetParentWindow();
                        window.Show();
                        return;
                    case CondOrderOpType.PauseContract:
                    case CondOrderOpType.StartContract:
                    case CondOrderOpType.CancelContract:
                        // The contract variants act on every displayed order sharing the first
                        // selected order's symbol.
                        await Send(opType, shown.FindAll(x => x.Symbol == selected.First().Symbol));
                        return;
                    default:
                        await Send(opType, selected);
                        return;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryCondOrderControl.Operate", $"{ex}");
            }
        }

        /// <summary>
        /// Sends the operation for each order; a batch over several accounts passes each order's
        /// parent order. The first error that cannot be skipped is shown and ends the batch.
        /// </summary>
        private async Task Send(CondOrderOpType opType, List<CondiOrderInfo> orders)
        {
            var service = AppService.GetService<ICondiOrderOpService>();
            // For example, orders from accounts A and B make multiAccounts true and each looks up
            // its parent order by ParentOrderID; orders of a single account pass null.
            bool multiAccounts = orders.Select(x => x.BrokerAccount).Distinct().Count() > 1;
            // Calls are awaited one at a time, so a stopping error leaves the remaining orders
            // unsent.
            foreach (var order in orders)
            {
                ParentOrder parentOrder = multiAccounts ? AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrderByID(order.ParentOrderID) : null;
                ResultInfo res;
                switch (opType)
                {
                    case CondOrderOpType.Pause:
                    case CondOrderOpType.PauseContract:
                    case CondOrderOpType.PauseAll:
                        res = await service.Pause(order.BrokerAccount, order.ConditionID, parentOrder);
                        break;
                    case CondOrderOpType.Start:
                    case CondOrderOpType.StartContract:
                    case CondOrderOpType.StartAll:
                        res = await service.Start(order.BrokerAccount, order.ConditionID, parentOrder);
                        break;
                    case CondOrderOpType.Cancel:
                    case CondOrderOpType.CancelContract:
                    case CondOrderOpType.CancelAll:
                        res = await service.Cancel(order.BrokerAccount, order.ConditionID, parentOrder);
                        break;
                    default:
                        // Delete, DeleteAll and any other operation reaching Send go to Remove.
                        res = await service.Remove(order.BrokerAccount, order.ConditionID, parentOrder);
                        break;
                }
                if (res.IsError && !ConditionHelper.CanSkipError(res.ErrorNo))
                {
                    MessageTipWindowShow.GlobalTipShow(res.ErrorMsg);
                    break;
                }
            }
        }

        private Window GetParentWindow()
        {
            // A DIY widget's dialogs are owned by its own hosting window, the standard widget's by
            // the application's parent window.
            return IsDiyWidget ? Window.GetWindow(this) : AppManager.GetInstance().ParentWindow;
        }
        #endregion
    }
}
