/*
 * Shows a multi-account list of stop (损盈) orders in a DataGrid bound to a DataTable, with a bottom
 * button bar and a context menu to pause, start, modify, cancel or delete them. Request clears the
 * table and the _stopOrders cache and starts QryStopOrder for each futures account. Each response
 * is merged on the dispatcher by UpdateStopOrderByUI, which filters by product class and redraws
 * through GetDisplayOrderInfos and BuildRow. Pushed order changes, trigger-price changes and quote
 * ticks then update the cache and rows incrementally under _updateLock. SetFilter switches the
 * status view and reconfigures columns, buttons, menu and selection before re-querying. Dispose
 * removes the service, quote and view-mode subscriptions made by the constructor.
 */
using Flight.Base;
using Flight.BusinessModule;
using static Flight.BusinessModule.QueryConfigsManager;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Jalsavan.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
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
using System.Collections.Concurrent;
using Separator = System.Windows.Controls.Separator;

namespace Flight.Product
{
    /// <summary>
    /// 损盈单查询控件
    /// </summary>
    internal class QryStopOrderControl : QryMultiAccountControl, IDisposable
    {
        /// <summary>
        /// 是否DIY小部件
        /// </summary>
        private bool IsDiyWidget => widgetConfigKey != QueryWidgetName.StopOrderWidget.ToString();

        /// <summary>
        /// The grid shows dataTable.DefaultView, so rows are changed only through dataTable. It is
        /// passed by ref to QueryStyle.GenerateDataGrid in InitDataGrid, so the instance may be
        /// replaced there before its events are attached.
        /// </summary>
        DataGrid dataGrid = new DataGrid() { Name = "QryStopOrderWidget" };
        /// <summary>
        /// Holds one RowValue-typed column per entry of columnConfigs, named by that entry's Name.
        /// Code throughout reads and writes cells by these Chinese names. The 编号 cell is the key
        /// that ties a row back to a StopID or, for a collapsed multi-account row, to a
        /// ParentOrderID.
        /// </summary>
        DataTable dataTable = new DataTable();
        /// <summary>
        /// Brush key given to every cell that BuildRow and UpdateRow write, except 执行结果, which is
        /// colored by success or failure.
        /// </summary>
        readonly string _brushkey = BrushKeys.C1;
        /// <summary>
        /// Holds the operate buttons. Each Button's Tag is the int value of its StopOrderOpType,
        /// which SetOpreateBtn parses and OpButton_Click casts back.
        /// </summary>
        private StackPanel panelOperateBtns;
        /// <summary>
        /// Raised by UpdateSelectText with the current view status and the number of rows in
        /// dataTable.
        /// </summary>
        public event Action<ConditionStatus, int> SetSelectText = null;

        /// <summary>
        /// Current status view: Running, Triggered or Error. It is the status sent to the query and
        /// decides which pushed changes UpdateDataTable keeps. Through SetFilter it also drives
        /// columns, buttons, menu and selection mode.
        /// </summary>
        private ConditionStatus _currentStatus = ConditionStatus.Running;

        #region 实现多账户

        /// <summary> 更新锁 </summary>
        private readonly object _updateLock = new object();
        /// <summary> 损盈单缓存 </summary>
        private List<StopOrderInfo> _stopOrders = new List<StopOrderInfo>();

        /// <summary> 排序列 </summary>
        private DataGridColumn sortedColumn = null;
        /// <summary> 排序列ID </summary>
        private string sortedColumnID;
        /// <summary> 正向排序 </summary>
        private bool sortDirectionAscending = true;

        /// <summary> 配置Key，为移植方便才命名成这样的 </summary>
        private readonly string widgetConfigKey;

        /// <summary>
        /// Each Name is also the DataTable column name and is used as a literal string in BuildRow,
        /// UpdateRow, SetBtnStatus, Operate and FindRow, so renaming one means changing those
        /// lookups too. Entries may be adjusted from saved settings by UpdateDataGridColumnConfigs
        /// in the constructor, before the grid and table are built from them. Three entries take
        /// their ID from DiyColumnID and carry the account columns, hidden by default.
        /// </summary>
        private readonly ColumnConfig[] columnConfigs = new[]{
            new ColumnConfig { ID = 0, Name = "编号", Width = 50, Visibility = Visibility.Hidden  },
            new ColumnConfig { ID = 1, Name = "设置时间", Width = 135, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
            new ColumnConfig { ID = 2, Name = "状态", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
            new ColumnConfig { ID = 3, Name = "合约", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, ColumnStyle = ColumnStyleType.HyperLink},
            new ColumnConfig { ID = 4, Name = "类型", Width = 40, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left  },
            new ColumnConfig { ID = 5, Name = "触发价", Width = 135  },
            new ColumnConfig { ID = 6, Name = "手数", Width = 40, ColumnType = ColumnType.Integer, },
            new ColumnConfig { ID = 7, Name = "下单方式", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left  },
            new ColumnConfig { ID = 8, Name = "保本价差", Width = 65  },
            new ColumnConfig { ID = 9, Name = "预计权益增幅", Width = 80  },
            new ColumnConfig { ID = 10, Name = "说明", Width = 50, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
            new ColumnConfig { ID = 11, Name = "到期日", Width = 75, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left  },
            new ColumnConfig { ID = 12, Name = "触发时间", Width = 135, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Hidden  },
            new ColumnConfig { ID = 13, Name = "执行结果", Width = 200, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Hidden  },
            new ColumnConfig { ID = (int)DiyColumnID.账户, Name = "账户", Width = BrokerAccountDataGridColumnWidth, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, SequenceNumber =0, Visibility = Visibility.Hidden ,ColumnStyle = ColumnStyleType.AccountDetail},
            new ColumnConfig { ID = (int)DiyColumnID.期商账号, Name = "期商账号", Width = 1, ColumnType = ColumnType.String, Visibility = Visibility.Hidden  },
            new ColumnConfig { ID = (int)DiyColumnID.账户编号, Name = "账户编号", Width = 1, ColumnType = ColumnType.String, Visibility = Visibility.Hidden ,},
            new ColumnConfig { ID =17, Name = "品种", Width = 65, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, SequenceNumber =3},
        };
        #endregion

        /// <summary>
        /// Product class used for filtering and querying when neither a custom filter nor merged
        /// mode applies; set by UpdateProductClass.
        /// </summary>
        ProductClass _productClass = ProductClass.Futures;

        public void UpdateProductClass(ProductClass productClass)
        {
            // Only a visible control re-queries at once. A hidden one picks up the new class on
            // its next Request, such as the one OnModuleVisibleChanged issues when the control is
            // shown.
            _productClass = productClass;
            if (this.IsVisible)
            {
                this.Request("QryStopOrderControl ProductClassChanged");
            }
        }

        /// <summary>
        /// Read only by IsVisibleProductClass and only for DIY widgets; while it is null, those
        /// widgets fall back to comparing with _productClass.
        /// </summary>
        private IPositionFilter _customProductClassFilter;

        /// <summary>设置自定义产品类型过滤条件，默认使用交易界面选中的产品类型</summary>
        public void SetCustomProductClassFilter(IPositionFilter filter)
        {
            // No re-query happens here; the filter takes effect from the next UpdateStopOrderByUI
            // pass.
            _customProductClassFilter = filter;
        }

        /// <summary>
        /// The configKey decides IsDiyWidget: any key other than the system StopOrderWidget name
        /// marks a DIY widget. Saved column settings are applied before InitDataGrid, because both
        /// the grid columns and the DataTable columns are generated from columnConfigs.
        /// </summary>
        public QryStopOrderControl(string configKey, TradeGroup group = null, BrokerAccount account = null,
            MultiDataGroupType groupType = MultiDataGroupType.Collection, TableGroupControl groupControl = null) : base(group, account, groupType, groupControl)
        {
            widgetConfigKey = configKey;

            // Also loads the saved sort column ID and direction into sortedColumnID and
            // sortDirectionAscending, which DataGrid_AutoGeneratedColumns applies once the columns
            // exist.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryWidgetName.StopOrderWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);

            var block = new Grid() { Name = GetType().Name + "_block" }; ;
            GridExtension.SetBackgroundKey(block, BrushKeys.F1);
            var panel = new DockPanel() { LastChildFill = true };
            // With RightToLeft flow the first child added sits at the right end. The buttons
            // therefore read Pause, Start, Modify, Cancel from left to right, with Delete at the
            // far right when shown.
            panelOperateBtns = new StackPanel { Height = 38, Orientation = Orientation.Horizontal, FlowDirection = FlowDirection.RightToLeft, Margin = new Thickness(0, 0, 8, 0) };
            PanelExtension.SetBackgroundKey(panelOperateBtns, BrushKeys.F0);

            // Delete starts collapsed because the initial view is Running; SetOpreateBtn() swaps
            // the visible set when SetFilter changes the view.
            panelOperateBtns.Children.Add(CreateOpButton(StopOrderString.DeleteBtnText, StopOrderOpType.Delete, Visibility.Collapsed));
            panelOperateBtns.Children.Add(CreateOpButton(StopOrderString.CancelBtnText, StopOrderOpType.Cancel));
            panelOperateBtns.Children.Add(CreateOpButton(StopOrderString.ModifyBtnText, StopOrderOpType.Modify));
            panelOperateBtns.Children.Add(CreateOpButton(StopOrderString.StartBtnText, StopOrderOpType.Start));
            panelOperateBtns.Children.Add(CreateOpButton(StopOrderString.PauseBtnText, StopOrderOpType.Pause));
            panel.Children.Add(panelOperateBtns);
            // Docked at the bottom; the grid, added last, fills the remaining space because
            // LastChildFill is true.
            DockPanel.SetDock(panelOperateBtns, Dock.Bottom);

            InitDataGrid();
            panel.Children.Add(dataGrid);

            block.Children.Add(panel);
            this.Content = block;
            // Every handler attached in this constructor except IsVisibleChanged is detached again
            // in Dispose.
            this.IsVisibleChanged += OnModuleVisibleChanged;
            QuoteManager.Instance.ReadyDataed += QuoteManger_ReadyDataed;
            AppService.GetService<IConditionRequestService>().Inited += CondiRequest_Inited;
            AppService.GetService<IStopOrderOpService>().StopOrderChanged += StopOrderOp_StopOrderChanged;
            AppService.GetService<IStopOrderOpService>().TriggerPriceChanged += StopOrderOp_TriggerPriceChanged;

            SetDataGrid(dataGrid, columnConfigs);
            TradeViewContext.Current.ViewModeChanged += OnViewModeChanged;
        }

        private void OnViewModeChanged(TradeViewMode mode)
        {
            // QryStopOrder and IsVisibleProductClass read TradeViewContext only for the system
            // widget, so DIY widgets ignore view-mode changes.
            if (IsDiyWidget)
            {
                return;
            }
            // The re-query is queued on the control's dispatcher rather than run inside the event.
            Dispatcher.InvokeAsync(() =>
              {
                  Request("QryStopOrderControl OnViewModeChanged");
              });
        }

        public void Dispose()
        {
            // Calls the virtual overload with disposing true, then tells the garbage collector
            // that no finalizer needs to run for this object.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposes the backing table and unhooks the singleton services' events, which would
            // otherwise keep this control reachable and keep calling into it.
            dataTable.Dispose();
            QuoteManager.Instance.ReadyDataed -= QuoteManger_ReadyDataed;
            AppService.GetService<IStopOrderOpService>().StopOrderChanged -= StopOrderOp_StopOrderChanged;
            AppService.GetService<IStopOrderOpService>().TriggerPriceChanged -= StopOrderOp_TriggerPriceChanged;
            AppService.GetService<IConditionRequestService>().Inited -= CondiRequest_Inited;
            TradeViewContext.Current.ViewModeChanged -= OnViewModeChanged;
        }

        private void OnModuleVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // While the application is embedding, visibility changes trigger nothing.
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }
            // Becoming visible re-queries everything. Hiding does nothing, so a hidden control's
            // data can go stale until it is shown again.
            if ((bool)e.NewValue == true)
            {
                Request("OnVisible");
            }
        }

        /// <summary>条件单初始化查询</summary>
        private void CondiRequest_Inited(BrokerAccount account, bool success)
        {
            // Queries only the account whose condition service just finished initializing, and
            // only if it belongs to this control's futures accounts. QryStopOrder skips accounts
            // that are not yet initialized, so this is how such accounts get loaded later. With a
            // group selected, the result replaces only that account's part of the cache.
            if (success && this.IsVisible && this.GetAccounts(ProductClass.Futures).Contains(account))
            {
                QryStopOrder(account, _currentStatus).ConfigureAwait(false);
            }
        }

        private void StopOrderOp_StopOrderChanged(BrokerAccount account, StopOrderInfo stopOrder)
        {
            if (!this.GetAccounts(ProductClass.Futures).Contains(account))
            {
                return;
            }
            // UpdateDataTable changes only the cache; UpdateStopOrderByUI then re-filters the
            // whole cache and redraws the table. Without an account argument it takes its else
            // branch and replaces _stopOrders with the filtered copy of itself.
            Dispatcher.InvokeAsync(() =>
            {
                UpdateDataTable(stopOrder);
                UpdateStopOrderByUI(_stopOrders);
            });
        }

        private void StopOrderOp_TriggerPriceChanged(BrokerAccount account, string stopID, double triggerPrice)
        {
            if (!this.GetAccounts(ProductClass.Futures).Contains(account))
            {
                return;
            }
            // Only the row update is queued on the dispatcher; the widget-wide AllStopOrderChanged
            // notification below runs immediately on the thread that raised the event.
            Dispatcher.InvokeAsync(() =>
            {
                UpdateTriggerPrice(stopID, triggerPrice);
            });
            // 只要有损盈单改变了就更新
            QryStopOrderWidget.AllStopOrderChanged(AppService.GetService<IStopOrderOpService>().GetValidOrder(account));
        }

        /// <summary>更改账户</summary>
        public new void ChangeAccount(TradeGroup group, BrokerAccount account)
        {
            // Declared with new, so the refresh below runs only when the call is made through a
            // QryStopOrderControl reference. A call through the base type runs just
            // base.ChangeAccount.
            base.ChangeAccount(group, account);
            if (this.IsVisible)
            {
                Request(nameof(ChangeAccount));
            }
        }

        public new void SetGroupType(MultiDataGroupType groupType, BrokerAccount account)
        {
            // Changing how accounts are grouped only redraws from the cache; no new query is
            // issued.
            base.SetGroupType(groupType, account);
            if (this.IsLoaded)
            {
                UpdateStopOrderByUI(_stopOrders);
            }
        }

        public override void SetVariety(string varietyCode)
        {
            // The variety code is not stored here. GetDisplayOrderInfos reads
            // GroupControl.VarietyCode while redrawing from the cache.
            if (this.IsLoaded)
            {
                UpdateStopOrderByUI(_stopOrders);
            }
        }

        /// <summary>根据按钮内容创建操作按钮</summary>
        private Button CreateOpButton(string name, StopOrderOpType opType, Visibility visibility = Visibility.Visible)
        {
            // Focusable is false, so clicking a button leaves keyboard focus on the grid;
            // DataGrid_LostFocus clears the selection, and Operate needs the selected rows. The
            // int in Tag is cast back to StopOrderOpType in OpButton_Click.
            var btn = new OperateButton { Content = name, Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center, Tag = (int)opType, Focusable = false, Visibility = visibility };
            btn.Click += OpButton_Click;
            return btn;
        }

        /// <summary>侦听行情变化，更新预计权益增幅</summary>
        private void QuoteManger_ReadyDataed(string symbol, QuoteInfo quoteInfo)
        {
            // 不是这个页面关心的数据或者当前不是运行中的损盈单
            if (_stopOrders.Find(x => x.Symbol == symbol) == null || _currentStatus != ConditionStatus.Running)
            {
                return;
            }

            // Recomputes the 预计权益增幅 cell of every row showing this symbol from the new last price.
            UpdateRow(symbol, quoteInfo.LastPrice);
        }

        public void SetFilter(ConditionStatus conditionStatus)
        {
            // The status must be set first, because every step below reads it. Refresh then
            // discards the old cache and queries the accounts with the new status.
            _currentStatus = conditionStatus;
            SetDataGridCol();
            SetOpreateBtn();
            SetMenu();
            // Running allows one selected row, while the history views allow several, so Delete
            // can act on a multi-row selection.
            dataGrid.SelectionMode = _currentStatus == ConditionStatus.Running ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            Refresh();
        }

        #region 设置DataGrid列顺序

        private void InitDataGrid()
        {
            Dictionary<string, string> columnsMap = new Dictionary<string, string>();
            columnsMap.Add("账户", "期商账号");
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid, true, columnsMap);

            // Adds one table column per config, named by config.Name and typed RowValue, in
            // columnConfigs order.
            foreach (ColumnConfig config in columnConfigs)
            {
                dataTable.Columns.Add(new DataColumn(config.Name, typeof(RowValue)));
            }

            dataGrid.PreviewMouseDown += _dataGrid_PreviewMouseDown;
            dataGrid.ItemsSource = dataTable.DefaultView;
            // CreateMenu must run before SetMenu, which walks the ContextMenu items that
            // CreateMenu builds.
            CreateMenu();
            SetMenu();
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;
            dataGrid.LostFocus += DataGrid_LostFocus;
            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
            dataGrid.Sorting += DataGrid_Sorting;
        }

        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the DataGrid's own view sort; the DataTable itself
            // is reordered by QueryStyle.SortDataTable instead.
            e.Handled = true;
            var clickSortedColumn = e.Column;

            // 调整为降序->升序->降序分布
            clickSortedColumn.SortDirection = clickSortedColumn.SortDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            // An unsorted or ascending column becomes descending and a descending one becomes
            // ascending, so the first click on a column sorts descending. The chosen direction is
            // kept in sortDirectionAscending.
            if (clickSortedColumn.SortDirection == ListSortDirection.Ascending)
            {
                sortDirectionAscending = true;
            }
            else
            {
                sortDirectionAscending = false;
            }
            QueryStyle.SortDataTable(dataTable, clickSortedColumn, ref sortedColumn, columnConfigs);
        }

        private void DataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clearing the selection raises SelectionChanged; in the Running view, SetBtnStatus
            // then re-enables both Pause and Start.
            if (dataGrid.Items.Count > 0 && dataGrid.SelectedIndex >= 0)
            {
                dataGrid.SelectedIndex = -1;
            }
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // Runs after the grid has generated its columns, the first point where a saved sort
            // can be reapplied. A non-numeric sortedColumnID skips the restore.
            if (int.TryParse(sortedColumnID, out int ID))
            {
                // Assumes every header is a DataGridColumnHeader tagged with its ColumnConfig. A
                // saved ID that no longer exists skips the restore.
                var sortedColumn = dataGrid.Columns.FirstOrDefault(x => (((x.Header as DataGridColumnHeader).Tag as ColumnConfig).ID == ID));
                if (sortedColumn != null)
                {
                    if (sortDirectionAscending)
                    {
                        sortedColumn.SortDirection = ListSortDirection.Ascending;
                    }
                    else
                    {
                        sortedColumn.SortDirection = ListSortDirection.Descending;
                    }
                    QueryStyle.SortDataTable(dataTable, sortedColumn, ref this.sortedColumn, columnConfigs);
                }
            }
            // Columns are registered with the config manager whether or not a sort was restored.
            QueryConfigsManager.Instance.AddDataGridInDictionary(widgetConfigKey, dataGrid.Columns);
        }

        private void _dataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests the point under the mouse; anything that is not a TextBlock is ignored.
            Point position = e.GetPosition(dataGrid);
            IInputElement element = dataGrid.InputHitTest(position);
            if (element != null && element is DependencyObject)
            {
                TextBlock textBlock = element as TextBlock;
                if (textBlock == null)
                {
                    return;
                }
                // DIY widgets never switch the application's main code from a click.
                if (IsDiyWidget)
                {
                    return;
                }
                string text = textBlock.Text;
                if (!string.IsNullOrWhiteSpace(text))
                {
                    // Any non-blank cell text is tried as a contract code. Text that Code_F
                    // reports as bad is ignored, so only cells holding a code it accepts, such as
                    // the 合约 column, switch the main code.
                    Code_F codeF = new Code_F(text);
                    if (!codeF.IsBad)
                    {
                        MainCodeArgs mainCodeArgs = new MainCodeArgs()
                        {
                            newCode = codeF,
                            ForceSkip = true
                        };
                        UserManager.Current.SetApplicationCode(mainCodeArgs);
                    }
                }
            }
        }
        #endregion

        #region 显示列表操作按钮
        /// <summary>DataGrid选择改变刷新操作栏按钮状态</summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetBtnStatus();
            }
            catch (Exception ex)
            {
                // A failure while refreshing button states is logged and answered with a full
                // re-query, which rebuilds the table and the cache.
                APMLogger.AddTradeExceptionAndLocal(ex, "QryStopOrderControl._dataGrid_SelectionChanged", $"{ex}");
                Request("Exception");
            }
        }

        /// <summary>设置按钮状态</summary>
        private void SetBtnStatus()
        {
            // Pause and Start apply only to the Running view, so other views leave the buttons
            // alone and raise no symbol event.
            if (_currentStatus != ConditionStatus.Running)
            {
                return;
            }
            // With nothing selected both buttons are enabled; Operate then asks the user to select
            // a row.
            if (dataGrid.SelectedIndex < 0)
            {
                SetOpreateBtn(true, (int)StopOrderOpType.Pause);
                SetOpreateBtn(true, (int)StopOrderOpType.Start);
                return;
            }
            DataRow selectRow = (dataGrid.SelectedItem as DataRowView).Row;
            // Compares the 状态 text with enum descriptions, the same text BuildRow writes. A Valid
            // row can be paused and a Paused row started; any other status leaves both buttons as
            // they were.
            if (selectRow["状态"].ToString() == ConditionStatus.Valid.GetEnumDescription())
            {
                SetOpreateBtn(true, (int)StopOrderOpType.Pause);
                SetOpreateBtn(false, (int)StopOrderOpType.Start);
            }
            else if (selectRow["状态"].ToString() == ConditionStatus.Paused.GetEnumDescription())
            {
                SetOpreateBtn(false, (int)StopOrderOpType.Pause);
                SetOpreateBtn(true, (int)StopOrderOpType.Start);
            }
            // Raised only in the Running view and only when a row is selected.
            SymbolSelectionChanged?.Invoke(selectRow["合约"].ToString());
        }

        public event Action<string> SymbolSelectionChanged = null;

        /// <summary>设置不同类型的查询界面</summary>
        private void SetDataGridCol()
        {
            // Running shows 预计权益增幅 and hides the trigger columns; Triggered does the opposite;
            // Error hides all three. Any other status leaves the columns unchanged.
            if (_currentStatus == ConditionStatus.Running)
            {
                QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, "预计权益增幅", Visibility.Visible);
                QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, Visibility.Collapsed, new string[] { "触发时间", "执行结果" });
            }
            else if (_currentStatus == ConditionStatus.Triggered)
            {
                QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, "预计权益增幅", Visibility.Collapsed);
                QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, Visibility.Visible, new string[] { "触发时间", "执行结果" });
            }
            else if (_currentStatus == ConditionStatus.Error)
            {
                QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, "预计权益增幅", Visibility.Collapsed);
                QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, Visibility.Collapsed, new string[] { "触发时间", "执行结果" });
            }
        }

        /// <summary>设置操作按钮</summary>
        private void SetOpreateBtn()
        {
            // Both branches first apply a blanket setting with type 0 and then override a single
            // button, so the order of the two calls matters.
            if (_currentStatus == ConditionStatus.Running)
            {
                // 运行中显示除删除外的全部按钮
                SetOpreateBtn(true);
                SetOpreateBtn(false, (int)StopOrderOpType.Delete, Visibility.Collapsed);
            }
            else
            {
                // 执行历史只显示删除按钮
                SetOpreateBtn(false, 0, Visibility.Collapsed);
                SetOpreateBtn(true, (int)StopOrderOpType.Delete);
            }
        }
        /// <summary>设置全部执行状态的操作按钮状态</summary>
        /// <param name="stopOrderOpType">为0全部设置，否则根据类型区分</param>
        private void SetOpreateBtn(bool isEnable, int stopOrderOpType = 0, Visibility visibility = Visibility.Visible)
        {
            // A button matches when stopOrderOpType is 0, when its Tag does not parse as an int,
            // or when the parsed Tag equals the requested type. Each match gets both IsEnabled and
            // Visibility. Because visibility defaults to Visible, a call such as
            // SetOpreateBtn(false, Start) shows Start disabled rather than hiding it.
            foreach (object item in panelOperateBtns.Children)
            {
                if (!(item is Button btn))
                {
                    continue;
                }
                if (stopOrderOpType == 0 || !int.TryParse(btn.Tag.ToString(), out int type) || type == stopOrderOpType)
                {
                    btn.IsEnabled = isEnable;
                    btn.Visibility = visibility;
                }
            }
        }
        #endregion

        #region Context菜单项操作

        private void CreateMenu()
        {
            List<StopOrderOpType> opList = new List<StopOrderOpType>();
            // Enum.GetValues returns the values sorted by numeric value, so the menu follows that
            // order, which need not be the declaration order.
            foreach (StopOrderOpType opType in Enum.GetValues(typeof(StopOrderOpType)))
            {
                opList.Add(opType);
            }

            dataGrid.ContextMenu = new ContextMenu();
            foreach (StopOrderOpType opType in opList)
            {

                MenuItem item = new MenuItem();
                item.Header = opType.GetEnumDescription();
                item.Tag = (int)opType;
                item.Click += Item_Click;
                // A separator goes before each item whose value leaves 1 when divided by 5, for
                // example values 1, 6 and 11, which splits the menu into groups of five. SetMenu
                // later shows or hides these separators by looking at the entry just above a menu
                // item.
                if (((int)opType) % 5 == 1)
                {
                    dataGrid.ContextMenu.Items.Add(new Separator());
                }
                dataGrid.ContextMenu.Items.Add(item);
            }
            // Enablement is recomputed each time the menu opens, so it follows the current rows
            // and selection.
            dataGrid.ContextMenu.Opened += ContextMenu_Opened;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            SetMenuStatus();
        }

        /// <summary> 设置/取消 按钮左侧/右侧的分隔符 </summary>
        private void SetMenu()
        {
            // SetMenu controls which items and separators are visible for the current view, while
            // SetMenuStatus separately controls which visible items are enabled. The index counts
            // every entry, separators included, so Items[index - 1] is the entry directly above
            // this menu item.
            int index = -1;
            foreach (object item in dataGrid.ContextMenu.Items)
            {
                index++;
                if (!(item is MenuItem menuItem))
                {
                    continue;
                }
                StopOrderOpType opType = (StopOrderOpType)menuItem.Tag;

                if (_currentStatus == ConditionStatus.Running)
                {
                    // 隐藏删除按钮和暂停按钮左侧的分隔符
                    if (opType == StopOrderOpType.Delete || opType == StopOrderOpType.Pause)
                    {
                        // In the Running view the separators above Delete and Pause are hidden,
                        // while other shown items get their separator back.
                        if (dataGrid.ContextMenu.Items[index - 1] is Separator separator)
                        {
                            separator.Visibility = Visibility.Collapsed;
                        }
                    }

                    // 运行中不显示删除、全部删除
                    if (opType == StopOrderOpType.Delete || opType == StopOrderOpType.DeleteAll)
                    {
                        menuItem.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // 显示其余按钮左侧的分隔符
                        if (opType != StopOrderOpType.Pause && dataGrid.ContextMenu.Items[index - 1] is Separator separator)
                        {
                            separator.Visibility = Visibility.Visible;
                        }

                        menuItem.Visibility = Visibility.Visible;
                    }
                }
                else if (_currentStatus == ConditionStatus.Triggered || _currentStatus == ConditionStatus.Error)
                {
                    //非执行状态（保留刷新、删除、全部删除）
                    if (opType == StopOrderOpType.Refresh || opType == StopOrderOpType.Delete || opType == StopOrderOpType.DeleteAll)
                    {
                        // Only Refresh, Delete and DeleteAll stay visible in the history views,
                        // and a separator above a hidden item is hidden with it. A status other
                        // than Running, Triggered or Error changes nothing.
                        menuItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // 隐藏其余按钮左侧的分隔符
                        if (dataGrid.ContextMenu.Items[index - 1] is Separator separator)
                        {
                            separator.Visibility = Visibility.Collapsed;
                        }
                        menuItem.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>设置按钮菜单状态</summary>
        private void SetMenuStatus()
        {
            // An empty table leaves only Refresh enabled.
            if (dataTable.Rows.Count == 0)
            {
                InitMenuItem(false);
                EnableMenuItem(FindMenuItem(StopOrderOpType.Refresh), true);
                return;
            }
            if (dataGrid.SelectedIndex < 0)
            {
                // With no row selected, only the whole-list operations and Refresh are enabled;
                // the per-row and per-contract items need a selection.
                InitMenuItem(false);
                EnableMenuItem(FindMenuItem(StopOrderOpType.PauseAll), true);
                EnableMenuItem(FindMenuItem(StopOrderOpType.StartAll), true);
                EnableMenuItem(FindMenuItem(StopOrderOpType.CancelAll), true);
                EnableMenuItem(FindMenuItem(StopOrderOpType.DeleteAll), true);
                EnableMenuItem(FindMenuItem(StopOrderOpType.Refresh), true);
                return;
            }
            // With a selection everything is enabled first. Then the action that does not fit the
            // row's status is disabled: Start for a Valid row, Pause for a Paused row.
            InitMenuItem(true);
            DataRow selectRow = (dataGrid.SelectedItem as DataRowView).Row;

            if (selectRow["状态"].ToString() == ConditionStatus.Valid.GetEnumDescription())
            {
                EnableMenuItem(FindMenuItem(StopOrderOpType.Start), false);
                return;
            }
            if (selectRow["状态"].ToString() == ConditionStatus.Paused.GetEnumDescription())
            {
                EnableMenuItem(FindMenuItem(StopOrderOpType.Pause), false);
            }
        }

        private void InitMenuItem(bool isEnable)
        {
            // Separators are skipped; only MenuItems change.
            foreach (object item in dataGrid.ContextMenu.Items)
            {
                if (!(item is MenuItem menuItem))
                {
                    continue;
                }
                menuItem.IsEnabled = isEnable;
            }
        }

        /// <summary>查找菜单项</summary>
        private MenuItem FindMenuItem(StopOrderOpType opType)
        {
            // Returns the first MenuItem whose Tag matches, or null if none does; EnableMenuItem
            // accepts that null.
            foreach (object item in dataGrid.ContextMenu.Items)
            {
                if (!(item is MenuItem menuItem) || (StopOrderOpType)menuItem.Tag != opType)
                {
                    continue;
                }
                return menuItem;
            }
            return null;
        }

        /// <summary>设置菜单项更改</summary>
        /// <param name="menuItem">菜单项</param>
        /// <param name="isEnable">设置状态</param>
        private void EnableMenuItem(MenuItem menuItem, bool isEnable)
        {
            if (menuItem == null)
                return;
            menuItem.IsEnabled = isEnable;
        }
        #endregion

        /// <summary>设置损盈按钮栏是否显示</summary>
        /// <param name="visable">是否显示</param>
        public void VisibleBtnBar(bool visable = true)
        {
            // Hides only the button bar; the context menu still offers the same operations.
            panelOperateBtns.Visibility = visable ? Visibility.Visible : Visibility.Collapsed;
        }

        #region 更新
        private void UpdateStopOrderByUI(List<StopOrderInfo> stopOrders, BrokerAccount account = null)
        {
            // The lock serializes this merge with UpdateRow, UpdateDataTable and
            // UpdateTriggerPrice, which also touch _stopOrders or dataTable.
            lock (_updateLock)
            {
                // 过滤产品类型
                stopOrders = stopOrders?.FindAll(r => IsVisibleProductClass(r.ProductClass));

                // With a group selected and an account given, only that account's orders are
                // replaced, so the per-account responses started by Request add up. Example:
                // accounts A and B return 3 and 2 orders, giving 5 cached; a later response for A
                // with 1 order leaves 3. In every other case the list replaces the whole cache.
                if (SelectedGroup != null && account != null)
                {
                    _stopOrders.RemoveAll(x => x.BrokerAccount == account);
                    _stopOrders.AddRange(stopOrders);
                }
                else
                {
                    _stopOrders = stopOrders;
                }

                if (SelectedGroup != null)
                {
                    // The group's variety list is fed from the whole cache, before any display
                    // filtering.
                    GroupControl?.UpdateVarietyList(_stopOrders.Select(x => x.Symbol).ToList());
                }
                UpdateTable(_stopOrders);

                // The row count reported here is taken after the redraw, so it matches the new
                // table.
                UpdateSelectText(_currentStatus);

                SetBtnStatus();
            }
        }

        /// <summary>
        /// DIY widgets: a MergedPositionFilter admits every class, any other custom filter decides
        /// for itself, and no filter falls through to _productClass. System widgets admit every
        /// class in merged mode and otherwise compare with _productClass.
        /// </summary>
        private bool IsVisibleProductClass(ProductClass productClass)
        {
            // 自定义小部件：使用设置的产品类型过滤器
            if (IsDiyWidget)
            {
                if (_customProductClassFilter is MergedPositionFilter)
                {
                    return true;
                }
                if (_customProductClassFilter != null)
                {
                    return _customProductClassFilter.IncludesProductClass(productClass);
                }
            }
            // 系统小部件：使用交易界面设置的产品类型过滤器
            else
            {
                if (TradeViewContext.Current.IsMergedMode)
                {
                    return true;
                }
            }
            return _productClass == productClass;
        }

        private void UpdateTable(List<StopOrderInfo> orderList)
        {
            // BeginLoadData suspends notifications, index maintenance and constraints while rows
            // are rewritten, and EndLoadData turns them back on.
            dataTable.BeginLoadData();

            List<StopOrderInfo> displayOrderInfos = GetDisplayOrderInfos(orderList);

            // 每次刷新都重新绘制 .原因是因为需要重新绘制预计权益增幅，方便以后更改计算方式
            QueryStyle.UpdateDataTable<StopOrderInfo>(dataTable, displayOrderInfos, BuildRow);
            dataTable.EndLoadData();
        }

        /// <summary>获取展示的损盈单列表</summary>
        private List<StopOrderInfo> GetDisplayOrderInfos(List<StopOrderInfo> orderInfos)
        {
            // Newest first: by TriggerTime in the Triggered view and by ModifyTime otherwise. The
            // two branches below rebuild the list from the unsorted input, so this ordering holds
            // only when neither of them applies.
            var showOrderList = (_currentStatus == ConditionStatus.Triggered
                ? orderInfos.OrderByDescending(x => x.TriggerTime)
                : orderInfos.OrderByDescending(x => x.ModifyTime)).ToList();

            /// 聚合多账户
            if (DataGroupType == MultiDataGroupType.Collection && SelectedGroup != null)
            {
                // Collapses the orders that share a parent order in the group into one row.
                showOrderList = GetCollectionOrderInfos(orderInfos, SelectedGroup.GroupID);
            }
            /// 单账户
            else if (DataGroupType == MultiDataGroupType.Specified && SelectedAccount != null)
            {
                // Specified mode keeps only the selected account's orders.
                showOrderList = orderInfos.FindAll(x => x.BrokerAccount == SelectedAccount);
            }
            /// 根据组带有的合约进行筛选
            if (SelectedGroup != null)
            {
                // The variety filter applies only with a group and a non-empty VarietyCode; each
                // symbol is reduced to its variety code for the comparison.
                if (!string.IsNullOrEmpty(GroupControl?.VarietyCode))
                {
                    showOrderList = showOrderList.FindAll(x => (new Code_F(x.Symbol)).GetVarietyCode() == GroupControl?.VarietyCode);
                }
            }

            return showOrderList;
        }
        /// <summary>获取聚合多账户的折叠损盈单（一个父损盈单折叠成一个损盈单）</summary>
        private List<StopOrderInfo> GetCollectionOrderInfos(List<StopOrderInfo> orderInfos, string groupID)
        {
            List<StopOrderInfo> list = new List<StopOrderInfo>();
            foreach (StopOrderInfo item in orderInfos)
            {
                CondiParentOrder parentOrder = AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrder(item.StopID, groupID);
                if (parentOrder != null)
                {
                    // Written onto the cached order itself, so Operate and FindRow can later map a
                    // collapsed row back to its children by ParentOrderID.
                    item.ParentOrderID = parentOrder.ParentOrderID;
                    StopOrderInfo summedOrder = list.Find(x => x.ParentOrderID == item.ParentOrderID);
                    if (summedOrder != null)
                    {
                        summedOrder.Volume += item.Volume;
                        summedOrder.StopID = string.Empty;
                        summedOrder.BrokerAccount = new BrokerAccount();
                        continue;
                    }
                }
                // Copying keeps the Volume sums and cleared fields off the cached orders.
                StopOrderInfo orderInfo = FlightHelpers.DeepCopy(item);
                list.Add(orderInfo);
            }
            return list;
        }
        /// <summary>更新数据表格行数据</summary>
        /// <param name="symbol"></param>
        /// <param name="lastPrice"></param>
        private void UpdateRow(string symbol, double lastPrice)
        {
            // Runs under _updateLock, so a quote tick cannot interleave with a redraw of the same
            // table.
            lock (_updateLock)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    if (row["合约"].ToString() != symbol)
                    {
                        continue;
                    }
                    // The side is read back from the 说明 text that BuildRow wrote: 多头 means Buy,
                    // anything else means Sell.
                    var side = row["说明"].ToString() == "多头" ? OrderSide.Buy : OrderSide.Sell;
                    // Rows whose 触发价 text does not parse as a decimal are skipped and keep their
                    // old value.
                    if (!decimal.TryParse(row["触发价"].ToString(), out decimal triggerPx))
                    {
                        continue;
                    }
                    decimal delta = CalBalanceUpDow(symbol, side, triggerPx, lastPrice.ToDecimal(), Convert.ToInt32(row["手数"].ToString()));
                    row["预计权益增幅"] = new RowValue(delta, _brushkey);
                }
            }
        }

        /// <summary>
        /// Returns 0 when either price is 0 or the contract's variety is not in
        /// VarietyManager.VarietyInfos. Otherwise the result is (trigger − last) × volume × the
        /// trade coefficient, negated for Sell. Example: Buy, trigger 3500, last 3450, 2 lots,
        /// coefficient 10 gives 50 × 2 × 10 = 1000; the same Sell order gives −1000.
        /// </summary>
        private decimal CalBalanceUpDow(string symbol, OrderSide orderSide, decimal triggerPx, decimal lastPx, int vol)
        {
            if (triggerPx == 0 || lastPx == 0)
            {
                return 0;
            }
            Code_F tempCode_F = new Code_F(symbol);

            if (VarietyManager.VarietyInfos.TryGetValue(tempCode_F.GetVarietyCode(), out VarietyInfo varietyInfo))
            {
                decimal tickPrice = (triggerPx - lastPx) * vol * (decimal)VarietyManager.GetTradeCoefficient(tempCode_F);
                return (orderSide == OrderSide.Buy) ? tickPrice : -1 * tickPrice;
            }
            return 0;
        }
        /// <summary>
        /// Adapter with the argument order that QueryStyle.UpdateDataTable expects; it looks up the
        /// current last price before filling the row.
        /// </summary>
        private void BuildRow(DataRow row, StopOrderInfo data)
        {
            _ = QuoteManager.Instance.GetQuoteInfo(data.Symbol, out QuoteInfo quoteInfo);
            // A missing quote gives a last price of 0, which leaves 预计权益增幅 blank.
            double lastPx = quoteInfo == null ? 0 : quoteInfo.LastPrice;
            BuildRow(data, row, lastPx);
        }

        private DataRow BuildRow(StopOrderInfo data, DataRow row = null, double lastPx = 0)
        {
            // A null row creates a new one from dataTable but does not add it to the table.
            row ??= dataTable.NewRow();
            Code_F tempCode = new Code_F(data.Symbol);
            row["账户编号"] = new RowValue(data.BrokerAccount.GetUniqueAccountID(), _brushkey);
            row["期商账号"] = new RowValue(CompanyCollection.GetBrokerAccountName(data.BrokerAccount), _brushkey);
            row["账户"] = new RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(data.BrokerAccount), _brushkey);
            // A collapsed row has an empty StopID, so its key is the ParentOrderID; FindRow and
            // Operate both rely on this key.
            var id = string.IsNullOrEmpty(data.StopID) ? data.ParentOrderID : data.StopID;
            row["编号"] = new RowValue(id, _brushkey);
            row["设置时间"] = new RowValue(data.ModifyTime.ToString(), _brushkey);
            row["状态"] = new RowValue(data.StopOrderStatus.GetEnumDescription(), _brushkey);
            row["品种"] = new RowValue(tempCode.GetVarietyChineseName(), _brushkey);
            row["合约"] = new RowValue(data.Symbol, _brushkey);
            row["类型"] = new RowValue(data.StopType.GetEnumDescription(), _brushkey);
            string triggerPrice = data.TriggerPx.ToString();
            // Trailing orders with a non-zero track unit show the unit instead of a plain price.
            // Example: DynamicTrackUnit −5 and TriggerPx 3480 give 追踪价差5(3480); with TriggerPx 0
            // the cell shows only 追踪价差5.
            if (data.StopType == StopType.LPRT && data.DynamicTrackUnit != 0)
            {
                triggerPrice = $"追踪价差{Math.Abs(data.DynamicTrackUnit)}";
                if (data.TriggerPx > 0)
                {
                    triggerPrice += $"({data.TriggerPx})";
                }
            }
            row["触发价"] = new RowValue(triggerPrice, _brushkey);
            row["手数"] = new RowValue(data.Volume, _brushkey);
            string orderType = "";
            // LMT shows the fixed price. Slide shows the slide points truncated to an int, or
            // stays empty for 无滑价. Other types take their text from CondiOrderData.GetOrderType.
            if (data.OrderType == OrderType.LMT)
            {
                orderType = $"指定价：{data.OrderPrice}";
            }
            else if (data.OrderType == OrderType.Slide)
            {
                if (data.SlidePriceType != SlidePriceType.无滑价)
                {
                    orderType = $"超价(点位{(int)data.SlideValue})";
                }
            }
            else
            {
                orderType = CondiOrderData.GetOrderType(data.OrderType);
            }
            row["下单方式"] = new RowValue(orderType, _brushkey);
            // 保本价差 is filled only for BreakEven orders.
            string dynamicTrackUnit = data.StopType == StopType.BreakEven ? data.DynamicTrackUnit.ToString() : "";
            row["保本价差"] = new RowValue(dynamicTrackUnit, _brushkey);
            decimal delta = CalBalanceUpDow(data.Symbol, data.OrderSide, data.TriggerPx.ToDecimal(), lastPx.ToDecimal(), data.Volume);
            // Blank when there is no last price, so a zero from CalBalanceUpDow is not shown
            // before any quote has arrived.
            row["预计权益增幅"] = new RowValue(lastPx == 0 ? "" : delta + "", _brushkey);
            string orderSide = data.OrderSide == OrderSide.Buy ? "多头" : "空头";
            row["说明"] = new RowValue(orderSide, _brushkey);
            // An ExpireDate of "0" is shown as 永久有效.
            row["到期日"] = new RowValue(data.ExpireDate == "0" ? "永久有效" : data.ExpireDate, _brushkey);
            // 触发时间 and 执行结果 are written only for Triggered orders. An OrderNo of 0 counts as
            // success and uses DataRise; any other OrderNo shows the error message with DataFall.
            if (data.StopOrderStatus == ConditionStatus.Triggered)
            {
                row["触发时间"] = new RowValue(data.TriggerTime, _brushkey);
                var ret = data.OrderNo == 0?"委托成功":"委托失败："+ data.ErrorMsg;
                row["执行结果"] = new RowValue(ret, data.OrderNo == 0 ? BrushKeys.DataRise : BrushKeys.DataFall);
            }

            return row;
        }
        #endregion

        #region 消息响应
        private void OpButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn))
            {
                return;
            }
            // Menu items and buttons both carry the operation in Tag, so both handlers end in
            // Operate.
            StopOrderOpType opType = (StopOrderOpType)btn.Tag;
            Operate(opType);
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem btn))
            {
                return;
            }
            StopOrderOpType opType = (StopOrderOpType)btn.Tag;
            Operate(opType);
        }

        /// <summary>操作事件实现</summary>
        private void Operate(StopOrderOpType opType)
        {
            // 全局操作
            List<StopOrderInfo> globalStopOrders = new List<StopOrderInfo>();
            // Snapshot of the cache, so the operations iterate a list that later cache updates do
            // not change. It holds every cached order after the product-class filter, including
            // ones the display filters hide, so the whole-list operations act on those as well.
            globalStopOrders.AddRange(_stopOrders);
            switch (opType)
            {
                // Refresh and the whole-list operations need no selection and return from this
                // switch.
                case StopOrderOpType.Refresh:
                    Refresh();
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "刷新");
                    return;
                case StopOrderOpType.PauseAll:
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "暂停全部");
                    Pause(globalStopOrders);
                    return;
                case StopOrderOpType.StartAll:
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "启动全部");
                    Start(globalStopOrders);
                    return;
                case StopOrderOpType.CancelAll:
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "取消全部");
                    Cancel(globalStopOrders);
                    return;
                case StopOrderOpType.DeleteAll:
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "删除全部");
                    Delete(globalStopOrders);
                    return;
            }

            // 选择持仓类型
            if (dataGrid.SelectedIndex < 0)
            {
                // Every remaining operation works from the current selection.
                MessageTipWindowShow.GlobalTipShow("请选择指定的云损盈单");
                return;
            }

            // 选择某一行的操作
            List<StopOrderInfo> selectedStops = new List<StopOrderInfo>();
            string mainAccountID = string.Empty;
            foreach (object row in dataGrid.SelectedItems)
            {
                // Each selected row's 编号 resolves either to one cached order with that StopID or,
                // for a collapsed row, to all cached children with that ParentOrderID. In the
                // second case the parent ID is remembered for Modify.
                DataRow selectRow = (row as DataRowView).Row;
                string id = selectRow["编号"].ToString();
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                StopOrderInfo selectStop = _stopOrders.Find(x => x.StopID == id);
                if (selectStop != null)
                {
                    selectedStops.Add(selectStop);
                }
                else
                {
                    var childOrders = _stopOrders.FindAll(x => x.ParentOrderID == id);
                    if (childOrders.Count > 0)
                    {
                        mainAccountID = id;
                        selectedStops.AddRange(childOrders);
                    }
                }
            }
            // Rows whose orders have left the cache since the table was drawn produce nothing; if
            // none remain, the user is told the order no longer exists.
            if (selectedStops.Count == 0)
            {
                MessageTipWindowShow.GlobalTipShow("该损盈单已不存在");
                return;
            }

            // The per-contract operations take the symbol of the first selected order and act on
            // every cached order with that symbol, across all cached accounts.
            List<StopOrderInfo> orderInfos = globalStopOrders.FindAll(x => x.Symbol == selectedStops.First().Symbol);

            switch (opType)
            {
                // Per-row operations send their CbasCenter record after starting the action, while
                // the whole-list ones above send it first.
                case StopOrderOpType.Pause:
                    Pause(selectedStops);
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "暂停");
                    break;
                case StopOrderOpType.Start:
                    Start(selectedStops);
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "启动");
                    break;
                case StopOrderOpType.Modify:
                    Modify(selectedStops, mainAccountID);
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "修改");
                    break;
                case StopOrderOpType.Cancel:
                    Cancel(selectedStops);
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "取消");
                    break;
                case StopOrderOpType.Delete:
                    Delete(selectedStops);
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "删除");
                    break;
                case StopOrderOpType.PauseContract:
                    Pause(orderInfos);
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "暂停该合约");
                    break;
                case StopOrderOpType.StartContract:
                    Start(orderInfos);
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "启动该合约");
                    break;
                case StopOrderOpType.CancelContract:
                    Cancel(orderInfos);
                    CbasCenter.SendCbas(4096, FKeyInput.Tab, FMouseInput.None, _productClass.GetEnumDescription(), "损盈单", "取消该合约");
                    break;
            }
        }

        /// <summary>刷新</summary>
        private void Refresh()
        {
            Request(nameof(Refresh));
        }

        public override void Request(string source)
        {
            // Clears the table and cache first, then starts one query per futures account without
            // waiting; each response is merged when it arrives. The source argument is not read
            // here.
            if (dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                dataTable.Rows.Clear();
            }
            // Reports the count after clearing, so the status text resets before any response
            // arrives.
            UpdateSelectText(_currentStatus);
            _stopOrders = new List<StopOrderInfo>();
            foreach (BrokerAccount account in GetAccounts(ProductClass.Futures))
            {
                QryStopOrder(account, _currentStatus).ConfigureAwait(false);
            }
        }

        public async Task QryStopOrder(BrokerAccount account, ConditionStatus status)
        {
            // Look-back in days passed to the service: 365 for the live statuses and 30 for the
            // history views.
            int startDay = 30;
            if (status == ConditionStatus.Valid || status == ConditionStatus.Paused || status == ConditionStatus.Running)
            {
                startDay = 365;
            }
            // Accounts the condition service has not initialized are skipped with a warning;
            // CondiRequest_Inited queries them once their initialization succeeds.
            if (!AppService.GetService<IConditionRequestService>().GetInitedAccounts().Contains(account))
            {
                Privotec.Util.LogHelper.Trade.LogWarn($"{nameof(QryStopOrder)} InitedAccounts is false {account}");
                return;
            }
            List<StopOrderInfo> orderInfos = new List<StopOrderInfo>();

            ProductClass productClass = _productClass;
            // The system widget in merged mode queries all product classes; IsVisibleProductClass
            // then admits them all.
            if (!IsDiyWidget && TradeViewContext.Current.IsMergedMode)
            {
                productClass = ProductClass.All;
            }

            ResultInfo<List<StopOrderInfo>> res = await AppService.GetService<IStopOrderOpService>().Get(account, status, startDay, string.Empty, productClass);
            if (res.IsError)
            {
                LogHelper.Trade.LogError("QryStopOrder:" + res.ErrorMsg);
                return;
            }
            orderInfos = (res.Data == null) ? new List<StopOrderInfo>() : res.Data;
            // 避免过来的消息不是当前显示的
            if (status == _currentStatus)
            {
                // The merge runs on the UI thread with the account passed in, so with a group
                // selected only that account's part of the cache is replaced.
                this.Dispatcher.InvokeAsync(() =>
                {
                    UpdateStopOrderByUI(orderInfos, account);
                });
            }
            // For Running queries, the symbols are subscribed for quotes and the widget is told
            // the account's valid orders, even if the view changed while the query was pending.
            if (status == ConditionStatus.Running)
            {
                SubQuote(orderInfos.Select(x => x.Symbol));
                QryStopOrderWidget.AllStopOrderChanged(AppService.GetService<IStopOrderOpService>().GetValidOrder(account));
            }
        }

        private void UpdateSelectText(ConditionStatus status)
        {
            int curRow = dataTable.Rows.Count;
            SetSelectText?.Invoke(status, curRow);
        }

        /// <summary>订阅行情</summary>
        private void SubQuote(IEnumerable<string> symbols)
        {
            // A null or empty sequence does nothing. Otherwise each symbol becomes a Code_F, and
            // the whole list is subscribed with QuoteManger_ReadyDataed as the callback; repeated
            // symbols are passed as they are.
            if (symbols == null || symbols.Count() == 0)
            {
                return;
            }
            List<Code_F> symbolList = new List<Code_F>();

            foreach (string item in symbols)
            {
                symbolList.Add(new Code_F(item));
            }
            QuoteManager.Instance.QuoteRequestSub(QuoteManager.Instance.InstanceID, symbolList, QuoteManger_ReadyDataed);
        }

        /// <summary>修改条件单</summary>
        private void Modify(List<StopOrderInfo> stopOrders, string parentOrderID)
        {
            if (stopOrders == null || stopOrders.Count == 0)
            {
                return;
            }
            // The first order is the default master. For a collapsed row the master must be the
            // child belonging to the group's first account; if that account has no child, editing
            // is refused and the user is pointed to 账户明细.
            var masterOrder = stopOrders.First();
            if (!string.IsNullOrEmpty(parentOrderID))
            {
                var mainAccount = AppService.GetService<ITradeAccountService>().GetAccounts(SelectedGroup.GroupID).FirstOrDefault();
                if (mainAccount != null)
                {
                    masterOrder = stopOrders.Find(x => x.BrokerAccount == mainAccount.BrokerAccount);
                }
                if (masterOrder == null)
                {
                    MessageTipWindowShow.GlobalTipShow("账户已变更，请在\"账户明细\"中修改");
                    return;
                }
            }
            // Edits go to a deep copy, not the cached order. For a collapsed row the copy carries
            // the parent ID and an empty account, which makes GetPosition match positions through
            // the parent order's accounts.
            var order = FlightHelpers.DeepCopy(masterOrder);
            if (!string.IsNullOrEmpty(parentOrderID))
            {
                order.ParentOrderID = parentOrderID;
                order.BrokerAccount = new BrokerAccount();
            }
            PositionInfo position = GetPosition(order);
            if (position == null)
            {
                // Without a matching position the user may cancel the orders. Each is cancelled in
                // its own call with tips off, so a failure on one does not stop the rest.
                if (DialogWindowShow.Show("未查询到该账户的持仓，是否移除该条损盈单？",
                    "移除损盈单", "确认移除", "取消", GetParentWindow()) == StandardDialogResult.OK)
                {
                    stopOrders.ForEach(x => Cancel(new List<StopOrderInfo>() { x }, false));
                }
                return;
            }
            // The edit window is modal, and its result is not used further here.
            if (new MotifyStopOrderWin(order, SelectedAccount, position, SelectedGroup).ShowDialog() == false)
            {
                return;
            }
        }

        private PositionInfo GetPosition(StopOrderInfo stopOrder)
        {
            // A Buy order is matched against long positions and a Sell order against short ones,
            // over all of this control's futures accounts.
            PosSide side = stopOrder.OrderSide == OrderSide.Buy ? PosSide.long_pos : PosSide.short_pos;
            var positions = AppService.TradeDataCenter.GetPositionInfos(GetAccounts(ProductClass.Futures))
                .FindAll(x => x.Symbol == stopOrder.Symbol && x.PosSide == side);
            if (positions == null || positions.Count == 0)
            {
                MessageTipWindowShow.GlobalTipShow("该合约持仓已不存在");
                return null;
            }

            // An order with its own account keeps only that account's positions. A collapsed order
            // keeps the positions of the accounts listed in its parent's ChildOrderIDs, and keeps
            // all matches if the parent or its list is missing.
            if (!string.IsNullOrEmpty(stopOrder.BrokerAccount.AccountID))
            {
                positions = positions.FindAll(x => x.BrokerAccount.AccountID == stopOrder.BrokerAccount.AccountID);
            }
            else if (!string.IsNullOrEmpty(stopOrder.ParentOrderID))
            {
                var parentOrder = AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrderByID(stopOrder.ParentOrderID);
                var accounts = parentOrder?.ChildOrderIDs.Keys;
                if (accounts?.Count > 0)
                {
                    positions = positions.FindAll(x => accounts.Contains(x.BrokerAccount.AccountID));
                }
            }
            // The remaining positions are combined by QryPositionHelper.GetPositionCollection and
            // the first result is returned, or null when nothing is left.
            var posList = Query.QryPositionHelper.GetPositionCollection(positions);

            // 返回第一个
            return posList.FirstOrDefault();
        }

        /// <summary>开始</summary>
        private async Task Start(List<StopOrderInfo> stopOrders)
        {
            // Orders are sent one at a time. A parent order is looked up only when the list spans
            // more than one BrokerAccount, as a collapsed multi-account row does; a single-account
            // list sends null. The first error that ConditionHelper.CanSkipError does not accept
            // is shown and stops the loop, while orders already sent stay sent.
            if (stopOrders == null || stopOrders.Count == 0)
            {
                return;
            }
            foreach (var stopOrder in stopOrders)
            {
                CondiParentOrder parentOrder = stopOrders.Select(x => x.BrokerAccount).Distinct().Count() > 1
                    ? AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrderByID(stopOrder.ParentOrderID) : null;
                ResultInfo res = await AppService.GetService<IStopOrderOpService>().Start(stopOrder.BrokerAccount, stopOrder.StopID, parentOrder);
                if (res.IsError && !ConditionHelper.CanSkipError(res.ErrorNo))
                {
                    MessageTipWindowShow.GlobalTipShow(res.ErrorMsg);
                    break;
                }
            }
        }

        /// <summary>暂停</summary>
        private async Task Pause(List<StopOrderInfo> stopOrders)
        {
            // Same loop as Start, calling the service's Pause for each order.
            if (stopOrders == null || stopOrders.Count == 0)
            {
                return;
            }
            foreach (var stopOrder in stopOrders)
            {
                CondiParentOrder parentOrder = stopOrders.Select(x => x.BrokerAccount).Distinct().Count() > 1
                    ? AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrderByID(stopOrder.ParentOrderID) : null;
                ResultInfo res = await AppService.GetService<IStopOrderOpService>().Pause(stopOrder.BrokerAccount, stopOrder.StopID, parentOrder);
                if (res.IsError && !ConditionHelper.CanSkipError(res.ErrorNo))
                {
                    MessageTipWindowShow.GlobalTipShow(res.ErrorMsg);
                    break;
                }
            }
        }

        /// <summary>取消</summary>
        private async Task Cancel(List<StopOrderInfo> stopOrders, bool showTip = true)
        {
            // Same loop as Start, but every error is logged, skippable ones included. With showTip
            // false, no message is shown for the error that stops the loop.
            if (stopOrders == null || stopOrders.Count == 0)
            {
                return;
            }
            foreach (var stopOrder in stopOrders)
            {
                CondiParentOrder parentOrder = stopOrders.Select(x => x.BrokerAccount).Distinct().Count() > 1
                    ? AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrderByID(stopOrder.ParentOrderID) : null;
                ResultInfo res = await AppService.GetService<IStopOrderOpService>().Cancel(stopOrder.BrokerAccount, stopOrder.StopID, parentOrder);
                if (res.IsError)
                {
                    LogHelper.Trade.LogError($"StopOrder {StopOrderOpType.Cancel} Error:{res.ErrorNo} {res.ErrorMsg}");
                    if (!ConditionHelper.CanSkipError(res.ErrorNo))
                    {
                        if (showTip)
                        {
                            MessageTipWindowShow.GlobalTipShow(res.ErrorMsg);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>删除</summary>

        private async Task Delete(List<StopOrderInfo> stopOrders)
        {
            // Same loop as Start, calling the service's Remove for each order.
            if (stopOrders == null || stopOrders.Count == 0)
            {
                return;
            }
            foreach (var stopOrder in stopOrders)
            {
                CondiParentOrder parentOrder = stopOrders.Select(x => x.BrokerAccount).Distinct().Count() > 1
                    ? AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrderByID(stopOrder.ParentOrderID) : null;
                ResultInfo res = await AppService.GetService<IStopOrderOpService>().Remove(stopOrder.BrokerAccount, stopOrder.StopID, parentOrder);
                if (res.IsError && !ConditionHelper.CanSkipError(res.ErrorNo))
                {
                    MessageTipWindowShow.GlobalTipShow(res.ErrorMsg);
                    break;
                }
            }
        }
        private System.Windows.Window GetParentWindow()
        {
            // Owner for Modify's dialog: the window hosting a DIY widget, or the application's
            // parent window for the system widget.
            if (IsDiyWidget)
            {
                return Window.GetWindow(this);
            }
            return AppManager.GetInstance().ParentWindow;
        }
        #endregion

        #region 损盈单响应相关
        private int UpdateDataTable(StopOrderInfo orderInfo)
        {
            // Applies one pushed change to the cache, based on the order's new status and the
            // current view; the caller redraws the table afterwards. Returns the net change in
            // cached orders: +1 for an add or update and −1 for each removal. Example: a Triggered
            // update in the Running view removes the order and returns −1, while in the Triggered
            // view it is added and returns +1. A null change returns 0.
            if (orderInfo == null)
            {
                return 0;
            }
            int result = 0;
            lock (_updateLock)
            {
                // Valid and Paused orders belong to the Running view only; other views ignore
                // them.
                if (orderInfo.StopOrderStatus == ConditionStatus.Valid || orderInfo.StopOrderStatus == ConditionStatus.Paused)
                {
                    if (_currentStatus == ConditionStatus.Running)
                    {
                        AddOrUpdateOrder(orderInfo);
                        result += 1;
                    }
                }
                else if (orderInfo.StopOrderStatus == ConditionStatus.Triggered || orderInfo.StopOrderStatus == ConditionStatus.Triggered)
                {
                    if (_currentStatus == ConditionStatus.Running)
                    {
                        result -= RemoveOrder(orderInfo);
                    }

                    if (_currentStatus == ConditionStatus.Triggered)
                    {
                        AddOrUpdateOrder(orderInfo);
                        result += 1;
                    }
                }
                else if (orderInfo.StopOrderStatus == ConditionStatus.Unverified || orderInfo.StopOrderStatus == ConditionStatus.HasOrder || orderInfo.StopOrderStatus == ConditionStatus.OrderError)
                {
                    // Unverified, HasOrder and OrderError orders leave the Running and Triggered
                    // views and appear in the Error view.
                    if (_currentStatus == ConditionStatus.Running)
                    {
                        result -= RemoveOrder(orderInfo);
                    }
                    if (_currentStatus == ConditionStatus.Triggered)
                    {
                        result -= RemoveOrder(orderInfo);
                    }
                    if (_currentStatus == ConditionStatus.Error)
                    {
                        AddOrUpdateOrder(orderInfo);
                        result += 1;
                    }
                }
                else if (orderInfo.StopOrderStatus == ConditionStatus.Deleted)
                {
                    // Deleted orders are removed in every view; a status not handled above leaves
                    // the cache unchanged.
                    result -= RemoveOrder(orderInfo);
                }
            }

            return result;
        }

        /// <summary>添加或者更新一笔损盈单</summary>
        private void AddOrUpdateOrder(StopOrderInfo orderInfo)
        {
            // Matched by StopID: a new order goes to the front, and an existing one is replaced by
            // the incoming object.
            int index = _stopOrders.FindIndex(x => x.StopID == orderInfo.StopID);
            // 新增
            if (index < 0)
            {
                _stopOrders.Insert(0, orderInfo);
                return;
            }
            // 更新
            _stopOrders[index] = orderInfo;
        }
        /// <summary>删除损盈单</summary>
        private int RemoveOrder(StopOrderInfo orderInfo)
        {
            // Removes at most the first entry with the same StopID; returns 1 if one was removed,
            // else 0.
            int index = _stopOrders.FindIndex(x => x.StopID == orderInfo.StopID);
            if (index >= 0)
            {
                _stopOrders.RemoveAt(index);
                return 1;
            }
            return 0;
        }

        /// <summary>根据损盈单查询行</summary>
        private int FindRow(StopOrderInfo orderInfo, out DataRow dataRow)
        {
            // Scans the rows for a 编号 equal to the order's StopID or ParentOrderID. The index is
            // counted for every row, so when nothing matches dataRow stays null but the return
            // value is Rows.Count − 1, not −1. Example: three rows and no match return 2. Only an
            // empty table returns −1, so callers must test dataRow.
            int index = -1;
            dataRow = null;
            foreach (DataRow row in dataTable.Rows)
            {
                index++;
                string id = row["编号"].ToString();
                if (id != orderInfo.StopID && id != orderInfo.ParentOrderID)
                {
                    continue;
                }
                dataRow = row;
                break;
            }
            return index;
        }

        /// <summary>更改触发价</summary>
        private void UpdateTriggerPrice(string stopID, double price)
        {
            lock (_updateLock)
            {
                StopOrderInfo orderInfo = _stopOrders.Find(x => x.StopID == stopID);
                if (orderInfo == null)
                {
                    return;
                }
                // TriggerPx is changed on the cached order itself, so later redraws keep the new
                // price before any new query.
                orderInfo.TriggerPx = price;
                if (FindRow(orderInfo, out DataRow row) >= 0)
                {
                    // A collapsed row stands for several children, so the table is rebuilt from the cache.
                    if (row != null && row["编号"].ToString() != orderInfo.StopID)
                    {
                        UpdateTable(_stopOrders);
                        return;
                    }
                    // Rebuilds the row with lastPx left at 0, so 预计权益增幅 stays blank until the next
                    // quote tick rewrites it through UpdateRow.
                    BuildRow(orderInfo, row);
                }
            }

        }
        #endregion
    }
}
