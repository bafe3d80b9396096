/*
 * Builds a captionless, draggable window that lists quote-request records fetched through the
 * trade caller service for the main broker account. The constructor first lets QueryConfigsManager
 * adjust the shared column configs and the sort state, then builds the layout, then creates the
 * DataTable columns from those same configs. The column names BuildRow writes to must therefore
 * match the config names. A refresh runs when the window becomes visible, unless the app is
 * embedding, and when the refresh button is clicked. Each successful, non-empty fetch is sorted
 * newest first and replaces every row of the table, which the grid shows through its default view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.BusinessModule;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class QryForQuoteWindow : TradeWindow
    {
        public FlightSystemButton closeButton;
        private DataGrid dataGrid;

        private DataTable _dataTable;
        private string sortedColumnID;
        private bool sortDirectionAscending;

        /// <summary>
        /// These static configs are shared by every instance. Each Name becomes both a DataTable
        /// column name and the key BuildRow writes to. The hidden ID 0 column is never filled by
        /// BuildRow, so its cells stay DBNull.
        /// </summary>
        private static readonly ColumnConfig[] columnConfigs = new ColumnConfig[5]
        {
            new ColumnConfig()
            {
                ID = 0,
                Name = "编号",
                ColumnType = ColumnType.TextColumn,
                Visibility = Visibility.Collapsed,
            },
            new ColumnConfig() {ID = 1, Name = "询价时间", Width = 65, ColumnType = ColumnType.TextColumn, Horizontal = HorizontalAlignment.Left,},
            new ColumnConfig() {ID = 2, Name = "合约代码", Width = 100, ColumnType = ColumnType.TextColumn, Horizontal = HorizontalAlignment.Left},
            new ColumnConfig() {ID = 3, Name = "交易所", Width = 60, ColumnType = ColumnType.TextColumn, Horizontal = HorizontalAlignment.Left},
            new ColumnConfig() {ID = 4, Name = "状态", Width = 258, ColumnType = ColumnType.TextColumn, Horizontal = HorizontalAlignment.Left},
        };

        private readonly string widgetConfigKey;

        public QryForQuoteWindow(Window parentWin, string configKey) : base(false)
        {
            closeButton = new FlightSystemButton();
            closeButton.ButtonType = FlightSystemButtonType.CloseButton;
            dataGrid = new DataGrid { Name = "QryForQuoteWidget" };
            _dataTable = new DataTable();

            sortDirectionAscending = true;
            widgetConfigKey = configKey;
            // Both values are passed by ref, so a stored configuration for this key can replace
            // the default unsorted, ascending state set just above.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.ForQuoteWindow, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);
            Width = 520;
            Height = 380;
            HideCaptionBar();
            Owner = parentWin;
            SetShowInTaskbar(false);
            Title = "询价记录";
            // The window is centred over the main window's size, and Math.Max keeps it from going
            // off the left or top edge. For example, a 1000x700 main window gives Left
            // (1000-520)/2 = 240 and Top (700-380)/2 = 160. A 400-wide main window gives Left 0.
            Left = Math.Max((Application.Current.MainWindow.Width - Width) / 2, 0);
            Top = Math.Max((Application.Current.MainWindow.Height - Height) / 2, 0);
            Left = Left < 0 ? 0 : Left;
            Top = Top < 0 ? 10 : Top;
            EnableDragging();
            InitView();
            InitGrid();
            // The parentWin passed in is only the owner until Loaded fires; the handler then makes
            // the application's main window the owner.
            this.Loaded += QryForQuoteWindow_Loaded;

            this.IsVisibleChanged += QryForQuoteWindow_IsVisibleChanged;
        }

        private void QryForQuoteWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Owner = Application.Current.MainWindow;
        }

        private async void QryForQuoteWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }

            // The refresh runs only when the window turns visible, not when it is hidden.
            if ((bool)e.NewValue)
            {
                await ReRefresh().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        private void InitGrid()
        {
            // This runs after UpdateDataGridColumnConfigs, so the grid is generated from the
            // adjusted configs.
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid);
            foreach (var item in columnConfigs)
            {
                // Every column holds RowValue objects rather than plain strings, so each cell
                // carries its text together with a foreground brush key.
                _dataTable.Columns.Add(new DataColumn(item.Name, typeof(RowValue)));
            }

            dataGrid.ItemsSource = _dataTable.DefaultView;
            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // The grid's columns are registered under widgetConfigKey once they have been
            // generated from the DataView.
            QueryConfigsManager.Instance.AddDataGridInDictionary(widgetConfigKey, dataGrid.Columns);
        }

        private void InitView()
        {
            var grid = new DockPanel();
            grid.SetBackgroundKey(Privotec.UI.BrushKeys.F1);

            var gridItems = new Grid();
            gridItems.AddRows(new GridLength(30), new GridLength(1, GridUnitType.Star));
            gridItems.SetBackgroundKey(Privotec.UI.BrushKeys.F1);
            gridItems.SetResourceReference(ForegroundProperty, Privotec.UI.BrushKeys.C1);

            // LastChildFill is off, so the close button docked right stays at the right edge
            // instead of stretching over the space between it and the title.
            var topDockPanel = new DockPanel { Height = 30, LastChildFill = false };
            topDockPanel.SetBackgroundKey(Privotec.UI.BrushKeys.F1);
            var imgSource = FlightWindowCaptionBar.CreateIconImageSource();
            var image = new Image()
            {
                Source = imgSource,
                Width = 24,
                Height = 24,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 3, 5, 3),
            };
            var titleLabel = new Label
            {
                Content = "期权询价记录",
                FontWeight = FontWeights.ExtraBold,
                VerticalAlignment = VerticalAlignment.Center,
            };

            topDockPanel.AddChildFLight(image, Dock.Left);
            topDockPanel.AddChildFLight(titleLabel, Dock.Left);
            topDockPanel.AddChildFLight(closeButton, Dock.Right);
            closeButton.Click += CloseButton_Click;
            grid.AddChildFLight(topDockPanel, Dock.Top);
            var placeHolder = new StackPanel()
            {
                Height = 40,
                Margin = new Thickness(10, 5, 5, 5),
            };
            var btnRefresh = new Button()
            {
                Width = 80, Height = 28, Content = "刷新", HorizontalAlignment = HorizontalAlignment.Left
            };
            btnRefresh.Click += BtnRefresh_Click;
            placeHolder.Children.Add(btnRefresh);
            grid.AddChildFLight(placeHolder, Dock.Bottom);
            var contentGrid = new Grid();

            var border = new Border { BorderThickness = new Thickness(1), Margin = new Thickness(10, 5, 10, 5) };
            border.SetBorderBrushKey(Privotec.UI.BrushKeys.L1);
            border.Child = dataGrid;
            dataGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            contentGrid.Children.Add(border);
            // The DockPanel's last child is added without a Dock value and fills whatever space
            // the top bar and bottom button strip leave.
            grid.Children.Add(contentGrid);
            Content = grid;

        }

        private async void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            await ReRefresh().ConfigureAwait(false);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region 数据刷新

        private async Task ReRefresh()
        {
            // The query is made for the main broker account only.
            var rest = await AppService.GetService<ITradeCallerService>().GetForQuote(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            // On failure the error is logged and shown, and the rows already in the table are
            // kept.
            if (rest.IsError)
            {
                LogHelper.Trade.LogError(rest.ErrorMsg);
                MessageTip.SetError("查询询价记录失败", rest.ErrorMsg);
                return;
            }

            // An empty or null result returns early, so the grid keeps its previous rows rather
            // than being cleared.
            if (rest.Data == null || rest.Data.Count == 0)
            {
                return;
            }

            // Sorting by InsertTime descending puts the newest request in the first row.
            rest.Data = rest.Data.OrderByDescending(x => x.InsertTime).ToList();
            UpdateDataTable(rest.Data);
        }

        private void UpdateDataTable(List<ForQuoteInfo> infos)
        {
            if (infos == null || infos.Count == 0) return;
            // BeginLoadData suspends notifications, index upkeep and constraint checks until
            // EndLoadData, so the clear and the adds are applied as one batch.
            _dataTable.BeginLoadData();
            if (_dataTable.Rows != null && _dataTable.Rows.Count > 0)
            {
                _dataTable.Rows.Clear();
            }
            foreach (var item in infos)
            {
                var row = BuildRow(item);
                _dataTable.Rows.Add(row);
            }
            _dataTable.EndLoadData();
        }

        /// <summary>
        /// The row comes from NewRow, so it has this table's schema but is not yet in the table.
        /// The caller adds it.
        /// </summary>
        private DataRow BuildRow(ForQuoteInfo info)
        {
            DataRow dataRow = _dataTable.NewRow();
            var foreground = Privotec.UI.BrushKeys.C1;
            // The time is formatted as 24-hour time with no date, for example 14:05:09.
            dataRow["询价时间"] = new RowValue(info.InsertTime.ToString("HH:mm:ss"), foreground);
            dataRow["合约代码"] = new RowValue(info.Symbol, foreground);
            dataRow["交易所"] = new RowValue(info.Exchange.GetEnumDescription(), foreground);
            // The status description is used only when StatusMsg is null. An empty StatusMsg is
            // shown as it is.
            dataRow["状态"] = new RowValue(info.StatusMsg ?? info.ForQuoteStatus.GetDescription(), foreground);
            return dataRow;
        }

        #endregion
    }
}
