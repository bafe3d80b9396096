/*
 * Shows a table of trade servers from a Counter, measures each server's connection delay in the
 * background, and lets the user pick one. LoadApiInfo turns the counter's ApiInfo list into
 * ApiView objects and then into a DataTable, whose default view feeds a DataGrid that Init builds
 * in code. TestSpeed starts an ApiTestSpeed on a worker thread, and each ConnectResult is posted
 * back to the UI thread to fill the Ping and Note cells. The result marked last re-enables the
 * buttons and raises TestCompleted, which may select the fastest row. The OK button raises Close
 * with the chosen ApiInfo, or with null when no row is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.BusinessModule;
using Privotec.UI;
using Privotec.UI.Controls;


namespace Flight.Product.Controls
{
    public class ApiListWidget : Widget
    {
        private DataGrid dataGrid;
        private Button btnBest;
        private Button btnTest;
        private Button btnOK;
        private Border waitTip;
        /// <summary>
        /// Starts empty so Init can bind the grid before any data is loaded; LoadApiInfo replaces
        /// it with a new table and rebinds, so handlers must always read the current table through
        /// this field.
        /// </summary>
        private DataTable dataTable = new DataTable();
        private List<ApiInfo> _apiInfos = new List<ApiInfo>();
        /// <summary>
        /// Starts true, so the first run that completes after construction picks the fastest row,
        /// whichever button started it.
        /// </summary>
        private bool _isAutoSelect = true;
        /// <summary>
        /// Tester of the latest run, kept so Stop can reach it; each TestSpeed call replaces it
        /// with a new instance.
        /// </summary>
        private ApiTestSpeed _apiTest;


        /// <summary>
        /// Set by LoadApiInfo; TestSpeed and the OK handler read its ApiInfos, so LoadApiInfo must
        /// first run with a valid counter.
        /// </summary>
        public Counter Counter { get; set; }
        /// <summary>
        /// Raised on the UI thread after the result marked last has been applied; the constructor
        /// wires it to the auto-select handler.
        /// </summary>
        private event Action TestCompleted;
        /// <summary>
        /// Carries the chosen ApiInfo, or null when OK is pressed with no row selected.
        /// </summary>
        public event Action<ApiInfo> Close;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ApiListWidget()
        {
            // Init must run before anything else, since it creates the grid, buttons and overlay
            // that every handler uses.
            Init();
            TestCompleted += ApiListWidget_TestCompleted;
        }

        #region event handle

        /// <summary>
        /// Keeps exactly one row's IsSelected true, so the radio column's mark follows the grid's
        /// selection.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A negative index means nothing is selected, for example after the items source is
            // replaced; the marks are then left unchanged.
            if (dataGrid.SelectedIndex < 0) return;

            // Takes the row from the selected item, so the grid's sort order does not matter.
            DataRow dataRow = ((DataRowView)dataGrid.SelectedItem).Row;
            foreach (DataRow row in dataTable.Rows)
            {
                // The cast holds because ListToDt types this column as bool, taken from
                // ApiView.IsSelected.
                if ((bool)row["IsSelected"] && row != dataRow)
                {
                    row["IsSelected"] = false;
                }
            }
            dataRow["IsSelected"] = true;
        }

        /// <summary>
        /// 测速完成
        /// </summary>
        private void ApiListWidget_TestCompleted()
        {
            // Runs only while the flag is set and clears it afterwards, so a later run from the
            // ping button refreshes the numbers without moving the selection; the best-speed
            // button sets the flag again.
            if (_isAutoSelect)
            {
                int minPing = int.MaxValue;
                // Stays 0 when no row has a usable delay, so the first table row is chosen in that
                // case.
                int selectIndex = 0;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    string pingValue = dataTable.Rows[i]["Ping"].ToString();
                    // Empty cells were not tested, and cells starting with '>' are timeouts; both
                    // are skipped.
                    if (string.IsNullOrEmpty(pingValue) || pingValue.StartsWith(">"))
                    {
                        continue;
                    }

                    int ping;
                    // Strips the unit before parsing, so '35ms' gives 35. The strict comparison
                    // keeps the first row on ties: with '35ms', '12ms', '12ms', row index 1 wins.
                    bool support = int.TryParse(pingValue.Replace("ms", ""), out ping);
                    if (!support || ping >= minPing)
                    {
                        continue;
                    }

                    minPing = ping;
                    selectIndex = i;
                }

                // Setting the row's item raises SelectionChanged, which moves the IsSelected mark;
                // the grid may be sorted, so its index need not be the table's.
                dataGrid.SelectedItem = dataTable.DefaultView.Cast<DataRowView>().FirstOrDefault(v => dataTable.Rows.IndexOf(v.Row) == selectIndex);
                this._isAutoSelect = false;
            }
        }

        /// <summary>
        /// Re-enables auto-select before starting, so the fastest row is picked when this run
        /// completes.
        /// </summary>
        private void BtnBest_Click(object sender, RoutedEventArgs e)
        {
            this._isAutoSelect = true;
            TestSpeed();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedIndex < 0)
            {
                Close?.Invoke(null);
                return;
            }
            // The row's ApiID is looked up in the counter's list to return the ApiInfo itself; if
            // no entry matches, Find yields null and Close receives null.
            DataRow dataRow = ((DataRowView)dataGrid.SelectedItem).Row;
            int apiID = Convert.ToInt32(dataRow["ApiID"]);
            ApiInfo apiInfo = Counter.ApiInfos.Find(x => x.ApiID == apiID);
            Close?.Invoke(apiInfo);
        }

        /// <summary>
        /// Starts a run without touching the auto-select flag.
        /// </summary>
        private void BtnTest_Click(object sender, RoutedEventArgs e)
        {
            TestSpeed();
        }

        #endregion


        /// <summary>
        /// Does nothing when the counter or its list is null, leaving the previous Counter and
        /// table in place. Each ApiInfo becomes one row, and the one whose ApiID matches apiInfo is
        /// pre-marked selected, though the grid's own selection is not set.
        /// </summary>
        public void LoadApiInfo(Counter counter, ApiInfo apiInfo)
        {
            if (counter == null || counter.ApiInfos == null)
            {
                return;
            }
            Counter = counter;
            List<ApiView> views = new List<ApiView>();
            foreach (var item in counter.ApiInfos)
            {
                ApiView view = new ApiView();
                view.ApiID = item.ApiID;
                view.ApiName = item.ApiName;

                if (apiInfo != null && apiInfo.ApiID == item.ApiID)
                {
                    view.IsSelected = true;
                }

                // Without a display address, the host is cut out of TradeIP and partly masked.
                if (string.IsNullOrWhiteSpace(item.DisplayIP))
                {
                    string ip = System.Text.RegularExpressions.Regex.Match(item.TradeIP, @"((tcp|ssl)://)?(.*)[:@]\d{1,5}").Groups[3].Value.Trim();
                    Regex regex = new Regex(@"([^.]+)");
                    ip = regex.Replace(ip, "***", 2);
                    view.TradeIP = ip;
                }
                else
                {
                    view.TradeIP = item.DisplayIP;
                }
                views.Add(view);
            }

            // Rebuilding the table drops Ping and Note values from earlier runs, since new views
            // start with their defaults.
            dataTable = ListToDt(views);
            dataGrid.ItemsSource = dataTable.DefaultView;
        }

        /// <summary>
        /// Builds the layout in code: a 408 by 294 grid holding a stack with the data grid on top
        /// and a 57-high button row below.
        /// </summary>
        private void Init()
        {
            Grid mainGrid = new Grid();
            mainGrid.Height = 294;
            mainGrid.Width = 408;
            this.SetBackgroundKey(BrushKeys.F5);

            StackPanel stackPanel = new StackPanel();
            stackPanel.Margin = new Thickness(24, 24, 24, 0);

            stackPanel.Orientation = Orientation.Vertical;
            mainGrid.Children.Add(stackPanel);

            Grid gridTop = new Grid();
            dataGrid = new DataGrid()
            {
                Name = "ApiListWidget",
                Height = 195,
                RowHeaderWidth = 0,
                AutoGenerateColumns = false
            };
            dataGrid.Style = ResourcesManager.Current.TradeResources["dataGridLogin"] as Style;
            dataGrid.CellStyle = ResourcesManager.Current.TradeResources["cellLogin"] as Style;
            dataGrid.RowStyle = ResourcesManager.Current.TradeResources["rowLogin"] as Style;
            dataGrid.ColumnHeaderStyle = ResourcesManager.Current.TradeResources["colHeaderLogin"] as Style;

            Style boldstyle = ResourcesManager.Current.TradeResources["DataGridCheckBoxColumn"] as Style;
            DataTemplate template = new DataTemplate();
            // Cells of the first column are radio buttons, with IsChecked bound to the row's
            // IsSelected column.
            FrameworkElementFactory factoryRadioButton = new FrameworkElementFactory(typeof(RadioButton));
            factoryRadioButton.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            factoryRadioButton.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            factoryRadioButton.SetBinding(RadioButton.IsCheckedProperty, new System.Windows.Data.Binding("IsSelected"));

            template.VisualTree = factoryRadioButton;

            DataGridTemplateColumn templateColumn = new DataGridTemplateColumn();
            templateColumn.Width = 40;
            templateColumn.CellTemplate = template;
            Style contentStyle = ResourcesManager.Current.TradeResources["DataGridTextColumn"] as Style;
            DataGridTextColumn apiNameColumn = new DataGridTextColumn();
            apiNameColumn.Width = 120;
            apiNameColumn.Header = "服务器";
            apiNameColumn.Binding = new System.Windows.Data.Binding("ApiName");
            apiNameColumn.ElementStyle = contentStyle;


            Style normalStyle = new Style();
            normalStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(24, 0, 0, 0)));
            DataGridTextColumn pingColumn = new DataGridTextColumn();
            pingColumn.Width = 100;
            pingColumn.Header = "连接速度";
            pingColumn.Binding = new System.Windows.Data.Binding("Ping");
            pingColumn.ElementStyle = normalStyle;

            Style noteStyle = new Style();
            noteStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(5, 0, 0, 0)));
            noteStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center)); ;
            noteStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center)); ;
            System.Windows.Data.Binding noteBinding = new System.Windows.Data.Binding("Note");
            // The note text's foreground comes from DataColorConverter, which turns the note
            // string into a theme brush.
            noteBinding.Converter = new DataColorConverter(); ;

            noteStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, noteBinding));

            DataGridTextColumn noteColumn = new DataGridTextColumn();
            noteColumn.Width = 100;
            noteColumn.Header = "网络状况";
            noteColumn.Binding = new System.Windows.Data.Binding("Note");
            noteColumn.ElementStyle = noteStyle;

            // This star width replaces the 100 set above, so the note column takes the remaining
            // width.
            noteColumn.Width = new DataGridLength(100, DataGridLengthUnitType.Star);
            dataGrid.Columns.Add(templateColumn);
            dataGrid.Columns.Add(apiNameColumn);
            dataGrid.Columns.Add(pingColumn);
            dataGrid.Columns.Add(noteColumn);

            dataGrid.ItemsSource = dataTable.DefaultView;
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;

            gridTop.Children.Add(dataGrid);

            Grid gridBottom = new Grid();
            gridBottom.Height = 57;

            // Both this button and btnTest are left-aligned; btnTest gets an 88 margin so it sits
            // to the right of this one.
            btnBest = new Button();
            btnBest.HorizontalAlignment = HorizontalAlignment.Left;
            btnBest.Width = 64;
            btnBest.Height = 26;
            btnBest.Content = "测速";
            btnBest.Click += BtnBest_Click;

            this.btnTest = new Button();
            this.btnTest.HorizontalAlignment = HorizontalAlignment.Left;
            this.btnTest.Margin = new Thickness(88, 0, 0, 0);
            this.btnTest.Width = 89;
            this.btnTest.Height = 26;
            this.btnTest.Content = "ping值检测";
            this.btnTest.Click += BtnTest_Click;

            this.btnOK = new Button();
            btnOK.HorizontalAlignment = HorizontalAlignment.Right;
            btnOK.Width = 64;
            btnOK.Height = 26;
            btnOK.Content = "确定";
            btnOK.SetValue(FrameworkElement.StyleProperty, ResourcesManager.Current.TradeResources["BtnDefault"]);
            btnOK.Click += BtnOK_Click;

            gridBottom.Children.Add(btnBest);
            gridBottom.Children.Add(btnTest);
            gridBottom.Children.Add(btnOK);
            stackPanel.Children.Add(gridTop);
            stackPanel.Children.Add(gridBottom);
            this.Content = mainGrid;


            // Overlay shown while a test runs. It is added to gridTop after the data grid so it
            // draws on top, centred, and it starts hidden.
            waitTip = new Border()
            {
                BorderThickness = new Thickness(0),
                Width = 131,
                Height = 31,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Opacity = 0.6,
                CornerRadius = new CornerRadius(4)
            };
            waitTip.SetBackgroundKey(Privotec.UI.BrushKeys.Gray10);
            TextBlock txt = new TextBlock()
            {
                Text = "检测中，请稍后...",
                FontSize = 12,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            txt.SetForegroundKey(Privotec.UI.BrushKeys.Gray1);
            waitTip.Child = txt;
            gridTop.Children.Add(waitTip);
            waitTip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 开始测速
        /// </summary>
        public void TestSpeed()
        {
            // Returns before any UI change when the counter has no servers, so the buttons stay
            // enabled.
            if (Counter.ApiInfos == null || Counter.ApiInfos.Count == 0)
            {
                return;
            }
            WaitBegin();
            foreach (DataRow row in dataTable.Rows)
            {
                // Clears earlier results so only this run's answers show; the note goes back to
                // the same default that ApiView starts with.
                if (!string.IsNullOrEmpty(row["Ping"].ToString()))
                {
                    row["Ping"] = "";
                    row["Note"] = "未知";
                }
            }

            // A new tester is created for each run; its ConnectResult fires off the UI thread,
            // because Start runs on the thread pool.
            _apiTest = new ApiTestSpeed(Counter);
            _apiTest.ConnectResult += _apiTest_ConnectResult;
            System.Threading.Tasks.Task.Run(() =>
            {
                _apiTest.Start();
            });
        }

        /// <summary>
        /// apiId is the ApiID, delay the time in ms with a negative value for a timeout, and isLast
        /// marks the last result. The result is applied on the UI thread, since it touches the
        /// bound rows and the buttons.
        /// </summary>
        private void _apiTest_ConnectResult(int apiId, int delay, bool isLast)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Compares as strings because the cell holds a boxed int; every row with that
                    // ApiID is updated.
                    if (dr["ApiID"].ToString() == apiId.ToString())
                    {
                        // A negative delay shows as '>999ms', the form the auto-select loop treats
                        // as a timeout; a delay of 45 shows as '45ms'.
                        dr["Ping"] = delay < 0 ? ">999ms" : delay.ToString() + "ms";
                        dr["Note"] = GetSpeedNote(delay);
                    }
                }
                // Only the result marked last ends the wait state and triggers auto-select.
                if (isLast)
                {
                    // 测速完成
                    WaitEnd();
                    TestCompleted();
                }
            }));
        }

        /// <summary>
        /// Maps a delay to a note: negative gives the timeout note, 0 to 80 the fast note, 81 to
        /// 300 the normal note, and above 300 the congested note. For example, 80 is fast and 81 is
        /// normal.
        /// </summary>
        private string GetSpeedNote(int costMs)
        {
            if (costMs < 0)
            {
                return "超时";
            }
            if (costMs <= 80)
            {
                return "高速";
            }
            if (costMs <= 300)
            {
                return "一般";
            }
            return "拥堵";
        }

        /// <summary>
        /// Disables all three buttons so no second run or confirmation starts mid-test, and shows
        /// the overlay; WaitEnd undoes both.
        /// </summary>
        private void WaitBegin()
        {
            btnBest.IsEnabled = false;
            btnTest.IsEnabled = false;
            btnOK.IsEnabled = false;
            waitTip.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stops the latest tester if one was started; it does not reset the buttons or the
        /// overlay.
        /// </summary>
        public void Stop()
        {
            if (_apiTest != null)
            {
                _apiTest.Stop();
            }
        }

        private void WaitEnd()
        {
            btnBest.IsEnabled = true;
            btnTest.IsEnabled = true;
            btnOK.IsEnabled = true;
            waitTip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Creates one column per public property of T, named and typed after it, then loads one
        /// row per element with values in the same property order. LoadDataRow with true accepts
        /// each row at once, and an empty collection yields columns but no rows.
        /// </summary>
        public DataTable ListToDt<T>(IEnumerable<T> collection)
        {
            var props = typeof(T).GetProperties();
            var dt = new DataTable();
            dt.Columns.AddRange(props.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());
            if (collection.Count() > 0)
            {
                for (int i = 0; i < collection.Count(); i++)
                {
                    ArrayList tempList = new ArrayList();
                    foreach (PropertyInfo pi in props)
                    {
                        object obj = pi.GetValue(collection.ElementAt(i), null);
                        tempList.Add(obj);
                    }
                    object[] array = tempList.ToArray();
                    dt.LoadDataRow(array, true);
                }
            }
            return dt;
        }
    }
}
