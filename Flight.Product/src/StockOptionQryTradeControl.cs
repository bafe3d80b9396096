/*
 * Shows trade records for the accounts selected through the multi-account base control, filtered
 * to the current product class, either in a sortable DataGrid backed by a DataTable or in a
 * QryTradeSummary view. Full reloads call ITradeDataCenterService.GetTransactionInfos for every
 * account when visibility, product class, account, group or variety changes.
 * TransactionDataChanged pushes single-account updates, which are merged into the shared
 * _tradeInfos list on the dispatcher. UpdateDataTable stores that list, then UpdateTable rebuilds
 * the rows through BuildRow, adds or refreshes the "汇总" total row and reapplies the last sort. The
 * constructor must fill columnConfigs before Init, because the grid and the DataTable columns are
 * built from that array.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.Interface;
using Privotec.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Jalsavan.Sdk;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Flight.Product
{
    class StockOptionQryTradeControl : QryMultiAccountControl, IDisposable
    {
        /// <summary>
        /// Raised with the "合约" cell of the newly selected row; selection changes that leave no row
        /// selected do not raise it.
        /// </summary>
        public event Action<string> SymbolSelectionChanged;
        /// <summary>
        /// Detail puts the DataGrid in the border; any other value puts the summary control there.
        /// </summary>
        public ShowType ShowType { get; set; }
        /// <summary>
        /// True when the control was created with a config key other than the built-in
        /// StockOptionTradeWidget name; in that case GridData_PreviewMouseDown does not switch the
        /// application symbol.
        /// </summary>
        private bool IsDiyWidget => widgetConfigKey != Flight.BusinessModule.QueryConfigsManager.QueryWidgetName.StockOptionTradeWidget.ToString();
        private QryTradeSummary _qryTradeSummary = new QryTradeSummary();
        private DataGrid _qryTradeControl;
        /// <summary>
        /// Holds one RowValue-typed column per ColumnConfig name; BuildRow and CreateTotalRow write
        /// cells by those names, so a name used there must exist in columnConfigs.
        /// </summary>
        private DataTable _dtData = new DataTable();
        private DockPanel _mainPanel = new DockPanel();
        /// <summary>
        /// Swaps the visible view, then re-renders the current _tradeInfos into it so the newly
        /// shown view is not left with old content. The summary receives only trades whose
        /// ProductClass equals _productClass.
        /// </summary>
        public void SetShowType(Flight.Product.ShowType showType)
        {
            ShowType = showType;
            if (ShowType == Flight.Product.ShowType.Detail)
                _borderContent.Child = _qryTradeControl;
            else
            {
                // Sent only when switching away from the detail grid, before the summary control
                // is shown.
                Flight.Sdk.CbasCenter.SendCbas(770, Flight.Sdk.FKeyInput.Q, Flight.Sdk.FMouseInput.M, "成交", "汇总");
                _borderContent.Child = _qryTradeSummary;
            }

            if (ShowType == Flight.Product.ShowType.Detail)
                UpdateTable(_tradeInfos);
            else
                _qryTradeSummary.UpdateTradeSummaryData(_tradeInfos?.FindAll(o => o.ProductClass == _productClass));
        }
        /// <summary>
        /// Order matters here: saved settings are merged into columnConfigs first, which may also
        /// overwrite sortedColumnID and sortDirectionAscending through the refs. InitDataGrid then
        /// builds the grid from the merged configs.
        /// </summary>
        private void Init()
        {
            _borderContent = new Border() { BorderThickness = new Thickness(0, 0, 0, 0) };
            _borderContent.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
            Flight.BusinessModule.QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(Flight.BusinessModule.QueryConfigsManager.QueryWidgetName.StockOptionTradeWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);
            InitDataGrid();
            _borderContent.Child = _qryTradeControl;
            _mainPanel.Children.Add(_borderContent);
            this.Content = _mainPanel;
            // Subscribed here and removed in Dispose(bool). Until Dispose runs, the data service
            // keeps this control reachable through the handler.
            this.IsVisibleChanged += OnVisibleChanged;
            var dataService = AppService.GetService<ITradeDataCenterService>();
            dataService.TransactionDataChanged += TradeDao_TradeDataChanged;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the DataTable and unhooks TransactionDataChanged whether or not disposing is
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _dtData.Dispose();
            var dataService = AppService.GetService<ITradeDataCenterService>();
            dataService.TransactionDataChanged -= TradeDao_TradeDataChanged;
        }
        /// <summary>
        /// Runs only when the control becomes visible and the app is not embedding. It always
        /// reloads from the service's cache first. On the first show it stops there; on later shows
        /// it also asks the server for fresh trades through Request("OnVisible").
        /// </summary>
        private void OnVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            if (AppManager.GetInstance().IsEmbeding)
                return;
            if (!(bool)e.NewValue)
                return;
            var dataService = AppService.GetService<ITradeDataCenterService>();
            UpdateDataTable(dataService.GetTransactionInfos(GetAccounts(_productClass)));
            if (!_isLoaded)
            {
                _isLoaded = true;
                return;
            }
            Request("OnVisible");
        }

        /// <summary>
        /// Null until the first UpdateDataTable. Full reloads replace this list, while per-account
        /// updates in grouped mode edit it in place.
        /// </summary>
        private List<Flight.Base.TransactionInfo> _tradeInfos = null;
        private Flight.Base.ProductClass _productClass;
        /// <summary>
        /// Sets the class that every display filter uses and switches the visible columns. Data is
        /// reloaded only while visible; a hidden control picks up the data in OnVisibleChanged.
        /// </summary>
        public void UpdateProductClass(Flight.Base.ProductClass productClass)
        {
            _productClass = productClass;
            ChangeColumn(productClass);
            if (IsVisible)
            {
                var dataService = AppService.GetService<ITradeDataCenterService>();
                UpdateDataTable(dataService.GetTransactionInfos(GetAccounts(_productClass)));
            }
        }
        /// <summary>
        /// Options and Futures each have a fixed list of visible column names, and every other
        /// configured column is collapsed. For any other product class the list stays empty, so
        /// every column is collapsed.
        /// </summary>
        private void ChangeColumn(Flight.Base.ProductClass productClass)
        {
            List<string> visibileColumn = new List<string>();
            if (productClass == Flight.Base.ProductClass.Options)
            {
                visibileColumn.AddRange(new List<string>() { "成交时间", "证券代码", "证券名称", "状态", "买卖", "成交价", "成交数量", "成交金额", "成交单号" });
            }
            else if (productClass == Flight.Base.ProductClass.Futures)
            {
                visibileColumn.AddRange(new List<string>() { "品种", "时间", "合约", "名称", "买卖", "开平", "成交价格", "平仓盈亏(逐笔)", "成交量", "主场号", "投保" });
            }
            var allColumn = columnConfigs.Select(r => r.Name).ToList();
            foreach (var column in allColumn)
            {
                if (visibileColumn.Contains(column))
                    QueryStyle.ChangeColumnVisiable(_qryTradeControl, columnConfigs, column, Visibility.Visible);
                else
                    QueryStyle.ChangeColumnVisiable(_qryTradeControl, columnConfigs, column, Visibility.Collapsed);
            }
        }
        /// <summary>
        /// Ignored while hidden and for accounts outside the current account set. The reload is
        /// marshalled to the UI thread and passes the account, so in grouped mode UpdateDataTable
        /// replaces only that account's trades.
        /// </summary>
        private void TradeDao_TradeDataChanged(Flight.Base.BrokerAccount account, Flight.Base.TransactionInfo tradeInfo)
        {
            if (!IsVisible)
                return;
            if (GetAccounts(_productClass).Contains(account))
            {
                Dispatcher.InvokeAsync(() =>
                {
                    var dataService = AppService.GetService<ITradeDataCenterService>();
                    UpdateDataTable(dataService.GetTransactionInfos(account), account);
                });
            }
        }

        /// <summary>
        /// Builds the grid through QueryStyle, with the "账户" header entry mapped to "期商账号". It then
        /// adds a DataTable column per config in the same order and binds the table's DefaultView.
        /// It also attaches a context menu whose single "刷新" item triggers Item_Click.
        /// </summary>
        public void InitDataGrid()
        {
            Dictionary<string, string> exTitleDictionary = new Dictionary<string, string>();
            exTitleDictionary.Add("账户", "期商账号");
            QueryStyle.GenerateDataGrid(this.widgetConfigKey, columnConfigs, ref _qryTradeControl, true, exTitleDictionary, false, true);
            foreach (ColumnConfig columnConfig in columnConfigs)
                _dtData.Columns.Add(new DataColumn(columnConfig.Name, typeof(Jalsavan.Sdk.RowValue)));
            _qryTradeControl.PreviewMouseDown += GridData_PreviewMouseDown;
            _qryTradeControl.ItemsSource = _dtData.DefaultView;
            _qryTradeControl.ContextMenu = new ContextMenu();
            MenuItem item = new MenuItem();
            item.Header = "刷新";
            item.Click += Item_Click;
            _qryTradeControl.ContextMenu.Items.Add(item);
            _qryTradeControl.Sorting += GridData_Sorting;
            _qryTradeControl.SelectionChanged += QryTradeControl_SelectionChanged;
            _qryTradeControl.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
            _qryTradeControl.LostFocus += _qryTradeControl_LostFocus;
        }

        /// <summary>
        /// Clearing the selection when focus is lost means a later click on the same row raises
        /// SelectionChanged, and therefore SymbolSelectionChanged, again.
        /// </summary>
        private void _qryTradeControl_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_qryTradeControl.Items.Count > 0 && _qryTradeControl.SelectedIndex >= 0)
                _qryTradeControl.SelectedIndex = -1;
        }
        /// <summary>
        /// Ignores selections that are not a DataRowView, including the null selection left after
        /// the focus-loss reset.
        /// </summary>
        private void QryTradeControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!( _qryTradeControl.SelectedItem is System.Data.DataRowView dataRowView))
                return;
            var symbol = dataRowView["合约"]?.ToString(); ;
            SymbolSelectionChanged?.Invoke(symbol);
        }
        /// <summary>
        /// Restores the saved sort once columns exist. It picks a column whose header Tag ID equals
        /// sortedColumnID, and the OrderBy puts visible columns first because several configs share
        /// an ID; for example, 30027 is used by three columns. Columns are registered with
        /// QueryConfigsManager whether or not a sort was restored.
        /// </summary>
        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            if (int.TryParse(sortedColumnID, out int ID))
            {
                var column = _qryTradeControl.Columns
                    .Where(x => ((x.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Tag as ColumnConfig).ID == ID)
                    .OrderBy(x => x.Visibility != Visibility.Visible)
                    .FirstOrDefault();
                if (column != null)
                {
                    if (sortDirectionAscending)
                        column.SortDirection = ListSortDirection.Ascending;
                    else
                        column.SortDirection = ListSortDirection.Descending;
                    QueryStyle.SortDataTable(_dtData, column, ref sortedColumn, columnConfigs);
                }
            }
            Flight.BusinessModule.QueryConfigsManager.Instance.AddDataGridInDictionary(this.widgetConfigKey, _qryTradeControl.Columns);
        }
        /// <summary>
        /// Replaces the DataGrid's own sorting (Handled = true) with a sort of the DataTable. The
        /// first click on an unsorted column (null direction) gives Descending; after that the
        /// direction toggles between Descending and Ascending. The chosen column ID and direction
        /// are then saved under widgetConfigKey.
        /// </summary>
        private void GridData_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            var column = e.Column;
            column.SortDirection = column.SortDirection != ListSortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            if (column.SortDirection == ListSortDirection.Ascending)
                sortDirectionAscending = true;
            else
                sortDirectionAscending = false;
            QueryStyle.SortDataTable(_dtData, e.Column, ref sortedColumn, columnConfigs);

            int ID = ((column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Tag as ColumnConfig).ID;
            sortedColumnID = ID.ToString();

            var keyValuePair = new Dictionary<string, string>()
        {
            { QueryDataGridConfigsXmlKeys.WidgetSortDirectionAscendingAttribute,sortDirectionAscending.ToString()},
            { QueryDataGridConfigsXmlKeys.WidgetSortColumnIDAttribute,sortedColumnID}
        };
            Flight.BusinessModule.QueryConfigsManager.Instance.SetValue(Flight.BusinessModule.QueryConfigsManager.QueryWidgetName.StockOptionTradeWidget, this.widgetConfigKey, Flight.BusinessModule.QueryConfigsManager.ConfigNodeName.sortColumn, keyValuePair, ID.ToString(), columnConfigs);
        }
        /// <summary>
        /// Hit-tests the click and acts only when it lands on a TextBlock. If that text equals the
        /// Symbol of any trade in _tradeInfos, it becomes the application code. This means a click
        /// on any cell whose text is a symbol, such as "合约" or "证券代码", switches the code.
        /// </summary>
        private void GridData_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(_qryTradeControl);
            IInputElement input = _qryTradeControl.InputHitTest(position);
            if (input is null)
                return;
            if (input is not DependencyObject)
                return;

            if ((input as TextBlock) is not TextBlock textBlock)
                return;
            if (IsDiyWidget)
                return;
            var symbol = textBlock.Text;
            if (!string.IsNullOrWhiteSpace(symbol))
            {
                // Matches against every loaded trade, not only the rows shown after group or
                // variety filtering.
                if (_tradeInfos.Select(x => x.Symbol).Contains(symbol))
                {

                    var args = new MainCodeArgs()
                    {
                        newCode = new Jalsavan.Sdk.Code_F(symbol),
                        ForceSkip = true
                    };
                    StockOptionUserManager.Current.SetApplicationCode(args);
                }
            }
        }
        /// <summary>
        /// Empties the grid at once so old rows vanish. The server request then runs for each
        /// account, and new data returns through TransactionDataChanged.
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if (_dtData.Rows != null && _dtData.Rows.Count > 0)
                _dtData.Rows.Clear();
            Request("Refresh");
        }

        /// <summary>
        /// The base call runs first so that GetAccounts reflects the new account. While visible,
        /// the cached data is shown at once and a server refresh is requested.
        /// </summary>
        public void ChangeAccount(Flight.Base.TradeGroup group, Flight.Base.BrokerAccount account)
        {
            base.ChangeAccount(group, account);
            if (IsVisible)
            {
                var dataService = AppService.GetService<ITradeDataCenterService>();
                UpdateDataTable(dataService.GetTransactionInfos(GetAccounts(_productClass)));
                Request("ChangeAccount");
            }
        }
        /// <summary>
        /// Reloads from the cache only and sends no server request. It is gated on IsLoaded rather
        /// than IsVisible.
        /// </summary>
        public void SetGroupType(MultiDataGroupType groupType, Flight.Base.BrokerAccount account)
        {
            base.SetGroupType(groupType, account);
            if (IsLoaded)
            {
                var dataService = AppService.GetService<ITradeDataCenterService>();
                UpdateDataTable(dataService.GetTransactionInfos(GetAccounts(_productClass)));
            }
        }
        /// <summary>
        /// Does not use varietyCode; GetDisplayTradeInfos reads the filter from
        /// GroupControl.VarietyCode, so this method only rebuilds from the cache.
        /// </summary>
        public override void SetVariety(string varietyCode)
        {
            if (IsLoaded)
            {
                var dataService = AppService.GetService<ITradeDataCenterService>();
                UpdateDataTable(dataService.GetTransactionInfos(GetAccounts(_productClass)));
            }
        }

        /// <summary>
        /// Sends one RequestTransactionInfos per account for the current product class, passing
        /// source through unchanged and false as the third argument.
        /// </summary>
        public override void Request(string source)
        {
            foreach (var account in GetAccounts(_productClass))
            {
                var dataService = AppService.GetService<ITradeDataCenterService>();
                dataService.RequestTransactionInfos(account, source, false);
            }
        }

        /// <summary>
        /// Full replacement happens when no group is selected or no account is given. Otherwise the
        /// method merges: for example, with accounts A and B in the group and an update for B
        /// holding 3 trades, A's trades are kept, B's old trades are removed and the 3 new ones are
        /// appended. The group's variety list then gets every loaded symbol, and the current view
        /// is redrawn.
        /// </summary>
        private void UpdateDataTable(List<Flight.Base.TransactionInfo> tradeInfos, Flight.Base.BrokerAccount account = null)
        {
            if (SelectedGroup is null || account == null)
                _tradeInfos = tradeInfos;
            else
            {
                _tradeInfos.RemoveAll(x => x.BrokerAccount == account);
                _tradeInfos.AddRange(tradeInfos);
            }

            if (SelectedGroup != null)
                GroupControl?.UpdateVarietyList(_tradeInfos.Select(x => x.Symbol).ToList());

            if (ShowType == Flight.Product.ShowType.Detail)
                UpdateTable(_tradeInfos);
            else
                _qryTradeSummary.UpdateTradeSummaryData(_tradeInfos?.FindAll(o => o.ProductClass == _productClass));
        }
        /// <summary>
        /// BeginLoadData and EndLoadData bracket the bulk row changes. The rows come from
        /// GetDisplayTradeInfos and are then narrowed to _productClass. A total row is added only
        /// when at least one row exists, and the last sort is reapplied.
        /// </summary>
        private void UpdateTable(List<Flight.Base.TransactionInfo> tradeInfos)
        {
            _dtData.BeginLoadData();
            var data = GetDisplayTradeInfos(tradeInfos)?.FindAll(o => o.ProductClass == _productClass);

            QueryStyle.UpdateDataTable(_dtData, data, BuildRow);
            if (_dtData.Rows.Count > 0)
            {
                CreateTotalRow();
            }
            if (sortedColumn != null)
                QueryStyle.SortDataTable(_dtData, sortedColumn, ref sortedColumn, columnConfigs);
            _dtData.EndLoadData();
        }

        /// <summary>
        /// Sorts newest first, then applies at most one account-level filter. In Collection mode
        /// with a group, fills are merged by parent order; in Specified mode, only SelectedAccount
        /// is kept. After that, when a group and a variety code are set, only symbols of that
        /// variety remain.
        /// </summary>
        private List<Flight.Base.TransactionInfo> GetDisplayTradeInfos(List<Flight.Base.TransactionInfo> tradeInfos)
        {
            var datas = tradeInfos.OrderByTimeDesc();
            if (DataGroupType == MultiDataGroupType.Collection && SelectedGroup is not null)
                datas = GetCollectionTradeInfos(datas, SelectedGroup.GroupID);
            else if (DataGroupType == MultiDataGroupType.Specified && SelectedAccount != null)
                datas = datas.FindAll(x => x.BrokerAccount == SelectedAccount);

            if (SelectedGroup != null && !string.IsNullOrEmpty(GroupControl?.VarietyCode))
                datas = datas.FindAll(x => new Jalsavan.Sdk.Code_F(x.Symbol).GetVarietyCode() == GroupControl?.VarietyCode);
            return datas;
        }

        /// <summary>
        /// Merges trades that share a parent order (looked up for groupID) and a hedge flag. The
        /// first such trade is added as a deep copy, and later ones add Volume, Fee and CloseProfit
        /// into it and blank the per-fill IDs and the account. For example, fills of volume 2 and 3
        /// with fees 1.5 and 2 become one entry with volume 5 and fee 3.5. ParentOrderID is written
        /// onto the source item itself.
        /// </summary>
        private List<Flight.Base.TransactionInfo> GetCollectionTradeInfos(List<Flight.Base.TransactionInfo> tradeInfos, string groupID)
        {
            List<Flight.Base.TransactionInfo> collectionTradeInfos = new();
            foreach (var item in tradeInfos)
            {
                var parentOrder = AppService.GetService<IOrderParentManagerService>().GetParentOrder(item.OrderID, groupID);
                if (parentOrder is not null)
                {
                    item.ParentOrderID = parentOrder.ParentOrderID;
                    var collectionTradeInfo = collectionTradeInfos.Find(x => x.ParentOrderID == item.ParentOrderID && x.HedgeFlag == item.HedgeFlag);
                    if (collectionTradeInfo is not null)
                    {
                        collectionTradeInfo.Volume += item.Volume;
                        collectionTradeInfo.Fee += item.Fee;
                        collectionTradeInfo.CloseProfit += item.CloseProfit;
                        collectionTradeInfo.OrderID = string.Empty;
                        collectionTradeInfo.ExecutionID = string.Empty;
                        collectionTradeInfo.ConfirmID = string.Empty;
                        collectionTradeInfo.BrokerAccount = new();
                        continue;
                    }
                }
                collectionTradeInfos.Add(item.DeepCopy());
            }
            return collectionTradeInfos;
        }
        /// <summary>
        /// Sums profit, fee and volume over the rows until it meets a row whose "合约" is "汇总", and
        /// stops there. It reuses that row if found and otherwise appends a new one. Profit and fee
        /// are rounded to 2 decimals, and the profit brush follows the sign of the summed profit.
        /// </summary>
        private void CreateTotalRow()
        {
            double sProfit = 0;
            double sFee = 0;
            int Volume = 0;
            if (_dtData.Rows.Count <= 0)
                return;
            DataRow totalRow = null;
            foreach (DataRow dataRow in _dtData.Rows)
            {
                if (dataRow["合约"].ToString() == "汇总")
                {
                    totalRow = dataRow;
                    break;
                }
                Jalsavan.Sdk.RowValue profit = (Jalsavan.Sdk.RowValue)dataRow["平仓盈亏(逐笔)"];
                Jalsavan.Sdk.RowValue fee = (Jalsavan.Sdk.RowValue)dataRow["手续费"];
                Jalsavan.Sdk.RowValue volume = (Jalsavan.Sdk.RowValue)dataRow["成交量"];
                sProfit += profit.Value.ToDouble(0);
                sFee += fee.Value.ToDouble(0);
                Volume += volume.Value.ToInt(0);
            }

            if (totalRow is null)
            {
                totalRow = _dtData.NewRow();
                _dtData.Rows.Add(totalRow);
                totalRow["合约"] = new Jalsavan.Sdk.RowValue("汇总", brushkey);
            }
            totalRow["平仓盈亏(逐笔)"] = new Jalsavan.Sdk.RowValue(Math.Round(sProfit, 2), QueryStyle.GetBrushKeyForProfit(sProfit));
            totalRow["手续费"] = new Jalsavan.Sdk.RowValue(Math.Round(sFee, 2), brushkey);
            totalRow["成交量"] = new Jalsavan.Sdk.RowValue(Volume, brushkey);
        }
        /// <summary>
        /// Fills every named column for one trade, hidden ones too, so ChangeColumn can switch
        /// between the option and futures layouts without rebuilding rows. The price is rounded to
        /// 4 places. The profit cell is blank for Open trades, but its brush still comes from
        /// CloseProfit. The amount is Volume × Price rounded to 4 places; for example, 3 × 12.34567
        /// gives "37.037".
        /// </summary>
        private void BuildRow(DataRow row, Flight.Base.TransactionInfo data)
        {
            var code = new Jalsavan.Sdk.Code_F(data.Symbol);
            row["证券代码"] = new Jalsavan.Sdk.RowValue(data.Symbol, brushkey);
            row["证券名称"] = new Jalsavan.Sdk.RowValue(code.CodeModel?.Name, brushkey);
            row["账户编号"] = new Jalsavan.Sdk.RowValue(data.BrokerAccount.GetUniqueAccountID(), brushkey);
            row["期商账号"] = new Jalsavan.Sdk.RowValue(Flight.Base.CompanyCollection.GetBrokerAccountName(data.BrokerAccount), brushkey);
            row["账户"] = new Jalsavan.Sdk.RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(data.BrokerAccount), brushkey);
            row["成交编号"] = new Jalsavan.Sdk.RowValue(data.ExecutionID, brushkey);
            row["时间"] = new Jalsavan.Sdk.RowValue(data.ExecutionTime.ToString("HH:mm:ss"), brushkey);
            row["成交时间"] = new Jalsavan.Sdk.RowValue(data.ExecutionTime.ToString("HH:mm:ss"), brushkey);
            row["品种"] = new Jalsavan.Sdk.RowValue(code.GetVarietyChineseName(), brushkey);
            row["合约"] = new Jalsavan.Sdk.RowValue(data.Symbol, brushkey);
            row["名称"] = new Jalsavan.Sdk.RowValue(code.GetChineseName(), brushkey);
            row["买卖"] = new Jalsavan.Sdk.RowValue(data.OrderSide.GetEnumDescription(), QueryStyle.GetBrushKey(data.OrderSide));
            row["开平"] = new Jalsavan.Sdk.RowValue(data.Offset.GetEnumDescription(), brushkey);
            row["成交价"] = new Jalsavan.Sdk.RowValue(Math.Round(data.Price, 4).ToString(), brushkey);
            row["成交价格"] = new Jalsavan.Sdk.RowValue(Math.Round(data.Price, 4).ToString(), brushkey);
            string profit = data.Offset == Flight.Base.Offset.Open ? "" : Math.Round(data.CloseProfit, 2).ToString();
            row["平仓盈亏(逐笔)"] = new Jalsavan.Sdk.RowValue(profit, QueryStyle.GetBrushKeyForProfit(data.CloseProfit));
            row["手续费"] = new Jalsavan.Sdk.RowValue(Math.Round(data.Fee, 2).ToString(), brushkey);
            row["成交量"] = new Jalsavan.Sdk.RowValue(data.Volume.ToString(), brushkey);
            row["成交数量"] = new Jalsavan.Sdk.RowValue(data.Volume.ToString(), brushkey);
            row["成交金额"] = new Jalsavan.Sdk.RowValue(Math.Round(data.Volume * data.Price, 4).ToString(), brushkey);
            row["成交单号"] = new Jalsavan.Sdk.RowValue(data.ExecutionID, brushkey);
            row["投保"] = new Jalsavan.Sdk.RowValue(data.HedgeFlag.GetEnumDescription(), brushkey);
            row["主场号"] = new Jalsavan.Sdk.RowValue(data.ConfirmID, brushkey);
        }

        private Border _borderContent;
        private bool _isLoaded;
        /// <summary>
        /// brushkey is the default brush key for cells; widgetConfigKey is set once by the
        /// constructor and identifies this widget's saved settings.
        /// </summary>
        private readonly string brushkey = BrushKeys.N1, widgetConfigKey;
        /// <summary>
        /// The grid column last sorted; SortDataTable updates it by ref and UpdateTable reuses it
        /// after each rebuild.
        /// </summary>
        private DataGridColumn sortedColumn = null;
        /// <summary>
        /// Saved as a string and parsed as an int in DataGrid_AutoGeneratedColumns.
        /// </summary>
        private string sortedColumnID;
        private bool sortDirectionAscending = false;
        private readonly ColumnConfig[] columnConfigs;
        /// <summary>
        /// Passes group, account and groupType to the base control and starts in Detail view; the
        /// context parameter is not used here.
        /// </summary>
        public StockOptionQryTradeControl(string widgetConfigKey,
            IWidgetConext context = null,
            Flight.Base.BrokerAccount account = null,
            MultiDataGroupType groupType = MultiDataGroupType.Detail,
            Flight.Base.TradeGroup group = null) : base(group, account, groupType, null)
        {
            ShowType = ShowType.Detail;
           
            this.widgetConfigKey = widgetConfigKey;
            this.columnConfigs = new ColumnConfig[] {
            new ColumnConfig()
            {
                Name="账户编号",
                ID=30027,
                 Visibility=Visibility.Collapsed
            },
            new ColumnConfig()
            {
                Name="账户",
                ID=30000,
                 Width=100
            },
            new ColumnConfig()
            {
                Name="期商账号",
                ID=30007,
                 Width=80
            },
            new ColumnConfig()
            {
                Name="品种",
                ID=30031,
                 Width=50,
                Visibility=Visibility.Collapsed
            },
             new ColumnConfig()
            {
                Name="合约",
                ID=30038,
                 Width=80
            },
            new ColumnConfig()
            {
                Name="证券代码",
                ID=30060,
                 Width=80,
                 Visibility=Visibility.Collapsed
            },
             new ColumnConfig()
            {
                Name="证券名称",
                ID=30028,
                 Width=70,
                 Visibility=Visibility.Collapsed
            },
            new ColumnConfig()
            {
                Name="名称",
                ID=30015,
                 Width=70,
                Visibility=Visibility.Collapsed
            },
             new ColumnConfig()
            {
                Name="成交编号",
                ID=30018,
                Width=65,
                 Visibility=Visibility.Collapsed
            },
            new ColumnConfig()
            {
                    Name="时间",
                 ID=30027,
                Width=80,
                 Visibility=Visibility.Collapsed
                   },

           new ColumnConfig()
            {
                Name="成交时间",
                ID=30027,
                Width=80
            },
            new ColumnConfig()
            {
                Name="买卖",
                ID=30004,
                Width=50
            },
             new ColumnConfig()
            {
                Name="状态",
                ID=30029,
                Width=70,
                 Visibility=Visibility.Collapsed
            },
            new ColumnConfig()
            {
                Name="开平",
                ID=30005,
                 Width=50
            },
            new ColumnConfig()
            {
                Name="投保",
                ID=30003,
                Width=50
            },
             new ColumnConfig()
            {
                Name="成交价",
                ID=30006,
                Width=50
            },
             new ColumnConfig()
            {
                Name="成交价格",
                ID=30041,
                 Width=80
            },
             new ColumnConfig()
            {
                Name="成交量",
                ID=30009,
                 Width=65
            },
            new ColumnConfig()
            {
                Name="成交数量",
                ID=30009,
                 Width=65
            },
             new ColumnConfig()
            {
                Name="成交金额",
                ID=30010,
                 Width=80
            },
            new ColumnConfig()
            {
                Name="平仓盈亏(逐笔)",
                ID=30046,
                Width=90
            },
            new ColumnConfig()
            {
                Name="手续费",
                ID=30008,
                Width=50
            },

            new ColumnConfig()
            {
                Name="成交单号",
                ID=0,
                Visibility=Visibility.Collapsed
            },
            new ColumnConfig()
            {
                Name="主场号",
                ID=0,
                Visibility=Visibility.Collapsed
            }

        };
            // Must run last, because Init reads widgetConfigKey and columnConfigs.
            Init();
        }
    }
}
