/*
 * Shows a live log of gateway traffic captured through the static
 * GatewayClientMonitor.OnCommunication hook, with a per-service filter and a detail pane for the
 * selected packet. HandleCommunication appends each item to a master list and, while a service
 * filter is active, to a filtered copy; the active list feeds a fixed-size DataTable that
 * ShowDataToView refills from FirstIndex. Scrolling is driven by a separate scrollbar bound to a
 * MonitorScrollBarManger, whose value becomes FirstIndex, so the grid itself never holds more rows
 * than fit on screen. Selecting a row reads its stored list position and renders the request and
 * response JSON as text and as tables, with the timestamp-converted table built only when its tab
 * becomes visible. All list access goes through the _sync lock because capture callbacks and UI
 * events both touch the lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Sdk.OpsIndicators;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Privotec.BusinessModule.Monitor
{
    class M_ProSDKMonitorPage : UserControl, IDisposable
    {
        #region 控件定义
        /// <summary>
        /// Left list grid; it only ever holds _viewRowCount rows from _packageTable, so its own
        /// vertical scrollbar is hidden in InitDataGrid.
        /// </summary>
        private DataGridHotKeyControl _packageGrid = new()
        {
            MinWidth = 400,
            HeadersVisibility = DataGridHeadersVisibility.Column,
            EnableRowVirtualization = true,
            IsReadOnly = true
        };
        /// <summary>
        /// Fixed-size backing table for the left grid: PackageGrid_SizeChanged adds or removes rows
        /// to match the visible row count, and ShowDataToView overwrites their cells in place
        /// rather than adding rows per packet.
        /// </summary>
        private readonly DataTable _packageTable = new();

        private readonly System.Windows.Controls.Primitives.ScrollBar _leftScrollBar = new();
        private readonly MonitorScrollBarManger _leftManger = new();
        /// <summary>
        /// Number of grid rows that fit in the current height, computed in PackageGrid_SizeChanged;
        /// it bounds both the render loop and the FirstIndex clamp.
        /// </summary>
        private int _viewRowCount;

        PrivotecTabControl _responseTab { get; } = new();
        /// <summary>
        /// Every captured packet in arrival order; list positions here are what the Index column
        /// shows when no filter is active.
        /// </summary>
        List<GatewaySyncMonitorData> _dataList = [];
        /// <summary>
        /// Packets from _dataList whose service matches _filterServiceName, rebuilt on each filter
        /// change and appended to by HandleCommunication only while _isFilterCombox is true.
        /// </summary>
        List<GatewaySyncMonitorData> _filterDataList = [];

        NomalBtn _btnClear = new()
        {
            Content = "清空",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center
        };

        NomalBtn _btnStop = new()
        {
            Content = "停止",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center
        };

        System.Windows.Controls.CheckBox _chkRequest = new()
        {
            Content = "抓取请求包",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center,
            IsChecked = true
        }; 
        System.Windows.Controls.CheckBox _chkPush = new()
        {
            Content = "抓取推送包",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center,
            IsChecked = true
        };
        System.Windows.Controls.Label _filterLab = new ()
        {
            Content = "过滤服务：",
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        System.Windows.Controls.ComboBox _filterBox = new()
        {
            MinWidth = 150,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(2, 0, 5, 0)
        };

        TextBox _requestJsonTextBox = new TextBox
        {
            Height = 150,
            AcceptsReturn = true,
        };

        TextBox _responseJsonTextBox = new TextBox
        {
            TextWrapping = TextWrapping.Wrap,
            IsReadOnly = true,
        };
        DataGrid _responseTableDataGrid = new DataGrid()
        {
            IsReadOnly = true
        };
        DataGrid _responseTimeTableDataGrid = new DataGrid()
        {
            IsReadOnly = true
        };
        #endregion

        /// <summary>
        /// True while capture is stopped by the toolbar button; starts false because the Loaded
        /// handler starts listening.
        /// </summary>
        private bool _isStopCatch;//监听状态操作锁
        private readonly object _sync = new();//线程同步锁
        private int _firstIndex;//缓存列表显示的首行下标
        /// <summary>
        /// Position of the selected packet in whichever list is active (filtered or full); -1 means
        /// nothing selected and is reset whenever the list contents change.
        /// </summary>
        private int _currentSelectedIndex = -1;
        private bool _isFilterCombox;//是否开启下拉框过滤
        private string _filterServiceName = string.Empty;//缓存列表下拉框的过滤服务
        /// <summary>
        /// Case-insensitive, so service names differing only in case add a single filter entry;
        /// never cleared by Clear.
        /// </summary>
        private HashSet<string> _serviceNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);//缓存列表下拉框的过滤服务过滤表

        /// <summary>
        /// 缓存列表显示的首行下标，设置时刷新表格
        /// </summary>
        int FirstIndex
        {
            get => _firstIndex;
            set
            {
                // The lock is taken here because the setter is reached from capture callbacks as
                // well as UI events; Monitor locks are re-entrant, so callers already holding
                // _sync (filter change, Clear) can assign it safely.
                lock (_sync)
                {
                    var viewDataList = _isFilterCombox ? _filterDataList : _dataList;
                    // Clamps so the last page stays full: with 50 items and 20 visible rows, a
                    // value of 45 becomes min(45, 30) = 30 and rows 30–49 are shown; with 10 items
                    // the upper bound is -10 and Math.Max turns it into 0.
                    _firstIndex = Math.Max(0, Math.Min(value, viewDataList.Count - _viewRowCount));
                    // Redraws on every assignment, even when the value is unchanged, which callers
                    // rely on to force a refresh.
                    ShowDataToView(_firstIndex, viewDataList);
                }
            }
        }

        public M_ProSDKMonitorPage()
        {
            //时间转换表格监听是否点击
            _responseTimeTableDataGrid.IsVisibleChanged += ResponseTimeTableDataGrid_IsVisibleChanged;

            var listContent = new TabItem()
            {
                Header = "以表格展示",
                Content = _responseTableDataGrid,
            };

            var xmlContent = new TabItem()
            {
                Header = "以Xml展示",
                Content = _responseJsonTextBox,
            };

            var timeContent = new TabItem()
            {
                Header = "以表格展示（时间戳转换为时间显示）",
                Content = _responseTimeTableDataGrid,
            };

            // Tab order matters: UpdateDetailView selects index 0 (plain table) on each new
            // selection, which hides the time table so that showing it again re-runs its parse for
            // the new packet.
            _responseTab.Items.Add(listContent);
            _responseTab.Items.Add(xmlContent);
            _responseTab.Items.Add(timeContent);

            DockPanel mainPanel = new DockPanel()
            {
                LastChildFill = true
            };
            DockPanel topPanel = new DockPanel()
            {
                LastChildFill = false,
            };
            topPanel.SetResourceReference(BackgroundProperty, BrushKeys.F3);
            topPanel.AddChild(_btnStop, Dock.Left);
            topPanel.AddChild(_btnClear, Dock.Left);        
            topPanel.AddChild(_chkRequest, Dock.Left);
            topPanel.AddChild(_chkPush, Dock.Left);
            topPanel.AddChild(_filterBox, Dock.Right);
            topPanel.AddChild(_filterLab, Dock.Right);
            _btnClear.Click += (sender, e) => Clear();
            // Toggles capture; _isStopCatch is flipped after the call so it reflects the new
            // state.
            _btnStop.Click += (sender, e) =>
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
            // Both Checked and Unchecked map to one handler that writes the current state; the
            // initial IsChecked values are set before these handlers attach, so the monitor flags
            // are not written until the user toggles.
            _chkRequest.Checked += ChkRequest_Changed;
            _chkRequest.Unchecked += ChkRequest_Changed;
            _chkPush.Checked += ChkPush_Changed;
            _chkPush.Unchecked += ChkPush_Changed;
            InitFilterBox();

            DockPanel leftPanel = new ();
            leftPanel.AddChild(_packageGrid, Dock.Left);
            leftPanel.AddChild(_leftScrollBar, Dock.Right);
            // Preview (tunnelling) wheel events reach the panel before the grid, so wheel
            // scrolling moves the external scroll manager rather than the grid.
            leftPanel.PreviewMouseWheel += LeftPanle_PreviewMouseWheel;

            DockPanel rightPanel = new DockPanel
            {
                LastChildFill = true,
            };
            rightPanel.SetBackgroundKey(BrushKeys.F3);
            rightPanel.AddChild(_requestJsonTextBox, Dock.Top);
            rightPanel.AddChild(_responseTab, Dock.Top);

            mainPanel.AddChild(topPanel, Dock.Top);
            mainPanel.AddChild(leftPanel, Dock.Left);
            mainPanel.AddChild(rightPanel, Dock.Right);
            mainPanel.SetResourceReference(BackgroundProperty, BrushKeys.F3);
            InitDataGrid();
            this.Content = mainPanel;
            // Capture starts on first load; the handler then unsubscribes itself so later reloads
            // do not restart capture after the user stopped it.
            this.Loaded += M_ProSDKMonitorPage_Loaded;
        }
        /// <summary>
        /// Dispose(false) does nothing, and because the static monitor hook holds a delegate to
        /// this page, the page is not collected while still subscribed; Dispose or Stop must be
        /// called to release it.
        /// </summary>
        ~M_ProSDKMonitorPage()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// 初始化缓存列表过滤下拉框
        /// </summary>
        void InitFilterBox()
        {
            // Index 0 is the all-services entry; FilterBox_SelectionChanged treats SelectedIndex 0
            // as no filter and HandleCommunication appends service names after it.
            var comboBoxItem = new ComboBoxItem() { Content = "全部服务" };
            comboBoxItem.SetForegroundKey(BrushKeys.DataFieldValue);
            _filterBox.Items.Add(comboBoxItem);
            _filterBox.SelectedIndex = 0;
            _filterBox.SelectionChanged += FilterBox_SelectionChanged;
        }

        /// <summary>
        /// 请求包复选框状态改变回调
        /// </summary>
        void ChkRequest_Changed(object sender, RoutedEventArgs e)
        {
            // These are static settings on GatewayClientMonitor, not per-page state, so they
            // affect capture globally.
            GatewayClientMonitor.CaptureRequest = _chkRequest.IsChecked == true;
        }

        /// <summary>
        /// 推送包复选框状态改变回调
        /// </summary>
        void ChkPush_Changed(object sender, RoutedEventArgs e)
        {
            GatewayClientMonitor.CapturePush = _chkPush.IsChecked == true;
        }

        /// <summary>
        /// 表格标签页可见性发生改变回调,主要是时间标签转换
        /// </summary>
        void ResponseTimeTableDataGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Only the transition to visible does work; hiding the tab leaves its last content in
            // place.
            if ((bool)args.NewValue)
            {
                if (_currentSelectedIndex == -1) return;
                var index = _currentSelectedIndex;
                GatewaySyncMonitorData? request;
                DataTable? dataTable;
                List<GatewaySyncMonitorData> dataList;
                // Only the lookup is locked; parsing runs outside the lock so capture callbacks
                // are not blocked by a large response.
                lock (_sync)
                {
                    dataList = _isFilterCombox ? _filterDataList : _dataList;
                    // Guards against a stale index, e.g. when the list was cleared after the
                    // selection was made.
                    if (index >= dataList.Count) return;
                    request = dataList[index];
                }

                if (request == null || string.IsNullOrEmpty(request.ResponseJson))
                {
                    _responseTimeTableDataGrid.ItemsSource = null;
                    return;
                }

                // Passing true converts Unix timestamps in time-like fields to readable dates; a
                // null result means the JSON could not be tabulated and an error row is shown
                // instead.
                dataTable = ParseJsonToDataTable(request.ResponseJson, true);
                if (dataTable != null)
                {
                    _responseTimeTableDataGrid.ItemsSource = dataTable.DefaultView;
                    return;
                }
                
                dataTable = new DataTable();
                dataTable.Columns.Add("错误信息", typeof(string));
                var newRow = dataTable.NewRow();
                newRow["错误信息"] = "json解析失败，请检查接收的json字符串";
                dataTable.Rows.Add(newRow);
                _responseTimeTableDataGrid.ItemsSource = dataTable.DefaultView;
            }
        }

        /// <summary>
        /// 将JSON字符串解析为DataTable
        /// </summary>
        /// <param name="json">JSON字符串</param>
        /// <param name="isTimeTrans">是否时间转换（仅实时访问以表格形式展示使用此参数）</param>
        /// <returns>解析后的DataTable，如果解析失败返回null</returns>
        DataTable? ParseJsonToDataTable(string json, bool isTimeTrans = false)
        {
            // Returns null for any failure: blank input, invalid JSON, a root scalar, or a
            // structure with no tabular content.
            if (string.IsNullOrWhiteSpace(json)) return null;

            try
            {
                using var document = JsonDocument.Parse(json);
                var root = document.RootElement;

                JsonElement arrayElement = default;
                bool hasArray = false;

                if (root.ValueKind == JsonValueKind.Array)
                {
                    arrayElement = root;
                    hasArray = true;
                }
                else if (root.ValueKind == JsonValueKind.Object)
                {
                    // Well-known wrapper keys are tried first, in this order, before falling back
                    // to the first array property in document order.
                    string[] commonArrayPropertyNames = ["data", "list", "results", "rows", "Data", "List"];
                    foreach (string propName in commonArrayPropertyNames)
                    {
                        if (root.TryGetProperty(propName, out var prop) && prop.ValueKind == JsonValueKind.Array)
                        {
                            arrayElement = prop;
                            hasArray = true;
                            break;
                        }
                    }

                    if (!hasArray)
                    {
                        foreach (var prop in root.EnumerateObject())
                        {
                            if (prop.Value.ValueKind == JsonValueKind.Array)
                            {
                                arrayElement = prop.Value;
                                hasArray = true;
                                break;
                            }
                        }
                    }
                }

                // An empty array falls through to the single-row object path: {"code":0,"data":[]}
                // yields one row with only a "code" column, since arrays are skipped there.
                if (hasArray && arrayElement.GetArrayLength() > 0)
                {
                    DataTable dataTable = new DataTable();
                    bool columnsCreated = false;

                    // Columns come from the first object element only; later elements fill
                    // matching columns, drop unknown keys and leave missing ones as DBNull, and
                    // non-object elements are skipped.
                    foreach (var item in arrayElement.EnumerateArray())
                    {
                        if (item.ValueKind != JsonValueKind.Object) continue;

                        DataRow row = dataTable.NewRow();
                       
                        foreach (var prop in item.EnumerateObject())
                        {
                            if (!columnsCreated)
                            {
                                dataTable.Columns.Add(prop.Name, typeof(string));
                            }

                            if (dataTable.Columns.Contains(prop.Name))
                            {
                                row[prop.Name] = GetJsonValue(prop.Value, prop.Name, isTimeTrans);
                            }
                        }

                        dataTable.Rows.Add(row);
                        columnsCreated = true;
                    }

                    // If the array held no objects at all, null is returned here without trying
                    // the single-row fallback, so the caller shows its parse-error row.
                    return dataTable.Rows.Count > 0 ? dataTable : null;
                }

                // Fallback for an object without a usable array: its scalar properties become
                // columns of a single row, and nested objects and arrays are left out.
                if (root.ValueKind == JsonValueKind.Object)
                {
                    var dataTable = new DataTable();
                    var row = dataTable.NewRow();

                    foreach (var prop in root.EnumerateObject())
                    {
                        if (prop.Value.ValueKind == JsonValueKind.Array || prop.Value.ValueKind == JsonValueKind.Object)
                        {
                            continue;
                        }
                        dataTable.Columns.Add(prop.Name, typeof(string));
                        row[prop.Name] = GetJsonValue(prop.Value, prop.Name, isTimeTrans);
                    }

                    if (dataTable.Columns.Count > 0)
                    {
                        dataTable.Rows.Add(row);
                        return dataTable;
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取JsonElement的string值
        /// </summary>
        static string GetJsonValue(JsonElement element, string fieldName, bool isTimeTrans)
        {
            string value;
            try
            {
                value = element.ValueKind switch
                {
                    JsonValueKind.String => element.GetString() ?? "",
                    JsonValueKind.Number => element.GetRawText(),
                    JsonValueKind.True => "true",
                    JsonValueKind.False => "false",
                    JsonValueKind.Null => "",
                    _ => element.GetRawText()
                };

                // 时间转换：检测时间字段名并转换 Unix 时间戳
                if (isTimeTrans && !string.IsNullOrEmpty(value) && IsTimeField(fieldName) && long.TryParse(value, out long unixValue))
                {
                    // 检测是毫秒级还是秒级时间戳（毫秒级通常大于 1000000000000）
                    if(unixValue > 1_000_000_000_000)
                    {
                        // The digit-count check decides the unit: 1700000000000 exceeds 10^12 and
                        // is read as milliseconds with .fff shown, 1700000000 only exceeds 10^9
                        // and is read as seconds, and values like 3600 are left as numbers.
                        // Numeric strings are converted too, since the string content is what gets
                        // parsed, while decimals fail long.TryParse and stay as text.
                        value = PrivotecHelper.UnixMilliTimeStampToDateTime(unixValue).ToString("yyyy/MM/dd HH:mm:ss.fff");
                    }
                    else if (unixValue > 1000_0000_00)
                    {
                        // 秒级
                        value = PrivotecHelper.UnixTimeStampToDateTime(unixValue).ToString("yyyy/MM/dd HH:mm:ss");
                    }
                }

                return value;
            }
            catch
            {
                // Any exception while reading or converting yields an empty cell rather than
                // failing the whole table.
                return "";
            }
        }

        /// <summary>
        /// 判断字段名是否为时间字段
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        static bool IsTimeField(string fieldName)
        {
            // Substring match on the lower-cased name, so "updateTime", "Date" and "runtime" all
            // count as time fields.
            string lowerName = fieldName.ToLower();
            return lowerName.Contains("time") || lowerName.Contains("date") || lowerName.Contains("timestamp");
        }
       
        /// <summary>
        /// 过滤缓存列表下拉单项回调
        /// </summary>
        void FilterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The items are ComboBoxItem objects with no SelectedValuePath, so SelectedValue is
            // the item itself.
            var combo = e.Source as ComboBox;
            var item = combo?.SelectedValue as ComboBoxItem;
            // Mapping the all-services label to an empty string keeps _filterServiceName empty
            // when no filter is active.
            _filterServiceName = item?.Content.ToString()?.Replace("全部服务", "") ?? "";
            lock (_sync)
            {
                _filterDataList.Clear();
                // Indices refer to the active list, which has just changed, so the old selection
                // no longer identifies a packet.
                _currentSelectedIndex = -1;
                if (_filterBox.SelectedIndex == 0)
                {//默认选择
                    _isFilterCombox = false;
                    _leftManger.maximum = _dataList.Count;
                }
                else
                {
                    foreach (var data in _dataList)
                    {
                        if (data.ServiceName.Equals(_filterServiceName, StringComparison.OrdinalIgnoreCase))
                        {
                            _filterDataList.Add(data);
                        }
                    }
                    _isFilterCombox = true;
                    _leftManger.maximum = _filterDataList.Count;
                }

                // Re-assigns FirstIndex to force a redraw when it already equals the new maximum,
                // e.g. both 0 after a filter that matches nothing, so the grid does not keep
                // showing rows from the previous list.
                if (FirstIndex == _leftManger.maximum)
                {
                    FirstIndex = (int)_leftManger.maximum;
                }
                // Moves the scroll position to the end so the newest matching packets are shown
                // after a filter change.
                _leftManger.value = _leftManger.maximum;
            }
        }
        /// <summary>
        /// 控件加载完成后启动监听
        /// </summary>
        void M_ProSDKMonitorPage_Loaded(object sender, RoutedEventArgs e)
        {
            Start();
            this.Loaded -= M_ProSDKMonitorPage_Loaded;
        }

        /// <summary>
        /// 滚动条滚动
        /// </summary>
        void LeftPanle_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Wheel input moves the shared scroll manager by three rows per notch, in the
            // direction of the wheel.
            if (e.Delta > 0)
            {
                _leftManger.prior(3);
            }
            else if (e.Delta < 0)
            {
                _leftManger.next(3);
            }
            // At the end of the range the event is left unhandled so it keeps routing to outer
            // elements; otherwise it is marked handled so nothing else scrolls.
            if (_leftManger.value == _leftManger.actual_maximum)
            {
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// 初始化缓存列表的数据展示表格
        /// </summary>
        void InitDataGrid()
        {
           // 添加列并自定义样式
            _packageTable.Columns.Add("Index");
            // Column order must match the ordinal writes in ShowDataToView (0 = Index through 6 =
            // response time).
            _packageTable.Columns.Add("类型");
            _packageTable.Columns.Add("服务");
            _packageTable.Columns.Add("方法/Topic");
            _packageTable.Columns.Add("状态");
            _packageTable.Columns.Add("时间");
            _packageTable.Columns.Add("回包时长(ms)");
            _packageGrid.AutoGeneratingColumn += (sender, e) =>
            {
                // Header height 23 matches the amount PackageGrid_SizeChanged subtracts before
                // dividing by row height.
                var header = new System.Windows.Controls.Primitives.DataGridColumnHeader() { Content = e.PropertyName,HorizontalContentAlignment=HorizontalAlignment.Center,Height=23 };
                var column = new DataGridTextColumn()
                {
                    Binding = new Binding(e.PropertyName),
                    Header = header,
                };

                var style = new Style(typeof(TextBlock));
                style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));
                switch (e.PropertyName)
                {
                    case "类型":
                        column.Width = 60;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "服务":
                        column.Width = 80;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "方法/Topic":
                        column.Width = 100;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "状态":
                        column.Width = 50;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "时间":
                        column.Width = 80;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "Index":
                        column.Visibility = Visibility.Visible;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                }
                column.ElementStyle = style;
                e.Column = column;
            };

            _packageGrid.CanUserSortColumns = false;
            _packageGrid.IsReadOnly = true;
            // Only visible rows exist in the table, so the grid's own scrollbar would have nothing
            // to scroll; _leftScrollBar replaces it.
            _packageGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden; // 关闭表格自带滚动条
            // Binding the DefaultView lets the in-place cell writes in ShowDataToView show up
            // without rebinding.
            _packageGrid.ItemsSource = _packageTable.DefaultView; // 绑定数据

            // 初始化：第一次布局加载时计算
            _packageGrid.SizeChanged += PackageGrid_SizeChanged;
            // 表格选择项事件
            _packageGrid.SelectionMode = DataGridSelectionMode.Single;
            _packageGrid.SelectionChanged += (sender, args) =>
            {
                UpdateSelectIndex();
            };

            // 注册键盘事件
            _packageGrid.PreviewKeyDownAction += PackageGrid_PreviewKeyDownAction;
            // 滚动条配置
            _leftScrollBar.DataContext = _leftManger;
            _leftScrollBar.Orientation = Orientation.Vertical;
            _leftScrollBar.SmallChange = 1;

            var leftBinding = new Binding("visibility");
            _leftScrollBar.SetBinding(VisibilityProperty, leftBinding);

            leftBinding = new Binding("value")
            {
                Mode = BindingMode.TwoWay
            };
            _leftScrollBar.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, leftBinding);

            leftBinding = new Binding("viewport_size");
            _leftScrollBar.SetBinding(System.Windows.Controls.Primitives.ScrollBar.ViewportSizeProperty, leftBinding);

            leftBinding = new Binding("maximum");
            _leftScrollBar.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, leftBinding);

            _leftScrollBar.ValueChanged += (sender, e) =>
            {
                // Fractional thumb positions are truncated to a row index, and the FirstIndex
                // setter clamps and redraws.
                FirstIndex = (int)e.NewValue;
            };
        }

        void PackageGrid_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, System.Windows.Input.KeyEventArgs e)
        {
            // Arrow keys at the edge rows scroll the view by one while the selection stays on the
            // same grid row, so UpdateSelectIndex then picks up the packet now shown there;
            // marking the event handled stops the grid from moving the selection itself.
            if (e.Key == System.Windows.Input.Key.Up)
            {
                if (_packageGrid.SelectedIndex == 0)
                {
                    _leftManger.prior(1);
                    UpdateSelectIndex();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == System.Windows.Input.Key.Down)
            {
                if (_packageGrid.SelectedIndex == _viewRowCount - 1)
                {
                    _leftManger.next(1);
                    UpdateSelectIndex();
                    e.Handled = true;
                }
            }
        }

        void PackageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Falls back to 23 until a real row has been laid out, then uses the measured height
            // of the first DataGridRow found under the page.
            double rowHeight = 23; 
            var firstRow = this.GetFirstVisualChild<DataGridRow>();
            if (firstRow != null)
            {
                rowHeight = firstRow.ActualHeight;
            }
            // Subtracts the 23-pixel header: a 483-pixel-high grid with 23-pixel rows gives (483 -
            // 23) / 23 = 20 visible rows.
            _viewRowCount = (int)((e.NewSize.Height - 23) / rowHeight);
            while (_packageTable.Rows.Count < _viewRowCount)
            {
                _packageTable.Rows.Add();
            }
            while (_packageTable.Rows.Count > _viewRowCount)
            {
                _packageTable.Rows.RemoveAt(_packageTable.Rows.Count - 1);
            }
            // The manager's viewport and the FirstIndex redraw must follow the resize so the
            // scrollbar thumb and the rendered page stay consistent.
            _leftManger.viewport_size = _viewRowCount;
            FirstIndex = (int)_leftManger.value;
        }

        /// <summary>
        /// 更新右侧的数据
        /// </summary>
        void UpdateSelectIndex()
        {
            // Blank filler rows hold "" in Index, so TryParse fails and they never change the
            // detail pane.
            if (_packageGrid.SelectedIndex<0) return;
            
            // 安全转换为DataRowView
            var selectedRow = _packageGrid.SelectedItem as DataRowView;
            if (selectedRow == null) return;

            // 从"Index"列提取选中项的原始索引
            if (int.TryParse(selectedRow["Index"].ToString(), out int selectedOriginalIndex))
            {
                // 处理空行场景
                if (selectedOriginalIndex == -1 || selectedOriginalIndex == _currentSelectedIndex) return;
                // Skipping an unchanged index avoids re-parsing the same response when the grid
                // re-raises selection after a redraw.
                _currentSelectedIndex=selectedOriginalIndex;
                UpdateDetailView(_currentSelectedIndex);
            }
        }

        /// <summary>
        /// 加载右侧的数据到json展示框
        /// </summary>
        /// <param name="data"></param>
        void UpdateDetailView(GatewaySyncMonitorData? data)
        {
            // A null packet clears the request text, response text and plain table.
            if (data == null)
            {
                _requestJsonTextBox.Text = "";
                _responseJsonTextBox.Text = "";
                _responseTableDataGrid.ItemsSource = null;
                return;
            }
            _requestJsonTextBox.Text = data.RequestJson;
            _responseJsonTextBox.Text = data.ResponseJson;
            // An empty response leaves the table empty, while a non-empty response that cannot be
            // tabulated gets a single error row.
            var dataTable = ParseJsonToDataTable(data.ResponseJson);
            if (dataTable == null && !string.IsNullOrEmpty(data.ResponseJson))
            {
                dataTable = new DataTable();
                dataTable.Columns.Add("错误信息", typeof(string));
                var newRow = dataTable.NewRow();
                newRow["错误信息"] = "json解析失败，请检查接收的json字符串";
                dataTable.Rows.Add(newRow);

            }
            _responseTableDataGrid.ItemsSource = dataTable?.DefaultView;
            // Resetting to the first tab also hides the time table, whose visibility handler then
            // re-parses on the next switch to it.
            _responseTab.SelectedIndex = 0;
        }

        /// <summary>
        /// 加载右侧的数据到json展示框（根据缓存列表数据下标）
        /// </summary>
        void UpdateDetailView(int index)
        {
            // UI updates happen inside the lock here, so HandleCommunication waits for them to
            // finish before appending.
            lock (_sync)
            { 
                var viewDataList = _isFilterCombox ? _filterDataList : _dataList;
                if (index >= viewDataList.Count) return;
                UpdateDetailView(viewDataList[index]);
            }
        }

        /// <summary>
        /// 启动监听
        /// </summary>
        public void Start()
        {
            // Unsubscribing first makes Start idempotent: calling it twice still leaves exactly
            // one subscription, since removing an absent handler does nothing.
            Stop();
            GatewayClientMonitor.OnCommunication += HandleCommunication;
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            GatewayClientMonitor.OnCommunication -= HandleCommunication;
        }

        /// <summary>
        /// 监听小核报文的回调方法
        /// </summary>
        void HandleCommunication(GatewaySyncMonitorData data)
        {
            // New service names are recorded before the packet is stored, and the filter entry is
            // added on the dispatcher thread.
            if (!_serviceNames.Contains(data.ServiceName))
            {
                _serviceNames.Add(data.ServiceName);
                Dispatcher.BeginInvoke(() =>
                {
                    if (_filterBox.Dispatcher.CheckAccess())
                    {
                        var comboBoxItem = new ComboBoxItem() { Content = data.ServiceName };
                        comboBoxItem.SetForegroundKey(BrushKeys.DataFieldValue);
                        _filterBox.Items.Add(comboBoxItem);
                    }
                });
            }

            // Both lists are updated under the lock so a filter rebuild or Clear cannot interleave
            // with an append.
            lock (_sync)
            { 
                _dataList.Add(data);
                if (_isFilterCombox && data.ServiceName.Equals(_filterServiceName, StringComparison.OrdinalIgnoreCase))
                {
                    _filterDataList.Add(data);
                }
            }
            // Captured before the maximum grows: if the view was at the end, it follows the new
            // packet; if the user had scrolled up, the position is kept.
            var toBottom = (int)_leftManger.value == (int)_leftManger.maximum;
            _leftManger.maximum = _isFilterCombox ?_filterDataList.Count : _dataList.Count;
            // The redraw is queued on the dispatcher so the grid and scrollbar are only touched
            // from the UI thread.
            Dispatcher.BeginInvoke(() =>
            {
                if (toBottom)
                {
                    // Same forced-redraw rule as in the filter handler: assigning the manager
                    // value alone may not redraw when FirstIndex already equals the maximum.
                    if (FirstIndex == _leftManger.maximum)
                    {
                        FirstIndex = (int)_leftManger.maximum;
                    }
                    _leftManger.value = _leftManger.maximum;
                }
            });
        }
        /// <summary>
        /// 将缓存列表的数据渲染至表格
        /// </summary>
        void ShowDataToView(int cacheIndex, List<GatewaySyncMonitorData> dataList)
        {
            // Before the first layout the table has no rows and there is nothing to draw into.
            if (_packageTable.Rows.Count <= 0)
                return;
            int actualDataCount = dataList.Count;
            for (int i = 0; i < _viewRowCount; i++)
            {
                var row = _packageTable.Rows[i];
                if (i + cacheIndex < actualDataCount)//拿数据到行
                {
                    var data = dataList[i + cacheIndex];
                    // Index stores the position in the list being shown (full or filtered), which
                    // UpdateSelectIndex parses back to find the packet.
                    row[0] = (i + cacheIndex).ToString();
                    row[1] =GetTypeName(data.Type);
                    row[2] = data.ServiceName;
                    // Packets without a method show their topic instead.
                    row[3] = string.IsNullOrEmpty(data.Method) ? data.Topic : data.Method;
                    row[4] =  data.IsSuccess ? "成功" : "失败";
                    row[5] = data.Timestamp.ToString("HH:mm:ss");
                    // Non-positive response times are shown as blank.
                    row[6] = data.ResponseTimeMs > 0 ? data.ResponseTimeMs.ToString() : "";

                }
                else
                {
                    // Rows past the end of the data are blanked so cells from an earlier page do
                    // not linger.
                    row[0] = "";
                    row[1] = "";
                    row[2] = "";
                    row[3] = "";
                    row[4] = "";
                    row[5] = "";
                    row[6] = "";
                }
            }
        }

        /// <summary>
        /// Maps Unknown, Subscribe and Unsubscribe to display labels; any other value shows its
        /// enum name.
        /// </summary>
        static string GetTypeName(GatewaySyncType type) => type switch
        {
            GatewaySyncType.Unknown => "查询",
            GatewaySyncType.Subscribe => "订阅",
            GatewaySyncType.Unsubscribe => "取消订阅",
            _ => type.ToString()
        };

        /// <summary>
        /// 清空数据包列表
        /// </summary>
        public void Clear()
        {
            // Runs under the lock and resets the scroll manager before assigning FirstIndex, so
            // the redraw blanks every row; the filter selection and collected service names are
            // kept.
            lock (_sync)
            { 
                _dataList.Clear();
                _filterDataList.Clear();
                _currentSelectedIndex = -1;
                _leftManger.maximum = 0;
                _leftManger.value = 0;
                FirstIndex = 0;
                _requestJsonTextBox.Text = "";
                _responseJsonTextBox.Text = "";
                _responseTableDataGrid.ItemsSource = null;
                _responseTimeTableDataGrid.ItemsSource = null;
            }
        }

        /// <summary>
        /// Standard dispose pattern; suppressing finalization is possible because the finalizer
        /// path does nothing extra.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit dispose path stops listening and releases the table.
            if (disposing)
            {
                this.Stop();
                _packageTable.Dispose();
            }
        }
    }
}
