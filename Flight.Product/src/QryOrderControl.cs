/*
 * Shows the orders of the current futures accounts in a DataGrid backed by a DataTable, and offers
 * cancel and follow actions through a right-click menu and a row of bottom buttons. Account,
 * group, filter, visibility and product-class changes, plus order events from the trade data
 * center, all go through UpdateItems. Under an async lock, UpdateItems replaces or merges the
 * cached _orderInfos list. UpdateTable then applies the account, group and variety selection, the
 * product-class rule and the status filter, rebuilds the rows through BuildRow and re-applies the
 * saved sort. A selected row is mapped back to an order by its 编号 cell, and this works for
 * aggregated group rows as well. Two global event subscriptions are made in the constructor and
 * removed in Dispose.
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
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using Flight.Sdk;
using CbasCenter=Flight.Sdk.CbasCenter;

namespace Flight.Product
{
    /// <summary>
    /// Callers must call Dispose, because the trade data center and the view context keep
    /// references to this control through their event subscriptions until then.
    /// </summary>
    internal class QryOrderControl :
        QryMultiAccountControl, IDisposable
    {
        /// <summary>
        /// Raised after every UpdateItems call with the current filter and the number of rows left
        /// in the table after filtering, so a caller can show a count per filter.
        /// </summary>
        public event Action<FilterType, int> SetSelectText;
        private DataGrid dataGrid;
        private DataTable dataTable;
        private DockPanel mainPanel;
        /// <summary>
        /// Holds the OperateButton children, each tagged with the int value of an OpenOrderBtnType;
        /// SetFilter hides the whole panel for filters other than All and IsOpen.
        /// </summary>
        private DockPanel bottomBtnPanel;              
        /// <summary>
        /// Set through ref by QueryStyle.SortDataTable; while it is non-null, UpdateTable re-sorts
        /// the rebuilt table on this column so that a refresh keeps the user's order.
        /// </summary>
        private DataGridColumn sortedColumn = null;
        /// <summary>
        /// String form of a ColumnConfig.ID, loaded from stored config in the constructor and
        /// written back on every header click; a null or non-numeric value means no initial sort is
        /// restored.
        /// </summary>
        private string sortedColumnID = null;
        private bool sortDirectionAscending = true;
        /// <summary>
        /// Config key supplied by the creator; it selects the stored column and sort settings, and
        /// any value other than the OrderWidget name makes the control behave as a DIY widget.
        /// </summary>
        private readonly string widgetConfigKey;

        /// <summary>是否为自定义窗口（根据配置键判断）</summary>
        private bool IsDiyWidget => widgetConfigKey != QueryConfigsManager.QueryWidgetName.OrderWidget.ToString();

        /// <summary>
        /// Each Name is used three ways: as the DataTable column name, as the key written in
        /// BuildRow and as the header, so a rename must match all three. The hidden 编号 column
        /// carries the order number that GetSelectedOrder reads back. The ID is the value persisted
        /// as the sort column.
        /// </summary>
        private readonly ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
            new ColumnConfig(){ID=0,Name="编号",Width=60,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=1,Name="时间",Width=65,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=2,Name="合约",Width=100,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,ColumnStyle=ColumnStyleType.CtrlToSkip },
            new ColumnConfig(){ID=3,Name="状态",Width=70,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=4,Name="买卖",Width=40,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=5,Name="开平",Width=40,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=6,Name="委托价",Width=65,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=7,Name="委托量",Width=50,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=8,Name="可撤",Width=50,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=9,Name="已成交",Width=50,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=10,Name="已撤单",Width=50,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=11,Name="主场号",Width=100,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=12,Name="账户",Width=146,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left, SequenceNumber = 0,Visibility = Visibility.Collapsed, ColumnStyle = ColumnStyleType.DblClickToSkip},
            new ColumnConfig(){ID=13,Name="期商账号",Width=1,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=14,Name="账户编号",Width=1,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=15,Name="投保",Width=45,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left, SequenceNumber = 12 },
            new ColumnConfig(){ID=16,Name="品种",Width=65,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,SequenceNumber = 2 }
        };
        /// <summary>
        /// Starts as IsOpen; it decides which statuses UpdateTable keeps, whether double-click
        /// cancels, whether selection updates the buttons, and whether the bottom panel shows.
        /// </summary>
        private FilterType _filter;
        /// <summary>
        /// Raw orders for the current accounts before any display filtering; the table rows are a
        /// filtered, grouped and sorted view of it, so a row index does not generally equal a list
        /// index here.
        /// </summary>
        private List<OrderInfo> _orderInfos;
        /// <summary>
        /// Serialises UpdateItems so that a UI-triggered reload and a per-account event cannot
        /// interleave the list update with the table rebuild.
        /// </summary>
        private readonly AsyncLock objLock;
        private QryOpenOrderOperate _orderOperate;
        /// <summary>
        /// Product class chosen through UpdateProductClass; it limits the rows only when merged
        /// mode is off and no DIY filter overrides it.
        /// </summary>
        private ProductClass _productClass = ProductClass.Futures;

        /// <summary>
        /// DIY自定义的持仓类型，若有指定则绘图选择的持仓类型及合并模式无效
        /// </summary>
        private IPositionFilter _customProductClassFilter;

        /// <summary>
        /// Raised with the symbol of the newly selected order whenever the selection maps to an
        /// order.
        /// </summary>
        public event Action<string> SymbolSelectionChanged;

        /// <summary>
        /// Stored column settings are read before InitDataGrid builds the grid, so the generated
        /// columns and the restored sort use them. The bottom panel is docked before the grid is
        /// added, so with LastChildFill the grid, as the last child, fills the remaining space.
        /// </summary>
        public QryOrderControl(string configKey, TradeGroup group = null, BrokerAccount account = null,
            MultiDataGroupType groupType = MultiDataGroupType.Collection, TableGroupControl groupControl = null) :
            base(group, account, groupType, groupControl)
        {
            dataGrid = new DataGrid
            {
                Name = "QryOrderControl"
            };
            dataTable = new DataTable();
            mainPanel = new DockPanel
            {
                LastChildFill = true,
            };
            // Open orders are shown by default until SetFilter changes it.
            _filter = FilterType.IsOpen;
            _orderInfos = new List<OrderInfo>(); 
            objLock = new AsyncLock();
            _orderOperate = new QryOpenOrderOperate();

            widgetConfigKey = configKey;

            mainPanel.SetBackgroundKey(BrushKeys.F1);
            // Fills columnConfigs in place and loads sortedColumnID and sortDirectionAscending by
            // ref from the config stored under widgetConfigKey.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.OrderWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);

            bottomBtnPanel = new DockPanel
            {
                LastChildFill = false,
                Height = 38,
            };
            LoadOperateButton();
            // Docked at the bottom first so that the grid added later is the filling child.
            mainPanel.AddChildFLight(bottomBtnPanel, Dock.Bottom);

            InitDataGrid();
            mainPanel.Children.Add(dataGrid);
            Content = mainPanel;
            IsVisibleChanged += OnVisibleChanged;
            // Global subscription; it keeps this control alive until Dispose removes it.
            AppService.TradeDataCenter.OrderDataChanged += OrderDao_OrderDataChanged;
            SetDataGrid(dataGrid, columnConfigs);
            // Global subscription, also removed in Dispose.
            TradeViewContext.Current.ViewModeChanged += OnViewModeChanged;
        }

        /// <summary>
        /// 视图模式变化时刷新委托列表，确保持仓类型切换后合并正确性
        /// </summary>
        private void OnViewModeChanged(TradeViewMode mode)
        {
            // DIY窗口使用独立数据过滤，不受全局合并状态切换影响
            if (IsDiyWidget)
            {
                // A DIY widget takes its product-class rule from _customProductClassFilter, so a
                // change of view mode has nothing to refresh.
                return;
            }
            // Queued on this control's dispatcher so that the table is rebuilt on the UI thread
            // whatever thread raised the mode change.
            Dispatcher.InvokeAsync(() =>
            {
                // Reloads the orders of all current futures accounts; UpdateTable then
                // re-evaluates IsVisibleProductClass under the new mode.
                UpdateItems(AppService.GetService<ITradeDataCenterService>().GetOrderInfos(GetAccounts(ProductClass.Futures)));
            });
        }

        public void Dispose()
        { 
            Dispose(disposing: true);
            GC.SuppressFinalize(this); 
        }

        /// <summary>
        /// Disposes the table and detaches from both global events whatever the value of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            dataTable.Dispose();
            AppService.TradeDataCenter.OrderDataChanged -= OrderDao_OrderDataChanged;
            TradeViewContext.Current.ViewModeChanged -= OnViewModeChanged;
        }

        public void InitDataGrid()
        {
            Dictionary<string, string> displayRelative = new Dictionary<string, string>();
            displayRelative.Add("账户", "期商账号");
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid, true, displayRelative, false, false);
            foreach (ColumnConfig cfg in columnConfigs)
            {
                // Every cell holds a RowValue, which pairs display text with a brush key; BuildRow
                // fills them by these same names.
                dataTable.Columns.Add(new DataColumn(cfg.Name, typeof(RowValue)));
            }
            // Sorting is done on the table through QueryStyle, so the grid only reflects the
            // DefaultView order.
            dataGrid.ItemsSource = dataTable.DefaultView;
            dataGrid.PreviewMouseDown += DataGrid_PreviewMouseDown;
            dataGrid.ContextMenuOpening += DataGrid_ContextMenuOpening;
            dataGrid.Sorting += GridData_Sorting;
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;
            dataGrid.MouseDoubleClick += DataGrid_MouseDoubleClick;
            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
            dataGrid.LostFocus += DataGrid_LostFocus;
            InitGridMenu();
        }

        /// <summary>
        /// Each item's Tag is its OpenOrderRightType; SetRightButton, SetRightButtonVisible and
        /// Item_Click all locate and act on items by this tag.
        /// </summary>
        private void InitGridMenu()
        {
            dataGrid.ContextMenu = new ContextMenu();
            AddRightButton("撤单", OpenOrderRightType.CancelOrder);
            AddRightButton("改价", OpenOrderRightType.ModifyPrice);
            AddRightButton("对价跟进", OpenOrderRightType.CptFollow);
            AddRightButton("排队跟进", OpenOrderRightType.LineFollow);
            AddRightButton("连续跟进", OpenOrderRightType.KeepFollow);
            AddRightButton("超价跟进", OpenOrderRightType.SuperFollow);
            AddRightButton("市价跟进", OpenOrderRightType.MarketFollow);
            AddRightButton("撤销所有挂单", OpenOrderRightType.CancelAllOrder);
            AddRightButton("刷新", OpenOrderRightType.Refresh);
        }

        /// <summary>
        /// Shows every action only when the selection maps to an open order, and otherwise leaves
        /// only Refresh. LineFollow is then kept for futures and combination orders. KeepFollow is
        /// kept only for futures when exactly one futures account is in use and
        /// CompanyCollection.IsMoNi is false for it, the same rules ResetOperationStatus applies to
        /// the bottom buttons.
        /// </summary>
        private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        { 
            var selectedOrder = GetSelectedOrder();
            var isEmpty = (selectedOrder == null || !selectedOrder.IsOpen());
            SetRightButton(!isEmpty);
            if (isEmpty)
            {
                return;
            }
            SetRightButtonVisible(OpenOrderRightType.LineFollow, selectedOrder?.ProductClass == ProductClass.Futures ||
                selectedOrder?.ProductClass == ProductClass.Combination);
            // The && order means First() is reached only after Count == 1 has passed, so it never
            // runs on an empty account list.
            SetRightButtonVisible(OpenOrderRightType.KeepFollow,
                selectedOrder?.ProductClass == ProductClass.Futures &&
                GetAccounts(ProductClass.Futures).Count == 1 &&
                !CompanyCollection.IsMoNi(GetAccounts(ProductClass.Futures).First()));
        }

        /// <summary>
        /// Clearing the selection on focus loss means later toolbar clicks see SelectedIndex -1 and
        /// ask the user to pick a row again.
        /// </summary>
        private void DataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            if (dataGrid.Items.Count > 0 && dataGrid.SelectedIndex >= 0)
                dataGrid.SelectedIndex = -1;
        }

        /// <summary>
        /// Restores the stored sort once the columns exist. For example, a sortedColumnID of "6"
        /// with ascending false finds the 委托价 column, marks it Descending and sorts the table by
        /// it. The lookup relies on every header being a DataGridColumnHeader whose Tag is its
        /// ColumnConfig. The columns are then registered with the config manager under
        /// widgetConfigKey.
        /// </summary>
        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            if (int.TryParse(sortedColumnID, out int ID))
            {
                DataGridColumn col = dataGrid.Columns.FirstOrDefault(x => ((x.Header as DataGridColumnHeader).Tag as ColumnConfig).ID == ID);
                if (col != null)
                {
                    if (sortDirectionAscending)
                        col.SortDirection = ListSortDirection.Ascending;
                    else
                        col.SortDirection = ListSortDirection.Descending;
                    QueryStyle.SortDataTable(dataTable, col, ref sortedColumn, columnConfigs, false);
                }
            }
            QueryConfigsManager.Instance.AddDataGridInDictionary(widgetConfigKey, dataGrid.Columns);
        }

        /// <summary>
        /// async void, so the whole body sits in try/catch and an exception is logged instead of
        /// reaching the dispatcher. Only the IsOpen filter allows double-click cancelling.
        /// </summary>
        private async void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
            if (dataGrid.SelectedIndex < 0 || _filter != FilterType.IsOpen)
                return;

            OrderInfo orderInfo = GetSelectedOrder();
            if (orderInfo == null)
                return;
            // 埋点
            CbasCenter.SendCbas(769, FKeyInput.DoubleMouseRightBtn, FMouseInput.LeftButton, "委托列表", "双击撤单");
            // Lines shown in the confirmation dialog; for example an order of 2 lots at 3500 gives
            // the symbol, "初始价格", "3500" and "2手".
            List<string> askInfoes = new List<string>()
            {
                orderInfo.Symbol,
                "初始价格",
                orderInfo.Price.ToString(),
                orderInfo.Quantity.ToString() + "手"
            };
            // 埋点
            CbasCenter.SendCbas(24, FKeyInput.DoubleMouseRightBtn, FMouseInput.Normal, "挂单列表", "双击撤单");
            // A false result from the user's choice ends the method without sending any cancel.
            bool dialogResult = DialogWindowShow.QuestionAction(orderInfo.ProductClass, "撤单", askInfoes, null, TradeType.CancelOrder, GetParentWindow());
            if (!dialogResult)
            {
                // 埋点
                CbasCenter.SendCbas(769, FKeyInput.DoubleMouseRightBtn, FMouseInput.HandUp, "委托列表", "双击撤单", "取消");
                return;
            }
            // 埋点
            CbasCenter.SendCbas(769, FKeyInput.DoubleMouseRightBtn, FMouseInput.HandUp, "委托列表", "双击撤单", "确认");
            // The cached list is passed along with the order, so the operation can see the other
            // orders as well.
            await _orderOperate.OpenOrderHandle(orderInfo, OpenOrderRightType.CancelOrder, _orderInfos)
                .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.DataGrid_MouseDoubleClick");
            }
        }

        /// <summary>
        /// Handled is set so that the DataGrid's built-in sort does not run and QueryStyle sorts
        /// the DataTable instead. The direction toggles: an unsorted or Ascending column becomes
        /// Descending, so the first click on a header sorts descending and the second ascending.
        /// The new column ID and direction are then persisted under widgetConfigKey.
        /// </summary>
        private void GridData_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            DataGridColumn column = e.Column;
            column.SortDirection = (column.SortDirection == null || column.SortDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
            if (column.SortDirection == ListSortDirection.Ascending)
                sortDirectionAscending = true;
            else
                sortDirectionAscending = false;
            QueryStyle.SortDataTable(dataTable, column, ref sortedColumn, columnConfigs, false);
            int ID = ((column.Header as DataGridColumnHeader).Tag as ColumnConfig).ID;
            sortedColumnID = ID.ToString();
            Dictionary<string, string> attribute = new Dictionary<string, string> {
                { QueryDataGridConfigsXmlKeys.WidgetSortDirectionAscendingAttribute, sortDirectionAscending.ToString() },
                { QueryDataGridConfigsXmlKeys.WidgetSortColumnIDAttribute, sortedColumnID }
            };
            QueryConfigsManager.Instance.SetValue(QueryConfigsManager.QueryWidgetName.OrderWidget, widgetConfigKey, QueryConfigsManager.ConfigNodeName.Configs, attribute, ID.ToString(), columnConfigs);
        }

        /// <summary>
        /// Hit-tests the pressed point and acts only when it lands directly on a TextBlock. In a
        /// non-DIY widget, a cell whose text equals the symbol of a cached order switches the
        /// application's current code with ForceSkip. For example, pressing a cell reading "rb2410"
        /// switches to it when an order has that symbol, while a status cell's text matches no
        /// symbol and does nothing.
        /// </summary>
        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var mousePos = e.GetPosition(dataGrid);
            var hitResultInput = dataGrid.InputHitTest(mousePos);
            if (hitResultInput != null && hitResultInput is DependencyObject source)
            {
                //找到数据dataGrid的数据行
                #region 找不到该行就返回
                var dataGridRow = hitResultInput as TextBlock;
                if (dataGridRow == null) return;
                #endregion
                if(IsDiyWidget) return;
                //选中行的合约
                var contractCode = dataGridRow.Text;
                if (!string.IsNullOrWhiteSpace(contractCode))
                {
                    if (_orderInfos.Select(x => x.Symbol).Contains(contractCode))
                    {

                        MainCodeArgs mainCodeArgs = new MainCodeArgs()
                        {
                            newCode = new Code_F(contractCode),
                            ForceSkip = true
                        };
                        UserManager.Current.SetApplicationCode(mainCodeArgs);
                    }                    
                }
            }
        }

        /// <summary>
        /// Cached orders for the new accounts are shown first, the bottom buttons are rebuilt when
        /// merged mode is off, and then fresh data is requested; the answers arrive through
        /// OrderDataChanged.
        /// </summary>
        public async void ChangeAccount(TradeGroup group, BrokerAccount account)
        {
            try
            {
                base.ChangeAccount(group, account);
                if (IsVisible)
                {
                    await UpdateItems(AppService.TradeDataCenter.GetOrderInfos(GetAccounts(ProductClass.Futures)));
                    if (!TradeViewContext.Current.IsMergedMode)
                    {
                        // Rebuilding gives visible buttons again, so ResetOperationStatus must
                        // follow to hide the ones not valid for the class.
                        LoadOperateButton(_productClass);
                        ResetOperationStatus(_productClass);
                    }
                    Request("ChangeAccount");
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.ChangeAccount");
            }
        }

        /// <summary>
        /// Reloads only once the control is loaded; DataGroupType, which the base change updates,
        /// steers GetDisplayOrderInfos.
        /// </summary>
        public async void SetGroupType(MultiDataGroupType groupType, BrokerAccount account)
        {
            try
            {
                base.SetGroupType(groupType, account);
                if (IsLoaded)
                {
                    await UpdateItems(AppService.TradeDataCenter.GetOrderInfos(GetAccounts(ProductClass.Futures)));
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.SetGroupType");
            }
        }

        /// <summary>
        /// The variety itself is read from GroupControl.VarietyCode inside GetDisplayOrderInfos, so
        /// this method only triggers the rebuild.
        /// </summary>
        public override async void SetVariety(string varietyCode)
        {
            try
            {
                if (IsLoaded)
                {
                    await UpdateItems(AppService.TradeDataCenter.GetOrderInfos(GetAccounts(ProductClass.Futures)));
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.SetVariety");
            }
        }

        /// <summary>
        /// Empties the table and the cache before requesting, so the grid stays empty until
        /// OrderDataChanged brings data, and it receives that data only while the control is
        /// visible.
        /// </summary>
        private void Refresh()
        {
            if (dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                dataTable.Rows.Clear();
            }
            _orderInfos = new List<OrderInfo>();
            Request("Refresh");
        }

        /// <summary>
        /// Sends one request per current futures account, tagged with the caller's source text.
        /// </summary>
        public override void Request(string source)
        {
            foreach (var account in GetAccounts(ProductClass.Futures))
            {
                AppService.TradeDataCenter.RequestOrderInfo(account, source);
            }
        }

        /// <summary>
        /// The bottom panel shows only for All and IsOpen, matching the filters for which
        /// DataGrid_SelectionChanged updates the buttons.
        /// </summary>
        public async void SetFilter(FilterType filterType)
        {
            try
            {
                _filter = filterType;
                await UpdateItems(AppService.TradeDataCenter.GetOrderInfos(GetAccounts(ProductClass.Futures)));
                bottomBtnPanel.Visibility = _filter == FilterType.All || _filter == FilterType.IsOpen ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.SetFilter");
            }
        }

        /// <summary>
        /// Marks the first time the control becomes visible; that first time only shows cached
        /// data, and every later time also asks the server again.
        /// </summary>
        private bool _isLoaded = false;
        private async void OnVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is done while embedding or when the control is becoming hidden.
            if (AppManager.GetInstance().IsEmbeding || !(bool)e.NewValue)
            {
                return;
            }
            try
            {
                await UpdateItems(AppService.TradeDataCenter.GetOrderInfos(GetAccounts(ProductClass.Futures)));
                if (!_isLoaded)
                {
                    _isLoaded = true;
                    return;
                }
                Request("OnVisible");
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.OnVisibleChanged");
            }
        }

        /// <summary>
        /// The field is updated even while hidden, so the next rebuild uses the new class.
        /// </summary>
        public async void UpdateProductClass(ProductClass productClass)
        {
            try
            {
                _productClass = productClass;
                if (IsVisible)
                {
                    // 持仓方式切换时首先立即刷新窗口
                    await UpdateItems(AppService.TradeDataCenter.GetOrderInfos(GetAccounts(ProductClass.Futures)));
                }
                // 当合并模式开启的时候，表格显示包含全部持仓，持仓类型切换失效，只更改操盘类型
                if (!TradeViewContext.Current.IsMergedMode)
                {
                    ResetOperationStatus(productClass);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.UpdateProductClass");
            }
        }

        /// <summary>
        /// Applies only to a DIY widget and takes effect at the next UpdateTable; this method
        /// triggers no rebuild itself.
        /// </summary>
        public void SetCustomProductClassFilter(IPositionFilter filter)
        {
            _customProductClassFilter = filter;
        }

        private void OrderDao_OrderDataChanged(BrokerAccount account, OrderInfo orderInfo)
        {
            // 当控件不可见时，无需处理数据变化以避免不必要的性能开销
            if (!IsVisible)
            {
                return;
            }
            // Events for accounts outside the current set are ignored. Only the changed account's
            // orders are reloaded and merged by UpdateItems, which keeps the other accounts'
            // cached orders.
            if (GetAccounts(ProductClass.Futures).Contains(account))
            {
                Dispatcher.InvokeAsync(async () =>
                {
                    await UpdateItems(AppService.TradeDataCenter.GetOrderInfos(account), account);
                });
            }
        }

        /// <summary>
        /// Returns early when no row is selected, the index is out of range or the filter is
        /// neither All nor IsOpen. Otherwise it enables the bottom buttons only for an open order
        /// and reports the symbol. In merged mode, rows of different classes share the table, so
        /// the buttons are reset for the selected order's class.
        /// </summary>
        private async void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selectedIndex = dataGrid.SelectedIndex;
                var selectedROw = dataGrid.SelectedItem as DataRowView;
                if (selectedIndex < 0 || selectedIndex > dataGrid.Items.Count -1 || selectedROw?.Row == null)
                    return;

                if(_filter != FilterType.All && _filter != FilterType.IsOpen)
                    return;

                OrderInfo orderInfo = GetSelectedOrder();
                bool isEmpty = (orderInfo == null || !orderInfo.IsOpen());
                SetOpreateBtn(!isEmpty);//若不是挂单则挂单操作按钮禁用
                if (orderInfo != null)
                {
                    // 触发证券合约变更的事件
                    SymbolSelectionChanged?.Invoke(orderInfo.Symbol);
                    // 持仓类型的相关逻辑改为切换视图类型(单边、合并、双边)时触发的事件
                    if (TradeViewContext.Current.IsMergedMode)
                    {
                        ResetOperationStatus(orderInfo.ProductClass);
                    }
                }

            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.DataGrid_SelectionChanged");
            }

        }

        /// <summary>
        /// 获取表格中选中的挂单信息
        /// </summary>
        /// <returns></returns>
        private OrderInfo GetSelectedOrder()
        {
            // Finds the order by the 编号 cell. A normal row holds an OrderID. An aggregated group
            // row holds a ParentOrderID, because GetCollectionOrderInfos blanks the merged OrderID
            // and BuildRow then writes the parent ID.
            var rowView = dataGrid.SelectedItem as DataRowView;
            if (rowView == null)
            {
                return null;
            }
            string orderNo = rowView["编号"].ToString();
            var orderInfo = _orderInfos.Find(x => x.OrderID == orderNo);
            if (orderInfo != null)
            {
                return orderInfo;
            }

            // Fallback for an aggregated row: the open children of that parent are re-aggregated
            // for the selected group, and the first result is used, so an action on the row works
            // on the summed order.
            var children = _orderInfos.FindAll(x => x.ParentOrderID == orderNo && x.IsOpen());
            var collections = GetCollectionOrderInfos(children, SelectedGroup?.GroupID);
            if (collections != null && collections.Count > 0)
            {
                return collections.FirstOrDefault();
            }
            return null;
        }

        private void AddRightButton(string text, OpenOrderRightType rightType)
        {
            MenuItem item = new MenuItem { Header = text, Tag = rightType };
            item.Click += Item_Click;
            dataGrid.ContextMenu.Items.Add(item);
        }

        /// <summary>
        /// Changes only the first item whose tag matches and then stops.
        /// </summary>
        private void SetRightButtonVisible(OpenOrderRightType rightType, bool isVisible = true)
        {
            foreach (MenuItem menuitem in dataGrid.ContextMenu.Items)
            {
                if (menuitem.Tag.Equals(rightType))
                {
                    menuitem.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                    return;
                }
            }
        }

        /// <summary>
        /// Toggles every item except Refresh, which stays available even with no row selected.
        /// </summary>
        private void SetRightButton(bool isOpenOrder)
        {
            foreach (MenuItem menuitem in dataGrid.ContextMenu.Items)
            {
                if (((OpenOrderRightType)menuitem.Tag) != OpenOrderRightType.Refresh)
                {
                    menuitem.Visibility = isOpenOrder ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 获取当前可见的 ProductClass 列表
        /// 优先使用 DIY 自定义的过滤器，其次使用全局合并模式
        /// </summary>
        private ProductClass[] GetCurrentVisibleProductClasses()
        {
            // 优先使用 DIY 自定义的过滤器
            if (IsDiyWidget && _customProductClassFilter != null)
            {
                // A merged DIY filter means all three classes, whatever its own class list says.
                if (_customProductClassFilter is MergedPositionFilter)
                {
                    return new ProductClass[] { ProductClass.Futures, ProductClass.Options, ProductClass.Combination };
                }
                return _customProductClassFilter.GetVisibleProductClasses();
            }

            // 使用全局合并模式
            if (TradeViewContext.Current.IsMergedMode)
            {
                // Merged mode shows every class in the table, so cancel-all covers all of them
                // too.
                return new ProductClass[] { ProductClass.Futures, ProductClass.Options, ProductClass.Combination };
            }

            return new ProductClass[] { _productClass };
        }

        /// <summary>
        /// 获取所有 ProductClass，用于撤销所有挂单等需要清除全部数据的场景
        /// </summary>
        private ProductClass[] GetAllProductClassesForClear()
        {
            // Returns the same three classes as merged mode whatever the current selection is.
            return new ProductClass[] { ProductClass.Futures, ProductClass.Options, ProductClass.Combination };
        }

        /// <summary>
        /// Refresh and cancel-all ignore the selection. Every other item needs a selected row that
        /// maps to an order.
        /// </summary>
        private async void Item_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var menuItem = sender as MenuItem;
                OpenOrderRightType rightType = (OpenOrderRightType)menuItem.Tag;
                //刷新功能发起请求推送，不应受行选择影响，所以提前处理
                if (rightType == OpenOrderRightType.Refresh)
                {
                    Refresh();
                    return;
                }
                if (rightType == OpenOrderRightType.CancelAllOrder)
                {
                    var classes = GetCurrentVisibleProductClasses();
                    // Cancel-all takes every open cached order of the visible classes. It filters
                    // neither by the selected group, account or variety nor by the status filter.
                    var list = _orderInfos.FindAll(x => x.IsOpen() && classes.Contains(x.ProductClass));
                    await _orderOperate.CanceAlllHandle(list).ConfigureAwait(false);
                    return;
                }
                if (dataGrid.SelectedIndex < 0)
                {
                    return;
                }
                var orderInfo = GetSelectedOrder();
                if (orderInfo == null)
                {
                    return;
                }
                await _orderOperate.OpenOrderHandle(orderInfo, rightType, _orderInfos)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.Item_Click");
            }

        }

        /// <summary>
        /// Clears and recreates the five buttons, so any earlier visibility change is lost. Because
        /// each is docked Right in turn, 撤单 ends up rightmost and 市价跟 leftmost.
        /// </summary>
        private void LoadOperateButton(ProductClass productClass = ProductClass.Futures)
        {
            if (bottomBtnPanel.Children.Count > 0)
            {
                bottomBtnPanel.Children.Clear();
            }

            AddOperateButton(bottomBtnPanel, "撤单", OpenOrderBtnType.CancelOrder);
            AddOperateButton(bottomBtnPanel, "对价跟", OpenOrderBtnType.CptFollow);
            AddOperateButton(bottomBtnPanel, "排队跟", OpenOrderBtnType.LineFollow);
            AddOperateButton(bottomBtnPanel, "连续追", OpenOrderBtnType.KeepFollow);
            AddOperateButton(bottomBtnPanel, "市价跟", OpenOrderBtnType.MarketFollow);
        }

        /// <summary>
        /// 置工具栏按钮的状态，工具栏按钮的显示状态由当前的合约分类和账户类型决定
        /// </summary>
        /// <param name="productClass"></param>
        private void ResetOperationStatus(ProductClass productClass)
        {
            // For example Options hides LineFollow and KeepFollow and shows MarketFollow, while
            // Futures with a single account for which IsMoNi is false shows LineFollow and
            // KeepFollow and hides MarketFollow.
            SetOperationButtonVisiable(OpenOrderBtnType.LineFollow, 
                productClass == ProductClass.Futures || productClass == ProductClass.Combination);
            SetOperationButtonVisiable(OpenOrderBtnType.KeepFollow,
                productClass == ProductClass.Futures &&
                GetAccounts(ProductClass.Futures).Count == 1 &&
                !CompanyCollection.IsMoNi(GetAccounts(ProductClass.Futures).First()));
            SetOperationButtonVisiable(OpenOrderBtnType.MarketFollow, productClass == ProductClass.Options);
        }

        /// <summary>
        /// 设置操作工具栏按钮是否可显示
        /// </summary>
        /// <param name="btnType"></param>
        /// <param name="isVisible"></param>
        private void SetOperationButtonVisiable(OpenOrderBtnType btnType, bool isVisible)
        {
            // Tags are stored as boxed ints in AddOperateButton, so the match compares against the
            // int value of the enum, not the enum itself. Only the first match is changed.
            foreach (var children in bottomBtnPanel.Children)
            {
                if (children is OperateButton btn && btn.Tag.Equals((int)btnType))
                {
                    btn.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                    return;
                }
            }
        }

        private void AddOperateButton(DockPanel bar, string content, OpenOrderBtnType btnType)
        {
            OperateButton btn = new OperateButton();
            // Not focusable, so clicking a button does not take focus from the grid and clear the
            // selection through DataGrid_LostFocus.
            btn.Focusable = false;
            btn.Content = content;
            btn.Tag = (int)btnType;
            btn.Margin = new Thickness(4, 0, 4, 0);
            btn.VerticalAlignment = VerticalAlignment.Center;
            bar.AddChildFLight(btn, Dock.Right);
            btn.Click += Button_Click;
        }

        /// <summary>
        /// Enables or disables every Button child of the panel together.
        /// </summary>
        private void SetOpreateBtn(bool isEnable)
        {
            foreach (var anime in bottomBtnPanel.Children)
            {
                var btn = anime as Button;
                if (btn == null) continue;
                btn.IsEnabled = isEnable;
            }
        }

        /// <summary>
        /// Warns when no row is selected. Otherwise it unboxes the int tag back to OpenOrderBtnType
        /// and passes the selected order, the dialog owner and the cached list to the operation.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                if (btn == null)
                    return;
                // 埋点
                CbasCenter.SendCbas(21, FKeyInput.DoubleMouseRightBtn, FMouseInput.Normal, btn.Content.ToString(), "列表");
                if (dataGrid.SelectedIndex == -1)
                {
                    MessageTipWindowShow.GlobalTipShow("请选择具体的合约", "GeometryGroup.Warning");
                    return;
                }
                var orderInfo = GetSelectedOrder();
                if (orderInfo == null)
                {
                    return;
                }
                OpenOrderBtnType type = (OpenOrderBtnType)btn.Tag;

                await _orderOperate.OpenOrderHandle(orderInfo, (int)type, GetParentWindow(), _orderInfos)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryOrderControl.Button_Click");
            }

        }

        /// <summary>
        /// With no group or no account, the list is replaced outright. With a group and an account,
        /// only that account's orders are swapped. For example, with accounts A and B and an event
        /// for A with 3 orders, A's old entries are removed, the 3 are appended and B's stay. The
        /// select text is raised after the lock is released.
        /// </summary>
        private async Task UpdateItems(List<OrderInfo> orderList, BrokerAccount account = null)
        {
            using (await objLock.LockAsync())
            {
                if(SelectedGroup == null || account == null)
                    _orderInfos = orderList;
                else
                {
                    _orderInfos.RemoveAll(x=>x.BrokerAccount == account);
                    _orderInfos.AddRange(orderList);
                }
                if(SelectedGroup != null)
                    GroupControl?.UpdateVarietyList(_orderInfos.Select(x => x.Symbol).ToList());
                await UpdateTable(_orderInfos);
            }
            UpdateSelectText(_filter);

        }

        /// <summary>
        /// Counts the rows after filtering, so the figure matches what the grid shows.
        /// </summary>
        private void UpdateSelectText(FilterType status)
        {
            int i = dataTable.Rows.Count;
            SetSelectText?.Invoke(status, i);
        }

        /// <summary>
        /// 判断指定持仓类型是否应该显示
        /// </summary>
        private bool IsVisibleProductClass(ProductClass productClass)
        {
            // 优先使用自定义持仓类型过滤器
            if (IsDiyWidget)
            {
                // A DIY widget with no custom filter falls through to the _productClass comparison
                // below, because the merged-mode branch is an else.
                if (_customProductClassFilter is MergedPositionFilter)
                {
                    return true;
                }
                if (_customProductClassFilter != null)
                {
                    return _customProductClassFilter.IncludesProductClass(productClass);
                }
            }
            // 如果是合并模式，显示所有持仓类型
            else if (TradeViewContext.Current.IsMergedMode)
            {
                return true;
            }

            // 否则只显示当前选择的持仓类型
            return _productClass == productClass;
        }

        /// <summary>
        /// 刷新表格
        /// </summary>
        private Task UpdateTable(List<OrderInfo> orderList)
        {
            // Row notifications are suspended during the rebuild and resumed by EndLoadData at the
            // end.
            dataTable.BeginLoadData();
            Predicate<OrderInfo> filterPardicate = o => IsVisibleProductClass(o.ProductClass);

            var displayOrderInfos = GetDisplayOrderInfos(orderList);
            var showData = displayOrderInfos?.FindAll(o =>
            {
                bool isSysbol = filterPardicate(o);
                // IsOpen keeps open orders, Canceled keeps AllCancelled, Filled keeps AllDealed
                // and All keeps every status; in each case the product class must also be visible.
                if (_filter == FilterType.IsOpen)
                {
                    return o.IsOpen() && isSysbol;
                }
                if (_filter == FilterType.Canceled)
                {
                    return o.Status == OrderStatus.AllCancelled && isSysbol; 
                }
                if (_filter == FilterType.Filled)
                {
                    return o.Status == OrderStatus.AllDealed && isSysbol; 
                }
                return isSysbol;
            });
            // Fills the table from the filtered list, using BuildRow to write each row.
            QueryStyle.UpdateDataTable(dataTable, showData, BuildRow);
            if (sortedColumn != null)
            {
                QueryStyle.SortDataTable(dataTable, sortedColumn, ref sortedColumn, columnConfigs, false);
            }
            dataTable.EndLoadData();
            // The work above is synchronous; a completed task lets callers await it inside the
            // lock.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Orders are sorted newest first, with ID as the tie-breaker. Collection mode with a group
        /// aggregates per parent order; Specified mode with an account keeps that account only.
        /// With a group, a non-empty GroupControl variety code further limits the list to that
        /// variety.
        /// </summary>
        private List<OrderInfo> GetDisplayOrderInfos(List<OrderInfo> orderInfos)
        {
            List<OrderInfo> orders = Flight.Base.TradeExtension.OrderByTimeDescThenID(orderInfos);
            if (DataGroupType == MultiDataGroupType.Collection &&
                SelectedGroup != null)
            {
                orders = GetCollectionOrderInfos(orders, SelectedGroup.GroupID);
            }
            else if (DataGroupType == MultiDataGroupType.Specified && SelectedAccount != null)
            {
                orders = orders.FindAll(x => x.BrokerAccount == SelectedAccount);
            }
            if (SelectedGroup != null)
            {
                if (!string.IsNullOrEmpty(GroupControl?.VarietyCode))
                {
                    orders = orders.FindAll(x => new Code_F(x.Symbol).GetVarietyCode() == GroupControl?.VarietyCode);
                }
            }
            return orders;
        }

        /// <summary>
        /// Orders without a parent in the group are deep-copied as they are. Orders sharing
        /// ParentOrderID, Status and HedgeFlag are summed into the first copy. For example,
        /// children of 5 lots with 2 filled and 3 lots with 0 filled become 8 lots with 2 filled,
        /// and if the sum is open it becomes PartialDealed since 2 &gt; 0 and 6 &gt; 0. Once a
        /// second child merges, the IDs and account are blanked, so the row shows the parent ID.
        /// </summary>
        private List<OrderInfo> GetCollectionOrderInfos(
            List<OrderInfo> orderInfos, string groupID)
        {
            List<OrderInfo> list = new List<OrderInfo>();
            foreach (var item in orderInfos)
            {
                var parent = AppService.GetService<IOrderParentManagerService>().GetParentOrder(item.OrderID, groupID);
                if (parent != null)
                {
                    // The parent ID is written on the item passed in before any copy is taken, so
                    // the copy carries it.
                    item.ParentOrderID = parent.ParentOrderID;
                    var collection = list.Find(x => x.ParentOrderID == item.ParentOrderID &&
                        x.Status == item.Status && x.HedgeFlag == item.HedgeFlag);
                    if (collection != null)
                    {
                        collection.Quantity += item.Quantity;
                        collection.Filled += item.Filled;
                        if (collection.IsOpen() && collection.Filled > 0 && (collection.Quantity - collection.Filled) > 0)
                        {
                            collection.Status = OrderStatus.PartialDealed;
                        }
                        collection.OrderID = string.Empty;
                        collection.ConfirmID = string.Empty;
                        collection.ReportID = string.Empty;
                        collection.BrokerAccount = new BrokerAccount();
                        continue;
                    }
                }
                list.Add(item.DeepCopy());
            }
            return list;
        }
        
        /// <summary>
        /// 更新表格类容
        /// 列表中持仓类型不匹配 不会删除只是不显示
        /// </summary>
        private void UpdateItem(OrderInfo orderInfo)
        {
            // Updates a single order in place and acts only under the All filter; an order whose
            // class is not visible is skipped rather than removed.
            if (_filter != FilterType.All)
            {
                return;
            }
            if (_orderInfos == null || orderInfo == null)
            {
                return;
            }

            Code_F trade_code = new Code_F(orderInfo.Symbol);
            // 判断该持仓类型是否应该显示
            if (!IsVisibleProductClass(trade_code.ProductClass))
            {
                return;
            }
            lock (objLock)
            {
                DataRow changedRow = null;
                // A New order, or one whose OrderID is not cached, is inserted at index 0 of both
                // the list and the table. A known order replaces its list entry and rewrites the
                // table row at the same index, which assumes both are in the same order.
                if (orderInfo.Status == OrderStatus.New)
                {
                    _orderInfos.Insert(0, orderInfo);
                    changedRow = dataTable.NewRow();
                    dataTable.Rows.InsertAt(changedRow, 0);
                }
                else
                {
                    if (string.IsNullOrEmpty(orderInfo.OrderID))
                        return;
                    int index = _orderInfos.FindIndex(a => a.OrderID == orderInfo.OrderID);
                    if (index < 0)
                    {
                        _orderInfos.Insert(0, orderInfo);
                        changedRow = dataTable.NewRow();
                        dataTable.Rows.InsertAt(changedRow, 0);
                    }
                    else if (dataTable.Rows.Count > index)
                    {
                        _orderInfos[index] = orderInfo;
                        changedRow = dataTable.Rows[index];
                    }
                }
                if (changedRow != null)
                {
                    BuildRow(changedRow, orderInfo);
                }
            }
        }

        /// <summary>
        /// Every cell uses the C1 brush except 买卖, whose brush QueryStyle chooses from the order
        /// side.
        /// </summary>
        private void BuildRow(DataRow row, OrderInfo data)
        {
            Code_F code_F = new Code_F(data.Symbol);
            string brushKey = BrushKeys.C1;
            row["账户编号"] = new RowValue(data.BrokerAccount.GetUniqueAccountID(), brushKey);
            row["期商账号"] = new RowValue(CompanyCollection.GetBrokerAccountName(data.BrokerAccount), brushKey);
            row["账户"] = new RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(data.BrokerAccount), brushKey);
            // Aggregated orders have an empty OrderID, so the parent ID is shown and later read
            // back by GetSelectedOrder.
            string orderNo = string.IsNullOrEmpty(data.OrderID) ? data.ParentOrderID : data.OrderID;
            row["编号"] = new RowValue(orderNo, brushKey);
            row["时间"] = new RowValue(data.OrderTime.ToString("HH:mm:ss"), brushKey);
            row["合约"] = new RowValue(data.Symbol, brushKey);
            row["品种"] = new RowValue(code_F.GetVarietyChineseName(), brushKey);
            row["状态"] = new RowValue(data.Status.GetEnumDescription(), brushKey);
            row["买卖"] = new RowValue(data.OrderSide.GetEnumDescription(), QueryStyle.GetBrushKey(data.OrderSide));
            row["开平"] = new RowValue(data.Offset.GetEnumDescription(), brushKey);
            row["委托价"] = new RowValue(data.Price.ToString(), brushKey);
            row["委托量"] = new RowValue(data.Quantity.ToString(), brushKey);
            // For AllCancelled or New the remainder counts as cancelled, otherwise as cancellable.
            // For example, 10 lots with 4 filled show 0 and 6 when AllCancelled, but 6 and 0 when
            // PartialDealed.
            int CancelableQuantity = data.Status == OrderStatus.AllCancelled || data.Status == OrderStatus.New ? 0 : data.Quantity - data.Filled;
            row["可撤"] = new RowValue(CancelableQuantity.ToString(), brushKey);
            row["已成交"] = new RowValue(data.Filled.ToString(), brushKey);
            int m_CancelableQuantity = data.Status == OrderStatus.AllCancelled || data.Status == OrderStatus.New ? data.Quantity - data.Filled : 0;
            row["已撤单"] = new RowValue(m_CancelableQuantity.ToString(), brushKey);
            row["主场号"] = new RowValue(data.ConfirmID, brushKey);
            row["投保"] = new RowValue(data.HedgeFlag.GetEnumDescription(), brushKey);
        }

        /// <summary>
        /// Owner for the confirmation dialogs. For a DIY widget it is the window that contains this
        /// control, which Window.GetWindow returns as null while the control is not in a window.
        /// </summary>
        private Window GetParentWindow()
        {
            // 自定义窗口场景：owner 应为自定义窗口本体，而不是主窗口，确保弹窗在调用链上且可阻塞等待
            if (IsDiyWidget)
            {
                return Window.GetWindow(this);
            }

            return AppManager.GetInstance().ParentWindow;
        }
    }
}
