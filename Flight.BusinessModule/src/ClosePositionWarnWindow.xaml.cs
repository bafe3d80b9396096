/*
 * Dialog that lists, for each broker account, the lots to close against the lots available, and
 * can turn this confirmation off for a product class. InitData builds the grid through
 * GenerateDataGrid and AddRowStyle and adds one DataTable column per column config. It then sizes
 * the grid to the row count, grows the window by that height and fills one row per account. The
 * grid auto-generates its columns from the table, and each column takes its header, width,
 * alignment and visibility from the config with the same name. Closing the window disposes the
 * DataTable.
 */
using Flight.Base;
using Privotec.Cbas;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Flight.Sdk;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    public partial class ClosePositionWarnWindow : DialogWindow, IDisposable
    {
        /// <summary>
        /// The names here must include the three columns InitData writes to, since the DataRow
        /// indexer throws for an unknown column name.
        /// </summary>
        readonly ColumnConfig[] columnConfigs;
        DataTable _dataTable;
        /// <summary>
        /// Resource key passed into every RowValue cell.
        /// </summary>
        readonly string brushkey;
        DataGrid _dataGrid;
        StackPanel _panel;
        ProductClass _productClass;

        //窗体关闭，释放
        void ClosePositionWarnWindow_Closing(object sender, CancelEventArgs e)
        {
            Dispose();
        }

        void InitData(List<Tuple<BrokerAccount, int, int>> infos)
        {
            GenerateDataGrid(columnConfigs, ref _dataGrid);
            // Set after GenerateDataGrid, overriding the Auto value it assigns.
            _dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            foreach (var item in columnConfigs)
            {
                _dataTable.Columns.Add(new DataColumn(item.Name, typeof(RowValue)));
            }
            _dataGrid.ItemsSource = _dataTable.DefaultView;
            // Makes room for the header plus the rows, capped at six row heights: with RowHeight
            // 24, three accounts give 96, and eight give 144 with the rest scrolling.
            _dataGrid.Height = infos.Count > 5 ? (6 * _dataGrid.RowHeight) : ((infos.Count + 1) * _dataGrid.RowHeight);
            this.Height += _dataGrid.Height;
            foreach (var info in infos)
            {
                var row = _dataTable.NewRow();
                // Item1 is the account, Item2 the lots to close, and Item3 the available lots.
                row["账户备注"] = new RowValue(AppService.GetService<ITradeAccountService>().GetAccountName(info.Item1), brushkey);
                row["平仓手数"] = new RowValue((info.Item2).ToString(), brushkey);
                row["可用手数"] = new RowValue((info.Item3).ToString(), brushkey);
                _dataTable.Rows.Add(row);
            }
        }

        static void GenerateDataGrid(ColumnConfig[] columnConfigs, ref DataGrid dataGrid)
        {
            dataGrid.SetFontSizeKey(FontKeys.Smaller);
            dataGrid.RowHeight = 24;
            dataGrid.IsReadOnly = true;
            dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            dataGrid.AutoGenerateColumns = true;
            dataGrid.SelectionMode = DataGridSelectionMode.Single;
            dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            AddRowStyle(dataGrid);
            dataGrid.AutoGeneratingColumn += (sender, e) =>
            {
                // Takes the first config whose Name equals the column name; if none matches,
                // indexing the empty array throws.
                ColumnConfig columnItem = columnConfigs.Where(item => item.Name == e.PropertyName).ToArray()[0];
                DataGridColumnHeader header = new DataGridColumnHeader()
                {
                    Height = 22
                };
                header.SetValue(Control.HorizontalContentAlignmentProperty, columnItem.Horizontal);
                header.SetValue(Control.BorderThicknessProperty, new Thickness(1));
                header.Content = e.PropertyName;
                // The matching config is kept on the header's Tag.
                header.Tag = columnItem;
                DataGridTextColumn column = new DataGridTextColumn()
                {
                    Binding = new Binding(e.PropertyName),
                    Header = header
                };

                Style style = new Style(typeof(TextBlock));
                style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                // Only Left gives left alignment; any other value, Center included, renders
                // right-aligned.
                if (columnItem.Horizontal == HorizontalAlignment.Left)
                {
                    style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                    style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
                else
                {
                    style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                    style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                }
                style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
                // The cell foreground is bound to the same cell value through TableValueConvert.
                Binding binding = new Binding(e.PropertyName);
                binding.Converter = new TableValueConvert() { long_id = 1 };
                var cellStyle = Theme.MakeCellStyleCopy();
                cellStyle.Setters.Add(new Setter(Control.ForegroundProperty, binding));
                column.Width = columnItem.Width;
                column.CellStyle = cellStyle;
                column.ElementStyle = style;
                column.Visibility = columnItem.Visibility;
                e.Column = column;
            };
        }


        static void AddRowStyle(DataGrid dataGrid)
        {
            dataGrid.AlternationCount = 2;
            Style style = new Style(typeof(DataGridRow));
            style.Setters.Add(new Setter() { Property = BackgroundProperty, Value = new DynamicResourceExtension(BrushKeys.F1) });
            // AlternationCount 2 makes row indices alternate 0 and 1, so odd rows get F2 instead
            // of the F1 default.
            Trigger trigger_index = new Trigger() { Property = DataGridRow.AlternationIndexProperty, Value = 1 };
            trigger_index.Setters.Add(new Setter() { Property = BackgroundProperty, Value = new DynamicResourceExtension(BrushKeys.F2) });
            Trigger trigger = new Trigger() { Property = UIElement.IsMouseOverProperty, Value = true };
            trigger.Setters.Add(new Setter() { Property = BackgroundProperty, Value = new DynamicResourceExtension(BrushKeys.T1) });
            style.Triggers.Add(trigger_index);
            // Added last so it takes precedence: a hovered row shows T1 even on an alternate row.
            style.Triggers.Add(trigger);
            dataGrid.RowStyle = style;
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (CkbNoTip.IsChecked == true)
            {
                // Stores the string "false" under this product class before the window closes.
                SettingManager.Instance.SetValue(ConfigureKeys.CloseAvailableConfirm, "false", _productClass);
            }
            // Close raises Closing, whose handler disposes the window.
            this.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposes the DataTable whatever the value of disposing.
            _dataTable.Dispose();
        }
    }
}
