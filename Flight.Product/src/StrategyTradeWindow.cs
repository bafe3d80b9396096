/*
 * Shows a fixed-width window listing one strategy's trades on one symbol, with a summary row at
 * the end. The constructor builds six column configs, sizes and titles the window, and then calls
 * InitDataGrid. InitDataGrid creates the grid columns and a matching DataTable of RowValue cells,
 * bound to the grid through its DefaultView. LoadData passes a trade list to UpdateDataTable,
 * which replaces all rows with one per trade from BuildRow. When there are at least two trades,
 * CreateTotalRow then appends a total row.
 */
using Flight.Base;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
namespace Flight.Product
{
    /// <summary>
    /// 为策略成交明细特点配置的窗口
    /// </summary>
    internal class StrategyTradeWindow : TradeWindow
    {
        private DataGrid dataGrid;
        private DataTable dataTable;
        /// <summary>
        /// Default brush key for cells whose colour does not depend on the trade side or on profit.
        /// </summary>
        private readonly string brushkey;
        /// <summary>
        /// Column order and names. The names are also the DataTable column names, so BuildRow and
        /// CreateTotalRow index rows by these same strings.
        /// </summary>
        readonly ColumnConfig[] columnConfigs;
        public StrategyTradeWindow(StrategyType strategy, string symbol): base(false)
        {
            dataGrid = new DataGrid
            {
                Name = "StrategyTradeControl"
            };
            dataTable = new DataTable();
            brushkey = BrushKeys.C1;
            columnConfigs = new ColumnConfig[]
           {
                new ColumnConfig() {ID = 1, Name = "时间", Width = 80, ColumnType = ColumnType.String, Horizontal= HorizontalAlignment.Left },
                new ColumnConfig() {ID = 2, Name = "方向", Width = 80, ColumnType = ColumnType.String},
                new ColumnConfig() {ID = 3, Name = "成交价", Width = 80, ColumnType = ColumnType.Double },
                new ColumnConfig() {ID = 4, Name = "成交量", Width = 80, ColumnType = ColumnType.Int },
                new ColumnConfig() {ID = 5, Name = "平仓盈亏", Width = 80, ColumnType = ColumnType.Double },
                new ColumnConfig() {ID = 6, Name = "手续费", Width = 80, ColumnType = ColumnType.Double },
           };

            // Min, max and current width are all 496, so only the height can change. The six
            // 80-wide columns take 480 of that width.
            this.Height = 400;
            this.Width = 496;
            this.MinWidth = 496;
            this.MaxWidth = 496;
            this.HideMaxAndMinBtn();

            // Combines the strategy enum description with the symbol in brackets, and also pushes
            // the text to the custom title bar.
            this.Title = $"{strategy.GetEnumDescription()}成交明细（{symbol}）";
            base.SetTitleContent(this.Title);
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            InitDataGrid();
            dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            DockPanel panel = new DockPanel()
            {
                LastChildFill = true
            };
            panel.Children.Add(dataGrid);
            DockPanel.SetDock(dataGrid, Dock.Top);

            this.Content = panel;
        }

        public void InitDataGrid()
        {
            // Grid columns come from the configs. Every DataTable column is typed RowValue, so
            // each cell carries its value together with a brush key.
            QueryStyle.GenerateDataGrid("", columnConfigs, ref dataGrid, false, null, false, false);
            foreach (var column in columnConfigs)
            {
                dataTable.Columns.Add(new DataColumn(column.Name, typeof(RowValue)));
            }
            dataGrid.ItemsSource = dataTable.DefaultView;
        }

        public void LoadData(List<TradeDeatilInfo> tradeInfos)
        {
            UpdateDataTable(tradeInfos);
        }

        #region 刷新表格数据
        /// <summary>
        /// Null or empty input returns before the clear, so the previous rows stay on screen.
        /// Otherwise all rows are replaced, with BeginLoadData/EndLoadData wrapped around the adds
        /// so notifications are suspended while loading.
        /// </summary>
        private void UpdateDataTable(List<TradeDeatilInfo> tradeInfos)
        {
            if (tradeInfos == null || tradeInfos.Count == 0)
            {
                return;
            }
            if (dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                dataTable.Rows.Clear();
            }
            dataTable.BeginLoadData();
            foreach (var data in tradeInfos)
            {
                DataRow dr = BuildRow(data);
                dataTable.Rows.Add(dr);
            }
            // A single trade gets no total row.
            if (dataTable.Rows.Count > 1)
            {
                CreateTotalRow();
            }
            dataTable.EndLoadData();
        }

        /// <summary>
        /// 创建合计行
        /// </summary>
        private void CreateTotalRow()
        {
            // Sums the values already written into the rows, so the totals use the rounded
            // figures. For example, fees of 1.25 and 0.75 on volumes 3 and 2 give a total row with
            // fee 2 and volume 5. It runs over every row, so it is called once, after the trade
            // rows are in.
            double totalProfit = 0.0;
            double totalFee = 0.0;
            int totalVolume = 0;
            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var profit = (RowValue)row["平仓盈亏"];
                    var fee = (RowValue)row["手续费"];
                    var volume = (RowValue)row["成交量"];
                    totalProfit += profit.Value.ToDouble();
                    totalFee += fee.Value.ToDouble();
                    totalVolume += volume.Value.ToInt();
                }
                DataRow totalRow = dataTable.NewRow();
                // The row is added before its cells are filled. Time, direction and price stay
                // empty, and the profit colour comes from the summed value.
                dataTable.Rows.Add(totalRow);
                totalRow["平仓盈亏"] = new RowValue(Math.Round(totalProfit, 2), QueryStyle.GetBrushKeyForProfit(totalProfit));
                totalRow["手续费"] = new RowValue(Math.Round(totalFee, 2), brushkey);
                totalRow["成交量"] = new RowValue(totalVolume, brushkey);
            }
        }

        private DataRow BuildRow(TradeDeatilInfo data)
        {
            DataRow dr = dataTable.NewRow();
            dr["时间"] = new RowValue(data.ExecutionTime.ToString("HH:mm:ss"), brushkey);
            // Only the first character of the offset description is appended, and the side alone
            // picks the colour.
            string orderSide = data.OrderSide.GetEnumDescription() + data.Offset.GetEnumDescription().First().ToString();  //买卖+开平
            dr["方向"] = new RowValue(orderSide, QueryStyle.GetBrushKey("买卖", data.OrderSide.GetEnumDescription()));
            dr["成交价"] = new RowValue(Math.Round(data.Price, 3).ToString(), brushkey);
            dr["成交量"] = new RowValue(data.Volume.ToString(), brushkey);
            // Opening trades show an empty profit cell, but the colour key is still computed from
            // CloseProfit. Price is rounded to 3 decimals and money values to 2.
            dr["平仓盈亏"] = new RowValue(data.Offset == Offset.Open ? "" : Math.Round(data.CloseProfit, 2).ToString(), QueryStyle.GetBrushKeyForProfit(data.CloseProfit));
            dr["手续费"] = new RowValue(Math.Round(data.Fee, 2).ToString(), brushkey);
            return dr;
        }

        #endregion

    }
}
