using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.UI;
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
    /// The futures trade grid (the query panel's 成交 tab and the DIY trade table): the trades of
    /// the selected account or group from the data centre, one row a fill (or a parent order's
    /// fills summed when a group is collected), a total row, and a summary view by contract.
    /// </summary>
    internal class QryTradeControl : QryMultiAccountControl, IDisposable
    {
        public event Action<string> SymbolSelectionChanged;

        public ShowType ShowType { get; private set; } = ShowType.Detail;

        private readonly string widgetConfigKey;
        private readonly string brushkey = BrushKeys.C1;
        private readonly DataTable _dtData = new DataTable();
        private readonly QryTradeSummary _qryTradeSummary = new QryTradeSummary();
        private readonly Border _borderContent = new Border();
        private DataGrid _dataGrid = new DataGrid { Name = "QryTradeControl" };
        private DataGridColumn sortedColumn;
        private string sortedColumnID;
        private bool sortDirectionAscending;
        private bool _isLoaded;
        private List<TransactionInfo> _tradeInfos = new List<TransactionInfo>();
        private ProductClass _productClass = ProductClass.Futures;

        /// <summary>
        /// A DIY table's own product filter; when set it wins over the panel's class and the
        /// merged mode.
        /// </summary>
        private IPositionFilter _customProductClassFilter;

        private bool IsDiyWidget => widgetConfigKey != QueryConfigsManager.QueryWidgetName.TradeWidget.ToString();

        private readonly ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
            new ColumnConfig(){ID=0,Name="成交编号",Width=80,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=1,Name="时间",Width=65,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=2,Name="合约",Width=100,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,ColumnStyle=ColumnStyleType.CtrlToSkip},
            new ColumnConfig(){ID=3,Name="名称",Width=80,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=4,Name="买卖",Width=40,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=5,Name="开平",Width=40,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=6,Name="成交价格",Width=65,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=7,Name="成交量",Width=50,ColumnType=ColumnType.Int},
            new ColumnConfig(){ID=8,Name="平仓盈亏(逐笔)",Width=90,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=9,Name="手续费",Width=60,ColumnType=ColumnType.Number},
            new ColumnConfig(){ID=10,Name="主场号",Width=100,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=11,Name="投保",Width=45,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=12,Name="账户",Width=146,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,SequenceNumber=0,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=13,Name="期商账号",Width=1,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=14,Name="账户编号",Width=1,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed},
            new ColumnConfig(){ID=15,Name="品种",Width=65,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,SequenceNumber=2}
        };

        public QryTradeControl(string configKey, TradeGroup group = null, BrokerAccount account = null,
            MultiDataGroupType groupType = MultiDataGroupType.Collection, TableGroupControl groupControl = null)
            : base(group, account, groupType, groupControl)
        {
            widgetConfigKey = configKey;
            _borderContent.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.TradeWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);
            InitDataGrid();
            _borderContent.Child = _dataGrid;
            Content = _borderContent;
            IsVisibleChanged += OnVisibleChanged;
            AppService.TradeDataCenter.TransactionDataChanged += TradeDataChanged;
            TradeViewContext.Current.ViewModeChanged += OnViewModeChanged;
            SetDataGrid(_dataGrid, columnConfigs);
        }

        private void InitDataGrid()
        {
            var displayRelative = new Dictionary<string, string> { { "账户", "期商账号" } };
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref _dataGrid, true, displayRelative, false, true);
            foreach (ColumnConfig cfg in columnConfigs)
                _dtData.Columns.Add(new DataColumn(cfg.Name, typeof(RowValue)));
            _dataGrid.ItemsSource = _dtData.DefaultView;
            _dataGrid.ContextMenu = new ContextMenu();
            var refresh = new MenuItem { Header = "刷新" };
            refresh.Click += (s, e) =>
            {
                _dtData.Rows.Clear();
                Request("Refresh");
            };
            _dataGrid.ContextMenu.Items.Add(refresh);
            _dataGrid.PreviewMouseDown += DataGrid_PreviewMouseDown;
            _dataGrid.Sorting += GridData_Sorting;
            _dataGrid.SelectionChanged += DataGrid_SelectionChanged;
            _dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
            _dataGrid.LostFocus += (s, e) =>
            {
                if (_dataGrid.Items.Count > 0 && _dataGrid.SelectedIndex >= 0)
                    _dataGrid.SelectedIndex = -1;
            };
        }

        public void Dispose()
        {
            _dtData.Dispose();
            AppService.TradeDataCenter.TransactionDataChanged -= TradeDataChanged;
            TradeViewContext.Current.ViewModeChanged -= OnViewModeChanged;
        }

        public void SetShowType(ShowType showType)
        {
            ShowType = showType;
            _borderContent.Child = ShowType == ShowType.Detail ? _dataGrid : _qryTradeSummary;
            UpdateView();
        }

        public void UpdateProductClass(ProductClass productClass)
        {
            _productClass = productClass;
            if (IsVisible)
                UpdateDataTable(AppService.TradeDataCenter.GetTransactionInfos(GetAccounts(ProductClass.Futures)));
        }

        public void SetCustomProductClassFilter(IPositionFilter filter)
        {
            _customProductClassFilter = filter;
        }

        public new void ChangeAccount(TradeGroup group, BrokerAccount account)
        {
            base.ChangeAccount(group, account);
            if (IsVisible)
            {
                UpdateDataTable(AppService.TradeDataCenter.GetTransactionInfos(GetAccounts(ProductClass.Futures)));
                Request("ChangeAccount");
            }
        }

        public new void SetGroupType(MultiDataGroupType groupType, BrokerAccount account)
        {
            base.SetGroupType(groupType, account);
            if (IsLoaded)
                UpdateDataTable(AppService.TradeDataCenter.GetTransactionInfos(GetAccounts(ProductClass.Futures)));
        }

        public override void SetVariety(string varietyCode)
        {
            if (IsLoaded)
                UpdateDataTable(AppService.TradeDataCenter.GetTransactionInfos(GetAccounts(ProductClass.Futures)));
        }

        public override void Request(string source)
        {
            foreach (var account in GetAccounts(ProductClass.Futures))
                AppService.TradeDataCenter.RequestTransactionInfos(account, source);
        }

        private void OnViewModeChanged(TradeViewMode mode)
        {
            if (IsDiyWidget)
                return;
            Dispatcher.InvokeAsync(() => UpdateDataTable(AppService.TradeDataCenter.GetTransactionInfos(GetAccounts(ProductClass.Futures))));
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AppManager.GetInstance().IsEmbeding || !(bool)e.NewValue)
                return;
            UpdateDataTable(AppService.TradeDataCenter.GetTransactionInfos(GetAccounts(ProductClass.Futures)));
            // the first show uses the cached trades, each later one asks the counter again
            if (!_isLoaded)
            {
                _isLoaded = true;
                return;
            }
            Request("OnVisible");
        }

        private void TradeDataChanged(BrokerAccount account, TransactionInfo tradeInfo)
        {
            if (!IsVisible || !GetAccounts(ProductClass.Futures).Contains(account))
                return;
            Dispatcher.InvokeAsync(() => UpdateDataTable(AppService.TradeDataCenter.GetTransactionInfos(account), account));
        }

        /// <summary>
        /// A push for one account replaces only that account's trades while a group is shown;
        /// otherwise the whole list is replaced.
        /// </summary>
        private void UpdateDataTable(List<TransactionInfo> tradeInfos, BrokerAccount account = null)
        {
            if (SelectedGroup == null || account == null)
                _tradeInfos = tradeInfos ?? new List<TransactionInfo>();
            else
            {
                _tradeInfos.RemoveAll(x => x.BrokerAccount == account);
                _tradeInfos.AddRange(tradeInfos);
            }
            if (SelectedGroup != null)
                GroupControl?.UpdateVarietyList(_tradeInfos.Select(x => x.Symbol).ToList());
            UpdateView();
        }

        private void UpdateView()
        {
            var shown = GetDisplayTradeInfos(_tradeInfos).FindAll(o => IsVisibleProductClass(o.ProductClass));
            if (ShowType != ShowType.Detail)
            {
                _qryTradeSummary.UpdateTradeSummaryData(shown);
                return;
            }
            _dtData.BeginLoadData();
            QueryStyle.UpdateDataTable(_dtData, shown, BuildRow);
            if (_dtData.Rows.Count > 0)
                CreateTotalRow();
            if (sortedColumn != null)
                QueryStyle.SortDataTable(_dtData, sortedColumn, ref sortedColumn, columnConfigs);
            _dtData.EndLoadData();
        }

        private bool IsVisibleProductClass(ProductClass productClass)
        {
            if (IsDiyWidget && _customProductClassFilter != null)
                return _customProductClassFilter is MergedPositionFilter || _customProductClassFilter.IncludesProductClass(productClass);
            if (!IsDiyWidget && TradeViewContext.Current.IsMergedMode)
                return true;
            return _productClass == ProductClass.All || _productClass == productClass;
        }

        private List<TransactionInfo> GetDisplayTradeInfos(List<TransactionInfo> tradeInfos)
        {
            var datas = tradeInfos.OrderByTimeDesc();
            if (DataGroupType == MultiDataGroupType.Collection && SelectedGroup != null)
                datas = GetCollectionTradeInfos(datas, SelectedGroup.GroupID);
            else if (DataGroupType == MultiDataGroupType.Specified && SelectedAccount != null)
                datas = datas.FindAll(x => x.BrokerAccount == SelectedAccount);
            if (SelectedGroup != null && !string.IsNullOrEmpty(GroupControl?.VarietyCode))
                datas = datas.FindAll(x => new Code_F(x.Symbol).GetVarietyCode() == GroupControl.VarietyCode);
            return datas;
        }

        /// <summary>
        /// Fills of one parent order with one hedge flag become one row: volumes, fees and close
        /// profits summed, the per-fill ids and the account blanked.
        /// </summary>
        private List<TransactionInfo> GetCollectionTradeInfos(List<TransactionInfo> tradeInfos, string groupID)
        {
            var list = new List<TransactionInfo>();
            foreach (var item in tradeInfos)
            {
                var parent = AppService.GetService<IOrderParentManagerService>().GetParentOrder(item.OrderID, groupID);
                if (parent != null)
                {
                    item.ParentOrderID = parent.ParentOrderID;
                    var collection = list.Find(x => x.ParentOrderID == item.ParentOrderID && x.HedgeFlag == item.HedgeFlag);
                    if (collection != null)
                    {
                        collection.Volume += item.Volume;
                        collection.Fee += item.Fee;
                        collection.CloseProfit += item.CloseProfit;
                        collection.OrderID = string.Empty;
                        collection.ExecutionID = string.Empty;
                        collection.ConfirmID = string.Empty;
                        collection.BrokerAccount = new BrokerAccount();
                        continue;
                    }
                }
                list.Add(item.DeepCopy());
            }
            return list;
        }

        /// <summary>
        /// The 汇总 row sums the close profit, the fee and the volume of the rows above it.
        /// </summary>
        private void CreateTotalRow()
        {
            double profit = 0, fee = 0;
            int volume = 0;
            DataRow totalRow = null;
            foreach (DataRow row in _dtData.Rows)
            {
                if (row["合约"].ToString() == "汇总")
                {
                    totalRow = row;
                    break;
                }
                profit += ((RowValue)row["平仓盈亏(逐笔)"]).Value.ToDouble(0);
                fee += ((RowValue)row["手续费"]).Value.ToDouble(0);
                volume += ((RowValue)row["成交量"]).Value.ToInt(0);
            }
            if (totalRow == null)
            {
                totalRow = _dtData.NewRow();
                _dtData.Rows.Add(totalRow);
                totalRow["合约"] = new RowValue("汇总", brushkey);
            }
            totalRow["平仓盈亏(逐笔)"] = new RowValue(Math.Round(profit, 2), QueryStyle.GetBrushKeyForProfit(profit));
            totalRow["手续费"] = new RowValue(Math.Round(fee, 2), brushkey);
            totalRow["成交量"] = new RowValue(volume, brushkey);
        }

        private void BuildRow(DataRow row, TransactionInfo data)
        {
            var code = new Code_F(data.Symbol);
            row["账户编号"] = new RowValue(data.BrokerAccount.GetUniqueAccountID(), brushkey);
            row["期商账号"] = new RowValue(CompanyCollection.GetBrokerAccountName(data.BrokerAccount), brushkey);
            row["账户"] = new RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(data.BrokerAccount), brushkey);
            row["成交编号"] = new RowValue(data.ExecutionID, brushkey);
            row["时间"] = new RowValue(data.ExecutionTime.ToString("HH:mm:ss"), brushkey);
            row["品种"] = new RowValue(code.GetVarietyChineseName(), brushkey);
            row["合约"] = new RowValue(data.Symbol, brushkey);
            row["名称"] = new RowValue(code.GetChineseName(), brushkey);
            row["买卖"] = new RowValue(data.OrderSide.GetEnumDescription(), QueryStyle.GetBrushKey(data.OrderSide));
            row["开平"] = new RowValue(data.Offset.GetEnumDescription(), brushkey);
            row["成交价格"] = new RowValue(Math.Round(data.Price, 4).ToString(), brushkey);
            // an opening fill has no close profit: the cell stays blank
            string profit = data.Offset == Offset.Open ? "" : Math.Round(data.CloseProfit, 2).ToString();
            row["平仓盈亏(逐笔)"] = new RowValue(profit, QueryStyle.GetBrushKeyForProfit(data.CloseProfit));
            row["手续费"] = new RowValue(Math.Round(data.Fee, 2).ToString(), brushkey);
            row["成交量"] = new RowValue(data.Volume.ToString(), brushkey);
            row["主场号"] = new RowValue(data.ConfirmID, brushkey);
            row["投保"] = new RowValue(data.HedgeFlag.GetEnumDescription(), brushkey);
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(_dataGrid.SelectedItem is DataRowView rowView))
                return;
            var symbol = rowView["合约"]?.ToString();
            if (!string.IsNullOrEmpty(symbol) && symbol != "汇总")
                SymbolSelectionChanged?.Invoke(symbol);
        }

        /// <summary>
        /// A click on a contract of the shown trades switches the application's contract (not in a
        /// DIY table, which links through its own container).
        /// </summary>
        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsDiyWidget || !(_dataGrid.InputHitTest(e.GetPosition(_dataGrid)) is TextBlock textBlock))
                return;
            var symbol = textBlock.Text;
            if (!string.IsNullOrWhiteSpace(symbol) && _tradeInfos.Any(x => x.Symbol == symbol))
                UserManager.Current.SetApplicationCode(new MainCodeArgs { newCode = new Code_F(symbol), ForceSkip = true });
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            RestoreSort(_dataGrid, _dtData, columnConfigs, widgetConfigKey, sortedColumnID, sortDirectionAscending, ref sortedColumn);
        }

        private void GridData_Sorting(object sender, DataGridSortingEventArgs e)
        {
            sortedColumnID = SortByHeader(e, _dtData, columnConfigs, ref sortedColumn, out sortDirectionAscending);
            SaveSort(QueryConfigsManager.QueryWidgetName.TradeWidget, widgetConfigKey, sortedColumnID, sortDirectionAscending, columnConfigs);
        }
    }
}
