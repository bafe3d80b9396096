/*
 * Stores a WPF DataGrid's column layout under a name the caller chooses and reapplies it later.
 * Save walks the columns in their on-screen order, recording each header's width, the header order
 * with sort arrows stripped, and which column carries a ↑ or ↓ sort arrow. Load reads that record
 * back and rebuilds the Columns collection in the saved order with the saved widths. Both methods
 * log exceptions and swallow them.
 */
using Flight.API;
using Flight.Base;
using Privotec.Util;
using System;
using System.Linq;
using System.Windows.Controls;
namespace Jalsavan.Sdk
{
    public static class DatagridConfigManager
    {
        public static void Save(DataGrid dataGrid, string dataGridName)
        {
            try
            {
                var datagridConfig = new DatagridConfig();
                // Ordering by DisplayIndex captures the order the user sees after dragging
                // columns, not the order in which the columns were defined.
                var columns = dataGrid.Columns.OrderBy(o => o.DisplayIndex);
                foreach (var column in columns)
                {
                    // A header that is already recorded is skipped, so when two columns share
                    // header text only the first one's width and position are saved.
                    if (!datagridConfig.ColumnWidths.ContainsKey(column.Header?.ToString()))
                    {
                        var header = column.Header?.ToString();
                        if (!string.IsNullOrEmpty(header))
                        {
                            // The width key keeps any sort arrow, while ColumnOrder below stores
                            // the trimmed name; Load reconciles the two.
                            datagridConfig.ColumnWidths[header] = column.ActualWidth;
                            // Only a column whose header ends in an arrow sets the sort fields; if
                            // no header does, those fields are left unset.
                            if (header.EndsWith("↑"))
                            {
                                datagridConfig.SortHead = header.TrimEnd(new char[] { '↑', '↓' });
                                datagridConfig.SortMemberPath = column.SortMemberPath;
                                datagridConfig.IsDescending = false;
                            }

                            if (header.EndsWith("↓"))
                            {
                                datagridConfig.SortHead = header.TrimEnd(new char[] { '↑', '↓' });
                                datagridConfig.SortMemberPath = column.SortMemberPath;
                                datagridConfig.IsDescending = true;
                            }
                            datagridConfig.ColumnOrder.Add(header.TrimEnd(new char[] { '↑', '↓' }));
                        }
                    }
                }
                AppService.ConfigAccessor.Set(datagridConfig, dataGridName);

            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DatagridMemoryManage.Save failed Path:" + dataGridName, "");
            }
        }

        public static void Load(DataGrid dataGrid, string dataGridName)
        {
            try
            {
                var datagridConfig = AppService.ConfigAccessor.Get<DatagridConfig>(dataGridName);
                // A missing or empty saved order leaves the grid exactly as it was built.
                if (datagridConfig != null && datagridConfig.ColumnOrder.Any() && dataGrid.Columns != null)
                {
                    // The lookup is built before Clear, so a null or duplicate header throws here
                    // and the catch leaves the grid untouched.
                    var columns = dataGrid.Columns.ToDictionary(c => c.Header.ToString(), c => c);
                    // After clearing, a column whose header is not among the saved names is not
                    // re-added and drops out of the grid. Only order and widths are restored; the
                    // saved sort fields are not read here.
                    dataGrid.Columns.Clear();
                    foreach (var columnName in datagridConfig.ColumnOrder)
                    {
                        var columnkey = columnName.TrimEnd(new char[] { '↑', '↓' });
                        if (columns.ContainsKey(columnkey))
                        {
                            var column = columns[columnkey];
                            // Width is looked up by the saved name, or by a key Save wrote with a
                            // trailing arrow for the sorted column.
                            var widthKey = datagridConfig.ColumnWidths.ContainsKey(columnName)
                                ? columnName
                                : datagridConfig.ColumnWidths.Keys.FirstOrDefault(k => k != null && k.TrimEnd(new char[] { '↑', '↓' }) == columnkey);
                            if (widthKey != null)
                            {
                                column.Width = new DataGridLength(datagridConfig.ColumnWidths[widthKey]);
                            }
                            dataGrid.Columns.Add(column);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DatagridMemoryManage.Load failed Path:" + dataGridName, "");
            }
        }
    }
}
