using System.Collections.Generic;
using System.Data;
using System.Linq;
using Flight.BusinessModule;
using Flight.Product;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// A query grid's rows ordered by a column as QueryStyle sorts them (TableColumnCompare): numbers
    /// by value with blank cells first, percentages by their value, and text columns holding times
    /// by trading-session order.
    /// </summary>
    public class QueryGridSortTests
    {
        private static List<string> Sorted(string column, ColumnType type, params string[] cells)
        {
            var table = new DataTable();
            table.Columns.Add(column);
            foreach (var cell in cells)
                table.Rows.Add(cell);
            var rows = table.Rows.Cast<DataRow>().ToList();
            rows.Sort(0, rows.Count, new TableColumnCompare(column, type));
            return rows.Select(r => (string)r[column]).ToList();
        }

        [Fact]
        public void NumbersSortByValueWithBlankCellsFirst()
        {
            Assert.Equal(new[] { "", "2", "10", "100" }, Sorted("委托量", ColumnType.Int, "10", "", "100", "2"));
            Assert.Equal(new[] { "-1.5", "0.25", "3" }, Sorted("委托价", ColumnType.Double, "3", "-1.5", "0.25"));
            Assert.Equal(new[] { "5%", "12.5%", "40%" }, Sorted("占比", ColumnType.Percent, "12.5%", "40%", "5%"));
        }

        [Fact]
        public void TimesSortInTradingSessionOrderAndTextByValue()
        {
            // The night session (21:00) opens the trading day, before the day session.
            Assert.Equal(new[] { "21:05:00", "09:30:00", "14:59:00" }, Sorted("时间", ColumnType.String, "09:30:00", "14:59:00", "21:05:00"));
            Assert.Equal(new[] { "a", "b", "c" }, Sorted("合约", ColumnType.Text, "c", "a", "b"));
        }
    }
}
