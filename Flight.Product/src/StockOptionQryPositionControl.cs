/*
 * Shows stock-option positions in a DataGrid, either one row per contract and side or one row per
 * opening fill. Two cached lists, _positions and _details, hold what the trade data centre
 * returned for the shown accounts. Reload refetches both lists, while each notify handler replaces
 * only one account's slice; UpdateTable then rebuilds the rows from whichever list ShowType picks.
 * _productClass decides the shown accounts: the stock-option accounts, or only the stock account
 * linked to the selected or main account. Dispose must be called to detach the data-centre events
 * and, if linked, the main-code event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;

using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;

using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 股票期权持仓列表: the stock-option main account's positions, summed per contract and side
    /// (汇总) or one row per opening fill (明细). In stock mode it shows the stock account linked to
    /// the main account. Built like the stock-option order and trade grids: columns from the saved
    /// query config, rows from the trade data centre, a click on a held code switches the
    /// stock-option main code.
    /// </summary>
    class StockOptionQryPositionControl : QryMultiAccountControl, IDisposable
    {
        /// <summary>
        /// Not readonly because GenerateDataGrid takes it by ref; the event handlers are attached
        /// only after that call.
        /// </summary>
        private DataGrid dataGrid = new DataGrid() { Name = "QryPositionControl" };
        private readonly DataTable dataTable = new DataTable();
        /// <summary>
        /// The column currently sorted, reapplied after each table update; null means no sort.
        /// </summary>
        private DataGridColumn sortedColumn;
        /// <summary>
        /// sortedColumnID and sortDirectionAscending are the saved sort, loaded in the constructor
        /// and written back on each header click.
        /// </summary>
        private string sortedColumnID;
        private bool sortDirectionAscending = true;
        private readonly string widgetConfigKey;
        private readonly string brushkey = BrushKeys.C1;
        /// <summary>
        /// Any value other than Stock takes the option-account path in GetShownAccounts, so option
        /// accounts are shown until UpdateProductClass passes Stock.
        /// </summary>
        private ProductClass _productClass = ProductClass.Options;
        private List<PositionInfo> _positions = new List<PositionInfo>();
        /// <summary>
        /// Kept alongside _positions so a switch to 明细 can draw rows without waiting for a new
        /// request.
        /// </summary>
        private List<PositionDetail> _details = new List<PositionDetail>();
        private bool _isLinkMainCode;

        /// <summary>汇总 (one row per contract and side) or 明细 (one row per opening fill).</summary>
        public ShowType ShowType { get; private set; } = ShowType.Sumary;

        /// <summary>
        /// These names must match column names in columnConfigs exactly; SetShowType shows one set,
        /// hides the other and leaves every other column as it is.
        /// </summary>
        private static readonly string[] SummaryColumns = { "总持仓", "今仓", "可用", "冻结", "开仓均价", "持仓均价" };
        private static readonly string[] DetailColumns = { "开仓日期", "开仓价", "数量", "成交编号" };

        /// <summary>
        /// Each name becomes a RowValue column of the DataTable, so the names are the keys the row
        /// builders write to. IDs 9 to 12 start collapsed to match the default 汇总 view.
        /// </summary>
        private readonly ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
            new ColumnConfig() { ID = 0, Name = "合约", Width = 100, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, ColumnStyle = ColumnStyleType.SymbolCode },
            new ColumnConfig() { ID = 1, Name = "名称", Width = 100, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
            new ColumnConfig() { ID = 2, Name = "多空", Width = 40, ColumnType = ColumnType.String },
            new ColumnConfig() { ID = 3, Name = "总持仓", Width = 60, ColumnType = ColumnType.Number },
            new ColumnConfig() { ID = 4, Name = "今仓", Width = 50, ColumnType = ColumnType.Number },
            new ColumnConfig() { ID = 5, Name = "可用", Width = 50, ColumnType = ColumnType.Number },
            new ColumnConfig() { ID = 6, Name = "冻结", Width = 50, ColumnType = ColumnType.Number },
            new ColumnConfig() { ID = 7, Name = "开仓均价", Width = 70, ColumnType = ColumnType.Preceise },
            new ColumnConfig() { ID = 8, Name = "持仓均价", Width = 70, ColumnType = ColumnType.Preceise },
            new ColumnConfig() { ID = 9, Name = "开仓日期", Width = 80, ColumnType = ColumnType.String, Visibility = Visibility.Collapsed },
            new ColumnConfig() { ID = 10, Name = "开仓价", Width = 70, ColumnType = ColumnType.Preceise, Visibility = Visibility.Collapsed },
            new ColumnConfig() { ID = 11, Name = "数量", Width = 50, ColumnType = ColumnType.Number, Visibility = Visibility.Collapsed },
            new ColumnConfig() { ID = 12, Name = "成交编号", Width = 100, ColumnType = ColumnType.String, Visibility = Visibility.Collapsed },
            new ColumnConfig() { ID = 13, Name = "市值", Width = 80, ColumnType = ColumnType.Preceise },
            new ColumnConfig() { ID = 14, Name = "浮动盈亏", Width = 80, ColumnType = ColumnType.Preceise },
            new ColumnConfig() { ID = 15, Name = "保证金", Width = 80, ColumnType = ColumnType.Preceise },
            new ColumnConfig() { ID = 16, Name = "投保", Width = 45, ColumnType = ColumnType.String },
            new ColumnConfig() { ID = 17, Name = "账户", Width = 146, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Collapsed, ColumnStyle = ColumnStyleType.FetchName },
            new ColumnConfig() { ID = 18, Name = "期商账号", Width = 1, ColumnType = ColumnType.String, Visibility = Visibility.Collapsed },
        };

        /// <summary>
        /// Custom (DIY) panels keep their own code and do not switch the main code on click.
        /// </summary>
        private bool IsDiyWidget => widgetConfigKey != QueryConfigsManager.QueryWidgetName.StockOptionPositionWidget.ToString();

        public StockOptionQryPositionControl(string configKey, TradeGroup group = null, BrokerAccount account = null,
            MultiDataGroupType groupType = MultiDataGroupType.Detail, TableGroupControl groupControl = null)
            : base(group, account, groupType, groupControl)
        {
            widgetConfigKey = configKey;
            // Saved column settings and sort state are loaded before the grid is built from them.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.StockOptionPositionWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid, true, new Dictionary<string, string> { { "账户", "期商账号" } }, false, true);
            // One DataTable column per config, in config order, all typed RowValue.
            foreach (var item in columnConfigs)
                dataTable.Columns.Add(new DataColumn(item.Name, typeof(RowValue)));
            dataGrid.ItemsSource = dataTable.DefaultView;
            dataGrid.PreviewMouseDown += DataGrid_PreviewMouseDown;
            dataGrid.Sorting += DataGrid_Sorting;
            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
            dataGrid.ContextMenu = new ContextMenu();
            // The refresh item asks the counter again; rows change when the notices arrive.
            var refresh = new MenuItem { Header = "刷新" };
            refresh.Click += (s, e) => Request("Refresh");
            dataGrid.ContextMenu.Items.Add(refresh);
            Content = dataGrid;
            SetDataGrid(dataGrid, columnConfigs);

            // Data is reloaded from the data-centre cache each time the control becomes visible.
            IsVisibleChanged += OnVisibleChanged;
            var dataService = AppService.GetService<ITradeDataCenterService>();
            dataService.PositionUpdatedNotify += DataService_PositionUpdatedNotify;
            dataService.PositionProfitUpdated += DataService_PositionProfitUpdated;
            dataService.PositionDetailUpdatedNotify += DataService_PositionDetailUpdatedNotify;
        }

        /// <summary>
        /// From now on the row of the stock-option main code is selected whenever that code
        /// changes, so the list follows the quote.
        /// </summary>
        public void LinkMainCode()
        {
            // The flag prevents a second subscription. Dispose unsubscribes only when the flag is
            // set.
            if (_isLinkMainCode)
                return;
            _isLinkMainCode = true;
            AppService.GetService<IConsoleEventService>().MainCodeChanged += ConsoleEventService_MainCodeChanged;
        }

        /// <summary>
        /// Declared with new, so it runs only when called through this type; a call through a
        /// base-typed reference skips the reload and request.
        /// </summary>
        public new void ChangeAccount(TradeGroup group, BrokerAccount account)
        {
            base.ChangeAccount(group, account);
            // Reload shows cached rows for the new account at once. A fresh request is sent only
            // while visible, since becoming visible reloads anyway.
            Reload();
            if (IsVisible)
                Request("ChangeAccount");
        }

        /// <summary>
        /// Stock shows the linked stock account's positions, any other class the option account's.
        /// </summary>
        public void UpdateProductClass(ProductClass productClass)
        {
            _productClass = productClass;
            Reload();
        }

        public void SetShowType(ShowType showType)
        {
            // ShowType must be set before UpdateTable, which reads it to choose the list and row
            // builder.
            ShowType = showType;
            foreach (var name in SummaryColumns)
                QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, name, showType == ShowType.Sumary ? Visibility.Visible : Visibility.Collapsed);
            foreach (var name in DetailColumns)
                QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, name, showType == ShowType.Detail ? Visibility.Visible : Visibility.Collapsed);
            UpdateTable();
        }

        public override void SetVariety(string varietyCode)
        {
            UpdateTable();
        }

        /// <summary>
        /// Asks the counter for fresh positions (and, in 明细, fresh details) of every shown account;
        /// the rows change when the data centre's notices come back.
        /// </summary>
        public override void Request(string source)
        {
            var dataService = AppService.GetService<ITradeDataCenterService>();
            foreach (var account in GetShownAccounts())
            {
                dataService.RequestPositionInfos(account, source, false);
                // Details are requested only in 明细, so 汇总 does not fetch per-fill data.
                if (ShowType == ShowType.Detail)
                    dataService.UpdatePositionDetails(account);
            }
        }

        private List<BrokerAccount> GetShownAccounts()
        {
            // Every class other than Stock maps to the stock-option accounts.
            if (_productClass != ProductClass.Stock)
                return GetAccounts(ProductClass.StockOption);
            var manager = AppService.GetService<IStockOptionTradeCallerManagerService>();
            // With no selected account the main account's linked stock account is used. No linked
            // account gives an empty list, so nothing is requested and the table empties.
            var stockAccount = manager.GetStockBrokerAccount(SelectedAccount ?? manager.GetMainBrokerAccount());
            return stockAccount == null ? new List<BrokerAccount>() : new List<BrokerAccount> { stockAccount };
        }

        private void Reload()
        {
            var accounts = GetShownAccounts();
            var dataService = AppService.GetService<ITradeDataCenterService>();
            // Null results become empty lists, so UpdateTable and the Where merges in the handlers
            // never meet null.
            _positions = dataService.GetPositionInfos(accounts) ?? new List<PositionInfo>();
            _details = dataService.GetPositionDetail(accounts) ?? new List<PositionDetail>();
            UpdateTable();
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Skipped while embedding and when the control is being hidden.
            if (AppManager.GetInstance().IsEmbeding || !(bool)e.NewValue)
                return;
            Reload();
        }

        private void DataService_PositionUpdatedNotify(BrokerAccount account, List<PositionInfo> positions)
        {
            // The account check runs on the notifying thread. The list swap and table update are
            // posted to the UI thread, so _positions is replaced only there.
            if (!GetShownAccounts().Contains(account))
                return;
            Dispatcher.InvokeAsync(() =>
            {
                // Only this account's rows are replaced; the other shown accounts keep theirs.
                _positions = _positions.Where(x => x.BrokerAccount != account).Concat(positions ?? new List<PositionInfo>()).ToList();
                UpdateTable();
            });
        }

        private void DataService_PositionProfitUpdated(string symbol, List<PositionInfo> positions)
        {
            var accounts = GetShownAccounts();
            // A profit notice is keyed by symbol, not account. Any position of a shown account
            // therefore triggers a full Reload rather than a merge.
            if (positions == null || !positions.Any(x => accounts.Contains(x.BrokerAccount)))
                return;
            Dispatcher.InvokeAsync(Reload);
        }

        private void DataService_PositionDetailUpdatedNotify(BrokerAccount account, List<PositionDetail> details)
        {
            if (!GetShownAccounts().Contains(account))
                return;
            Dispatcher.InvokeAsync(() =>
            {
                // Same per-account replacement as for positions; a null list clears that account's
                // details.
                _details = _details.Where(x => x.BrokerAccount != account).Concat(details ?? new List<PositionDetail>()).ToList();
                UpdateTable();
            });
        }

        private void ConsoleEventService_MainCodeChanged(MainCodeChangedArg arg)
        {
            if (arg == null || string.IsNullOrEmpty(arg.Symbol))
                return;
            Dispatcher.InvokeAsync(() =>
            {
                // The row whose 合约 cell text equals the symbol is selected; no match leaves the
                // selection as it was.
                var row = dataGrid.Items.OfType<DataRowView>().FirstOrDefault(r => r["合约"]?.ToString() == arg.Symbol);
                if (row != null)
                    dataGrid.SelectedItem = row;
            });
        }

        private void UpdateTable()
        {
            // The bulk update is bracketed by BeginLoadData and EndLoadData. The sort is reapplied
            // afterwards so new rows keep the chosen order.
            dataTable.BeginLoadData();
            if (ShowType == ShowType.Detail)
                QueryStyle.UpdateDataTable(dataTable, FilterAccount(_details, x => x.BrokerAccount).Where(x => x.Volume > 0).ToList(), BuildDetailRow);
            else
                QueryStyle.UpdateDataTable(dataTable, FilterAccount(_positions, x => x.BrokerAccount).Where(x => x.Position > 0).ToList(), BuildRow);
            if (sortedColumn != null)
                QueryStyle.SortDataTable(dataTable, sortedColumn, ref sortedColumn, columnConfigs, false);
            dataTable.EndLoadData();
        }

        /// <summary>
        /// Within a group shown as one account (指定账户) only that account's rows stay.
        /// </summary>
        private IEnumerable<T> FilterAccount<T>(List<T> items, Func<T, BrokerAccount> account)
        {
            // Filtering applies only in Specified mode with both a group and an account chosen.
            // Otherwise every row of the shown accounts stays.
            if (DataGroupType == MultiDataGroupType.Specified && SelectedGroup != null && SelectedAccount != null)
                return items.Where(x => account(x) == SelectedAccount);
            return items;
        }

        private void BuildCommonCells(DataRow row, string symbol, PosSide side, HedgeFlag hedgeFlag, double marketValue, double profit, double margin, BrokerAccount account)
        {
            var code = new Code_F(symbol);
            var sideText = side.GetEnumDescription();
            row["合约"] = new RowValue(symbol, brushkey);
            row["名称"] = new RowValue(code.CodeModel?.Name, brushkey);
            row["多空"] = new RowValue(sideText, QueryStyle.GetBrushKey("多空", sideText));
            // Money values are rounded to 2 places; the row builders round prices to 4.
            row["市值"] = new RowValue(Math.Round(marketValue, 2), brushkey);
            // The profit cell's colour is picked from the profit value itself.
            row["浮动盈亏"] = new RowValue(Math.Round(profit, 2), QueryStyle.GetBrushKeyForProfit(profit));
            row["保证金"] = new RowValue(Math.Round(margin, 2), brushkey);
            row["投保"] = new RowValue(hedgeFlag.GetEnumDescription(), brushkey);
            row["账户"] = new RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(account), brushkey);
            row["期商账号"] = new RowValue(CompanyCollection.GetBrokerAccountName(account), brushkey);
        }

        private void BuildRow(DataRow row, PositionInfo data)
        {
            BuildCommonCells(row, data.Symbol, data.PosSide, data.HedgeFlag, data.MarketValue, data.DropIncomeFloat, data.Margin, data.BrokerAccount);
            row["总持仓"] = new RowValue(data.Position, brushkey);
            row["今仓"] = new RowValue(data.TodayPositon, brushkey);
            // 可用 is total minus frozen; for example, 10 held with 3 frozen shows 7.
            row["可用"] = new RowValue(data.Position - data.Frozen, brushkey);
            row["冻结"] = new RowValue(data.Frozen, brushkey);
            row["开仓均价"] = new RowValue(Math.Round(data.OpenAvgPrice, 4), brushkey);
            row["持仓均价"] = new RowValue(Math.Round(data.HoldAvgPrice, 4), brushkey);
        }

        private void BuildDetailRow(DataRow row, PositionDetail data)
        {
            BuildCommonCells(row, data.Symbol, data.PosSide, data.HedgeFlag, data.MarketValue, data.DropIncomeFloat, data.Margin, data.BrokerAccount);
            row["开仓日期"] = new RowValue(data.OpenDate.ToString("yyyy-MM-dd"), brushkey);
            row["开仓价"] = new RowValue(Math.Round(data.OpenPrice, 4), brushkey);
            row["数量"] = new RowValue(data.Volume, brushkey);
            row["成交编号"] = new RowValue(data.ExecutionID, brushkey);
        }

        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on a held code's text switches the stock-option main code, as the order and
            // trade grids do.
            if (IsDiyWidget || !(dataGrid.InputHitTest(e.GetPosition(dataGrid)) is TextBlock textBlock))
                return;
            var symbol = textBlock.Text;
            // The text must equal a held symbol in _positions. Clicks on names, numbers or blank
            // space therefore do nothing.
            if (string.IsNullOrWhiteSpace(symbol) || !_positions.Any(x => x.Symbol == symbol))
                return;
            StockOptionUserManager.Current.SetApplicationCode(new MainCodeArgs { newCode = new Code_F(symbol), ForceSkip = true, IsQryPosSet = true });
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // Restores the saved sort once the columns exist.
            RestoreSort(dataGrid, dataTable, columnConfigs, widgetConfigKey, sortedColumnID, sortDirectionAscending, ref sortedColumn, false);
        }

        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // SortByHeader returns the new column ID and direction, which are saved straight away
            // so the sort survives a reopen.
            sortedColumnID = SortByHeader(e, dataTable, columnConfigs, ref sortedColumn, out sortDirectionAscending, false);
            SaveSort(QueryConfigsManager.QueryWidgetName.StockOptionPositionWidget, widgetConfigKey, sortedColumnID, sortDirectionAscending, columnConfigs);
        }

        public void Dispose()
        {
            // The same service instance is looked up here to detach all three handlers attached in
            // the constructor.
            var dataService = AppService.GetService<ITradeDataCenterService>();
            dataService.PositionUpdatedNotify -= DataService_PositionUpdatedNotify;
            dataService.PositionProfitUpdated -= DataService_PositionProfitUpdated;
            dataService.PositionDetailUpdatedNotify -= DataService_PositionDetailUpdatedNotify;
            if (_isLinkMainCode)
                AppService.GetService<IConsoleEventService>().MainCodeChanged -= ConsoleEventService_MainCodeChanged;
            // The table is disposed last, so the control must not be updated after Dispose.
            dataTable.Dispose();
        }
    }
}
