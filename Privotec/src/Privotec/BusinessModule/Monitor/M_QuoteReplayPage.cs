/*
 * Shows quote replay packages captured from every open replay window in a virtualized list, with a
 * detail view of the selected package. The push and request callbacks append each incoming package
 * to a shared list under a lock. When a period filter is active, matching packages are also added
 * to a second list. A scroll manager bound to a separate scrollbar picks the first visible
 * position. The FirstIndex setter clamps that position and copies one window of packages into a
 * fixed set of table rows. Selecting a row reads its stored list position, and the detail grids
 * and text box are rebuilt from that package.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Core.Data;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Sdk.QuoteReplay;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Privotec.BusinessModule.Monitor
{
    /// <summary>
    /// 回放行情查看界面
    /// </summary>
    internal class M_QuoteReplayPage : UserControl, IDisposable
    {
        #region UI

        #region panel
        /// <summary>
        /// The grid shows exactly _viewRowCount rows of _packageTable. Scrolling rewrites those
        /// rows in place instead of binding the grid to the full package list.
        /// </summary>
        private DataGridHotKeyControl _packageGrid = new() { MinWidth = 400, HeadersVisibility = DataGridHeadersVisibility.Column, EnableRowVirtualization = true, IsReadOnly = true };
        private readonly DataTable _packageTable = new();
        private readonly ScrollBar _leftScrollBar = new();
        /// <summary>
        /// Holds the scroll position, maximum and viewport size. The scrollbar binds to these, and
        /// every scroll path (wheel, keys, scrollbar, new data) goes through this manager.
        /// </summary>
        private readonly MonitorScrollBarManger _leftManger = new();
        #endregion

        private NomalBtn _btnClear = new NomalBtn()
        {
            Content = "清空",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center
        };

        private NomalBtn _btnStop = new NomalBtn()
        {
            Content = "停止",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center
        };

        private TextBox _requestStringTextBox = new TextBox { Height = 100, AcceptsReturn = true };
        private readonly DataGrid _responseTableDataGrid;
        private readonly DataGrid _responseTimeTableDataGrid;
        /// <summary>
        /// Tab order matters: the table tab is added first, so setting SelectedIndex to 0 in
        /// UpdateDetailView brings the raw table forward.
        /// </summary>
        private PrivotecTabControl _responseTab { get; } = new();
        private TextBox _responseXmlTextBox;
        private Label _filterLab;
        private ComboBox _filterBox;
        private NomalBtn _btnAutoPause = new NomalBtn()
        {
            Content = "设置自动暂停时长",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center
        };

        private TextBox _autoPauseTextBox = new TextBox { Height = 20, Width = 30, Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };

        #endregion

        #region member
        /// <summary>
        /// Every received package in arrival order. Guarded by _sync because the replay callbacks
        /// also append to it.
        /// </summary>
        private List<QuoteReplayDataModel> _replayDataList = new List<QuoteReplayDataModel>();
        /// <summary>
        /// Subset of _replayDataList whose period string equals _filterString. It is kept current
        /// only while a filter is selected, and is rebuilt from scratch when the filter changes.
        /// </summary>
        private List<QuoteReplayDataModel> _replayFilterDataList = new List<QuoteReplayDataModel>();
        private QuoteReplayManager.ReplayCallBackEvent _dataCallback;
        private QuoteReplayManager.ReplayDataRequestCallback _requestCallback;
        /// <summary>
        /// Number of data rows that fit in the grid's current height, set by
        /// PackageGrid_SizeChanged. It is zero until the first size change.
        /// </summary>
        private int _viewRowCount;
        private bool _isStopCatch = false;//是否停止捕获
        /// <summary>
        /// Lock for both lists, _firstIndex and the filter state shared between the UI thread and
        /// the replay callbacks.
        /// </summary>
        private object _sync = new object();
        private int _firstIndex;
        /// <summary>
        /// Start position in the active list of the first visible row. Setting it clamps to the
        /// range from 0 to Count minus _viewRowCount and redraws the rows. Example: 50 items and 20
        /// rows allow 0 to 30, so 45 becomes 30 and -3 becomes 0. With only 5 items, Count minus
        /// _viewRowCount is -15, so the result is 0.
        /// </summary>
        public int FirstIndex
        {
            get { return _firstIndex; }
            set
            {
                lock (_sync)
                {
                    if (_isFilterCombox)
                    {
                        _firstIndex = Math.Max(0, Math.Min(value, _replayFilterDataList.Count - _viewRowCount));
                        ShowDataToView(_firstIndex, _replayFilterDataList);
                    }
                    else
                    {
                        _firstIndex = Math.Max(0, Math.Min(value, _replayDataList.Count - _viewRowCount));
                        ShowDataToView(_firstIndex, _replayDataList);
                    }
                }
            }
        }
        /// <summary>
        /// True while a specific period is chosen. It decides which list FirstIndex, the detail
        /// views and the scroll maximum use.
        /// </summary>
        private bool _isFilterCombox = false;
        /// <summary>
        /// Text before the first '=' of the selected filter item. It is compared with each
        /// package's period string.
        /// </summary>
        private string _filterString = string.Empty;
        /// <summary>
        /// Position in the active list, not a grid row number. It is reset to -1 whenever the
        /// active list changes, because old positions no longer refer to the same package.
        /// </summary>
        private int _currentSelectedIndex = -1;//选中的item索引
        #endregion

        /// <summary>
        /// The finalizer passes false, so Dispose(bool) skips unsubscribing and disposing the table
        /// on this path.
        /// </summary>
        ~M_QuoteReplayPage()
        {
            Dispose(false);
        }

        public M_QuoteReplayPage()
        {
            // 分页
            _responseTableDataGrid = new DataGrid() { IsReadOnly = true };
            // Detail view that shows the date_time field as formatted text. It is filled only when
            // it becomes visible, through TimerTagVisibleChanged.
            _responseTimeTableDataGrid = new DataGrid() { IsReadOnly = true };
            _responseXmlTextBox = new TextBox() { TextWrapping = TextWrapping.Wrap, IsReadOnly = true };

            //过滤的pannel
            _filterLab = new Label()
            {
                Content = "过滤：",
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };

            // Items are added below: first an all-packages entry at index 0, then one entry per
            // period. SelectionChanged treats index 0 as "no filter".
            _filterBox = new ComboBox()
            {
                MinWidth = 150,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(2, 0, 5, 0)
            };

            TabItem xmlTab = new TabItem() { Header = "以Xml展示", Content = _responseXmlTextBox };
            TabItem tableTab = new TabItem() { Header = "以表格展示", Content = _responseTableDataGrid };
            TabItem timeTableTab = new TabItem() { Header = "以表格展示（时间戳转换为时间显示）", Content = _responseTimeTableDataGrid };

            //兼容lean
            _responseTimeTableDataGrid.IsVisibleChanged += this.TimerTagVisibleChanged;


            // Table tab first, XML second, time-converted table third.
            _responseTab.Items.Add(tableTab);
            _responseTab.Items.Add(xmlTab);
            _responseTab.Items.Add(timeTableTab);

            // 主体
            DockPanel mainDP = new DockPanel() { LastChildFill = true };

            // 标题栏
            DockPanel TitleDP = new DockPanel() { LastChildFill = false };
            // Title bar: capture toggle, clear, auto-pause controls on the left and the period
            // filter on the right.
            TitleDP.SetResourceReference(Control.BackgroundProperty, BrushKeys.F3);
            TitleDP.AddChild(_btnStop, Dock.Left);
            TitleDP.AddChild(_btnClear, Dock.Left);
            TitleDP.AddChild(_btnAutoPause, Dock.Left);
            TitleDP.AddChild(_autoPauseTextBox, Dock.Left);
            TitleDP.AddChild(_filterBox, Dock.Right);
            TitleDP.AddChild(_filterLab, Dock.Right);
            _btnAutoPause.Click += BtnAutoPause_Click;
            _btnClear.Click += (object sender, RoutedEventArgs e) => Clear();
            // Toggles capture. Stopping unsubscribes from every replay window, and restarting
            // subscribes again. The label then shows the action the next click will take.
            _btnStop.Click += (object sender, RoutedEventArgs e) =>
            {
                if (_isStopCatch)
                {
                    Start();
                    _btnStop.Content = "停止";
                }
                else
                {
                    Stop();
                    _btnStop.Content = "开启";
                }

                _isStopCatch = !_isStopCatch;
            };

            // Index 0 stands for no filtering; FilterBox_SelectionChanged checks the index, not
            // this text.
            ComboBoxItem all = new ComboBoxItem { Content = "全部" };
            all.SetForegroundKey(BrushKeys.DataFieldValue);
            _filterBox.Items.Add(all);

            List<Period> displayPeriods = CommonHelpers.GetShowPeriods(true);

            // Makes sure the bad-value period and the trend period can be filtered even when the
            // shared period list omits them.
            if (!displayPeriods.Contains(Period._bad_value))
            {
                displayPeriods.Add(Period._bad_value);
            }
            if (!displayPeriods.Contains(QuoteReplayManager.TrendPeriod))
            {
                displayPeriods.Add(QuoteReplayManager.TrendPeriod);
            }
            foreach (Period p in displayPeriods)
            {
                int periods = p.GetRealId();
                if (periods.Equals(12288))//lean保月周数据从12288变为12289
                {
                    periods = 12289;
                }
                // Label format is "id=name". The filter later keeps only the id part, so a package
                // matches when its period string equals that id, including the remapped one above.
                ComboBoxItem item = new ComboBoxItem { Content = (periods + "=" + p.name) };
                _filterBox.Items.Add(item);
            }

            // Selection is set before the handler is attached, so this initial choice does not
            // trigger a rebuild.
            _filterBox.SelectedIndex = 0;
            _filterBox.SelectionChanged += FilterBox_SelectionChanged;

            // PackageGrid + scrollBar
            DockPanel leftDP = new DockPanel();
            leftDP.AddChild(_packageGrid, Dock.Left);
            leftDP.AddChild(_leftScrollBar, Dock.Right);
            // Wheel scrolling is handled by the scroll manager, because the grid's own scrollbar
            // is hidden and the grid holds only one page of rows.
            leftDP.PreviewMouseWheel += LeftPanle_PreviewMouseWheel;

            // 数据查看
            DockPanel rightDP = new DockPanel() { LastChildFill = true };
            rightDP.SetBackgroundKey(BrushKeys.F3);
            rightDP.AddChild(_requestStringTextBox, Dock.Top);
            rightDP.AddChild(_responseTab, Dock.Top);

            // 按钮栏
            DockPanel btnDP = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
            mainDP.AddChild(TitleDP, Dock.Top);
            mainDP.AddChild(btnDP, Dock.Bottom);
            mainDP.AddChild(leftDP, Dock.Left);
            mainDP.AddChild(rightDP, Dock.Right);
            mainDP.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            // Sets up the columns and bindings before the grid is placed in the tree, so the
            // columns are generated from a complete table.
            InitDataGrid();
            Content = mainDP;

            // The same delegate instances are kept so that Stop can unsubscribe exactly what Start
            // subscribed.
            _dataCallback = new QuoteReplayManager.ReplayCallBackEvent(HandleReplayPushed);
            _requestCallback = new QuoteReplayManager.ReplayDataRequestCallback(HandleRequestReplayData);
            Loaded += M_QuoteReplayPage_Loaded;
        }

        /// <summary>
        /// 当过滤combobox改变后的reload
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the active list for the new filter and jumps to its end. The filter text is
            // read before the lock. An item without '=' yields its whole content, which only
            // matters for index 0, where filtering is off.
            ComboBoxItem currentSelected = (e.Source as ComboBox)?.SelectedValue as ComboBoxItem;
            _filterString = currentSelected?.Content.ToString()?.Split('=').FirstOrDefault();
            lock (_sync)
            {
                _currentSelectedIndex = -1;
                if (_filterBox.SelectedIndex == 0)
                {
                    _isFilterCombox = false;
                    _leftManger.maximum = _replayDataList.Count;

                }
                else
                {
                    // The filtered list is rebuilt from the full list, so packages that arrived
                    // while no filter was active are included.
                    _replayFilterDataList.Clear();
                    foreach (QuoteReplayDataModel i in _replayDataList)
                    {
                        if (i.period.ToString().Equals(_filterString))
                        {
                            _replayFilterDataList.Add(i);
                        }
                    }
                    _isFilterCombox = true;
                    _leftManger.maximum = _replayFilterDataList.Count;
                }

                // Reassigning FirstIndex runs the setter again, which re-clamps against the new
                // list and redraws the visible rows.
                if (FirstIndex == _leftManger.maximum)
                {
                    FirstIndex = (int)_leftManger.maximum;
                }
                // Moves the scroll position to the bottom, so the view shows the newest packages
                // of the chosen list.
                _leftManger.value = (int)_leftManger.maximum;
            }
        }
        private void BtnAutoPause_Click(object sender, RoutedEventArgs e)
        {
            // Targets only the first replay window reported by the manager.
            long replayHandle = QuoteReplayManager.GetCurrentWindowReplayHandle(QuoteReplayManager.GetAllReplayWindowIds().FirstOrDefault());

            long seconds = 0;
            // Text that fails to parse leaves seconds at 0, so empty, non-numeric and non-positive
            // entries are all ignored by the check below.
            long.TryParse(_autoPauseTextBox.Text.Trim(), out seconds);
            if (seconds <= 0)
            {
                return;
            }
            QuoteReplayHelper.SetAutoPauseTimerDuration(replayHandle, seconds);
        }

        private void M_QuoteReplayPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes once the page is loaded, and the handler detaches itself. Reloading the
            // page therefore does not subscribe again; later starts come from the stop button.
            this.Start();
            Loaded -= M_QuoteReplayPage_Loaded;
        }

        /// <summary>
        /// Acts only when the time tab becomes visible, rebuilding its table from the currently
        /// selected package. Hiding it leaves the previous content in place.
        /// </summary>
        private void TimerTagVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue)
            {
                if (_currentSelectedIndex == -1)
                {
                    return;
                }
                // The selection is copied first, and the package is looked up under the lock in
                // the same list the grid rows were drawn from. Out-of-range positions are ignored.
                int selection = _currentSelectedIndex;

                QuoteReplayDataModel newData;
                lock (_sync)
                {
                    List<QuoteReplayDataModel> toShow = _isFilterCombox ? _replayFilterDataList : _replayDataList;
                    if (selection >= toShow.Count)
                    {
                        return;
                    }
                    newData = toShow[selection];
                }

                if (newData.ReplayData == null ||
                    newData.ReplayData.ReplayData == null ||
                    newData.ReplayData.ReplayData.Count <= 0
                    )
                {
                    this._responseTimeTableDataGrid.ItemsSource = null;
                    return;
                }
                // The outer sorted list groups packs by key, and each inner dictionary becomes one
                // row.
                SortedList<long, List<Dictionary<int, object>>> cacheList = newData.ReplayData.ReplayData;
                DataTable resultTable = new DataTable();

                foreach (KeyValuePair<long, List<Dictionary<int, object>>> one in cacheList)
                {
                    foreach (Dictionary<int, object> pack in one.Value)
                    {
                        Dictionary<QuoteField, FieldValue> packDictionary = QuoteReplayManager.ConvertToQuoteDictionary(pack);
                        DataRow dataRow = resultTable.NewRow();
                        foreach (QuoteField field in packDictionary.Keys)
                        {
                            // Column names combine field id and display name. Columns are added
                            // the first time a field appears, so packs with different field sets
                            // share one table, and absent cells stay empty.
                            string displayMessage = $"{field.FieldID} {field.DisplayName}";
                            if (!resultTable.Columns.Contains(displayMessage))
                            {
                                resultTable.Columns.Add(displayMessage);
                            }

                            if (field.Equals(QuoteFields.date_time))
                            {
                                // date_time is treated as a Unix timestamp and shown as local
                                // text; every other field is shown through its string value.
                                string datetime = packDictionary[field].ValueAsInt64().UnixTimeStampToDateTime().ToString("yyyy/MM/dd HH:mm:ss");
                                dataRow[displayMessage] = datetime;
                            }
                            else
                            {
                                dataRow[displayMessage] = packDictionary[field].ValueAsString();
                            }
                        }
                        resultTable.Rows.Add(dataRow);
                    }
                }
                this._responseTimeTableDataGrid.ItemsSource = resultTable.DefaultView;
            }

        }

        /// <summary>
        /// Each wheel notch moves three rows, whatever the size of the delta.
        /// </summary>
        private void LeftPanle_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)        //上
            {
                _leftManger.prior(3);
            }
            else if (e.Delta < 0) //下
            {
                _leftManger.next(3);
            }
            // At the bottom the event is left unhandled so an enclosing scroll viewer can take
            // over.
            if (_leftManger.value == _leftManger.actual_maximum)
            {
                return;//滑动到底端时，允许主窗体滑动
            }
            e.Handled = true;
        }

        #region init
        private void InitDataGrid()
        {
            // Column names here must match the keys used in AutoGeneratingColumn and
            // ShowDataToView. "Index" holds the list position that selection handling reads back.
            _packageTable.Columns.Add("Index");
            _packageTable.Columns.Add("回放句柄");
            _packageTable.Columns.Add("交易日");
            _packageTable.Columns.Add("市场");
            _packageTable.Columns.Add("代码");
            _packageTable.Columns.Add("周期");

            _packageGrid.AutoGeneratingColumn += (sender, e) =>
            {
                DataGridColumnHeader header = new DataGridColumnHeader
                {
                    Content = e.PropertyName,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Height = 23
                };
                DataGridTextColumn newColumn = new DataGridTextColumn
                {
                    Binding = new System.Windows.Data.Binding(e.PropertyName),
                    Header = header
                };
                Style elementStyle = new Style(typeof(TextBlock));
                elementStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));
                switch (e.PropertyName)
                {
                    case "回放句柄":
                        newColumn.Width = 50;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "市场":
                    case "代码":
                    case "周期":
                        newColumn.Width = 60;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "交易日":
                        newColumn.Width = 70;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "Index":
                        newColumn.Visibility = Visibility.Visible;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                    default:
                        break;
                }
                newColumn.ElementStyle = elementStyle;
                e.Column = newColumn;
            };
            _packageGrid.CanUserSortColumns = false;
            _packageGrid.IsReadOnly = true;
            // The built-in scrollbar is hidden because the grid holds only one page;
            // _leftScrollBar stands in for it.
            _packageGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _packageGrid.ItemsSource = _packageTable.DefaultView;
            _packageGrid.SizeChanged += PackageGrid_SizeChanged;
            _packageGrid.SelectionMode = DataGridSelectionMode.Single;

            _packageGrid.SelectionChanged += (sender, args) =>
            {
                this.UpdateSelectIndex();
            };
            // Arrow keys at the edge of the page scroll the list instead of moving the selection
            // out of the grid.
            _packageGrid.PreviewKeyDownAction += this.PackageGrid_PreviewKeyDownAction;

            //treeScroll
            _leftScrollBar.DataContext = _leftManger;
            _leftScrollBar.Orientation = Orientation.Vertical;
            _leftScrollBar.SmallChange = 1;

            // visibility
            Binding binding = new System.Windows.Data.Binding("visibility");
            _leftScrollBar.SetBinding(VisibilityProperty, binding);
            // value
            binding = new System.Windows.Data.Binding("value") { Mode = BindingMode.TwoWay };
            _leftScrollBar.SetBinding(RangeBase.ValueProperty, binding);
            // viewport_size
            binding = new System.Windows.Data.Binding("viewport_size");
            _leftScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, binding);
            // maximum
            binding = new System.Windows.Data.Binding("maximum");
            _leftScrollBar.SetBinding(RangeBase.MaximumProperty, binding);
            // Any scrollbar value change, including one coming through the two-way binding, moves
            // the visible window.
            _leftScrollBar.ValueChanged += (sender, e) =>
            {
                this.FirstIndex = (int)e.NewValue;
            };
        }

        private void PackageGrid_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            // Up on the first row scrolls one row up. The selection stays on grid row 0, which now
            // holds another package, so the selected position is read again from the Index column.
            if (e.Key == Key.Up && _packageGrid.SelectedIndex == 0)
            {
                _leftManger.prior(1);
                this.UpdateSelectIndex();
                e.Handled = true;
                return;
            }

            // Down on the last visible row scrolls one row down and re-reads the selection the
            // same way.
            if (e.Key == Key.Down && _packageGrid.SelectedIndex == this._viewRowCount - 1)
            {
                _leftManger.next(1);
                this.UpdateSelectIndex();
                e.Handled = true;
            }

        }

        /// <summary>
        /// Works out how many rows fit. The header is taken as 23 pixels, then the real row height
        /// replaces the divisor if a row is already laid out. Example: height 483 leaves 460, and
        /// rows of 23 give 20 visible rows.
        /// </summary>
        private void PackageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double headerHeight = 23;
            double otherHeight = e.NewSize.Height - headerHeight;

            DataGridRow dataRow = this.GetFirstVisualChild<DataGridRow>();
            if (dataRow != null && dataRow.ActualHeight > 0)
            {
                headerHeight = dataRow.ActualHeight;
            }

            _viewRowCount = Math.Max(0, (int)(otherHeight / headerHeight));
            // Adds or removes blank table rows until the table holds exactly one row per visible
            // slot.
            while (_packageTable.Rows.Count < _viewRowCount)
            {
                _packageTable.Rows.Add();
            }
            while (_packageTable.Rows.Count > _viewRowCount)
            {
                _packageTable.Rows.RemoveAt(_packageTable.Rows.Count - 1);
            }
            _leftManger.viewport_size = _viewRowCount;
            // Re-applies the current scroll position so the resized set of rows is refilled and
            // clamped.
            FirstIndex = (int)_leftManger.value;
        }

        /// <summary>
        /// 上下键切换时，更新选中的item索引
        /// </summary>
        private void UpdateSelectIndex()
        {
            // Padding rows hold an empty Index, so the parse fails and clicks on them change
            // nothing. Reselecting the same position skips the rebuild.
            if (this._packageGrid.SelectedIndex < 0)
            {
                return;
            }
            DataRowView rowData = this._packageGrid.SelectedItem as DataRowView;

            int index = -1;

            if (rowData == null)
            {
                return;
            }

            if (!int.TryParse(rowData["Index"].ToString(), out index))
            {
                return;
            }

            if (index == -1 || index == this._currentSelectedIndex)
            {
                return;
            }

            this._currentSelectedIndex = index;
            this.UpdateDetailView(this._currentSelectedIndex);
        }

        /// <summary>
        /// Builds the raw table tab from the package's int-keyed field dictionaries, one row per
        /// inner dictionary. Values are stored as given in read-only string columns. A package
        /// without data clears the grid. The XML box is cleared in both cases.
        /// </summary>
        private void UpdateDetailView(QuoteReplayDataModel pack)
        {
            if (pack.ReplayData != null &&
                pack.ReplayData.ReplayData != null)
            {
                DataTable table = new DataTable();

                foreach (KeyValuePair<long, List<Dictionary<int, object>>> one in pack.ReplayData.ReplayData)
                {
                    foreach (Dictionary<int, object> fvs in one.Value)
                    {
                        DataRow row = table.NewRow();
                        foreach (KeyValuePair<int, object> fv in fvs)
                        {
                            // The column label is looked up from the field id with
                            // DataModelConstants. The same field id always maps to one column,
                            // even across different outer keys.
                            string columnName = $"{fv.Key} {DataModelConstants.GetQuoteField((uint)fv.Key, 1).DisplayName}";
                            if (!table.Columns.Contains(columnName))
                            {
                                DataColumn col = new DataColumn(columnName, typeof(string))
                                {
                                    ReadOnly = true,
                                    ColumnMapping = MappingType.Attribute
                                };
                                table.Columns.Add(col);
                            }
                            row[columnName] = fv.Value;
                        }
                        table.Rows.Add(row);
                    }
                }
                this._responseTableDataGrid.ItemsSource = table.DefaultView;
                this._responseXmlTextBox.Text = "";
            }
            else
            {
                this._responseTableDataGrid.ItemsSource = null;
                this._responseXmlTextBox.Text = "";
            }

            //选中返回响应
            this._responseTab.SelectedIndex = 0;
        }

        private void UpdateDetailView(int index)
        {
            lock (_sync)
            {
                // The index is a position in whichever list is active, matching what
                // ShowDataToView wrote into the Index column.
                List<QuoteReplayDataModel> toShow = _isFilterCombox ? _replayFilterDataList : _replayDataList;
                if (index >= toShow.Count)
                {
                    return;
                }
                QuoteReplayDataModel newData = toShow[index];
                this.UpdateDetailView(newData);
            }


        }
        #endregion

        /// <summary>
        /// Stop runs first, so calling Start twice does not leave handlers subscribed twice. Only
        /// replay windows that exist at call time are subscribed.
        /// </summary>
        public void Start()
        {
            Stop();

            foreach (string id in QuoteReplayManager.GetAllReplayWindowIds())
            {
                QuoteReplayManager.SubscribeQuoteReplayDataPushEvent(id, _dataCallback);
                QuoteReplayManager.SubscribeQuoteReplayDataRequestEvent(id, _requestCallback);
            }

        }

        /// <summary>
        /// Unsubscribes from the windows listed now. A window that existed at Start but is gone now
        /// is not visited.
        /// </summary>
        public void Stop()
        {
            foreach (string id in QuoteReplayManager.GetAllReplayWindowIds())
            {
                QuoteReplayManager.UnsubscribeQuoteReplayDataPushEvent(id, _dataCallback);
                QuoteReplayManager.UnsubscribeQuoteReplayDataRequestEvent(id, _requestCallback);
            }
        }

        /// <summary>
        /// Appends a pushed package. It goes into the filtered list only while a filter is active
        /// and the period matches, because otherwise the filtered list is rebuilt on the next
        /// filter change.
        /// </summary>
        private void HandleReplayPushed(QuoteReplayDataModel data)
        {
            lock (_sync)
            {
                this._replayDataList.Add(data);
                if (_isFilterCombox)
                {
                    if (data.period.ToString().Equals(_filterString))
                    {
                        _replayFilterDataList.Add(data);
                    }
                }
            }

            // Checked before the maximum grows: if the view sat at the end, it keeps following new
            // packages. Example: value and maximum both 40, a new item makes the maximum 41, and
            // the queued action moves the value to 41.
            bool toBottom = (int)this._leftManger.value == (int)this._leftManger.maximum;
            _leftManger.maximum = _isFilterCombox ? _replayFilterDataList.Count : this._replayDataList.Count;

            // Scroll updates are queued on this control's dispatcher instead of running inside the
            // callback.
            Dispatcher.BeginInvoke(
                   new Action(() =>
                   {
                       if (toBottom)
                       {
                           if (FirstIndex == _leftManger.maximum)
                           {
                               FirstIndex = (int)_leftManger.maximum;
                           }

                           _leftManger.value = (int)_leftManger.maximum;
                       }
                   }));


        }

        /// <summary>
        /// Same handling as a pushed package for data delivered through the request callback. A
        /// null package is dropped before anything changes.
        /// </summary>
        private void HandleRequestReplayData(long handleId, QuoteReplayDataModel data)
        {
            if (data == null)
            {
                return;
            }
            lock (_sync)
            {
                _replayDataList.Add(data);
                if (_isFilterCombox)
                {
                    if (data.period.ToString().Equals(_filterString))
                    {
                        _replayFilterDataList.Add(data);
                    }
                }
            }
            bool toBottom = (int)this._leftManger.value == (int)this._leftManger.maximum;
            _leftManger.maximum = _isFilterCombox ? _replayFilterDataList.Count : this._replayDataList.Count;

            Dispatcher.BeginInvoke(
                   new Action(() =>
                   {
                       if (toBottom)
                       {
                           if (FirstIndex == _leftManger.maximum)
                           {
                               FirstIndex = (int)_leftManger.maximum;
                           }

                           _leftManger.value = (int)_leftManger.maximum;
                       }
                   }));

        }

        /// <summary>
        /// Writes one page into the fixed table rows, starting at CacheIndex. Slots past the end
        /// are blanked. Example: CacheIndex 30, 20 rows and 45 items fill rows 0 to 14 with items
        /// 30 to 44 and blank rows 15 to 19. The method returns early if no rows exist yet.
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<QuoteReplayDataModel> packs)
        {
            if (_packageTable.Rows.Count <= 0)
            {
                return;
            }
            int count = packs.Count;
            for (int i = 0; i < _viewRowCount; i++)
            {
                DataRow row = _packageTable.Rows[i];
                if (i + CacheIndex < count)
                {
                    QuoteReplayDataModel pack = packs[i + CacheIndex];
                    // Stores the absolute list position so selection can map a grid row back to
                    // its package.
                    row["Index"] = (i + CacheIndex).ToString();
                    row["回放句柄"] = pack.ReplayHandlerId.ToString();
                    row["交易日"] = pack.ReplayTradeDate.ToString();
                    row["周期"] = pack.period.ToString();
                    row["代码"] = pack.ReplaySecurity?.Code;
                    row["市场"] = pack.ReplaySecurity?.Market;
                }
                else
                {
                    row["Index"] = "";
                    row["回放句柄"] = "";
                    row["交易日"] = "";
                    row["周期"] = "";
                    row["代码"] = "";
                    row["市场"] = "";
                }
            }

        }

        /// <summary>
        /// Empties both lists and resets the selection and scroll state. Setting FirstIndex to 0
        /// redraws every visible row as blank.
        /// </summary>
        public void Clear()
        {
            lock (_sync)
            {
                _replayDataList.Clear();
                _replayFilterDataList.Clear();
                _currentSelectedIndex = -1;
                _leftManger.maximum = 0;
                _leftManger.value = 0;
                FirstIndex = 0;
                this._requestStringTextBox.Text = "";
                _responseTableDataGrid.ItemsSource = null;
                _responseXmlTextBox.Text = "";
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Only an explicit Dispose unsubscribes from the replay windows and disposes the package
        /// table.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Stop();
                _packageTable.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is no longer needed after explicit disposal.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
