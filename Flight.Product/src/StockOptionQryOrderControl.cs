/*
 * Shows stock option orders (and, after UpdateProductClass, other product classes) in a DataGrid
 * bound to a DataTable: one table column per ColumnConfig, each cell a RowValue. Order lists come
 * from ITradeDataCenterService. Visibility, account, group, variety and filter changes, and
 * OrderDataChanged events, all go through UpdateItems, which replaces or merges _orderInfos under
 * objLock and then calls UpdateTable. UpdateTable filters by FilterType and product class,
 * rebuilds rows through BuildRow and re-applies the last sort. Double-click, context-menu items
 * and bottom buttons map the selected row back to an OrderInfo through GetSelectedOrder and pass
 * it to QryOpenOrderOperate. The sort column and direction are saved per widget config key, and
 * Dispose must run to detach from the service event the constructor subscribes to.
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

using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;

using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;

using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 股票期权委托菜单
    /// </summary>
    class StockOptionQryOrderControl : QryMultiAccountControl, IDisposable
    {
        /// <summary>
        /// Passed by ref to QueryStyle.GenerateDataGrid in InitDataGrid, so grid event handlers are
        /// attached only after that call.
        /// </summary>
        private DataGrid dataGrid = new DataGrid() { Name = "QryOrderControl" };
        /// <summary>
        /// Gets one RowValue column per ColumnConfig, named by its Name; BuildRow writes cells by
        /// these names, so renaming a config entry must be matched there.
        /// </summary>
        private DataTable dataTable = new DataTable();
        /// <summary>
        /// Root content; LastChildFill lets the grid, added last, take the space left over by the
        /// bottom button panel.
        /// </summary>
        private DockPanel mainPanel = new DockPanel() { LastChildFill = true };
        /// <summary>
        /// Holds the operate buttons; SetFilter and DoFilterChanged collapse it unless the filter
        /// is All or IsOpen.
        /// </summary>
        private DockPanel bottomBtnPanel = new DockPanel() { LastChildFill = false, Height = 38 };
        /// <summary>
        /// Last column sorted, written by ref in QueryStyle.SortDataTable; UpdateTable re-sorts
        /// with it after every refill so new data keeps the user's order.
        /// </summary>
        private DataGridColumn sortedColumn;

        /// <summary>
        /// 上次排序的编号
        /// </summary>
        private string sortedColumnID;

        /// <summary>
        /// 上次排序状态是升序还是降序
        /// </summary>
        private bool sortDirectionAscending = true;

        /// <summary>
        /// 小窗部件配置，每个小窗部件对应一个，没有序号之分
        /// </summary>
        private readonly string widgetConfigKey;

        /// <summary>
        /// 表头配置
        /// </summary>
        private readonly ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
                new ColumnConfig() { ID = 0, Name = "编号", Width = 60, ColumnType = ColumnType.String, Visibility = Visibility.Collapsed },
                new ColumnConfig() { ID = 1, Name = "时间", Width = 65, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
                new ColumnConfig() { ID = 2, Name = "委托时间", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
                new ColumnConfig() { ID = 3, Name = "合约", Width = 100, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, ColumnStyle = ColumnStyleType.SymbolCode },
                new ColumnConfig() { ID = 4, Name = "名称", Width = 100, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
                new ColumnConfig() { ID = 5, Name = "证券代码", Width = 100, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, ColumnStyle = ColumnStyleType.SymbolCode },
                new ColumnConfig() { ID = 6, Name = "证券名称", Width = 120, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
                new ColumnConfig() { ID = 7, Name = "状态", Width = 70, ColumnType = ColumnType.String , Horizontal = HorizontalAlignment.Left},
                new ColumnConfig() { ID = 8, Name = "买卖", Width = 40, ColumnType = ColumnType.String },
                new ColumnConfig() { ID = 9, Name = "开平", Width = 40, ColumnType = ColumnType.String },
                new ColumnConfig() { ID = 10, Name = "委托价", Width = 65, ColumnType = ColumnType.FloatNumber },
                new ColumnConfig() { ID = 11, Name = "委托量", Width = 50, ColumnType = ColumnType.IntNumber },
                new ColumnConfig() { ID = 12, Name = "可撤", Width = 50, ColumnType = ColumnType.IntNumber },
                new ColumnConfig() { ID = 13, Name = "已成交", Width = 50, ColumnType = ColumnType.IntNumber },
                new ColumnConfig() { ID = 14, Name = "成交量", Width = 50, ColumnType = ColumnType.IntNumber },
                new ColumnConfig() { ID = 15, Name = "撤单数量", Width = 80, ColumnType = ColumnType.IntNumber },
                new ColumnConfig() { ID = 16, Name = "单号", Width = 180, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left ,Visibility = Visibility.Collapsed },
                new ColumnConfig() { ID = 17, Name = "已撤单", Width = 50, ColumnType = ColumnType.IntNumber },
                new ColumnConfig() { ID = 18, Name = "主场号", Width = 100, ColumnType = ColumnType.IntNumber},
                new ColumnConfig() { ID = 19, Name = "账户", Width = 146, ColumnType = ColumnType.String , Horizontal = HorizontalAlignment.Left ,SequenceNumber = 0, Visibility = Visibility.Collapsed, ColumnStyle = ColumnStyleType.FetchName},
                new ColumnConfig() { ID = 20, Name = "期商账号", Width = 1, ColumnType = ColumnType.String, Visibility = Visibility.Collapsed },
                new ColumnConfig() { ID = 21, Name = "账户编号", Width = 1, ColumnType = ColumnType.String, Visibility = Visibility.Collapsed },
                new ColumnConfig() { ID = 22, Name = "投保", Width = 45, ColumnType = ColumnType.String , Horizontal = HorizontalAlignment.Left ,SequenceNumber = 12},
                new ColumnConfig() { ID = 23, Name = "品种", Width = 65, ColumnType = ColumnType.String , Horizontal = HorizontalAlignment.Left,SequenceNumber = 2},
        };

        /// <summary>
        /// 当前过滤类型，默认为挂单（委托）
        /// </summary>
        private FilterType _filter = FilterType.IsOpen;

        /// <summary>
        /// 委托信息集合
        /// </summary>
        private List<OrderInfo> _orderInfos = new List<OrderInfo>();

        /// <summary>
        /// Serializes the replace/merge of _orderInfos and the table rebuild in UpdateItems, and
        /// the row inserts in UpdateItem.
        /// </summary>
        private readonly object objLock = new object();

        /// <summary>
        /// 委托操作
        /// </summary>
        private QryOpenOrderOperate _orderOperate = new QryOpenOrderOperate();

        /// <summary>
        /// 产品类型
        /// </summary>
        private ProductClass _productClass = ProductClass.StockOption;

        /// <summary>
        /// False until the first time the control becomes visible; that first showing only loads
        /// cached orders, and later showings also send a fresh request.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Raised after each UpdateItems with the current filter and the number of rows now in the
        /// table.
        /// </summary>
        public event Action<FilterType, int> SetSelectText;

        /// <summary>
        /// 是否是自定义赞口
        /// </summary>
        private bool IsDiyWidget => widgetConfigKey != QueryConfigsManager.QueryWidgetName.StockOptionOrderWidget.ToString();

        /// <summary>
        /// 选中品种发生改变
        /// </summary>
        public event Action<string> SymbolSelectionChanged;

        /// <summary>
        /// 股票期权小窗表示
        /// </summary>
        /// <param name="configKey"></param>
        /// <param name="group"></param>
        /// <param name="account"></param>
        /// <param name="groupType"></param>
        /// <param name="groupControl"></param>
        public StockOptionQryOrderControl(string configKey, TradeGroup group = null, BrokerAccount account = null, MultiDataGroupType groupType = MultiDataGroupType.Collection,
            TableGroupControl groupControl = null) : base(group, account, groupType, groupControl)
        {
            // IsDiyWidget compares this key with the default widget name, which decides whether
            // clicks set the application code and which window is the dialog owner.
            this.widgetConfigKey = configKey;

            // Background comes from a brush resource key rather than a fixed colour.
            mainPanel.SetBackgroundKey(BrushKeys.F1);

            //1、更新、查询配置表
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.StockOptionOrderWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);

            //2、加载 DataGrid
            LoadOperateButton(ProductClass.StockOption);
            // Added before the grid so it docks at the bottom and the grid, added last, fills the
            // rest.
            mainPanel.AddChildFLight(bottomBtnPanel, Dock.Bottom);
            // Creates the grid columns, table columns, event handlers and context menu.
            InitDataGrid();       
            mainPanel.Children.Add(dataGrid);
            Content = mainPanel;
            // Applies the per-product visible column set, overriding the Visibility values held in
            // columnConfigs.
            ChangeColumn(_productClass);

            // Visibility changes trigger reloads; the control does not refresh data while it is
            // hidden.
            IsVisibleChanged += OnVisibleChanged;
            // Live order updates arrive through this service event; Dispose(bool) removes the
            // handler again.
            AppService.GetService<ITradeDataCenterService>().OrderDataChanged += OrderDao_OrderDataChanged;

            SetDataGrid(dataGrid, columnConfigs);

        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern; GC.SuppressFinalize follows the managed cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Releases the backing table; the grid's ItemsSource still points at its DefaultView.
            dataTable.Dispose();
            // Unsubscribing stops the service from calling into this control and keeping it
            // reachable.
            AppService.GetService<ITradeDataCenterService>().OrderDataChanged -= OrderDao_OrderDataChanged;
        }

        #region Private Method

        /// <summary>
        /// 初始化表格
        /// </summary>
        public void InitDataGrid()
        {
            // Pairs the 账户 column with the 期商账号 column for QueryStyle.GenerateDataGrid.
            Dictionary<string, string> assignedAccounts = new Dictionary<string, string>
            {
                {"账户", "期商账号"}
            };
            // Builds the grid columns from columnConfigs for this widget key; the grid is passed
            // by ref, so the field may refer to a different instance afterwards.
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid, true, assignedAccounts, false, true);

            // Column order and names follow columnConfigs exactly, including collapsed columns
            // such as 编号 that GetSelectedOrder reads.
            foreach (var item in columnConfigs)
            {
                // Typed RowValue so every cell carries both its text and a brush key, as set in
                // BuildRow.
                dataTable.Columns.Add(new DataColumn(item.Name, typeof(RowValue)));
            }
            // Binding to DefaultView means sorting and refilling the DataTable is what the grid
            // displays.
            dataGrid.ItemsSource = dataTable.DefaultView;

            dataGrid.PreviewMouseDown += DataGrid_PreviewMouseDown;

            dataGrid.Sorting += GridData_Sorting;
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;
            dataGrid.MouseDoubleClick += DataGrid_MouseDoubleClick;
            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
            dataGrid.LostFocus += DataGrid_LostFocus;
            // Built with the StockOption menu by default; UpdateProductClass rebuilds it for other
            // classes.
            LoadRightButton(ProductClass.StockOption);
        }

        /// <summary>
        /// 丢失焦点，去掉选中状态
        /// </summary>
        private void DataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clearing the selection raises SelectionChanged with index -1, which returns early,
            // so the operate buttons keep their last enabled state.
            if (dataGrid.Items.Count > 0 && dataGrid.SelectedIndex >= 0)
            {
                dataGrid.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Runs once the grid has its columns, so the sort saved in the widget config can be
        /// applied to a real column.
        /// </summary>
        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // sortedColumnID is stored as text; null or non-numeric values skip the restore and
            // leave the table unsorted.
            if (int.TryParse(sortedColumnID, out int ID))
            {
                // Columns are identified by the ColumnConfig stored in each header's Tag, not by
                // header text.
                var column = dataGrid.Columns.FirstOrDefault(x => (x.Header as DataGridColumnHeader).Tag is ColumnConfig columnConfig && columnConfig.ID == ID);
                if (column != null)
                {
                    // Setting SortDirection makes the header arrow match the restored order;
                    // GridData_Sorting toggles from this value on the next click.
                    if (sortDirectionAscending)
                    {
                        column.SortDirection = ListSortDirection.Ascending;
                    }
                    else
                    {
                        column.SortDirection = ListSortDirection.Descending;
                    }
                    // Also stores the column in sortedColumn so later UpdateTable refills keep
                    // this order.
                    QueryStyle.SortDataTable(dataTable, column, ref sortedColumn, columnConfigs);
                }
            }
            //设置列顺序
            QueryConfigsManager.Instance.AddDataGridInDictionary(widgetConfigKey, dataGrid.Columns);
            
        }

        /// <summary>
        /// 双击快速撤单
        /// </summary>
        private async void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Quick cancel only works in the open-orders view; other filters show finished orders.
            if (dataGrid.SelectedIndex < 0 || _filter != FilterType.IsOpen)
                return;
            var orderInfo = GetSelectedOrder();
            if (orderInfo == null)
                return;
            Code_F code = new Code_F(orderInfo.Symbol);
            //统计股票期权小窗双击撤单事件
            CbasCenter.SendCbas(769, FKeyInput.MouseClick, FMouseInput.DoubleClick, new string[] { "委托列表", "双击撤单" });
            //防止误操作
            var messageList = new List<string>() { orderInfo.Symbol, "初始价格", orderInfo.Price.ToString(), orderInfo.Quantity + TradeHelper.GetUintName(orderInfo.Symbol), };
            // The user must confirm the cancel; a false result records the cancel choice and
            // stops.
            if (DialogWindowShow.QuestionAction(orderInfo.ProductClass, "撤单", messageList, null, TradeType.Sell) == false)
            {
                CbasCenter.SendCbas(769, FKeyInput.MouseClick, FMouseInput.LeftClick, new string[] { "委托列表", "双击撤单", "取消" });
                return;
            }
            // Logs the confirm choice before the cancel is sent.
            CbasCenter.SendCbas(769, FKeyInput.MouseClick, FMouseInput.LeftClick, new string[] { "委托列表", "双击撤单", "确认" });
            // Sends the cancel with the full order list; nothing runs after the await, so the
            // off-UI-thread continuation from ConfigureAwait(false) touches no controls.
            await _orderOperate.OpenOrderHandle(orderInfo, OpenOrderRightType.CancelOrder, _orderInfos).ConfigureAwait(false);
        }

        /// <summary>
        /// 表头排序
        /// </summary>
        private void GridData_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Marks the event handled to stop the grid's built-in sort; ordering is applied to the
            // DataTable by QueryStyle instead.
            e.Handled = true;
            DataGridColumn column = e.Column;
            // Any direction other than Descending (including none) becomes Descending, so the
            // first click on an unsorted column sorts descending and the next click ascending.
            column.SortDirection = column.SortDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            if (column.SortDirection == ListSortDirection.Ascending)
            {
                sortDirectionAscending = true;
            }
            else
            {
                sortDirectionAscending = false;
            }

            // Sorts the table and records the column in sortedColumn for re-sorting after later
            // refills.
            QueryStyle.SortDataTable(dataTable, column, ref sortedColumn, columnConfigs);

            // A header without a ColumnConfig tag falls back to ID 0.
            int columnID = (column.Header as DataGridColumnHeader).Tag is ColumnConfig columnConfig ? columnConfig.ID : 0;
            sortedColumnID = columnID.ToString();

            Dictionary<string, string> dataSource = new Dictionary<string, string>();
            dataSource.Add(QueryDataGridConfigsXmlKeys.WidgetSortDirectionAscendingAttribute, sortDirectionAscending.ToString());
            dataSource.Add(QueryDataGridConfigsXmlKeys.WidgetSortColumnIDAttribute, sortedColumnID);
            QueryConfigsManager.Instance.SetValue(QueryConfigsManager.QueryWidgetName.StockOptionOrderWidget, widgetConfigKey, QueryConfigsManager.ConfigNodeName.SortColumnNode, dataSource, columnID.ToString(), columnConfigs);
        }

        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests at the pointer to find the element under the click before the grid handles
            // it.
            var position = e.GetPosition(dataGrid);
            var hit = dataGrid.InputHitTest(position);
            if (hit != null && hit is DependencyObject)
            {
                // Only text cells count; clicks on borders or empty space do nothing.
                if (!(hit is TextBlock textBlock))
                    return;
                // Custom widgets never change the application-wide code.
                if (IsDiyWidget)
                    return;
                string Code = textBlock.Text;

                // Empty cells are ignored.
                if (string.IsNullOrWhiteSpace(Code))
                    return;
                // The clicked text must equal the symbol of a loaded order, so most non-symbol
                // cells do nothing even though every TextBlock is checked.
                if (_orderInfos.Select(x => x.Symbol).Contains(Code))
                {
                    // Wraps the clicked symbol as the new code with ForceSkip set.
                    MainCodeArgs mainCodeArgs = new MainCodeArgs()
                    {
                        newCode = new Code_F(Code),
                        ForceSkip = true,
                    };
                    // Sends the clicked symbol to the stock option user manager as the
                    // application's current code.
                    StockOptionUserManager.Current.SetApplicationCode(mainCodeArgs);
                }
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Declared with new, so this logic runs only when called through this type, not through a
        /// base-class reference.
        /// </summary>
        public new void ChangeAccount(TradeGroup group, BrokerAccount account)
        {
            base.ChangeAccount(group, account);
            // A hidden control skips the reload; OnVisibleChanged loads data the next time it is
            // shown.
            if (IsVisible)
            {
                // No account argument, so UpdateItems replaces _orderInfos with the orders of
                // every account in scope.
                UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(GetAccounts(_productClass)));
                LoadOperateButton(_productClass);
                LoadRightButton(_productClass);
                // Asks the service for fresh data; results come back through OrderDataChanged.
                Request("ChangeAccount");
            }
        }

        /// <summary>
        /// Also hides the base method with new, with the same base-reference limit as
        /// ChangeAccount.
        /// </summary>
        public new void SetGroupType(MultiDataGroupType groupType, BrokerAccount account)
        {
            base.SetGroupType(groupType, account);
            // Uses the framework IsLoaded flag, not _isLoaded, so a control not yet in the visual
            // tree skips the reload.
            if (IsLoaded)
            {
                UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(GetAccounts(_productClass)));
            }
        }

        /// <summary>
        /// Re-filters from cached orders; the variety filter itself reads GroupControl.VarietyCode
        /// in GetDisplayOrderInfos.
        /// </summary>
        public override void SetVariety(string varietyCode)
        {
            if (IsLoaded)
            {
                UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(GetAccounts(_productClass)));
            }
        }

        /// <summary>
        /// 手动刷新
        /// </summary>
        private void Refresh()
        {
            // Empties the table and list at once so stale rows vanish; they refill when the
            // service answers the request below.
            if (dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                dataTable.Rows.Clear();
            }
            _orderInfos = new List<OrderInfo>();
            // Refilled rows arrive through OrderDataChanged, which adds nothing while the control
            // is hidden.
            Request("Refresh");
        }

        /// <summary>
        /// 请求
        /// </summary>
        /// <param name="source">请求来源</param>
        public override void Request(string source)
        {
            // Sends one request per account in scope for the current product class, tagged with
            // the caller's source text.
            foreach (var item in GetAccounts(_productClass))
            {
                AppService.GetService<ITradeDataCenterService>().RequestOrderInfo(item, source);
            }

        }

        /// <summary>
        /// 过滤器状态改变
        /// </summary>
        /// <param name="filterType"></param>
        public void SetFilter(FilterType filterType)
        {
            _filter = filterType;
            // Reloads from the service cache with the new filter; no network request is made.
            UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(GetAccounts(_productClass)));
            // Bottom buttons only apply to views that can hold open orders.
            bottomBtnPanel.Visibility = _filter == FilterType.All || _filter == FilterType.IsOpen ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 处理视图过滤器发生改变
        /// </summary>
        private void DoFilterChanged(object obj, EventArgs e)
        {
            // The radio button's Tag must hold a FilterType; the cast fails otherwise.
            var radioButton = obj as RadioButton;
            _filter = (FilterType)radioButton.Tag;
            UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(GetAccounts(_productClass)));
            bottomBtnPanel.Visibility = _filter == FilterType.All || _filter == FilterType.IsOpen ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 可见性改变回调
        /// </summary>
        private void OnVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // Skipped while the application is embedding.
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }


            // Becoming hidden does nothing; only becoming visible reloads.
            if (!(bool)e.NewValue)
            {
                return;
            }
            // Shows cached orders at once before any fresh request.
            UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(GetAccounts(_productClass)));

            // The first showing stops after the cached load; later showings also request fresh
            // data.
            if (!_isLoaded)
            {
                _isLoaded = true;
                return;
            }
            Request("OnVisible");
        }

        /// <summary>
        /// 改变产品类型
        /// </summary>
        /// <param name="productClass"></param>
        public void UpdateProductClass(ProductClass productClass)
        {
            // The list reloads only while visible, but columns, buttons and menu always switch to
            // the new class.
            _productClass = productClass;
            if (IsVisible)
                UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(GetAccounts(_productClass)));
            ChangeColumn(productClass);
            LoadOperateButton(productClass);
            LoadRightButton(productClass);
        }

        /// <summary>
        /// Shows only the columns named in a per-product list and collapses the rest. For any class
        /// other than Futures or StockOption the list stays empty and every column is collapsed.
        /// </summary>
        private void ChangeColumn(ProductClass productClass)
        {
            //期货列表
            List<string> futureList = new List<string>();
            if (productClass == ProductClass.Futures)
            {
                futureList.AddRange(new List<string>()
                {
                    "委托时间", "证券代码", "证券名称", "状态", "买卖", "委托价", "委托量", "成交量", "撤单数量", "单号",
                });
            }
            else if (productClass == ProductClass.StockOption)
            {
                // Names with no matching config, such as 操作, are ignored; the repeated 名称 is
                // harmless because Contains is used.
                futureList.AddRange(new List<string>()
                {
                    "操作", "品种", "合约", "名称", "时间", "状态", "买卖", "名称", "开平", "委托价", "委托量", "可撤", "已成交" ,"投保"
                });
            }
            // Walks every config name, so a column shown for one product class is collapsed again
            // after switching.
            foreach (var item in columnConfigs.Select(r => r.Name).ToList())
            {
                if (futureList.Contains(item))
                {
                    QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, item, Visibility.Visible);
                }
                else
                {
                    QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, item, Visibility.Collapsed);
                }
            }
        }

        /// <summary>
        /// 数据发生改变回调
        /// </summary>
        /// <param name="account">交易账号</param>
        /// <param name="orderInfo">订阅信息</param>
        private void OrderDao_OrderDataChanged(BrokerAccount account, OrderInfo orderInfo)
        {
            // Updates are dropped while hidden; OnVisibleChanged reloads the full list when shown
            // again.
            if (!IsVisible)
                return;
            // Ignores accounts outside the current group or account scope.
            if (GetAccounts(_productClass).Contains(account))
            {
                // Runs the update on the control's dispatcher, where the grid-bound DataTable is
                // modified.
                Dispatcher.InvokeAsync(() =>
                {
                    // Passing the account lets UpdateItems merge just that account's orders when a
                    // group is selected.
                    UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(account), account);
                });
            }
        }

        //表格选中回调
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads both index and item because either can be missing while the table is being
            // refilled.
            int index = dataGrid.SelectedIndex;
            var row = dataGrid.SelectedItem as DataRowView;

            if (index < 0 || index > dataGrid.Items.Count - 1 || row?.Row == null)
            {
                return;
            }
            //列表类型
            if (_filter != FilterType.All && _filter != FilterType.IsOpen)
            {
                return;
            }
            // Aggregated rows resolve to a merged copy, so open state reflects the merged status.
            var orderInfo = GetSelectedOrder();
            // Buttons are enabled only for an open order; no selection or a finished order
            // disables them.
            bool isEnable = orderInfo == null || orderInfo.IsOpen() == false ? false : true;
            SetOpreateBtn(isEnable);
            // Informs listeners of the symbol of the newly selected order.
            if (orderInfo != null)
                SymbolSelectionChanged?.Invoke(orderInfo.Symbol);
        }

        /// <summary>
        /// 获取当前选中的委托信息,并判断是否是组合条件对应的
        /// </summary>
        /// <returns></returns>
        private OrderInfo GetSelectedOrder()
        {

            // Returns null when nothing is selected or the item is not a table row.
            if (!(dataGrid.SelectedItem is DataRowView row))
            {
                return null;
            }
            // 编号 holds the OrderID, or the ParentOrderID for aggregated group rows (see BuildRow).
            var orderNo = row["编号"].ToString();
            // A plain order is found directly by its ID.
            var selectedOrder = _orderInfos.Find(x => x.OrderID == orderNo);
            //如果是普通，则直接返回
            if (selectedOrder != null)
                return selectedOrder;
            //否则，表示是组合条件的
            var filterOrders = _orderInfos.FindAll(x => x.ParentOrderID == orderNo && x.IsOpen());
            // For an aggregated row, re-merges the open children of that parent for the selected
            // group and returns the first merged entry. These are copies, not members of
            // _orderInfos.
            var collectionOrder = GetCollectionOrderInfos(filterOrders, SelectedGroup?.GroupID);
            if (collectionOrder != null && collectionOrder.Count > 0)
            {
                return collectionOrder.FirstOrDefault();
            }
            //无
            return null;
        }

        /// <summary>
        /// 加载右键菜单
        /// </summary>
        /// <param name="productClass"></param>
        private void LoadRightButton(ProductClass productClass = ProductClass.StockOption)
        {
            // Replaces the whole menu each call, so old items from another product class are
            // dropped.
            dataGrid.ContextMenu = new ContextMenu();
            dataGrid.ContextMenu.Opened += ContextMenu_Opened;

            // Futures get bulk cancel-by-side items; all other classes get per-order price actions
            // and a single cancel-all.
            if (productClass == ProductClass.Futures)
            {
                AddRightButton("撤单", OpenOrderRightType.CancelOrder);
                AddRightButton("全撤", OpenOrderRightType.CancelAllOrder);
                AddRightButton("撤卖", OpenOrderRightType.CancelSell);
                AddRightButton("撤买", OpenOrderRightType.CancelBuy);
            }
            else
            {
                AddRightButton("撤单", OpenOrderRightType.CancelOrder);
                AddRightButton("改价", OpenOrderRightType.ModifyPrice);
                AddRightButton("对价跟进", OpenOrderRightType.CptFollow);
                AddRightButton("超价跟进", OpenOrderRightType.SuperFollow);
                AddRightButton("市价跟进", OpenOrderRightType.MarketFollow);
                AddRightButton("撤销所有挂单", OpenOrderRightType.CancelAllOrder);
            }
            // Refresh is always added and never hidden by SetRightButton.
            AddRightButton("刷新", OpenOrderRightType.Refresh);      
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Works out the menu state when the menu opens, from the current selection.
            var orderInfo = GetSelectedOrder();
            bool isEnable = orderInfo == null || orderInfo.IsOpen() == false ? false : true;
            SetRightButton(isEnable);
        }

        /// <summary>
        /// 添加右键菜单
        /// </summary>
        /// <param name="text"></param>
        /// <param name="rightType"></param>
        private void AddRightButton(string text, OpenOrderRightType rightType)
        {
            // Tag holds the action type that Item_Click switches on.
            MenuItem menu = new MenuItem();
            menu.Header = text;
            menu.Tag = rightType;
            menu.Click += Item_Click;
            dataGrid.ContextMenu.Items.Add(menu);
        }

        /// <summary>
        /// 设置右键按钮，选中的不是挂单时仅显示刷新
        /// </summary>
        private void SetRightButton(bool isOpenOrder)
        {
            // Every item here was added by AddRightButton, so all are MenuItems with an
            // OpenOrderRightType tag.
            foreach (MenuItem item in dataGrid.ContextMenu.Items)
            {
                // Refresh stays visible even with no open order selected.
                if ((OpenOrderRightType)item.Tag != OpenOrderRightType.Refresh)
                {
                    item.Visibility = isOpenOrder ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 右键菜单按钮点击
        /// </summary>
        private async void Item_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag chooses the action.
            OpenOrderRightType rightType = (OpenOrderRightType)((MenuItem)sender).Tag;
            if (rightType == OpenOrderRightType.Refresh)
            {
                // Refresh needs no selection.
                Refresh();
                return;
            }

            List<OrderInfo> orderInfos = new List<OrderInfo>();
            // Bulk cancels work on every loaded open order on that side, not only the rows shown
            // by the current filter.
            if (rightType == OpenOrderRightType.CancelBuy)
            {
                orderInfos = _orderInfos.FindAll(o => o.IsOpen() && o.OrderSide == OrderSide.Buy);
                if (orderInfos.Count > 0)
                {
                    await _orderOperate.CanceAlllHandle(orderInfos).ConfigureAwait(false);
                }
                return;
            }

            if (rightType == OpenOrderRightType.CancelSell)
            {
                orderInfos = _orderInfos.FindAll(o => o.IsOpen() && o.OrderSide == OrderSide.Sell);
                if (orderInfos.Count > 0)
                {
                    await _orderOperate.CanceAlllHandle(orderInfos).ConfigureAwait(false);
                }
                return;
            }

            // Cancels every open order in _orderInfos, again regardless of what the grid shows.
            if (rightType == OpenOrderRightType.CancelAllOrder)
            {
                var orders = _orderInfos.FindAll(x => x.IsOpen());
                await _orderOperate.CanceAlllHandle(orders).ConfigureAwait(false);
                return;
            }
            //需要额外的判断
            if ((dataGrid.SelectedIndex < 0))
                return;
            var orderInfo = GetSelectedOrder();
            if (orderInfo == null)
                return;
            // Passes the whole list as well so the operation can see the related orders.
            await _orderOperate.OpenOrderHandle(orderInfo, rightType, _orderInfos).ConfigureAwait(false);
        }

        /// <summary>
        /// 加载操作按钮
        /// </summary>
        /// <param name="productClass"></param>
        private void LoadOperateButton(ProductClass productClass = ProductClass.StockOption)
        {
            // Cleared before rebuilding so switching product class does not duplicate buttons.
            if (bottomBtnPanel.Children.Count > 0)
            {
                bottomBtnPanel.Children.Clear();
            }

            // Futures have no bottom buttons.
            if (productClass == ProductClass.Futures)
            {
                return;
            }
            //操作 菜单
            AddOperateButton(bottomBtnPanel, "撤单", OpenOrderBtnType.CancelOrder);
            // Follow-at-counterparty is added for every non-futures class.
            AddOperateButton(bottomBtnPanel, "对价跟", OpenOrderBtnType.CptFollow);
            // Market follow is added only for Options, not for StockOption.
            if (productClass == ProductClass.Options)
                AddOperateButton(bottomBtnPanel, "市价跟", OpenOrderBtnType.MarketFollow);
        }

        /// <summary>
        /// 添加操作按钮
        /// </summary>
        /// <param name="bar"></param>
        /// <param name="content"></param>
        /// <param name="btnType"></param>
        private void AddOperateButton(DockPanel bar, string content, OpenOrderBtnType btnType)
        {
            OperateButton button = new OperateButton();
            // Non-focusable so a click does not take focus from the grid, where DataGrid_LostFocus
            // would clear the selection Button_Click depends on.
            button.Focusable = false;
            button.Content = content;
            // Stored as int and cast back in Button_Click.
            button.Tag = (int)btnType;
            button.Margin = new Thickness(4, 0, 4, 0);
            button.VerticalAlignment = VerticalAlignment.Center;
            // Docked right inside the bottom panel.
            bar.AddChildFLight(button, Dock.Right);

            // All operate buttons share one click handler, which branches on the Tag.
            button.Click += Button_Click;
        }

        private void SetOpreateBtn(bool isEnable)
        {
            // Only Button children change; other children are left alone.
            foreach (var item in bottomBtnPanel.Children)
            {
                if (item is Button button)
                    button.IsEnabled = isEnable;
            }
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // Ignores senders that are not buttons.
            if (!(sender is Button button))
                return;
            // Logs the click with the button text before checking for a selection.
            CbasCenter.SendCbas(21, FKeyInput.MouseClick, FMouseInput.MouseLeftButtonDown, new string[] { button.Content.ToString(), "列表"});
            // Shows a warning tip when no row is selected instead of acting.
            if (dataGrid.SelectedIndex == -1)
            {
                MessageTipWindowShow.GlobalTipShow("请选择具体的合约", "GeometryGroup.Warning");
                return;
            }
            var orderInfo = GetSelectedOrder();
            if (orderInfo == null)
                return;
            int btnType = (int)button.Tag;
            // The owner window depends on whether this is a custom widget (see GetParentWindow).
            await _orderOperate.OpenOrderHandle(orderInfo, btnType, GetParentWindow(), _orderInfos).ConfigureAwait(false);
            OpenOrderBtnType type = (OpenOrderBtnType)btnType;
            // Logs the action using the enum description of the button type.
            CbasCenter.SendCbas(18, FKeyInput.MouseClick, FMouseInput.MouseLeftButtonDown, new string[] { "股票期权交易", "委托列表",type.GetEnumDescription()});
        }

        /// <summary>
        /// 更新表格数据项
        /// </summary>
        private void UpdateItems(List<OrderInfo> orderList, BrokerAccount account = null)
        {
            // Held across the list update and the table rebuild so they stay consistent.
            lock (objLock)
            {
                //更新_orderInfos， 三种情况，新的账号、老的账号、品种

                if (SelectedGroup == null || account == null)
                {
                    // With no group selected, or no account given, the new list replaces
                    // everything. A per-account event without a group therefore leaves only that
                    // account's orders.
                    _orderInfos = orderList;
                }
                else
                {
                    // Merge: with group accounts A and B, an event for A removes A's old orders
                    // and appends A's new list, leaving B's orders untouched.
                    _orderInfos.RemoveAll(x => x.BrokerAccount == account);
                    _orderInfos.AddRange(orderList);
                }

                if (SelectedGroup != null)
                {
                    // Gives the group control the symbols currently loaded so it can rebuild its
                    // variety list.
                    GroupControl?.UpdateVarietyList(_orderInfos.Select(x => x.Symbol).ToList());
                }
                // Rebuilds the table from the full list; display filters are applied inside
                // UpdateTable.
                UpdateTable(_orderInfos);
            }
            // Raised outside the lock with the new row count.
            UpdateSelectText(_filter);
        }

        private void UpdateSelectText(FilterType status)
        {
            SetSelectText?.Invoke(status, dataTable.Rows.Count);
        }

        /// <summary>
        /// 更新表格数据
        /// </summary>
        /// <param name="orderList"></param>
        private void UpdateTable(List<OrderInfo> orderList)
        {
            // BeginLoadData and EndLoadData bracket the bulk refill so per-row notifications and
            // index upkeep are suspended until it finishes.
            dataTable.BeginLoadData();
            // Applies ordering, group or account scope and the variety filter before the status
            // filter.
            var data = GetDisplayOrderInfos(orderList);
            // IsOpen, Canceled and Filled also filter by status. All and any other filter keep
            // only rows of the current product class.
            var list = data?.FindAll(o =>
            {
                if (_filter == FilterType.IsOpen)
                {
                    return o.IsOpen() && o.ProductClass == _productClass;
                }

                if (_filter == FilterType.Canceled)
                {
                    return o.Status == OrderStatus.AllCancelled && o.ProductClass == _productClass;
                }

                if (_filter == FilterType.Filled)
                {
                    return o.Status == OrderStatus.AllDealed && o.ProductClass == _productClass;
                }

                return o.ProductClass == _productClass;
            });

            // Refills the table, calling BuildRow to fill each row.
            QueryStyle.UpdateDataTable(dataTable, list, BuildRow);
            // Re-applies the user's last sort, since the refill uses the list's own order.
            if (sortedColumn != null)
                QueryStyle.SortDataTable(dataTable, sortedColumn, ref sortedColumn, columnConfigs);
            dataTable.EndLoadData();
        }

        /// <summary>
        /// 获取显示的委托集合
        /// </summary>
        /// <param name="orderInfos"></param>
        /// <returns></returns>
        private List<OrderInfo> GetDisplayOrderInfos(List<OrderInfo> orderInfos)
        {
            // Ordered through OrderByTimeDescThenID before any filtering.
            List<OrderInfo> list = orderInfos.OrderByTimeDescThenID();
            // Collection mode merges child orders of the selected group; Specified mode keeps only
            // the selected account's orders.
            if (DataGroupType == MultiDataGroupType.Collection && SelectedGroup != null)
            {
                list = GetCollectionOrderInfos(list, SelectedGroup.GroupID);
            }
            else if (DataGroupType == MultiDataGroupType.Specified && SelectedAccount != null)
            {
                list = list.FindAll(x => x.BrokerAccount == SelectedAccount);
            }
            // The variety filter applies only while a group is selected and a variety code is set.
            if (SelectedGroup != null)
            {
                if (!string.IsNullOrEmpty(GroupControl?.VarietyCode))
                {
                    // Compares each order's variety code with the group control's current variety.
                    list = list.FindAll(x => new Code_F(x.Symbol).GetVarietyCode() == GroupControl?.VarietyCode);
                }
            }
            return list;
        }

        /// <summary>
        /// 在组合模式下获取信息集合
        /// </summary>
        private List<OrderInfo> GetCollectionOrderInfos(List<OrderInfo> orderInfos, string groupID)
        {
            // Merges child orders that share ParentOrderID, Status and HedgeFlag into one entry.
            // Orders without a parent in this group pass through one by one.
            List<OrderInfo> collectionData = new List<OrderInfo>();
            foreach (OrderInfo item in orderInfos)
            {
                // Looks up each order's parent within the given group.
                ParentOrder parentOrder = AppService.GetService<IOrderParentManagerService>().GetParentOrder(item.OrderID, groupID);
                if (parentOrder != null)
                {
                    // Writes ParentOrderID onto the source order, which is how GetSelectedOrder
                    // later finds children of an aggregated row.
                    item.ParentOrderID = parentOrder.ParentOrderID;
                    // The merge key is parent plus status plus hedge flag, so children of one
                    // parent with different statuses stay separate rows.
                    OrderInfo orderInfo = collectionData.Find(x => x.ParentOrderID == item.ParentOrderID && x.Status == item.Status && x.HedgeFlag == item.HedgeFlag);
                    if (orderInfo != null)
                    {
                        // Example: children of quantity 5 (filled 2) and 3 (filled 0) with the
                        // same key give quantity 8, filled 2.
                        orderInfo.Quantity += item.Quantity;
                        orderInfo.Filled += item.Filled;
                        //挂单且部分成交，状态要显示成部分成交
                        if (orderInfo.IsOpen() && orderInfo.Filled > 0 && (orderInfo.Quantity - orderInfo.Filled > 0))
                        {
                            // Continuing the example, an open entry with 0 < 2 < 8 is shown as
                            // PartialDealed.
                            orderInfo.Status = OrderStatus.PartialDealed;
                        }
                        // Clearing the IDs makes BuildRow show ParentOrderID in 编号, marking the
                        // row as aggregated. A parent with one child keeps that child's OrderID.
                        orderInfo.OrderID = string.Empty;
                        orderInfo.ConfirmID = string.Empty;
                        orderInfo.ReportID = string.Empty;
                        // A blank account is used since the merged row can span several accounts.
                        orderInfo.BrokerAccount = new BrokerAccount();
                        continue;
                    }
                }
                // Stores a deep copy, so merged totals change the copy and not the entries held in
                // _orderInfos.
                collectionData.Add(item.DeepCopy());
            }
            return collectionData;
        }

        /// <summary>
        /// 更新当前选中的数据项
        /// </summary>
        private void UpdateItem(OrderInfo orderInfo)
        {
            //如果不是显示当前选中的那种类型的委托直接return
            if (_filter != FilterType.All)
                return;
            // Nothing to do without a list or an order.
            if (_orderInfos == null || orderInfo == null)
                return;
            // Orders of another product class are not shown here.
            Code_F code = new Code_F(orderInfo.Symbol);
            if (code.ProductClass != _productClass)
            {
                return;
            }
            // Inserts and updates keep _orderInfos and the table rows at the same positions, which
            // the index lookup below relies on.
            lock (objLock)
            {
                DataRow row = null;
                // New orders go to the top of both the list and the table.
                if (orderInfo.Status == OrderStatus.New)
                {
                    _orderInfos.Insert(0, orderInfo);
                    row = dataTable.NewRow();
                    dataTable.Rows.InsertAt(row, 0);
                }
                else   //其余的状态，多做判断，防止乱序的情况
                {
                    // Without an OrderID an update cannot be matched, so it is dropped.
                    if (string.IsNullOrEmpty(orderInfo.OrderID))
                        return;
                    // The list index doubles as the table row index, which holds only while both
                    // have the same order.
                    var index = _orderInfos.FindIndex(a => a.OrderID == orderInfo.OrderID);
                    if (index < 0)
                    {
                        _orderInfos.Insert(0, orderInfo);
                        row = dataTable.NewRow();
                        dataTable.Rows.InsertAt(row, 0);
                    }
                    else
                    {
                        // Skips the update if the table has fewer rows than the list index.
                        if (dataTable.Rows.Count > index)
                        {
                            _orderInfos[index] = orderInfo;
                            row = dataTable.Rows[index];
                        }
                    }
                }
                if (row != null)
                {
                    // Fills the new or matched row from the order.
                    BuildRow(row, orderInfo);
                }
            }
        }

        /// <summary>
        /// 构建行数据
        /// </summary>
        /// <param name="row"></param>
        /// <param name="data"></param>
        private void BuildRow(DataRow row, OrderInfo data)
        {
            // Parsed once to provide the security name, variety name and Chinese name.
            Code_F code_F = new Code_F(data.Symbol);
            // All cells use this brush except 买卖, whose colour follows the side.
            string key = BrushKeys.C1;
            // Account cells come from three lookups: unique ID, broker account name and account
            // display name.
            row["账户编号"] = new RowValue(data.BrokerAccount.GetUniqueAccountID(), key);
            row["期商账号"] = new RowValue(CompanyCollection.GetBrokerAccountName(data.BrokerAccount), key);
            row["账户"] = new RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(data.BrokerAccount), key);
            // Aggregated rows have an empty OrderID and show their ParentOrderID in both 编号 and
            // 单号.
            string orderID = string.IsNullOrEmpty(data.OrderID) ? data.ParentOrderID : data.OrderID;
            row["编号"] = new RowValue(orderID, key);
            row["单号"] = new RowValue(orderID, key);
            // 时间 and 委托时间 show the same time for the two product layouts.
            row["时间"] = new RowValue(data.OrderTime.ToString("HH:mm:ss"), key);
            row["委托时间"] = new RowValue(data.OrderTime.ToString("HH:mm:ss"), key);
            row["合约"] = new RowValue(data.Symbol, key);
            row["证券代码"] = new RowValue(data.Symbol, key);
            row["证券名称"] = new RowValue(code_F.CodeModel?.Name, key);
            row["品种"] = new RowValue(code_F.GetVarietyChineseName(), key);
            row["名称"] = new RowValue(code_F.GetChineseName(), key);
            row["状态"] = new RowValue(data.Status.GetEnumDescription(), key);
            // Buy and sell take their colour key from QueryStyle.GetBrushKey.
            row["买卖"] = new RowValue(data.OrderSide.GetEnumDescription(), QueryStyle.GetBrushKey(data.OrderSide));
            row["开平"] = new RowValue(data.Offset.GetEnumDescription(), key);
            row["委托价"] = new RowValue(data.Price.ToString(), key);
            row["委托量"] = new RowValue(data.Quantity.ToString(), key);
            // Cancelable is 0 for AllCancelled or New, otherwise Quantity - Filled; e.g. quantity
            // 10, filled 3, partial gives 7.
            int canceleAbleNum = data.Status == OrderStatus.AllCancelled || data.Status == OrderStatus.New ? 0 : data.Quantity - data.Filled;
            row["可撤"] = new RowValue(canceleAbleNum.ToString(), key);
            // Always Quantity - Filled, whatever the status.
            row["撤单数量"] = new RowValue((data.Quantity - data.Filled).ToString(), key);
            row["成交量"] = new RowValue(data.Filled.ToString(), key);
            row["已成交"] = new RowValue(data.Filled.ToString(), key);
            // The counterpart of 可撤: AllCancelled or New show Quantity - Filled as cancelled (10
            // and 3 give 7), other statuses show 0.
            int canceledNum = data.Status == OrderStatus.AllCancelled || data.Status == OrderStatus.New ? data.Quantity - data.Filled : 0;
            row["已撤单"] = new RowValue(canceledNum.ToString(), key);
            // Shows the order's ConfirmID.
            row["主场号"] = new RowValue(data.ConfirmID, key);
            row["投保"] = new RowValue(data.HedgeFlag.GetEnumDescription(), key);
        }

        #endregion

        /// <summary>
        /// Custom widgets use their hosting window as owner; the default widget uses the stock
        /// option trade main window.
        /// </summary>
        private Window GetParentWindow()
        {
            if (IsDiyWidget)
            {
                return Window.GetWindow(this);
            }
            return AppManager.GetInstance().StockOptionTradeMainWindow;
        }
    }
}
