/*
 * Shows the main broker account's exercise orders in a grid, and refetches them when the widget
 * becomes visible, when the main account changes, or when the trade service reports a change for
 * that account. ReqExecOrder gets the list from the trade service, sorts it with OrderByTimeDesc,
 * and runs UpdateDataTable on the dispatcher. UpdateDataTable fills the bound DataTable through
 * BuildRow and keeps the same list in _execOrders. A context menu can cancel the selected order,
 * cancel every Fresh or HalfClinch order, or refresh. Dispose detaches the two service handlers
 * that the constructor attaches.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Flight.Product
{
    class QryExecOrderWidget : Widget,IDisposable
    {
        /// <summary>
        /// InitDataGrid passes this grid by ref to QueryStyle.GenerateDataGrid, then binds it to
        /// _dataTable.DefaultView.
        /// </summary>
        private DataGrid dataGrid;
        /// <summary>
        /// Holds one RowValue-typed column per ColumnConfig, keyed by its Name; BuildRow and
        /// GetExecOrderInfo address cells by those same names.
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// Taken only around the bulk reload in UpdateDataTable.
        /// </summary>
        readonly object updateLock;
        /// <summary>
        /// The constructor passes both sort fields by ref, so UpdateDataGridColumnConfigs can
        /// overwrite them; ascending stays true unless it does.
        /// </summary>
        private string sortedColumnID;
        private bool sortDirectionAscending;
        /// <summary>
        /// Each menu item stores one of these values as an int Tag, which ContextMenu_Opened and
        /// Operate compare against.
        /// </summary>
        private enum OperateType
        {
            Cancel = 1,
            CancelAll=2,
            Refresh=3
        }
        readonly string widgetConfigKey = null;
        /// <summary>
        /// Names double as DataTable column keys, so renaming one here also needs the matching
        /// change in BuildRow and GetExecOrderInfo. Collapsed columns still carry the order ID,
        /// exchange and numeric status that cancelling reads back from the row.
        /// </summary>
        private static readonly ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
            new ColumnConfig { ID = 0, Name = "编号",ColumnType=ColumnType.String , Visibility=Visibility.Collapsed},
                new ColumnConfig { ID = 1, Name = "时间",Width=65 ,ColumnType=ColumnType.String,Horizontal=HorizontalAlignment.Left},
                new ColumnConfig { ID = 2, Name =  "合约" ,Width=100,ColumnType=ColumnType.String,Horizontal=HorizontalAlignment.Left,ColumnStyle=ColumnStyleType.FuturesStyle},
                new ColumnConfig { ID = 3, Name =  "交易所" ,ColumnType=ColumnType.String , Visibility=Visibility.Collapsed},
                new ColumnConfig { ID = 4, Name =  "status" ,ColumnType=ColumnType.String, Visibility=Visibility.Collapsed},
                new ColumnConfig { ID = 5, Name =  "状态",Width=50 ,ColumnType=ColumnType.String},
                new ColumnConfig { ID = 6, Name =  "类型" ,Width=40,ColumnType=ColumnType.String,},
                new ColumnConfig { ID = 7, Name =  "数量" ,Width=40,ColumnType=ColumnType.Int},
                new ColumnConfig { ID = 8, Name =  "备注" ,Width=120,ColumnType=ColumnType.String,Horizontal=HorizontalAlignment.Left},
                new ColumnConfig { ID = 9, Name =  "合同号",Width=95,ColumnType=ColumnType.String ,Visibility=Visibility.Collapsed},
                new ColumnConfig { ID = 10, Name =  "主场号",Width=95,ColumnType=ColumnType.String},
                new ColumnConfig { ID = 11, Name = "投保",Width=45 ,ColumnType=ColumnType.String,Horizontal=HorizontalAlignment.Left,SequenceNumber=8},
        };
        /// <summary>
        /// Replaced as a whole by UpdateDataTable. CancelAll reads it to choose orders, and the
        /// symbol click reads it to decide whether clicked text names a listed order.
        /// </summary>
        private List<ExecOrderInfo> _execOrders = new List<ExecOrderInfo>();

        public QryExecOrderWidget(string configKey)
        {
            dataGrid = new DataGrid() { Name = nameof(QryExecOrderWidget) };
            _dataTable = new DataTable();
            this.updateLock = new();
            sortDirectionAscending = true;
            this.widgetConfigKey = configKey;
            // Runs before InitDataGrid so that the grid is generated from the stored layout and
            // sort.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.ExecOrderWidget, widgetConfigKey,
                                                               columnConfigs, ref sortedColumnID, ref sortDirectionAscending);
            InitDataGrid();
            var dock = new DockPanel { LastChildFill = true };

            dock.Children.Add(dataGrid);
            DockPanel.SetDock(dataGrid, Dock.Top);

            Content = dock;
            this.IsVisibleChanged += QryExecOrderWidget_IsVisibleChanged;
            // Both service subscriptions are removed in Dispose.
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            AppService.GetService<ITradeCallerService>().OnExecOrderChanged += TradeAdapter_OnExecOrderChanged;
        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // The clear and the refetch run on the dispatcher, so the bound table is touched only
            // from the UI thread. Rows are cleared even when the widget is hidden, so the previous
            // account's orders are not shown.
            this.Dispatcher.InvokeAsync(() =>
            {
                _dataTable.Rows.Clear();
                if (this.IsVisible)
                {
                    ReqExecOrder();
                }
            });
        }

        public void InitDataGrid()
        {
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid);
            foreach (var c in columnConfigs)
            {
                // Columns are added in columnConfigs order, with every value typed as RowValue.
                _dataTable.Columns.Add(new DataColumn(c.Name, typeof(RowValue)));
            }
            dataGrid.ItemsSource = _dataTable.DefaultView;

            dataGrid.ContextMenu = new ContextMenu();
            AddMenuItem("撤单", OperateType.Cancel);
            AddMenuItem("全撤", OperateType.CancelAll);
            AddMenuItem("刷新", OperateType.Refresh);
            dataGrid.ContextMenu.Opened += ContextMenu_Opened;
            dataGrid.PreviewMouseDown += DataGrid_PreviewMouseDown;
            // Once the grid has built its columns from the table, they are registered under the
            // widget's config key.
            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            QueryConfigsManager.Instance.AddDataGridInDictionary(widgetConfigKey, this.dataGrid.Columns);
        }

        /// <summary>
        /// A click counts only when the hit element is a TextBlock. Its text is compared with the
        /// symbols of the listed orders, so text in any column that equals a listed symbol switches
        /// the application code to that symbol.
        /// </summary>
        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var pp = e.GetPosition(dataGrid);

            var hit = dataGrid.InputHitTest(pp);

            if (hit != null && hit is DependencyObject)
            {
                if (hit is not TextBlock textBlock)  
                    return;
                
                var symbol = textBlock.Text;

                if (string.IsNullOrWhiteSpace(symbol))
                    return;

                if (_execOrders.Select(x => x.Symbol).Contains(symbol))
                {
                    var mainArgs = new MainCodeArgs()
                    {
                        newCode = new Code_F(symbol),
                        ForceSkip = true
                    };
                    UserManager.Current.SetApplicationCode(mainArgs);
                }
            }
        }

        private void QryExecOrderWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // While embedding, becoming visible does not fetch. Only the change to visible
            // triggers a request.
            if (AppManager.GetInstance().IsEmbeding) return;
            if (((bool)e.NewValue))
            {
                ReqExecOrder();
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Cancel is enabled only when the selected row's status is Fresh or HalfClinch.
            // CancelAll is enabled whenever the table has any row, even if no row is cancellable.
            // Refresh is never disabled here.
            var info = GetSelectedOrder();
            foreach(MenuItem item in dataGrid.ContextMenu.Items)
            {
                if(Convert.ToInt32(item.Tag) == (int)OperateType.Cancel)
                {
                    item.IsEnabled = info != null && (info.Status == ExecOrderStatus.Fresh || info.Status == ExecOrderStatus.HalfClinch); 
                }

                if (Convert.ToInt32(item.Tag) == (int)OperateType.CancelAll)
                {
                    item.IsEnabled = this._dataTable.Rows.Count > 0;
                }
            }
        }

        /// <summary>
        /// The enum is stored as an int so that Convert.ToInt32 on the Tag recovers it.
        /// </summary>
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
            MenuItem item = sender as MenuItem;
            if (item == null)
                return;
            Operate(Convert.ToInt32(item.Tag));
        }

        /// <summary>
        /// Rebuilds an order from the selected row rather than looking it up in _execOrders. Only
        /// the fields that GetExecOrderInfo fills are set.
        /// </summary>
        private ExecOrderInfo GetSelectedOrder()
        {
            var drv = dataGrid.SelectedItem as DataRowView;
            if (drv == null)
                return null;
            return GetExecOrderInfo(drv.Row);
        }
        /// <summary>
        /// A failed single cancel shows an error tip. CancelAll awaits each cancel in turn and
        /// ignores the results. No branch here refetches the grid: it changes when
        /// OnExecOrderChanged fires or when Refresh is chosen.
        /// </summary>
        private async void Operate(int operate)
        {

            OperateType operateType = (OperateType)operate;
            if (operateType == OperateType.Cancel)
            {
                var info = GetSelectedOrder();
                if (info == null)
                    return;

                var ret = await CancelExecOrder(info);
                if (ret.IsError)
                {
                    MessageTip.SetError("撤销行权失败", ret.ErrorMsg);
                    return;
                }
            }
            else if (operateType == OperateType.CancelAll)
            {
                // FindAll returns a new list, so replacing _execOrders during the awaits below
                // does not disturb this loop.
                var temp = _execOrders.FindAll(x => x.Status == ExecOrderStatus.Fresh || x.Status == ExecOrderStatus.HalfClinch);
                foreach (var info in temp)
                {
                    await CancelExecOrder(info);
                }
            }
            else if (operateType == OperateType.Refresh)
            {
                ReqExecOrder();
            }
        }

        private void TradeAdapter_OnExecOrderChanged(BrokerAccount account, ExecOrderInfo execOrder)
        {
            // Events for any account other than the current main one are ignored.
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                return;

            // Any status change triggers a refetch, but only while visible.
            if (this.IsVisible)
            {
                ReqExecOrder();
            }
        }

        /// <summary>
        /// An error is only logged and leaves the table as it was. A null or empty result reaches
        /// UpdateDataTable as null, which clears the table.
        /// </summary>
        public async void ReqExecOrder()
        {
            var ret = await AppService.GetService<ITradeCallerService>().GetExecOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            if (ret.IsError)
            {
                LogHelper.Trade.LogError(ret.ErrorMsg);
            }
            else
            {
                if(ret.Data != null && ret.Data.Count != 0)
                {
                    var infos = ret.Data.OrderByTimeDesc();
                    await Dispatcher.InvokeAsync(() => { UpdateDataTable(infos); });
                }
                else
                {
                    await Dispatcher.InvokeAsync(() => { UpdateDataTable(null); });
                }
            }
        }
        /// <summary>
        /// The request always targets the current main account, whichever account the order was
        /// loaded under.
        /// </summary>
        private async Task<ResultInfo> CancelExecOrder(ExecOrderInfo info)
        {
            var arg = new CancelExecOrderArg
            {
                Symbol = info.Symbol,
                Exchange = info.Exchange,
                OrderID = info.OrderID,
                BrokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(),
            };
            return await AppService.GetService<ITradeCallerService>().CancelExecOrder(arg);
        }

        /// <summary>
        /// An empty or null list clears both the table and _execOrders without taking the lock.
        /// Otherwise the rows are rebuilt between BeginLoadData and EndLoadData, which suspends
        /// notifications and index upkeep during the bulk change, with BuildRow supplied as the row
        /// filler.
        /// </summary>
        private void UpdateDataTable(List<ExecOrderInfo> infos)
        {
            if (infos == null || infos.Count == 0)
            {
                _dataTable.Rows.Clear();
                this._execOrders = new List<ExecOrderInfo>();
                return;
            }

            lock (updateLock)
            {
                _dataTable.BeginLoadData();
                QueryStyle.UpdateDataTable(_dataTable, infos, this.BuildRow);
                _dataTable.EndLoadData();
                this._execOrders = infos;
            }
        }

        /// <summary>
        /// Every cell gets the same brush key. The time keeps only HH:mm:ss, so the date is not
        /// shown. Exchange and status are stored both as hidden ints and, for status, as a readable
        /// description.
        /// </summary>
        private void BuildRow(DataRow row, ExecOrderInfo info)
        {
            var brushKey = BrushKeys.C1;

            row["编号"] = new RowValue(info.OrderID, brushKey);
            row["时间"] = new RowValue(info.OrderTime.ToString("HH:mm:ss"), brushKey);
            row["合约"] = new RowValue(info.Symbol, brushKey);
            row["交易所"] = new RowValue((int)info.Exchange, brushKey);
            row["status"] = new RowValue((int)info.Status, brushKey);
            row["状态"] = new RowValue(info.Status.GetEnumDescription(), brushKey);
            row["类型"] = new RowValue(info.ActionType.GetEnumDescription(), brushKey);
            row["数量"] = new RowValue(info.Quantity, brushKey);
            row["投保"] = new RowValue(info.HedgeFlag.GetEnumDescription(), brushKey);
            row["合同号"] = new RowValue(info.ReportID, brushKey);
            row["主场号"] = new RowValue(info.ConfirmID, brushKey);
            row["备注"] = new RowValue(info.Note, brushKey);
        }

        /// <summary>
        /// Reads back cells written by BuildRow through each cell's ToString text. The hidden
        /// integer columns are converted back into Exchange_F and ExecOrderStatus.
        /// </summary>
        private ExecOrderInfo GetExecOrderInfo(DataRow row)
        {
            var info = new ExecOrderInfo()
            {
                OrderID = row["编号"].ToString(),
                Symbol = row["合约"].ToString(),
                Exchange = (Exchange_F)Convert.ToInt32(row["交易所"].ToString()),
                Status = (ExecOrderStatus)Convert.ToInt32(row["status"].ToString()),
                Quantity = Convert.ToInt32(row["数量"].ToString()),
            };
            return info;
        }

        /// <summary>
        /// Disposes the table and detaches the handlers attached in the constructor.
        /// </summary>
        public new void Dispose()
        {
            _dataTable.Dispose();
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            AppService.GetService<ITradeCallerService>().OnExecOrderChanged -= TradeAdapter_OnExecOrderChanged;
        }
    }

    internal static class ExecOrderExtension
    {
        /// <summary>
        /// Splits orders by time of day at 20:00 and ignores the date. Orders before 20:00 come
        /// first, newest first, followed by orders after 20:00, newest first. Example: 09:30,
        /// 14:55, 21:10 and 22:05 become 14:55, 09:30, 22:05, 21:10.
        /// </summary>
        internal static List<ExecOrderInfo> OrderByTimeDesc(this List<ExecOrderInfo> infos)
        {
            var nightData = infos.FindAll(x => x.OrderTime.TimeOfDay > new TimeSpan(20, 0, 0))
                .OrderByDescending(x => x.OrderTime.TimeOfDay)
                .ToList();
            var daySessionData = infos.FindAll(x => x.OrderTime.TimeOfDay < new TimeSpan(20, 0, 0))
                .OrderByDescending(x => x.OrderTime.TimeOfDay)
                .ToList();
            daySessionData.AddRange(nightData);

            return daySessionData;
        }

        /// <summary>
        /// Puts orders after 20:00 first, then the rest, each group oldest first by time of day.
        /// Example: 09:30, 14:55, 21:10 and 22:05 become 21:10, 22:05, 09:30, 14:55.
        /// </summary>
        internal static List<ExecOrderInfo> OrderByTime(this List<ExecOrderInfo> infos)
        {
            var ret = infos.FindAll(x => x.OrderTime.TimeOfDay > new TimeSpan(20, 0, 0))
                .OrderBy(x => x.OrderTime.TimeOfDay)
                .ToList();
            var tmp = infos.FindAll(x => x.OrderTime.TimeOfDay < new TimeSpan(20, 0, 0))
                .OrderBy(x => x.OrderTime.TimeOfDay)
                .ToList();

            ret.AddRange(tmp);

            return ret;
        }
    }
}
