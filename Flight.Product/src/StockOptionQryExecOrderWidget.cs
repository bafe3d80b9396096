/*
 * Shows the exercise orders of the current main stock-option broker account in a WPF DataGrid
 * whose rows come from a DataTable. The constructor applies saved column settings, builds the grid
 * and context menu, and subscribes to visibility, main-trader-change and exercise-order-change
 * events, all of which end in ReqExecOrder while the widget is visible. ReqExecOrder fetches the
 * orders, sorts them newest first and, on the UI thread, rebuilds the table through
 * UpdateDataTable and BuildRow while keeping the list in _execOrders. Menu commands cancel the
 * selected order, cancel every waiting or partly executed order, or refresh; Dispose detaches the
 * two service event handlers.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Flight.Product
{
    class StockOptionQryExecOrderWidget : Widget, IDisposable
    {
        /// <summary>
        /// Passed by ref to QueryStyle.GenerateDataGrid, so the instance may be replaced there;
        /// that is why it is not readonly.
        /// </summary>
        private DataGrid dataGrid = new DataGrid { Name = "StockOptionQryExecOrderWidget" };
        /// <summary>
        /// One column per entry in columnConfigs, keyed by its Name, with every cell holding a
        /// RowValue.
        /// </summary>
        private DataTable _dataTable = new DataTable();
        /// <summary>
        /// Held while the table is reloaded and _execOrders is swapped in the non-empty path of
        /// UpdateDataTable.
        /// </summary>
        private readonly object updateLock = new object();

        /// <summary>
        /// Static, so every instance of the widget uses the same array. The Name values double as
        /// DataTable column keys used by BuildRow and GetExecOrderInfo, so renaming one means
        /// changing those string literals too. The hidden columns 编号, 交易所 and status hold the raw
        /// order id and enum numbers that GetExecOrderInfo reads back.
        /// </summary>
        private static readonly ColumnConfig[] columnConfigs =
        {
            new ColumnConfig{ID = 0, Name = "编号", ColumnType = ColumnType.TextColumn, Visibility = Visibility.Collapsed },
            new ColumnConfig{ID = 1, Name = "时间", Width = 65, ColumnType = ColumnType.TextColumn,Horizontal = HorizontalAlignment.Left},
            new ColumnConfig{ID = 2, Name = "合约", Width = 100, ColumnType = ColumnType.TextColumn,Horizontal = HorizontalAlignment.Left,ColumnStyle = ColumnStyleType.Code},
            new ColumnConfig{ID = 3, Name = "名称", Width = 100, ColumnType = ColumnType.TextColumn, Horizontal = HorizontalAlignment.Left},
            new ColumnConfig{ID = 4, Name = "交易所", ColumnType = ColumnType.TextColumn, Visibility = Visibility.Collapsed },
            new ColumnConfig{ID = 5, Name = "status", ColumnType = ColumnType.TextColumn, Visibility = Visibility.Collapsed },
            new ColumnConfig{ID = 6, Name = "状态", Width = 50, ColumnType = ColumnType.TextColumn },
            new ColumnConfig{ID = 7, Name = "类型", Width = 40, ColumnType = ColumnType.TextColumn },
            new ColumnConfig{ID = 8, Name = "数量", Width = 40, ColumnType = ColumnType.NumberColumn},
            new ColumnConfig{ID = 9, Name = "备注", Width = 120, ColumnType = ColumnType.TextColumn, Horizontal = HorizontalAlignment.Left},
            new ColumnConfig{ID = 10, Name = "合同号", Width = 95, ColumnType = ColumnType.TextColumn, Visibility = Visibility.Collapsed },     //合同号 
            new ColumnConfig{ID = 11, Name = "主场号", Width = 95, ColumnType = ColumnType.TextColumn},   // 执行号
            new ColumnConfig{ID = 12, Name = "投保", Width = 45, ColumnType = ColumnType.TextColumn, Horizontal = HorizontalAlignment.Left, SequenceNumber = 8},
        };

        /// <summary>
        /// Set from the stored configuration through the ref arguments in the constructor.
        /// </summary>
        private string sortedColumnID;
        private bool sortDirectionAscending = true;
        private readonly string widgetConfigKey;
        /// <summary>
        /// The list last shown in the grid; it is replaced as a whole, not edited, and feeds the
        /// symbol check on mouse-down and the cancel-all filter.
        /// </summary>
        private List<ExecOrderInfo> _execOrders = new List<ExecOrderInfo>();

        public StockOptionQryExecOrderWidget(string configKey)
        {
            widgetConfigKey = configKey;
            // Runs before InitDataGrid so the grid is generated from the column settings after
            // they have been updated.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.StockOptionExecOrderWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);
            InitDataGrid();
            var panel = new DockPanel() { LastChildFill = true };
            panel.Children.Add(dataGrid);
            DockPanel.SetDock(dataGrid, Dock.Top);
            Content = panel;

            IsVisibleChanged += StockOptionQryExecOrderWidget_IsVisibleChanged;

            var traderCallManager = AppService.GetService<IStockOptionTradeCallerManagerService>();
            // This handler and the one below are removed in Dispose.
            traderCallManager.StockOptionMainTraderChanged += StockOptionTradeCallerManager_StockOptionMainTraderChanged;

            var tradeAdapter = AppService.GetService<ITradeCallerService>();
            tradeAdapter.OnExecOrderChanged += TradeAdapter_OnExecOrderChanged;
        }

      

        private void StockOptionTradeCallerManager_StockOptionMainTraderChanged(BrokerAccount brokerAccount)
        {
            var manager = AppService.GetService<IStockOptionTradeCallerManagerService>();
            // Events for accounts other than the current main account are ignored.
            if (brokerAccount != manager.GetMainBrokerAccount())
            {
                return;
            }
            // Marshals to the UI thread that owns the bound table. Only the rows are cleared here;
            // _execOrders keeps the old list until the next UpdateDataTable call.
            Dispatcher.InvokeAsync(() =>
            {
                _dataTable.Rows.Clear();
                if (IsVisible)
                {
                    ReqExecOrder();
                }
            });
        }

        public void InitDataGrid()
        {
            // Must run before ItemsSource, the menu and the handlers are set, because it may hand
            // back a different DataGrid through the ref argument.
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid, false, null, false, true);

            foreach (var column in columnConfigs)
            {
                _dataTable.Columns.Add(new DataColumn(column.Name, typeof(RowValue)));
            }
            dataGrid.ItemsSource = _dataTable.DefaultView;
            dataGrid.ContextMenu = new ContextMenu();
            // Each item's Tag holds the OperateType as an int, which ContextMenu_Opened and
            // Item_Click convert back.
            AddMenuItem("撤单", OperateType.Cancel);
            AddMenuItem("全撤", OperateType.CancelAll);
            AddMenuItem("刷新", OperateType.Refresh);

            dataGrid.ContextMenu.Opened += ContextMenu_Opened;
            dataGrid.PreviewMouseDown += DataGrid_PreviewMouseDown;

            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // Registers the generated columns with the config manager under this widget's key.
            QueryConfigsManager.Instance.AddDataGridInDictionary(widgetConfigKey, dataGrid.Columns);
        }

        /// <summary>
        /// When the clicked element is a TextBlock whose text equals a displayed order's Symbol,
        /// that symbol becomes the application code. Clicking the 合约 cell of a shown order matches;
        /// a cell in any other column whose text happens to equal a shown symbol matches too.
        /// </summary>
        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(dataGrid);
            var dep = dataGrid.InputHitTest(point);
            if (dep is not null && dep is DependencyObject)
            {
                var text = dep as TextBlock;
                if (text is null)
                {
                    return;
                }
                var code = text.Text;

                if (string.IsNullOrWhiteSpace(code) is false)
                {
                    if (_execOrders.Select(x => x.Symbol).Contains(code))
                    {
                        var args = new MainCodeArgs
                        {
                            newCode = new Code_F(code),
                            ForceSkip = true
                        };
                        StockOptionUserManager.Current.SetApplicationCode(args);
                    }
                }
            }
        }

        private void StockOptionQryExecOrderWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // While embedding, becoming visible does not start a query.
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }
            // Only the change to visible queries; hiding leaves the rows in place.
            if ((bool)e.NewValue)
            {
                ReqExecOrder();
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Reconstructed from the selected row's hidden columns, so its Status comes from the
            // status column.
            var info = GetSelectedOrder();
            foreach (var col in dataGrid.ContextMenu.Items)
            {
                // Cancel is enabled only for a selected order that is waiting or partly executed;
                // CancelAll only needs at least one row.
                if (Convert.ToInt32((col as MenuItem).Tag) == (int)OperateType.Cancel)
                {
                    (col as MenuItem).IsEnabled = info != null && (info.Status == ExecOrderStatus.等待执行 || info.Status == ExecOrderStatus.部分执行);
                }
                if (Convert.ToInt32((col as MenuItem).Tag) == (int)OperateType.CancelAll)
                {
                    (col as MenuItem).IsEnabled = _dataTable.Rows.Count > 0;
                }
            }
        }

        private void AddMenuItem(string name, OperateType tag)
        {
            var item = new MenuItem();
            item.Header = name;
            item.Tag = (int)tag;
            item.Click += Item_Click;
            dataGrid.ContextMenu.Items.Add(item);
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuItem item)
            {
                return;
            }
            Operate(Convert.ToInt32(item.Tag));
        }

        private ExecOrderInfo GetSelectedOrder()
        {
            // Rows arrive as DataRowView because ItemsSource is the table's DefaultView.
            if (dataGrid.SelectedItem is not DataRowView row)
            {
                return null;
            }
            return GetExecOrderInfo(row.Row);
        }

        /// <summary>
        /// Errors are shown only for a single cancel; after any command no local refresh of the
        /// rows is done here.
        /// </summary>
        private async void Operate(int operate)
        {
            var type = (OperateType)operate;

            #region 选中一笔委托撤单
            if (type == OperateType.Cancel)
            {
                var info = GetSelectedOrder();
                if (info == null)
                {
                    return;
                }
                var result = await CancelExecOrder(info);
                if (result.IsError)
                {
                    MessageTip.SetError("撤销行权失败", result.ErrorMsg, null);
                    return;
                }
            } 
            #endregion
            #region 全撤委托
            else if (type == OperateType.CancelAll)
            {
                // Filters the snapshot in _execOrders, not the grid rows, and cancels one order at
                // a time; results of these calls are not checked.
                var waitingOrders = _execOrders.FindAll(x => x.Status == ExecOrderStatus.等待执行 || x.Status == ExecOrderStatus.部分执行);
                foreach (var waitingOrder in waitingOrders)
                {
                    await CancelExecOrder(waitingOrder);
                }
            } 
            #endregion
            #region 刷新委托
            else if (type == OperateType.Refresh)
            {
                ReqExecOrder();
            }
            #endregion
        }

        private void TradeAdapter_OnExecOrderChanged(BrokerAccount account, ExecOrderInfo execOrder)
        {
            // Same main-account filter as the trader-change handler; execOrder is not used, since
            // the whole list is queried again.
            var manager = AppService.GetService<IStockOptionTradeCallerManagerService>();
            if (account != manager.GetMainBrokerAccount())
            {
                return;
            }
            // Any status change refreshes the grid, but only while the panel is visible.
            if (IsVisible)
            {
                ReqExecOrder();
            }
        }

        public async void ReqExecOrder()
        {
            var manager = AppService.GetService<IStockOptionTradeCallerManagerService>();
            var tradeCaller = AppService.GetService<ITradeCallerService>();

            // Always asks for the current main account's orders. On error only a log entry is
            // written and the grid keeps its rows.
            var result = await tradeCaller.GetExecOrder(manager.GetMainBrokerAccount());
            if (result.IsError)
            {
                LogHelper.Trade.LogError(result.ErrorMsg);
                return;
            }
            // An empty or missing result clears the grid, so rows from the previous query do not
            // stay on screen.
            if (result.Data is null || result.Data.Count == 0)
            {
                await Dispatcher.InvokeAsync(() => { UpdateDataTable(null); });
                return;
            }

            // Newest first; the result is handed straight to UpdateDataTable.
            var infos = result.Data.OrderByTimeDesc();

            await Dispatcher.InvokeAsync(() =>
            {
                UpdateDataTable(infos);
            });
        }

        /// <summary>
        /// Only Symbol, Exchange and OrderID of info are sent, which is why GetExecOrderInfo
        /// rebuilds just those fields and a few more; the account is always the current main
        /// account.
        /// </summary>
        public async Task<ResultInfo> CancelExecOrder(ExecOrderInfo info)
        {
            var manager = AppService.GetService<IStockOptionTradeCallerManagerService>();
            var tradeCaller = AppService.GetService<ITradeCallerService>();

            var arg = new CancelExecOrderArg
            {
                Symbol = info.Symbol,
                Exchange = info.Exchange,
                OrderID = info.OrderID,
                BrokerAccount = manager.GetMainBrokerAccount(),
            };
            return await tradeCaller.CancelExecOrder(arg);
        }

        private void UpdateDataTable(List<ExecOrderInfo> infos)
        {
            // Empty input resets both the rows and _execOrders.
            if (infos == null || infos.Count == 0)
            {
                _dataTable.Rows.Clear();
                _execOrders = new List<ExecOrderInfo>();
                return;
            }
            lock (updateLock)
            {
                // BeginLoadData and EndLoadData suspend notifications, index upkeep and
                // constraints while QueryStyle.UpdateDataTable fills rows through BuildRow.
                _dataTable.BeginLoadData();
                QueryStyle.UpdateDataTable(_dataTable, infos, BuildRow);
                _dataTable.EndLoadData();

                _execOrders = infos;
            }
        }

        private void BuildRow(DataRow row, ExecOrderInfo info)
        {
            var code = new Code_F(info.Symbol);
            // Every cell in the row uses the same background key.
            string backgroundKey = BrushKeys.C1;

            row["编号"] = new RowValue(info.OrderID, backgroundKey);
            // Only the time of day is shown, for example 09:30:05 for an order placed at
            // 09:30:05.123.
            row["时间"] = new RowValue(info.OrderTime.ToString("HH:mm:ss"), backgroundKey);
            row["合约"] = new RowValue(info.Symbol, backgroundKey);
            // Stored as a number so GetExecOrderInfo can cast it back to Exchange_F; status below
            // is stored the same way.
            row["交易所"] = new RowValue((int)info.Exchange, backgroundKey);
            row["名称"] = new RowValue(code?.GetChineseName(), backgroundKey);
            row["status"] = new RowValue((int)info.Status, backgroundKey);
            row["状态"] = new RowValue(info.Status.GetEnumDescription(), backgroundKey);
            row["类型"] = new RowValue(info.ActionType.GetEnumDescription(), backgroundKey);
            row["数量"] = new RowValue(info.Quantity, backgroundKey);
            row["投保"] = new RowValue(info.HedgeFlag.GetEnumDescription(), backgroundKey);
            row["合同号"] = new RowValue(info.ReportID, backgroundKey);
            row["主场号"] = new RowValue(info.ConfirmID, backgroundKey);
            row["备注"] = new RowValue(info.Note, backgroundKey);
        }
        /// <summary>
        /// 用于系统撤单
        /// </summary>
        private ExecOrderInfo GetExecOrderInfo(DataRow row)
        {
            // Fills only the fields read from the row; the rest stay at their defaults. Each int
            // field comes from Convert.ToInt32 on the cell's string form, which throws
            // FormatException if that text is not numeric.
            return new ExecOrderInfo
            {
                OrderID = row["编号"].ToString(),
                Symbol = row["合约"].ToString(),
                Exchange = (Exchange_F)Convert.ToInt32(row["交易所"].ToString()),
                Status = (ExecOrderStatus)Convert.ToInt32(row["status"].ToString()),
                Quantity = Convert.ToInt32(row["数量"].ToString())
            };
        }

        /// <summary>
        /// The numeric values are the menu item Tags that Operate casts back.
        /// </summary>
        enum OperateType
        {
            Cancel = 1, //撤单
            CancelAll = 2, //全撤
            Refresh = 3, //刷新
        }

        public void Dispose()
        {
            // The service handlers are removed afterwards, so the services stop referring to this
            // widget.
            _dataTable.Dispose();

            var traderCallManager = AppService.GetService<IStockOptionTradeCallerManagerService>();
            traderCallManager.StockOptionMainTraderChanged -= StockOptionTradeCallerManager_StockOptionMainTraderChanged;

            var tradeAdapter = AppService.GetService<ITradeCallerService>();
            tradeAdapter.OnExecOrderChanged -= TradeAdapter_OnExecOrderChanged;
        }
    }
}
