using Flight.BusinessModule;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Privotec.UI.Controls;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using Privotec.UI;
using Jalsavan.Sdk;
using Privotec.Sdk;
using Flight.Base;
using Privotec.Util;

namespace Flight.Product
{
    /// <summary>
    /// All members are static and hold no state of their own; they only read and change the grid,
    /// table and ColumnConfig objects passed in.
    /// </summary>
    public class QueryStyle
    {
        /// <summary>
        /// 初始化数据表格
        /// </summary>
        /// <param name="widgetConfigKey"></param>
        /// <param name="columnConfigs"></param>
        /// <param name="dataGrid"></param>
        /// <param name="canSortColumns"></param>
        /// <param name="toolTipDict"></param>
        /// <param name="isNeedArbitrageTag"></param>
        /// <param name="isStockOption">是否为股票期权</param>
        public static void GenerateDataGrid(string? widgetConfigKey, ColumnConfig[] columnConfigs, ref DataGrid dataGrid, bool canSortColumns = false, Dictionary<string, string> toolTipDict = null, bool isNeedArbitrageTag = false, bool isStockOption = false)
        {
            // Grid-wide settings come first. Columns are built later, when the DataGrid raises
            // AutoGeneratingColumn for each DataTable column once it gets an ItemsSource, which is
            // why AutoGenerateColumns stays true. Each call attaches new handlers, so a grid
            // should go through this method once.
            dataGrid.SetFontSizeKey(FontKeys.Smaller);
            dataGrid.RowHeight = 24;
            dataGrid.IsReadOnly = true;
            dataGrid.ClipboardCopyMode = System.Windows.Controls.DataGridClipboardCopyMode.None;
            dataGrid.AutoGenerateColumns = true;
            dataGrid.SelectionMode = System.Windows.Controls.DataGridSelectionMode.Single;
            dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            dataGrid.CanUserSortColumns = canSortColumns;
            // Alternating and hover row backgrounds; see AddRowStyle.
            AddRowStyle(dataGrid);
            // Runs once per DataTable column, and whatever is assigned to e.Column replaces the
            // column WPF would have generated. The handler captures columnConfigs, toolTipDict and
            // the flags for the grid's lifetime.
            dataGrid.AutoGeneratingColumn += delegate (object? sender, DataGridAutoGeneratingColumnEventArgs e)
            {
                // Every DataTable column name must have a ColumnConfig with the same Name. The
                // first match is used; with no match the indexing into the empty array throws.
                ColumnConfig columnConfig = columnConfigs.Where((ColumnConfig item) => item.Name == e.PropertyName).ToArray()[0];
                // One header object is built per column and reused by whichever column type is
                // chosen below. Its Tag carries the ColumnConfig, so later code can map a column
                // back to its config.
                System.Windows.Controls.Primitives.DataGridColumnHeader dataGridColumnHeader = new();
                dataGridColumnHeader.Height = 24;
                dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, columnConfig.Horizontal);
                dataGridColumnHeader.SetValue(Control.BorderThicknessProperty, new Thickness(1.0));
                // Unsorted header text; SortDataTable later replaces this content with a version
                // that has an arrow appended.
                dataGridColumnHeader.Content = GetColumnHeader(columnConfig, null);
                dataGridColumnHeader.Tag = columnConfig;
                if (canSortColumns)
                {
                    dataGridColumnHeader.Cursor = System.Windows.Input.Cursors.Hand;
                }

                // Column-name dispatch: "操作" becomes a button cell, editable "委托价" and "委托量"
                // become input cells, and every other name becomes a text column.
                if (e.PropertyName.ToString().Equals("操作"))
                {
                    DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
                    dataGridTemplateColumn.MinWidth = 24.0;
                    dataGridTemplateColumn.Header = "操作";
                    FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(PositionOprateCell));
                    // The operate cell gets the same list of five button types on every row.
                    frameworkElementFactory.SetValue(PositionOprateCell.ListButtonTypeProperty, new List<OprateButtonType>
                    {
                        OprateButtonType.CloseAll,
                        OprateButtonType.BackHand,
                        OprateButtonType.Close30,
                        OprateButtonType.Close50,
                        OprateButtonType.Stop
                    });
                    // The contract code binds to "合约号" when a config with that name exists and to
                    // "合约" otherwise, so the same cell works with either column name.
                    if (Array.Find(columnConfigs, (ColumnConfig o) => o.Name.Equals("合约号")) != null)
                    {
                        frameworkElementFactory.SetBinding(PositionOprateCell.PositionOprateCellCodeProperty, new Binding("合约号"));
                    }
                    else
                    {
                        frameworkElementFactory.SetBinding(PositionOprateCell.PositionOprateCellCodeProperty, new Binding("合约"));
                    }

                    // The hedge-flag binding is set only when a "投保" column is configured; without
                    // it the property keeps its default value.
                    if (Array.Find(columnConfigs, (ColumnConfig o) => o.Name.Equals("投保")) != null)
                    {
                        frameworkElementFactory.SetBinding(PositionOprateCell.PositionOprateCellHedgeFlagProperty, new Binding("投保"));
                    }
                    // Bound unconditionally, so the table is expected to carry a "是否汇总" column; a
                    // missing one produces a binding error, not an exception.
                    frameworkElementFactory.SetBinding(PositionOprateCell.PositionOprateCellIsShowProperty, new Binding("是否汇总"));
                    DataTemplate cellTemplate = new DataTemplate();
                    dataGridTemplateColumn.Width = columnConfig.Width;
                    cellTemplate.VisualTree = frameworkElementFactory;
                    dataGridTemplateColumn.CellTemplate = cellTemplate;
                    dataGridTemplateColumn.Header = dataGridColumnHeader;
                    e.Column = dataGridTemplateColumn;
                }
                else if (e.PropertyName.ToString().Equals("委托价") && columnConfig.CanEdit)
                {
                    // The price column becomes an input cell only when its config allows editing;
                    // otherwise it falls through to the plain text column.
                    DataGridTemplateColumn dataGridTemplateColumn2 = new DataGridTemplateColumn();
                    dataGridTemplateColumn2.MinWidth = 24.0;
                    dataGridTemplateColumn2.Header = "委托价";
                    FrameworkElementFactory frameworkElementFactory2 = new FrameworkElementFactory(typeof(OrderPriceCell));
                    DataTemplate cellTemplate2 = new();
                    // This binding targets a property owned by FlightDoubleOnlyTextBoxSpin rather
                    // than OrderPriceCell. Besides "委托价", the row is expected to supply "品种代码" and
                    // "合约".
                    frameworkElementFactory2.SetBinding(Privotec.CompositeControl.FlightDoubleOnlyTextBoxSpin.VarietyCodeProperty, new Binding("品种代码"));
                    frameworkElementFactory2.SetBinding(OrderPriceCell.OrderPriceCellCodeProperty, new Binding("合约"));
                    frameworkElementFactory2.SetBinding(OrderPriceCell.OrderPriceProperty, new Binding("委托价"));
                    dataGridTemplateColumn2.Width = columnConfig.Width;
                    cellTemplate2.VisualTree = frameworkElementFactory2;
                    dataGridTemplateColumn2.CellTemplate = cellTemplate2;
                    dataGridTemplateColumn2.Header = dataGridColumnHeader;
                    e.Column = dataGridTemplateColumn2;
                }
                else if (e.PropertyName.ToString().Equals("委托量") && columnConfig.CanEdit)
                {
                    // Same pattern as the price cell, with only the volume value bound.
                    DataGridTemplateColumn dataGridTemplateColumn3 = new DataGridTemplateColumn();
                    dataGridTemplateColumn3.MinWidth = 24.0;
                    dataGridTemplateColumn3.Header = "委托量";
                    FrameworkElementFactory frameworkElementFactory3 = new FrameworkElementFactory(typeof(OrderVolumeCell));
                    DataTemplate cellTemplate3 = new DataTemplate();
                    frameworkElementFactory3.SetBinding(OrderVolumeCell.OrderVolumnProperty, new Binding("委托量"));
                    dataGridTemplateColumn3.Width = columnConfig.Width;
                    cellTemplate3.VisualTree = frameworkElementFactory3;
                    dataGridTemplateColumn3.CellTemplate = cellTemplate3;
                    dataGridTemplateColumn3.Header = dataGridColumnHeader;
                    e.Column = dataGridTemplateColumn3;
                }
                else
                {
                    // Default path: a text column bound to the property and styled in two layers.
                    // ElementStyle sets the TextBlock's alignment, padding and cursor, and
                    // CellStyle sets the foreground colour.
                    DataGridTextColumn dataGridTextColumn = new DataGridTextColumn();
                    dataGridTextColumn.Binding = new Binding(e.PropertyName);
                    dataGridTextColumn.Header = dataGridColumnHeader;
                    Style elementStyle = new Style(typeof(TextBlock));
                    // Link columns inherit the application's "LinkTextBlock" style when that
                    // resource exists; otherwise the empty TextBlock style is kept and only the
                    // setters below apply.
                    if (columnConfig.ColumnStyle == ColumnStyleType.链接类型)
                    {
                        if (Application.Current.Resources["LinkTextBlock"] is Style textBlockStyle)
                        {
                            elementStyle = new Style(typeof(TextBlock), textBlockStyle);
                        }

                    }
                    else if (columnConfig.ColumnStyle == ColumnStyleType.按钮类型)
                    {
                        // Button-style columns show a hand cursor. toolTipDict maps a column name
                        // to another column whose value becomes the tooltip: an entry "A" → "B"
                        // shows each row's "B" value over its "A" cell.
                        elementStyle.Setters.Add(new Setter(FrameworkElement.CursorProperty, Cursors.Hand));
                        if (toolTipDict != null && toolTipDict.ContainsKey(e.PropertyName))
                        {
                            Binding binding = new Binding(toolTipDict[e.PropertyName]);
                            elementStyle.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, binding));
                        }
                    }
                    elementStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
                    // The position-split setting comes from the stock-option configuration when
                    // isStockOption is true, and from the common trade settings otherwise.
                    bool positionDissection = isStockOption
                        ? Flight.Sdk.StockOptionSettingManager.StockOptionConfig.GeneralSetting.PositionDissection
                        : Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.PositionDissection);
                    // With that setting on, "多空" and "买卖" cells take their text alignment from
                    // their own value through TextAlignmentConvert, so alignment can differ row by
                    // row. This branch sets no HorizontalAlignment.
                    if (positionDissection && (e.PropertyName.ToString().Equals("多空") || e.PropertyName.ToString().Equals("买卖")))
                    {
                        Binding binding2 = new Binding(e.PropertyName);
                        binding2.Converter = new TextAlignmentConvert();
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, binding2));
                    }
                    else if (columnConfig.Horizontal == HorizontalAlignment.Left)
                    {
                        // Left-aligned configs align both the element and its text left; every
                        // other Horizontal value, Center included, falls through to right
                        // alignment.
                        elementStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                    }
                    else
                    {
                        elementStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                    }
                    // Adds 6 px of padding on each side, after the alignment setters.
                    elementStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6.0, 0, 6.0, 0)));
                    // The foreground comes from the cell's own value through TableValueConvert, so
                    // the colour follows the data rather than the column.
                    Binding binding3 = new Binding(e.PropertyName);
                    TableValueConvert tableValueConvert = new();
                    tableValueConvert.long_id = 1;
                    binding3.Converter = tableValueConvert;
                    Style cellStyle = Theme.MakeCellStyleCopy();
                    cellStyle.Setters.Add(new Setter(Control.ForegroundProperty, binding3));
                    dataGridTextColumn.Width = columnConfig.Width;
                    dataGridTextColumn.CellStyle = cellStyle;
                    dataGridTextColumn.ElementStyle = elementStyle;
                    // Initial visibility comes from the config; ChangeColumnVisiable later updates
                    // both this property and the config.
                    dataGridTextColumn.Visibility = columnConfig.Visibility;
                    // With isNeedArbitrageTag, the "合约号" text column built above is dropped in
                    // favour of a template column showing the code with an icon and badges. The
                    // ElementStyle is passed to its TextBlock, so the link and alignment setters
                    // still apply.
                    if (isNeedArbitrageTag && columnConfig.Name == "合约号")
                    {
                        DataGridTemplateColumn dataGridTemplateColumn4 = new DataGridTemplateColumn();
                        dataGridTemplateColumn4.CellTemplate = GetContractDataTemplate(e.PropertyName, elementStyle);
                        dataGridTemplateColumn4.Header = dataGridColumnHeader;
                        dataGridTemplateColumn4.CanUserSort = true;
                        // Template columns have no binding to sort on, so SortMemberPath is set to
                        // the property name. SortDataTable also uses SortMemberPath to find the
                        // ColumnConfig.
                        dataGridTemplateColumn4.SortMemberPath = e.PropertyName;
                        dataGridTemplateColumn4.Width = columnConfig.Width;
                        e.Column = dataGridTemplateColumn4;
                    }
                    else
                    {
                        e.Column = dataGridTextColumn;
                    }
                }
            };
            // Reorders are only passed on when a config key is given; with a null or empty key,
            // dragging columns changes only the view.
            if (!string.IsNullOrEmpty(widgetConfigKey))
            {
                dataGrid.ColumnReordered += delegate (object? sender, DataGridColumnEventArgs e)
                {
                    DataGridColumn column = e.Column;
                    // The ColumnConfig is recovered from the header Tag set above; columns whose
                    // header is not such an object are ignored.
                    if (column.Header is System.Windows.Controls.Primitives.DataGridColumnHeader dataGridColumnHeader && dataGridColumnHeader.Tag is ColumnConfig columnConfig)
                    {
                        int iD = columnConfig.ID;
                        // Passes the column's new DisplayIndex, the config's stored SequenceNumber
                        // and its ID, under widgetConfigKey, to
                        // QueryConfigsManager.UpdateColumnSequenceNumber.
                        QueryConfigsManager.Instance.UpdateColumnSequenceNumber(widgetConfigKey, columnConfigs, column.DisplayIndex, columnConfig.SequenceNumber, iD);
                    }
                };
            }
        }

        /// <summary>
        /// The row style is built in code and replaces any RowStyle already on the grid.
        /// </summary>
        private static void AddRowStyle(DataGrid dataGrid)
        {
            // With AlternationCount 2, rows get AlternationIndex 0, 1, 0, 1…; the trigger below
            // colours index 1 rows with F2, and the rest keep F1.
            dataGrid.AlternationCount = 2;
            Style rowStyle = new Style(typeof(DataGridRow));
            // Brushes are set as dynamic resources, so a theme switch recolours rows that already
            // exist.
            rowStyle.Setters.Add(new Setter
            {
                Property = Control.BackgroundProperty,
                Value = new DynamicResourceExtension(BrushKeys.F1)
            });
            Trigger product = new Trigger
            {
                Property = DataGridRow.AlternationIndexProperty,
                Value = 1
            };
            product.Setters.Add(new Setter
            {
                Property = Control.BackgroundProperty,
                Value = new DynamicResourceExtension(BrushKeys.F2)
            });
            Trigger item = new Trigger
            {
                Property = UIElement.IsMouseOverProperty,
                Value = true
            };
            item.Setters.Add(new Setter
            {
                Property = Control.BackgroundProperty,
                Value = new DynamicResourceExtension(BrushKeys.T1)
            });
            // Order matters here. The mouse-over trigger is added last, so a hovered odd row shows
            // T1 rather than F2, because the later trigger wins for the same property.
            rowStyle.Triggers.Add(product);
            rowStyle.Triggers.Add(item);
            dataGrid.RowStyle = rowStyle;
        }

        /// <summary>
        /// Picks the profit colour: 12.5 gives DataRise and -3 gives DataFall. Zero and NaN, for
        /// which both comparisons are false, stay C1.
        /// </summary>
        public static string GetBrushKeyForProfit(double value)
        {
            string result = BrushKeys.C1;
            if (value > 0.0)
            {
                result = BrushKeys.DataRise;
            }
            else if (value < 0.0)
            {
                result = BrushKeys.DataFall;
            }

            return result;
        }

        /// <summary>
        /// Only Buy maps to DataRise; every other side, not just Sell, gets DataFall.
        /// </summary>
        public static string GetBrushKey(OrderSide orderSide)
        {
            if (orderSide == OrderSide.Buy)
            {
                return BrushKeys.DataRise;
            }

            return BrushKeys.DataFall;
        }

        /// <summary>
        /// Only the keys "多空" and "买卖" are recognised, each with its two values; any other key or
        /// value yields C1.
        /// </summary>
        public static string GetBrushKey(string key, string value)
        {
            string result = BrushKeys.C1;
            if (key == "多空")
            {
                if (value == "多")
                {
                    result = BrushKeys.DataRise;
                }
                else if (value == "空")
                {
                    result = BrushKeys.DataFall;
                }
            }
            if (key == "买卖")
            {
                if (value == "买")
                {
                    result = BrushKeys.DataRise;
                }
                else if (value == "卖")
                {
                    result = BrushKeys.DataFall;
                }
            }
            return result;
        }

        /// <summary>
        /// Syncs a DataTable with a list by position rather than by key, reusing existing DataRow
        /// objects for the first rows. With 5 rows and 3 items, rows 0–2 are rewritten through
        /// BuildRow and rows 4 and 3 are removed. With 2 rows and 4 items, rows 0–1 are rewritten
        /// and two new rows are appended.
        /// </summary>
        public static void UpdateDataTable<T>(DataTable dataTable, List<T> list, Action<DataRow, T> BuildRow)
        {
            // A null or empty list clears the table and returns without calling AcceptChanges.
            if (list == null || list.Count == 0)
            {
                dataTable.Rows.Clear();
                return;
            }
            int rowIndex = 0;
            foreach (T item in list)
            {
                if (dataTable.Rows != null && rowIndex < dataTable.Rows.Count)
                {
                    DataRow dataRow = dataTable.Rows[rowIndex];
                    // BeginEdit and EndEdit group all field writes of one row into a single edit.
                    dataRow.BeginEdit();
                    // With a null BuildRow, existing rows keep their values and new rows are added
                    // with default values.
                    if (BuildRow != null)
                    {
                        BuildRow(dataRow, item);
                    }
                    dataRow.EndEdit();
                }
                else
                {
                    DataRow newRow = dataTable.NewRow();
                    if (BuildRow != null)
                    {
                        BuildRow(newRow, item);
                    }

                    dataTable.Rows.Add(newRow);
                }
                rowIndex++;
            }
            // AcceptChanges marks the updated and added rows as Unchanged before the surplus rows
            // are removed.
            dataTable.AcceptChanges();
            // rowIndex equals list.Count here, so surplus rows exist only when the table had more
            // rows than the list. They are removed from the end backwards, so the indexes still to
            // visit stay valid.
            if (dataTable.Rows != null && dataTable.Rows.Count > rowIndex && rowIndex > 0)
            {
                for (int i = dataTable.Rows.Count - 1; i >= rowIndex; i--)
                {
                    dataTable.Rows.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Reorders the DataTable rows themselves instead of sorting a view. The caller keeps the
        /// previously sorted column in sortedColumn between calls so that column's header arrow can
        /// be removed.
        /// </summary>
        public static void SortDataTable(DataTable dataTable, DataGridColumn column, ref DataGridColumn? sortedColumn, ColumnConfig[] columnConfigs, bool ignoreLastRow = true, bool isContainsDetail = false)
        {
            // The column's existing SortDirection is used as given; only an unset direction is
            // replaced with Descending, so a first sort runs descending.
            if (column.SortDirection == null)
            {
                column.SortDirection = ListSortDirection.Descending;
            }
            // The previous column's header goes back to plain text before the new one gets its
            // arrow. If the same column is sorted again, both steps hit the same header and the
            // arrow remains. Both casts need headers whose Tag holds a ColumnConfig, as
            // GenerateDataGrid builds them.
            if (sortedColumn != null && sortedColumn.Header is System.Windows.Controls.Primitives.DataGridColumnHeader dataGridColumnHeader)
            {
                dataGridColumnHeader.Content = GetColumnHeader((ColumnConfig)dataGridColumnHeader.Tag);
            }
            if (column.Header is System.Windows.Controls.Primitives.DataGridColumnHeader dataGridColumnHeader2)
            {
                dataGridColumnHeader2.Content = GetColumnHeader((ColumnConfig)dataGridColumnHeader2.Tag, column.SortDirection);
                sortedColumn = column;
            }
            ColumnConfig[] array = columnConfigs;
            // The config is found by SortMemberPath, which for generated columns is the DataTable
            // column name. With no match nothing is sorted, although the header arrow has already
            // changed.
            foreach (ColumnConfig columnConfig in array)
            {
                if (columnConfig.Name == column.SortMemberPath.ToString())
                {
                    SortTableValue(dataTable, columnConfig.Name, columnConfig.ColumnType, column.SortDirection, ignoreLastRow, isContainsDetail);
                }
            }
        }
        /// <summary>
        /// 适用DataTable列表排序（Table数量行大于1）
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="colName">排序列名</param>
        /// <param name="columnType"></param>
        /// <param name="sortDirection"></param>
        /// <param name="ignoreLastRow"></param>
        /// <param name="isContainsDetail"></param>
        private static void SortTableValue(DataTable? dataTable, string? colName, ColumnType columnType, ListSortDirection? sortDirection, bool ignoreLastRow = true, bool isContainsDetail = false)
        {

            // With fewer than two rows there is nothing to reorder.
            if (dataTable.Rows.Count <= 1)
                return;
            // Rows are copied into newly created rows through ItemArray, and these copies are what
            // get added back after Rows.Clear below. With isContainsDetail, rows whose "是否汇总" is
            // not "1" go into detailArray at their own index, so both arrays have gaps until the
            // nulls are filtered out.
            DataRow[] detailArray = null;
            DataRow[] array = new DataRow[dataTable.Rows.Count];
            if (isContainsDetail)
            {
                detailArray = new DataRow[dataTable.Rows.Count];
            }
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                if (isContainsDetail && "1" != dataTable.Rows[i]["是否汇总"].ToString())
                {
                    // The last row stays with the summary rows even when it is a detail row, so
                    // with ignoreLastRow it keeps its place at the end.
                    if (ignoreLastRow && i == dataTable.Rows.Count - 1)
                    {
                        array[i] = dataTable.NewRow();
                        array[i].ItemArray = dataTable.Rows[i].ItemArray;
                    }
                    else
                    {
                        detailArray[i] = dataTable.NewRow();
                        detailArray[i].ItemArray = dataTable.Rows[i].ItemArray;
                    }
                }
                else
                {
                    array[i] = dataTable.NewRow();
                    array[i].ItemArray = dataTable.Rows[i].ItemArray;
                }
            }
            // Filtering the nulls closes the gaps: rows [S, D, S, T] with details enabled give
            // array [S, S, T] and detailArray [D].
            array = Array.FindAll(array, (DataRow o) => o != null);
            // With ignoreLastRow, the last element is left out of the sorted range, so it stays at
            // the bottom in both directions; from [S, S, T] only the two S rows are sorted.
            int count = ignoreLastRow ? (array.Length - 1) : array.Length;
            var rows = new List<DataRow>();
            // When sorting by "成交时间" with details, the summary rows keep their original order, but
            // their detail rows are still sorted.
            if ("成交时间".Equals(colName) && isContainsDetail == true)
            {
                rows = array.ToList<DataRow>();
            }
            else
            {
                rows = Sort(colName, columnType, sortDirection, array, count);
            }
            var sortedDetailRows = new List<DataRow>();
            if (isContainsDetail)
            {
                detailArray = Array.FindAll(detailArray, (DataRow o) => o != null);
                if (detailArray != null && detailArray.Length != 0)
                {
                    sortedDetailRows = Sort(colName, columnType, sortDirection, detailArray, detailArray.Length);
                }
            }


            // Returning before Rows.Clear leaves the table unchanged when there is nothing to put
            // back.
            if (rows == null || rows.Count == 0)
                return;
            // BeginLoadData turns off notifications, index maintenance and constraints while the
            // table is emptied and refilled; EndLoadData turns them back on.
            dataTable.BeginLoadData();
            dataTable.Rows.Clear();
            // rows is null if Sort received an empty array; the Rows.Count guard above means at
            // least one summary row is normally present.
            foreach (DataRow row in rows)
            {
                dataTable.Rows.Add(row);
                // Regrouping happens only when both "合约号" and "多空" columns exist; otherwise the
                // detail rows are not added back after the sort.
                if (isContainsDetail && sortedDetailRows != null && dataTable.Columns.Contains("合约号") && dataTable.Columns.Contains("多空"))
                {
                    for (int i = 0; i < sortedDetailRows.Count; i++)
                    {
                        // A detail row belongs under a summary row when 合约号 and 多空 match, and 投保 too where that column exists;
                        // a detail row that matches no summary row is not added back, and one that
                        // matches several is added under each.
                        if (("0" == sortedDetailRows[i]["是否汇总"].ToString() && row["合约号"].ToString() == sortedDetailRows[i]["合约号"].ToString()
                            && row["多空"].ToString() == sortedDetailRows[i]["多空"].ToString() && (!dataTable.Columns.Contains("投保") || row["投保"].ToString() == sortedDetailRows[i]["投保"].ToString())))
                        {
                            dataTable.Rows.Add(sortedDetailRows[i]);
                        }
                    }
                }
            }
            dataTable.EndLoadData();
        }

        /// <summary>
        /// Sorts only the first count entries with TableColumnCompare on colName and columnType,
        /// and reverses that same range for Descending, so entries from count onward keep their
        /// position. For [r1, r2, r3, T] with count 3, the first three are sorted and, when
        /// descending, reversed, while T stays last.
        /// </summary>
        private static List<DataRow> Sort(string colName, ColumnType columnType, ListSortDirection? sortDirection, DataRow[] array, int count)
        {
            // Returns null when there is nothing to sort; both callers check for null or skip
            // empty arrays.
            if (array == null || array.Length == 0)
            {
                return null;
            }

            List<DataRow> list = array.ToList<DataRow>();
            var compare = new TableColumnCompare(colName, columnType);
            list.Sort(0, count, compare);
            if (sortDirection == ListSortDirection.Descending)
            {
                list.Reverse(0, count);
            }
            return list;
        }

        /// <summary>
        /// Maps the bool to Visible or Collapsed; Collapsed also removes the column's width from
        /// the layout, unlike Hidden.
        /// </summary>
        public static void SetColumnVisiable(DataGrid dataGrid, ColumnConfig[] columnConfigs, string name, bool visiable)
        {
            ChangeColumnVisiable(dataGrid, columnConfigs, name, visiable ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// The single-name overload forwards to the params version, with the arguments in a
        /// different order.
        /// </summary>
        public static void ChangeColumnVisiable(DataGrid dataGrid, ColumnConfig[] columnConfigs, string name, Visibility visibility)
        {
            ChangeColumnVisiable(dataGrid, columnConfigs, visibility, name);
        }

        /// <summary>
        /// Updates the ColumnConfig objects first, so a column generated later picks up the new
        /// Visibility. Then updates the live columns whose header Tag config carries one of the
        /// names; columns whose header is not a DataGridColumnHeader are skipped.
        /// </summary>
        public static void ChangeColumnVisiable(DataGrid dataGrid, ColumnConfig[] columnConfigs, Visibility visibility, params string[] names)
        {
            // With a null grid or config array the call does nothing.
            if (dataGrid == null || columnConfigs == null)
            {
                return;
            }
            ColumnConfig[] array = columnConfigs;
            foreach (ColumnConfig columnConfig in array)
            {
                if (names.Contains(columnConfig.Name))
                {
                    columnConfig.Visibility = visibility;
                }
            }
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                if (column.Header is System.Windows.Controls.Primitives.DataGridColumnHeader dataGridColumnHeader && names.Contains((dataGridColumnHeader?.Tag as ColumnConfig)?.Name))
                {
                    column.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Builds the "合约号" cell for arbitrage-tagged grids: a DockPanel holding an icon, the code
        /// text and seven badges, left to right. LastChildFill gives the remaining width to the
        /// last badge, and its fixed Width and left alignment keep it at badge size.
        /// </summary>
        private static DataTemplate GetContractDataTemplate(string propertyName, Style tbStyle)
        {
            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory borderFactory = new FrameworkElementFactory(typeof(Privotec.UI.Controls.PrivotecIcon));
            FrameworkElementFactory elementFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            // The icon is 12×12 in Gold6, both normally and on hover, and carries a fixed tooltip.
            // Its visibility comes from the row's "交易类型" value through EnumsConverter with the
            // given parameter.
            borderFactory.SetResourceReference(Privotec.UI.Controls.PrivotecIcon.IconGeometryProperty, "GeometryGroup.SysSetting.About");
            borderFactory.SetResourceReference(Privotec.UI.Controls.PrivotecIcon.IconFillProperty, BrushKeys.Gold6);
            borderFactory.SetResourceReference(Privotec.UI.Controls.PrivotecIcon.IconHoverFillProperty, BrushKeys.Gold6);
            borderFactory.SetValue(FrameworkElement.WidthProperty, 12d);
            borderFactory.SetValue(FrameworkElement.HeightProperty, 12d);
            borderFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            var toolTip = new TextBlock
            {
                Text = "该持仓包含部分标准套利成分合约，全部平仓后可能会导致标准套利合约持仓失效",
                VerticalAlignment = VerticalAlignment.Center,
            };
            borderFactory.SetValue(FrameworkElement.ToolTipProperty, toolTip);
            Binding holidTypeBinding = new Binding("交易类型");
            holidTypeBinding.Converter = new EnumsConverter();
            holidTypeBinding.ConverterParameter = "标准套利:Visible|Collapsed";
            borderFactory.SetValue(UIElement.VisibilityProperty, holidTypeBinding);

            // The text binds to the property the column was generated for and uses the
            // ElementStyle from GenerateDataGrid. The padding and C1 foreground set below are
            // local values that override that style, so the left padding is 3 rather than the
            // style's 6.
            Binding binding = new Binding(propertyName);
            elementFactory.SetValue(System.Windows.Controls.TextBlock.TextProperty, binding);
            elementFactory.SetValue(System.Windows.FrameworkElement.StyleProperty, tbStyle);
            elementFactory.SetValue(System.Windows.Controls.TextBlock.PaddingProperty, new Thickness(3.0, 0, 6.0, 0));
            elementFactory.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, BrushKeys.C1);

            FrameworkElementFactory panelFactory = new FrameworkElementFactory(typeof(DockPanel));
            panelFactory.SetValue(DockPanel.LastChildFillProperty, true);
            panelFactory.AppendChild(borderFactory);
            panelFactory.AppendChild(elementFactory);
            // Each badge binds its visibility to a row column of the same name, so the table needs
            // columns "条件单" through "自定义套利"; a missing one yields only a binding error.
            panelFactory.AppendChild(GetTipsFrameworkElementFactory("条件单"));
            panelFactory.AppendChild(GetTipsFrameworkElementFactory("止盈"));
            panelFactory.AppendChild(GetTipsFrameworkElementFactory("止损"));
            panelFactory.AppendChild(GetTipsFrameworkElementFactory("不活跃"));
            panelFactory.AppendChild(GetTipsFrameworkElementFactory("临期"));
            panelFactory.AppendChild(GetTipsFrameworkElementFactory("末日"));
            panelFactory.AppendChild(GetTipsFrameworkElementFactory("自定义套利"));

            dataTemplate.VisualTree = panelFactory;
            return dataTemplate;
        }


        /// <summary>
        /// 创建三角标提示符
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static FrameworkElementFactory GetTipsFrameworkElementFactory(string type)
        {
            // type must be one of the seven names in the switch; any other name leaves tipsFactory
            // null, and the SetValue after the switch throws.
            FrameworkElementFactory tipsFactory = null;
            Binding holidTypeBinding = new Binding(type);
            holidTypeBinding.Converter = new EnumsConverter();
            holidTypeBinding.ConverterParameter = "1:Visible|Collapsed";
            switch (type)
            {
                case "条件单":
                    // Badges are 14 high and 14 wide per character of text: one character gives
                    // 14, "临期" gives 28 and "不活跃" gives 42. "止盈" and "止损" share the text "止" and
                    // differ only by the Red6 and Green6 keys.
                    tipsFactory = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Blue6, 0.1), "条", BrushKeys.Blue6, 14, 14);
                    break;
                case "止盈":
                    tipsFactory = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, 0.1), "止", BrushKeys.Red6, 14, 14);
                    break;
                case "止损":
                    tipsFactory = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, 0.1), "止", BrushKeys.Green6, 14, 14);
                    break;
                case "不活跃":
                    tipsFactory = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Orange6, 0.1), "不活跃", BrushKeys.Orange6, 14, 42);
                    break;
                case "临期":
                    tipsFactory = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Purple6, 0.1), "临期", BrushKeys.Purple6, 14, 28);
                    break;
                case "末日":
                    tipsFactory = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Gold6, 0.1), "末日", BrushKeys.Gold6, 14, 28);
                    break;
                case "自定义套利":
                    tipsFactory = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Purple7, 0.1), "套", BrushKeys.Purple7, 14, 14);
                    // Only the custom-arbitrage badge gets hover handlers. Hovering switches it to
                    // a Purple7 background with C5 text, and leaving restores the keys used here.
                    SetDiyArbitrageTip(tipsFactory, Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Purple7, 0.1), BrushKeys.Purple7, BrushKeys.Purple7, BrushKeys.C5);
                    break;
            }
            tipsFactory.SetValue(UIElement.VisibilityProperty, holidTypeBinding);
            return tipsFactory;
        }
        /// <summary>
        /// 创建三角标
        /// </summary>
        /// <param name="Backgroundkey">填充色</param>
        /// <param name="text">条件单-条，止盈-止，止损-止</param>
        private static FrameworkElementFactory Createtips(string Backgroundkey, string text, string textForegroundKey, double height, double width)
        {
            // Returns a Border with a single TextBlock child; SetDiyArbitrageTip relies on that
            // child being the TextBlock when it recolours the text.
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            FrameworkElementFactory textBlock = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));

            border.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            border.SetValue(FrameworkElement.HeightProperty, height);
            border.SetValue(FrameworkElement.WidthProperty, width);
            border.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(1.5));
            // Resource references tie the background and outline to theme keys; the outline uses
            // the text colour key, so outline and text match.
            border.SetResourceReference(Border.BackgroundProperty, Backgroundkey);
            border.SetResourceReference(Border.BorderBrushProperty, textForegroundKey);

            // Text is fixed at size 11 inside a 14-high badge, with a 1 px margin.
            textBlock.SetValue(TextBlock.FontSizeProperty, 11d);
            textBlock.SetValue(TextBlock.TextProperty, text);
            textBlock.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            textBlock.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            textBlock.SetValue(FrameworkElement.MarginProperty, new Thickness(1, 1, 1, 1));
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, textForegroundKey);
            border.AppendChild(textBlock);
            return border;
        }

        /// <summary>
        /// 自定义套利的图标背景色设置10%的透明度
        /// </summary>
        private static void SetDiyArbitrageTip(FrameworkElementFactory borderFactory, string Backgroundkey, string textForegroundKey, string mouseEnterBackgroundkey, string mouseEnterTextForegroundKey)
        {
            // The handler is attached through the factory, so every Border created from the
            // template gets it, and sender is that Border.
            borderFactory.AddHandler(Border.MouseEnterEvent, new MouseEventHandler((sender, e) =>
            {
                if (sender is not Border border)
                {
                    return;
                }

                //获取持仓数量
                if (Privotec.Sdk.Helpers.FindVisualParent<DataGridRow>(border)?.Item is DataRowView dataRow)
                {
                    string accountId = dataRow["账户编号"].ToString();
                    string contractCode = dataRow["合约号"].ToString();
                    PosSide posSide = PosViewConvert.GetPosSide(dataRow["多空"].ToString());
                    List<StrategyPositionInfo> list = DiyArbiPosManager.Instance.GetPositionInfos(new BrokerAccount(accountId), contractCode, posSide);
                    // Only the first entry's Position is shown, for example "套利持仓3手" for a
                    // Position of 3; with an empty list the tooltip is left as it was.
                    if (list.Any())
                    {
                        border.ToolTip = $"套利持仓{list.First().Position}手";
                    }
                }
                // The hover recolouring runs even when no row is found.
                border.SetResourceReference(Border.BackgroundProperty, mouseEnterBackgroundkey);
                (border.Child as System.Windows.Controls.TextBlock)?.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, mouseEnterTextForegroundKey);
            }));
            // Leaving restores the normal-state keys passed in, undoing the colours set on mouse
            // enter.
            borderFactory.AddHandler(Border.MouseLeaveEvent, new MouseEventHandler((sender, e) =>
            {
                if (sender is not Border border)
                {
                    return;
                }
                border.SetResourceReference(Border.BackgroundProperty, Backgroundkey);
                (border.Child as System.Windows.Controls.TextBlock)?.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, textForegroundKey);
            }));
        }

        /// <summary>
        /// Builds header content: the column name with "↓" appended for Descending, "↑" for
        /// Ascending and nothing when unsorted. Seven names get a question-mark icon with an
        /// explanatory tooltip, and every other name returns a plain string.
        /// </summary>
        private static object GetColumnHeader(ColumnConfig columnConfig, ListSortDirection? sortDirection = null)
        {
            string sortTrim = "";
            if (sortDirection.HasValue)
            {
                sortTrim = ((!(sortDirection == ListSortDirection.Descending)) ? "↑" : "↓");
            }
            // Names are matched exactly and case-sensitively, so a config named "$delta" gets a
            // plain header.
            if (columnConfig.Name.Equals("实时盈亏"))
            {
                string toolTipContent = "实时盈亏是指持有某种套利合约期间，相对于开仓均价产生的实时浮动盈亏。\r\n\r\n由于标准套利合约为自制行情（交易所未直接提供），当两腿合约乘数不同时，可能出现以下特殊情形：\r\n1.若两腿同幅同向波动（如均+2元），套利合约价格没有变化，合约乘数差异会导致实时盈亏变动。\r\n2.当某腿15分钟无成交时，套利合约价格暂停更新，但另一腿价格变化仍会导致实时盈亏变动。\r\n\r\n根据合约参数的异同，计算方式分为以下两类（供参考）：\r\n\r\n1.合约乘数不同的套利合约（多头持仓示例）：\r\n套利合约最新价格=腿1最新价-腿2最新价\r\n实时盈亏 = (腿1最新价 - 腿1开仓均价) * 腿1合约乘数 * 腿1手数－(腿2最新价 - 腿2开仓均价)＊腿2合约乘数* 腿2手数\r\n\r\n2.合约乘数相同的套利合约（多头持仓示例）：\r\n实时盈亏 = (套利合约最新价格 - 入市价差) × 合约乘数 × 手数\r\n注：若持仓无最新价，则使用“昨收价”替代。";
                return GetQuestionIconHeader(columnConfig, sortTrim, toolTipContent);
            }
            if (columnConfig.Name.Equals("$Delta"))
            {
                string toolTipContent2 = "期权持仓可以对冲的现货市值";
                return GetQuestionIconHeader(columnConfig, sortTrim, toolTipContent2);
            }
            if (columnConfig.Name.Equals("1%$Gamma"))
            {
                string toolTipContent3 = "$Gamma：标的合约价格每变动1%，对应$Delta的变化";
                return GetQuestionIconHeader(columnConfig, sortTrim, toolTipContent3);
            }
            if (columnConfig.Name.Equals("$Theta"))
            {
                string toolTipContent4 = "$Theta：到期时间每减少一个自然日，对应期权(组合)市值的变化";
                return GetQuestionIconHeader(columnConfig, sortTrim, toolTipContent4);
            }
            if (columnConfig.Name.Equals("$Vega"))
            {
                string toolTipContent5 = "$Vega：隐含波动率每变动1%，对应期权(组合)市值的变化";
                return GetQuestionIconHeader(columnConfig, sortTrim, toolTipContent5);
            }
            if (columnConfig.Name.Equals("$Rho"))
            {
                string toolTipContent6 = "$Rho：利率每变动1%，对应期权(组合)市值的变化";
                return GetQuestionIconHeader(columnConfig, sortTrim, toolTipContent6);
            }
            if (columnConfig.Name.Equals("权利金"))
            {
                string toolTipContent7 = "权利金：收入或支出权利金的净额(正值表示收入，负值表示支出)";
                return GetQuestionIconHeader(columnConfig, sortTrim, toolTipContent7);
            }

            return columnConfig.Name + sortTrim;
        }

        /// <summary>
        /// Returns a horizontal StackPanel with the text first and the 13×13 icon after it; the
        /// tooltip is set on the icon only, not on the text.
        /// </summary>
        private static StackPanel GetQuestionIconHeader(ColumnConfig columnConfig, string sortTrim, string toolTipContent)
        {
            PrivotecIcon privotecIcon = new PrivotecIcon("GeometryGroup.Question")
            {
                Width = 13,
                Height = 13,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(1.0, 0, 0, 0)
            };
            privotecIcon.ToolTip = toolTipContent;
            System.Windows.Controls.TextBlock orderBlock = new System.Windows.Controls.TextBlock
            {
                Text = columnConfig.Name + sortTrim,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            StackPanel stackPanel2 = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };
            stackPanel2.Children.Add(orderBlock);
            stackPanel2.Children.Add(privotecIcon);
            return stackPanel2;
        }
    }
}
