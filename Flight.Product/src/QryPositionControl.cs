/*
 * Displays the positions of the shown accounts in a DataTable-backed WPF DataGrid and closes a
 * chosen position from the row menu or by double-click. RefreshData copies the data centre's
 * position list, and in detail mode its fill list, into _positions and _details. UpdateTable then
 * runs them through the filters of GetDisplayPositions and rewrites _dtData through BuildRow or
 * BuildDetailRow. Data-centre notifications and visibility changes start that path on the
 * dispatcher, while price ticks only patch the profit cells. A selected row is mapped back to a
 * PositionInfo by its contract and side text, and _selectingLinked keeps programmatic selections
 * from raising the outgoing selection events.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// The futures position grid (the query panel's 持仓 tab and the DIY position table): the
    /// positions of the selected account or group from the data centre (汇总, one row a contract
    /// and side) or their open fills (明细), filtered by product class and variety, with the
    /// close actions of the row menu and the double-click close.
    /// </summary>
    internal class QryPositionControl : QryMultiAccountControl, IDisposable
    {
        /// <summary>A position row was chosen (the DIY table links its contract).</summary>
        public event Action<PositionInfo> PositionSelectionChanged;

        /// <summary>The positions the product filter lets through, before the variety filter.</summary>
        public event Action<List<PositionInfo>> VarietySourceChanged;

        /// <summary>
        /// Keys this grid's saved column and sort settings. Any value other than the position
        /// widget's name makes the table a DIY one (IsDiyWidget), which changes the product class
        /// shown, skips the variety-tree filter and stops rows from setting the main contract.
        /// </summary>
        private readonly string widgetConfigKey;
        private readonly string brushkey = BrushKeys.C1;
        /// <summary>
        /// Has one column per columnConfigs entry, named by its Name, so the string indexers in the
        /// row builders and lookups depend on those names staying unchanged.
        /// </summary>
        private readonly DataTable _dtData = new DataTable();
        /// <summary>
        /// Passed by ref to GenerateDataGrid, so the events are wired to whatever grid that call
        /// leaves here.
        /// </summary>
        private DataGrid _dataGrid = new DataGrid { Name = "QryPositionControl" };
        /// <summary>
        /// The sort state starts from the saved config loaded in the constructor; sortedColumn
        /// stays null until RestoreSort or a header click sets it, and UpdateTable re-sorts only
        /// when it is set.
        /// </summary>
        private DataGridColumn sortedColumn;
        private string sortedColumnID;
        private bool sortDirectionAscending;
        private bool _isLoaded;
        /// <summary>
        /// True only while SelectLinkedRow sets the selection, so DataGrid_SelectionChanged ignores
        /// that change instead of echoing the linked contract back as a user choice.
        /// </summary>
        private bool _selectingLinked;
        /// <summary>
        /// Set once by LinkMainCode; it prevents a second subscription and tells Dispose to
        /// unsubscribe.
        /// </summary>
        private bool _linkMainCode;
        private ShowType _showType = ShowType.Sumary;
        private ProductClass _productClass = ProductClass.Futures;
        /// <summary>
        /// Starts at All, so a DIY table shows every product class until its product list sets one.
        /// </summary>
        private ProductClass _currentCombProductClass = ProductClass.All;
        private IPositionFilter _positionFilter;
        private List<PositionInfo> _positions = new List<PositionInfo>();
        /// <summary>
        /// Reloaded only while the show type is Detail; SetShowType sets the type before calling
        /// RefreshData, so switching to Detail loads it.
        /// </summary>
        private List<PositionDetail> _details = new List<PositionDetail>();
        private string _currentLinkSymbol;

        private bool IsDiyWidget => widgetConfigKey != QueryConfigsManager.QueryWidgetName.PositionWidget.ToString();

        /// <summary>
        /// The saved configuration can overwrite these widths, visibilities and orders in the
        /// constructor; 开仓日期 and 成交编号 are filled only by detail rows, and the width-1 collapsed
        /// columns hold values used by the account display and IDs.
        /// </summary>
        private readonly ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
            new ColumnConfig(){ID=0,Name="合约",Width=100,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,ColumnStyle=ColumnStyleType.CtrlToSkip},
            new ColumnConfig(){ID=1,Name="名称",Width=80,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=2,Name="多空",Width=40,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=3,Name="总仓",Width=50,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=4,Name="今仓",Width=50,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=5,Name="可用",Width=50,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=6,Name="开仓均价",Width=70,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=7,Name="持仓均价",Width=70,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=8,Name="逐笔浮盈",Width=80,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=9,Name="盯市浮盈",Width=80,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=10,Name="保证金",Width=80,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=11,Name="投保",Width=45,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=12,Name="开仓日期",Width=80,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=13,Name="成交编号",Width=80,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=14,Name="账户",Width=146,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,SequenceNumber=0,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=15,Name="期商账号",Width=1,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=16,Name="账户编号",Width=1,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=17,Name="品种",Width=65,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,SequenceNumber=2}
        };

        public QryPositionControl(string configKey, TradeGroup group = null, BrokerAccount account = null,
            MultiDataGroupType groupType = MultiDataGroupType.Collection, TableGroupControl groupControl = null)
            : base(group, account, groupType, groupControl)
        {
            widgetConfigKey = configKey;
            // Runs before InitDataGrid so the generated columns use the saved layout and the saved
            // sort ID and direction are in place for RestoreSort.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.PositionWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);
            InitDataGrid();
            var border = new Border { Child = _dataGrid };
            border.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
            Content = border;
            IsVisibleChanged += OnVisibleChanged;
            // These data-centre subscriptions last until Dispose removes them.
            AppService.TradeDataCenter.PositionUpdatedNotify += PositionUpdatedNotify;
            AppService.TradeDataCenter.PositionProfitUpdated += PositionProfitUpdated;
            AppService.TradeDataCenter.PositionDetailUpdatedNotify += PositionDetailUpdatedNotify;
            SetDataGrid(_dataGrid, columnConfigs);
        }

        /// <summary>
        /// The contract the table highlights (the linked or main contract); its row is selected
        /// without raising PositionSelectionChanged.
        /// </summary>
        public string CurrentLinkSymbol
        {
            get => _currentLinkSymbol;
            // Setting the value selects the matching row at once; UpdateTable also reselects it
            // after each rebuild.
            set
            {
                _currentLinkSymbol = value;
                SelectLinkedRow();
            }
        }

        private void InitDataGrid()
        {
            var displayRelative = new Dictionary<string, string> { { "账户", "期商账号" } };
            // The grid is generated from the configs before the table columns are added and bound.
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref _dataGrid, true, displayRelative, false, true);
            foreach (ColumnConfig cfg in columnConfigs)
                _dtData.Columns.Add(new DataColumn(cfg.Name, typeof(RowValue)));
            // Binding the default view means SelectLinkedRow and the selected DataRowView both
            // follow the view's current order.
            _dataGrid.ItemsSource = _dtData.DefaultView;
            _dataGrid.ContextMenu = new ContextMenu();
            AddRightButton("对价平仓", PositionRightType.CptClose);
            AddRightButton("市价平仓", PositionRightType.MktClose);
            AddRightButton("刷新", PositionRightType.Refresh);
            _dataGrid.SelectionChanged += DataGrid_SelectionChanged;
            _dataGrid.MouseDoubleClick += DataGrid_MouseDoubleClick;
            _dataGrid.Sorting += GridData_Sorting;
            _dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
        }

        private void AddRightButton(string text, PositionRightType rightType)
        {
            // The Tag carries the action that RightButton_Click casts back and switches on.
            var item = new MenuItem { Header = text, Tag = rightType };
            item.Click += RightButton_Click;
            _dataGrid.ContextMenu.Items.Add(item);
        }

        public void Dispose()
        {
            _dtData.Dispose();
            AppService.TradeDataCenter.PositionUpdatedNotify -= PositionUpdatedNotify;
            AppService.TradeDataCenter.PositionProfitUpdated -= PositionProfitUpdated;
            AppService.TradeDataCenter.PositionDetailUpdatedNotify -= PositionDetailUpdatedNotify;
            // Only unsubscribes if LinkMainCode subscribed.
            if (_linkMainCode)
                AppService.ConsoleEvent.MainCodeChanged -= MainCodeChanged;
        }

        /// <summary>
        /// Joins the table to the application's main contract: a new main contract is highlighted,
        /// and a chosen row makes its contract the main one.
        /// </summary>
        public void LinkMainCode()
        {
            if (_linkMainCode)
                return;
            _linkMainCode = true;
            AppService.ConsoleEvent.MainCodeChanged += MainCodeChanged;
        }

        private void MainCodeChanged(MainCodeChangedArg arg)
        {
            // Marshals onto the control's dispatcher because the setter changes the grid's
            // selection.
            Dispatcher.InvokeAsync(() => CurrentLinkSymbol = arg.Symbol);
        }

        /// <summary>汇总 shows the positions, 明细 their open fills.</summary>
        public void SetShowType(ShowType showType)
        {
            _showType = showType;
            bool detail = showType == ShowType.Detail;
            // Detail rows fill the open date and execution ID but leave today's volume, available
            // volume and hold average price empty, so the two column sets swap visibility.
            QueryStyle.ChangeColumnVisiable(_dataGrid, columnConfigs, detail ? Visibility.Visible : Visibility.Collapsed, "开仓日期", "成交编号");
            QueryStyle.ChangeColumnVisiable(_dataGrid, columnConfigs, detail ? Visibility.Collapsed : Visibility.Visible, "今仓", "可用", "持仓均价");
            // Reloads so that switching to Detail fetches the fill list.
            RefreshData();
        }

        public void SetPositionFilter(IPositionFilter filter)
        {
            _positionFilter = filter;
            // Only re-filters the cached positions; a hidden table picks the change up when
            // OnVisibleChanged calls RefreshData.
            if (IsVisible)
                UpdateTable();
        }

        public void UpdateProductClass(ProductClass productClass)
        {
            _productClass = productClass;
            if (IsVisible)
                UpdateTable();
        }

        /// <summary>A DIY table shows the class of its own product list, the panel its console's.</summary>
        private ProductClass ShownProductClass => IsDiyWidget ? _currentCombProductClass : _productClass;

        /// <summary>The class the DIY table's own product list shows.</summary>
        public void SetCurrentCombProductClass(ProductClass productClass)
        {
            _currentCombProductClass = productClass;
            if (IsVisible)
                UpdateTable();
        }

        /// <summary>Reads the positions of the shown accounts again from the data centre.</summary>
        public void RefreshData()
        {
            var accounts = GetAccounts(ProductClass.Futures);
            // A null result becomes an empty list so the later FindAll calls need no null checks.
            _positions = AppService.TradeDataCenter.GetPositionInfos(accounts) ?? new List<PositionInfo>();
            if (_showType == ShowType.Detail)
                _details = AppService.TradeDataCenter.GetPositionDetail(accounts) ?? new List<PositionDetail>();
            UpdateTable();
        }

        public new void ChangeAccount(TradeGroup group, BrokerAccount account)
        {
            // Refreshes from the cache at once and then asks the data centre for fresh data, which
            // returns through PositionUpdatedNotify.
            base.ChangeAccount(group, account);
            if (IsVisible)
            {
                RefreshData();
                Request("ChangeAccount");
            }
        }

        public new void SetGroupType(MultiDataGroupType groupType, BrokerAccount account)
        {
            base.SetGroupType(groupType, account);
            // Uses WPF's IsLoaded rather than IsVisible, so a loaded but hidden table still
            // reloads.
            if (IsLoaded)
                RefreshData();
        }

        public override void SetVariety(string varietyCode)
        {
            // Rebuilds from the cached positions without a new query; GetDisplayPositions reads
            // the current variety choices itself.
            if (IsLoaded)
                UpdateTable();
        }

        public override void Request(string source)
        {
            foreach (var account in GetAccounts(ProductClass.Futures))
            {
                AppService.TradeDataCenter.RequestPositionInfos(account, source);
                // Fill details are requested only in detail mode, matching RefreshData's loading
                // of _details.
                if (_showType == ShowType.Detail)
                    AppService.TradeDataCenter.UpdatePositionDetails(account);
            }
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // An embedded application and a hide do nothing; only becoming visible reloads.
            if (AppManager.GetInstance().IsEmbeding || !(bool)e.NewValue)
                return;
            RefreshData();
            // The first show displays the cached data without a request; each later show also asks
            // the data centre for fresh copies, for example after the tab is switched away and
            // back.
            if (!_isLoaded)
            {
                _isLoaded = true;
                return;
            }
            Request("OnVisible");
        }

        private void PositionUpdatedNotify(BrokerAccount account, List<PositionInfo> positions)
        {
            // Notifications for accounts outside this table are ignored, and RefreshData rereads
            // every shown account's positions on the UI thread.
            if (IsVisible && GetAccounts(ProductClass.Futures).Contains(account))
                Dispatcher.InvokeAsync(RefreshData);
        }

        private void PositionDetailUpdatedNotify(BrokerAccount account, List<PositionDetail> details)
        {
            if (IsVisible && _showType == ShowType.Detail && GetAccounts(ProductClass.Futures).Contains(account))
                Dispatcher.InvokeAsync(RefreshData);
        }

        /// <summary>
        /// A price tick changes only the profit cells of the rows of that contract.
        /// </summary>
        private void PositionProfitUpdated(string symbol, List<PositionInfo> positions)
        {
            // Skipped in detail mode and whenever a group is selected, since group rows may be
            // sums over accounts that one tick's list cannot rebuild; the next full refresh covers
            // those rows.
            if (!IsVisible || _showType != ShowType.Sumary || SelectedGroup != null)
                return;
            var accounts = GetAccounts(ProductClass.Futures);
            // Keeps only the ticked positions of the accounts this table shows.
            var mine = positions.FindAll(p => accounts.Contains(p.BrokerAccount));
            if (mine.Count == 0)
                return;
            Dispatcher.InvokeAsync(() =>
            {
                foreach (DataRow row in _dtData.Rows)
                {
                    // Rows store display text, so a position matches by its symbol and the
                    // description of its side; for example, a Buy position of a contract updates
                    // the row whose 多空 cell shows Buy's description, and with several matches the
                    // first in mine is used.
                    var pos = mine.Find(p => p.Symbol == row["合约"].ToString() && p.PosSide.GetEnumDescription() == row["多空"].ToString());
                    if (pos == null)
                        continue;
                    row["逐笔浮盈"] = new RowValue(Math.Round(pos.DropIncomeFloat, 2), QueryStyle.GetBrushKeyForProfit(pos.DropIncomeFloat));
                    row["盯市浮盈"] = new RowValue(Math.Round(pos.DropIncome, 2), QueryStyle.GetBrushKeyForProfit(pos.DropIncome));
                }
            });
        }

        /// <summary>
        /// The positions shown: the product filter (the table's own, else its product class), the
        /// group's gathering, the group picker's variety and, on the main panel, the variety tree's
        /// choice.
        /// </summary>
        private List<PositionInfo> GetDisplayPositions()
        {
            // A set position filter replaces the product-class filter entirely; without one, All
            // lets every class through.
            var positions = _positionFilter != null
                ? _positionFilter.Filter(_positions)
                : _positions.FindAll(p => ShownProductClass == ProductClass.All || p.ProductClass == ShownProductClass);
            // In Collection mode with a group, one summed row per contract, side and hedge flag is
            // built; in Specified mode, only the selected account's positions remain.
            if (DataGroupType == MultiDataGroupType.Collection && SelectedGroup != null)
                positions = GetCollectionPositions(positions);
            else if (DataGroupType == MultiDataGroupType.Specified && SelectedAccount != null)
                positions = positions.FindAll(p => p.BrokerAccount == SelectedAccount);
            if (SelectedGroup != null)
            {
                // The picker's variety list is built before its own variety filter, so every held
                // variety stays selectable.
                GroupControl?.UpdateVarietyList(positions.Select(p => p.Symbol).ToList());
                if (!string.IsNullOrEmpty(GroupControl?.VarietyCode))
                    positions = positions.FindAll(p => new Code_F(p.Symbol).GetVarietyCode() == GroupControl.VarietyCode);
            }
            // Fires before the main panel's variety-tree filter, so listeners see every variety
            // the product filter allowed.
            VarietySourceChanged?.Invoke(positions);
            if (!IsDiyWidget)
                positions = TradeViewContext.Current.FilterByVariety(positions);
            // TradeViewContext decides the final row order before the rows are written.
            return TradeViewContext.Current.GetSortedPositions(positions);
        }

        /// <summary>
        /// A group's positions of one contract, side and hedge flag become one row: volumes,
        /// margins and profits summed, the open price averaged by volume, the account blanked.
        /// </summary>
        private static List<PositionInfo> GetCollectionPositions(List<PositionInfo> positions)
        {
            var list = new List<PositionInfo>();
            foreach (var item in positions)
            {
                var sum = list.Find(x => x.Symbol == item.Symbol && x.PosSide == item.PosSide && x.HedgeFlag == item.HedgeFlag);
                if (sum == null)
                {
                    // The first position of each key is deep-copied so that summing later ones
                    // does not change the objects held in _positions.
                    list.Add(item.DeepCopy());
                    continue;
                }
                int volume = sum.Position + item.Position;
                // Averages are weighted by volume: 2 lots at 100 merged with 3 lots at 110 gives
                // volume 5 and an open average of (200 + 330) / 5 = 106. A combined volume of 0 or
                // less skips the division and keeps the earlier averages.
                if (volume > 0)
                {
                    sum.OpenAvgPrice = (sum.OpenAvgPrice * sum.Position + item.OpenAvgPrice * item.Position) / volume;
                    sum.HoldAvgPrice = (sum.HoldAvgPrice * sum.Position + item.HoldAvgPrice * item.Position) / volume;
                }
                sum.Position = volume;
                sum.TodayPositon += item.TodayPositon;
                sum.Frozen += item.Frozen;
                sum.Margin += item.Margin;
                sum.DropIncome += item.DropIncome;
                sum.DropIncomeFloat += item.DropIncomeFloat;
                // A merged row spans accounts, so it gets an empty account; a key held by one
                // account keeps its original account.
                sum.BrokerAccount = new BrokerAccount();
            }
            return list;
        }

        private void UpdateTable()
        {
            var positions = GetDisplayPositions();
            // Suspends table notifications while all rows are rewritten; EndLoadData resumes them.
            _dtData.BeginLoadData();
            if (_showType == ShowType.Detail)
            {
                // Fills are kept only when a shown position has the same contract and side, so
                // detail mode follows all of the position filters.
                var details = _details.FindAll(d => positions.Any(p => p.Symbol == d.Symbol && p.PosSide == d.PosSide));
                QueryStyle.UpdateDataTable(_dtData, details, BuildDetailRow);
            }
            else
            {
                QueryStyle.UpdateDataTable(_dtData, positions, BuildRow);
            }
            if (sortedColumn != null)
                QueryStyle.SortDataTable(_dtData, sortedColumn, ref sortedColumn, columnConfigs);
            _dtData.EndLoadData();
            // Reselects the linked contract, because rewriting the rows can change or clear the
            // selection.
            SelectLinkedRow();
        }

        /// <summary>The cells a position row and a detail row share: the account, the contract and the side.</summary>
        private void BuildSharedCells(DataRow row, BrokerAccount account, string symbol, PosSide posSide)
        {
            var code = new Code_F(symbol);
            // The hidden 账户编号 cell holds the account's unique ID, and the collapsed 期商账号 cell
            // holds its broker account name.
            row["账户编号"] = new RowValue(account.GetUniqueAccountID(), brushkey);
            row["期商账号"] = new RowValue(CompanyCollection.GetBrokerAccountName(account), brushkey);
            row["账户"] = new RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(account), brushkey);
            row["合约"] = new RowValue(symbol, brushkey);
            row["名称"] = new RowValue(code.GetChineseName(), brushkey);
            row["品种"] = new RowValue(code.GetVarietyChineseName(), brushkey);
            // The side cell uses the rise brush for Buy and the fall brush for every other side.
            row["多空"] = new RowValue(posSide.GetEnumDescription(), posSide == PosSide.Buy ? BrushKeys.DataRise : BrushKeys.DataFall);
        }

        private void BuildRow(DataRow row, PositionInfo data)
        {
            BuildSharedCells(row, data.BrokerAccount, data.Symbol, data.PosSide);
            row["总仓"] = new RowValue(data.Position.ToString(), brushkey);
            row["今仓"] = new RowValue(data.TodayPositon.ToString(), brushkey);
            // Available volume is total minus frozen: 5 held with 2 frozen shows 3.
            row["可用"] = new RowValue((data.Position - data.Frozen).ToString(), brushkey);
            // Prices are rounded to 4 decimals and money to 2; profit cells keep the rounded
            // number itself rather than text, with a brush chosen from the value by
            // GetBrushKeyForProfit.
            row["开仓均价"] = new RowValue(Math.Round(data.OpenAvgPrice, 4).ToString(), brushkey);
            row["持仓均价"] = new RowValue(Math.Round(data.HoldAvgPrice, 4).ToString(), brushkey);
            row["逐笔浮盈"] = new RowValue(Math.Round(data.DropIncomeFloat, 2), QueryStyle.GetBrushKeyForProfit(data.DropIncomeFloat));
            row["盯市浮盈"] = new RowValue(Math.Round(data.DropIncome, 2), QueryStyle.GetBrushKeyForProfit(data.DropIncome));
            row["保证金"] = new RowValue(Math.Round(data.Margin, 2).ToString(), brushkey);
            row["投保"] = new RowValue(data.HedgeFlag.GetEnumDescription(), brushkey);
        }

        private void BuildDetailRow(DataRow row, PositionDetail data)
        {
            BuildSharedCells(row, data.BrokerAccount, data.Symbol, data.PosSide);
            // A fill's volume goes in 总仓; the today, available and hold-average cells stay unset,
            // and SetShowType hides those columns.
            row["总仓"] = new RowValue(data.Volume.ToString(), brushkey);
            row["开仓均价"] = new RowValue(Math.Round(data.OpenPrice, 4).ToString(), brushkey);
            row["逐笔浮盈"] = new RowValue(Math.Round(data.DropIncomeFloat, 2), QueryStyle.GetBrushKeyForProfit(data.DropIncomeFloat));
            row["盯市浮盈"] = new RowValue(Math.Round(data.DropIncome, 2), QueryStyle.GetBrushKeyForProfit(data.DropIncome));
            row["保证金"] = new RowValue(Math.Round(data.Margin, 2).ToString(), brushkey);
            row["投保"] = new RowValue(data.HedgeFlag.GetEnumDescription(), brushkey);
            row["开仓日期"] = new RowValue(data.OpenDate.ToString("yyyy-MM-dd"), brushkey);
            row["成交编号"] = new RowValue(data.ExecutionID, brushkey);
        }

        /// <summary>
        /// The position of a row: its contract and side among the shown accounts (a group's
        /// collected row stands for the first account's position).
        /// </summary>
        private PositionInfo GetSelectedPosition()
        {
            // Returns null when nothing is selected or the selected item is not a table row.
            if (!(_dataGrid.SelectedItem is DataRowView rowView))
                return null;
            var symbol = rowView["合约"].ToString();
            var side = rowView["多空"].ToString();
            // With no selected account any account's position matches, with a group the first
            // matching account's position is returned, and otherwise only the selected account's;
            // in detail mode a fill row maps to its position by the same contract and side.
            return _positions.Find(p => p.Symbol == symbol && p.PosSide.GetEnumDescription() == side
                && (SelectedAccount == null || SelectedGroup != null || p.BrokerAccount == SelectedAccount));
        }

        private void SelectLinkedRow()
        {
            if (string.IsNullOrEmpty(_currentLinkSymbol))
                return;
            var rowView = _dtData.DefaultView.Cast<DataRowView>().FirstOrDefault(r => r["合约"].ToString() == _currentLinkSymbol);
            // Nothing is done if no row shows the contract or it is already selected, which avoids
            // a needless SelectionChanged.
            if (rowView == null || _dataGrid.SelectedItem == rowView)
                return;
            _selectingLinked = true;
            _dataGrid.SelectedItem = rowView;
            _selectingLinked = false;
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the selection made by SelectLinkedRow.
            if (_selectingLinked)
                return;
            var position = GetSelectedPosition();
            if (position == null)
                return;
            TradeViewContext.Current.UpdateSelectedPositionClass(position.ProductClass);
            PositionSelectionChanged?.Invoke(position);
            // Only the main panel's linked table sets the application's contract; the IsQryPosSet
            // flag marks the change as coming from this query.
            if (_linkMainCode && !IsDiyWidget)
                UserManager.Current.SetApplicationCode(new MainCodeArgs { newCode = new Code_F(position.Symbol), newPositionInfo = position, IsQryPosSet = true });
        }

        private async void RightButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var rightType = (PositionRightType)((MenuItem)sender).Tag;
                if (rightType == PositionRightType.Refresh)
                {
                    // Clears the rows at once; they come back when something calls RefreshData,
                    // such as PositionUpdatedNotify for a shown account.
                    _dtData.Rows.Clear();
                    Request("Refresh");
                    return;
                }
                var position = GetSelectedPosition();
                if (position == null)
                {
                    MessageTipWindowShow.GlobalTipShow("请选择持仓合约！", "GeometryGroup.Warning");
                    return;
                }
                // 市价平仓 sends a market order, and 对价平仓 sends OrderType.CPT.
                var orderType = rightType == PositionRightType.MktClose ? OrderType.MKT : OrderType.CPT;
                var result = await PositionOperation.ClosePositionAsync(position, 1, orderType);
                if (result.IsError)
                    MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
            }
            catch (Exception ex)
            {
                // The handler is async void, so any failure is logged here instead of escaping to
                // the dispatcher.
                APMLogger.AddTradeExceptionAndLocal(ex, "QryPositionControl.RightButton_Click");
            }
        }

        /// <summary>
        /// The double-click close, when the product class's setting allows it (and confirmed when
        /// the confirm setting is on), at the default close price type.
        /// </summary>
        private async void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var position = GetSelectedPosition();
                // The double-click close is governed by a per-product-class setting, read for the
                // row's own class.
                if (position == null || !AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.ThreeKeyDoubleClickFastClose, position.ProductClass))
                    return;
                // The confirmation dialog appears only when the setting is on, and any answer
                // other than OK cancels the close.
                if (AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.DoubleCllickOp)
                    && DialogWindowShow.Show($"确认将{position.Symbol}的{position.PosSide.GetEnumDescription()}头持仓全部平仓吗？", "平仓确认", "确认平仓") != Privotec.UI.StandardWindows.StandardDialogResult.OK)
                    return;
                // The order price type comes from the default close-price setting for the product
                // class of the symbol.
                var type = SettingHelpers.GetPriceOrderType(ConfigureKeys.DefaultCloseOrderPrice, new Code_F(position.Symbol).ProductClass);
                var result = await PositionOperation.ClosePositionAsync(position, 1, type);
                if (result.IsError)
                    MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QryPositionControl.DataGrid_MouseDoubleClick");
            }
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // Columns exist only after auto-generation, so the saved sort is restored here, which
            // sets sortedColumn for UpdateTable.
            RestoreSort(_dataGrid, _dtData, columnConfigs, widgetConfigKey, sortedColumnID, sortDirectionAscending, ref sortedColumn);
        }

        private void GridData_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // A header click updates the sort fields and saves them under this widget's key.
            sortedColumnID = SortByHeader(e, _dtData, columnConfigs, ref sortedColumn, out sortDirectionAscending);
            SaveSort(QueryConfigsManager.QueryWidgetName.PositionWidget, widgetConfigKey, sortedColumnID, sortDirectionAscending, columnConfigs);
        }
    }
}
