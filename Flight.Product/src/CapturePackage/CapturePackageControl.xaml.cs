/*
 * Captures trade and condition-order traffic into an in-memory log and shows it in a fixed-size,
 * manually scrolled grid, with a detail view of the selected entry. Service events feed the log: a
 * request adds a package carrying a RequestID, the matching response finds that package and fills
 * in its result and delay, and a push adds a package that already holds its result. Every addition
 * happens under _sync and then adjusts the scroll state held in L_Manger. The grid binds to a
 * DataTable of exactly ViewRowCount rows, which ShowDataToView refills from the filtered list
 * starting at FirstIndex, so scrolling rewrites cell values instead of moving rows. The event
 * subscriptions made in the constructor stay in place until Dispose removes them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json.Nodes;
using Flight.Base;
using Privotec.BusinessModule;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Util;
using Jalsavan.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Text;
using System.IO;

namespace Flight.Product.CapturePackage
{
    public partial class CapturePackageControl : Border, IDisposable
    {
        /// <summary>
        /// Number of grid rows that fit in the current grid height; DataGridSizeChanged sets it and
        /// keeps the DataTable's row count equal to it.
        /// </summary>
        private int ViewRowCount;
        /// <summary>
        /// Last package ID handed out, incremented atomically, so IDs run 1, 2, 3 and so on; Clear
        /// does not reset it, so IDs keep rising after a clear.
        /// </summary>
        private int _packID;
        /// <summary>
        /// Position in the filtered package list of the package shown in the top grid row.
        /// </summary>
        private int _FirstIndex;
        private ITradeCaller _currentTradeCaller;

        /// <summary>
        /// Setting this clamps the value to the last full page and redraws the grid from there.
        /// With 120 filtered packages and 20 rows, 150 becomes min(150, 100) = 100. With 5 packages
        /// and 20 rows, min(v, -15) = -15 is raised to 0. The setter takes _sync. Because lock is
        /// reentrant on the same thread, callers that already hold _sync, such as Clear, can set it
        /// safely.
        /// </summary>
        private int FirstIndex
        {
            get
            {
                return _FirstIndex;
            }
            set
            {
                lock (_sync)
                {
                    List<PackageModel> packs = GetAllShowPackages();
                    // The outer Math.Max keeps the index at 0 when there are fewer packages than
                    // visible rows.
                    _FirstIndex = Math.Max(0, Math.Min(value, packs.Count - ViewRowCount));
                    ShowDataToView(_FirstIndex, packs);
                }
            }
        }

        /// <summary>
        /// Filter index copied from _cbFilter: 1 shows trade requests, 2 trade pushes, 3 condition
        /// requests, 4 condition pushes, and any other value shows everything.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Row buffer the grid displays. Its columns are the Name values of columnConfigs, and its
        /// rows are reused for whatever page is currently shown.
        /// </summary>
        private DataTable _dtTablePackage = new DataTable();
        /// <summary>
        /// Scroll state that L_ScrollBar binds to; maximum tracks the filtered package count and
        /// value drives FirstIndex through the scrollbar's ValueChanged.
        /// </summary>
        private readonly MonitorScrollBarManger L_Manger = new MonitorScrollBarManger();

        /// <summary>
        /// Column layout for the grid. ShowDataToView addresses these entries by array position (0
        /// ID, 1 time, 2 type, 3 business, 4 status, 5 delay, 6 account, 7 broker, 8 address), so
        /// reordering the array changes which value lands in which column.
        /// </summary>
        private readonly ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
            new ColumnConfig() { ID = -1, Name = "ID", Width = 50, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Center },
            new ColumnConfig() { ID = 0, Name = "时间", Width = 130, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
            new ColumnConfig() { ID = 1, Name = "类型", Width = 70, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Center },
            new ColumnConfig() { ID = 2, Name = "业务", Width = 110, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left },
            new ColumnConfig() { ID = 3, Name = "状态", Width = 55, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Center },
            new ColumnConfig() { ID = 4, Name = "耗时", Width = 55, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Center },
            new ColumnConfig() { ID = 14, Name = "账户", Width = 100, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Center },
            new ColumnConfig() { ID = 25, Name = "期商", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Right },
            new ColumnConfig() { ID = 47, Name = "地址", Width = 150, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Right },
        };

        /// <summary>
        /// Every captured package in arrival order, unfiltered. Reads and writes go through _sync
        /// except in the export handler.
        /// </summary>
        private List<PackageModel> _listAllPackage = new List<PackageModel>();
        private object _sync = new object();
        /// <summary>
        /// Capture switches for requests and pushes. They only stop new entries from being added;
        /// packages already captured stay in the list.
        /// </summary>
        private bool _isRequestChecked = true;
        private bool _isPushChecked = true;

        /// <summary>
        /// Maps JSON property names to the Chinese labels shown in the translated response tab.
        /// Keys are matched together with their surrounding quotes, so "Price" does not match
        /// inside "OrderPrice".
        /// </summary>
        private Dictionary<string, string> _dicKeyInstruction = new Dictionary<string, string>()
        {
            { "Symbol", "合约" },
            { "Exchange", "交易所" },
            { "ContractName", "合约名称" },
            { "Lots", "合约乘数" },
            { "PricStep", "最小变动价位" },
            { "CreateDate", "创建日" },
            { "OpenDate", "上市日" },
            { "ExpireDate", "到期日" },
            { "StartDelivDate", "开始交割日" },
            { "EndDelivDate", "结束交割日" },
            { "IsTrading", "当前是否交易" },
            { "LongMarginRatio", "多头保证金率" },
            { "ShortMarginRatio", "空头保证金率" },
            { "MaxLimitOrderVolume", "限价单最大下单量" },
            { "MinLimitOrderVolume", "限价单最小下单量" },
            { "AccountID", "资金账号" },
            { "CurrentBalance", "当前总权益" },
            { "Available", "可用资金" },
            { "Withdraw", "可取资金" },
            { "Margin", "保证金" },
            { "Currency", "币种" },
            { "PreBalance", "期初权益" },
            { "InBalance", "转入金额" },
            { "OutBalance", "转出金额" },
            { "FrozenMargin", "挂单（冻结）保证金" },
            { "FrozenBalance", "冻结资金" },
            { "Commission", "手续费" },
            { "FrozenCommission", "冻结手续费" },
            { "DropIncome", "盯市浮盈" },
            { "CloseProfit", "平仓盈亏" },
            { "Premium", "权利金" },
            { "MortgageIn", "质入金额" },
            { "MortgageOut", "质出金额" },
            { "MortgageAvailable", "质押余额" },
            { "MortgageableFund", "可质押货币金额" },
            { "OptionBalance", "期权市值权益" },
            { "MarketValue", "市值权益" },
            { "PosSide", "持仓方向" },
            { "Position", "持仓总数量。今仓+昨仓" },
            { "Frozen", "冻结总数量。今仓+昨仓" },
            { "TodayPositon", "今日持仓" },
            { "TodayEnablePosition", "今可用持仓" },
            { "OpenAvgPrice", "开仓均价" },
            { "HoldAvgPrice", "持仓均价" },
            { "DropIncomeFloat", "浮动盈亏" },
            { "ProductClass", "类别(期货/期权/TAS)" },
            { "TasPosition", "TAS持仓数量" },
            { "TasPositionCost", "TAS持仓成本" },
            { "ProfitUnit", "盈利价差" },
            { "ProfitRatio", "浮盈比例" },
            { "FundRatio", "资金占比" },
            { "OrderID", "委托编号" },
            { "OrderSide", "买卖方向" },
            { "Offset", "开平仓" },
            { "Quantity", "委托数量" },
            { "Price", "委托价格" },
            { "Filled", "已成交数量" },
            { "OrderTime", "委托时间" },
            { "Status", "委托状态" },
            { "OrderType", "委托类型" },
            { "Note", "备注" },
            { "ComfirmID", "主场单号" },
            { "ReportID", "合同号" },
            { "HedgeFlag", "投机套保类型" },
            { "SessionID", "会话编号" },
            { "OrderSource", "委托来源" },
            { "LongMarginRatioByMoney", "多头保证金率(按金额)" },
            { "ShortMarginRatioByMoney", "空头保证金率(按金额)" },
            { "LongMarginRatioByVolume", "多头保证金费(按手数)" },
            { "ShortMarginRatioByVolume", "空头保证金费(按手数)" },
            { "order_no", "条件单编号" },
            { "investor_id", "投资者代码" },
            { "instrument_id", "合约代码" },
            { "exchange_id", "交易所代码" },
            { "limit_price", "价格/浮动价格" },
            { "order_price_type", "价格类型" },
            { "volume_total_original", "数量" },
            { "direction", "买卖方向" },
            { "comb_offset_flag", "组合开平仓标志" },
            { "condition_type", "条件单类型" },
            { "condition", "信号条件" },
            { "expire_date", "到期日" },
            { "valid_period_count", "有效期" },
            { "condition_status", "条件单状态" },
            { "login_data", "登录信息透传" },
            { "insert_time", "创建日期" },
            { "modify_time", "修改时间" },
            { "trigger_time", "触发时间" },
            { "trigger_tips", "触发原因" },
            { "end_time", "结束时间" },
            { "message", "（委托）错误信息" },
            { "source", "委托来源" },
            { "pre_order_no", "关联条件单编号" },
            { "trigger_price", "触发价格" },
            { "ConditionID", "编号" },
            { "BrokerAccount", "投资者代码" },
            { "OrderPrice", "委托价格" },
            { "ConditionType", "条件单类型" },
            { "Condition", "客户端条件" },
            { "ConditionAdded", "附加条件" },
            { "PriceLimitUnit", "价格保护" },
            { "CondiOrderStatus", "状态" },
            { "CreateTime", "创建时间" },
            { "ModifyTime", "修改时间" },
            { "TriggerTime", "触发时间" },
            { "OrderNo", "委托结果" },
            { "ValidDays", "有效（交易）日" },
            { "HasStopOrder", "有附加止盈止损" },
            { "PreConditionID", "关联编号" },
            { "StopID", "编号" },
            { "TriggerPx", "触发价格" },
            { "StopType", "止盈止损类型" },
            { "StopOrderStatus", "状态" },
            { "DynamicTrackUnit", "动态追踪价差" },
            { "StopTriggerPriceType", "止损止盈触发价类型" },
            { "StopBasePrice", "限价止损止盈基准价" },
            { "PriceDifference", "价差" },
            { "ExecutionID", "成交编号" },
            { "ExecutionTime", "成交时间" },
            { "Fee", "手续费" },
            { "ConfirmID", "主场单号" },
            { "investor_key", "投资者唯一编号" },
            { "reposition_type", "移仓类型" },
            { "fixed_price_spread", "固定价差" },
            { "order_interval", "时间间隔" },
            { "specify_start_date", "开始日期" },
            { "specify_start_time", "开始时间" },
            { "instrument_id_close", "平仓代码" },
            { "instrument_id_open", "开仓代码" },
            { "time_volume_condition_close", "平仓交易指令" },
            { "time_volume_condition_open", "开仓交易指令" },
            { "comb_hedge_flag_close", "平仓组合投机套保标志" },
            { "comb_hedge_flag_open", "开仓组合投机套保标志" },
            { "volume_limit", "每笔委托上限" },
            { "order_chase_points", "追单点数" },
            { "order_chase_count_limit", "追单次数限制" },
            { "trade_token", "交易席位口令" },
            { "volume_executed", "已执行移仓手数" },
            { "volume_reposition_open", "已开仓成交手数" },
            { "start_time", "开始时间" },
            { "reposition_status", "移仓状态" },
            { "exchange_id_close", "平仓交易所" },
            { "exchange_id_open", "开仓交易所" },
            { "instrument_type", "合约类型" },
        };

        public CapturePackageControl()
        {
            // InitDataGrid must run after InitializeComponent, because it wires handlers on the
            // named grid and scrollbar elements.
            InitializeComponent();
            InitDataGrid();

            // Subscribes to the trade and condition services straight away, so capture begins as
            // soon as the control is created.
            StartTrade();
            StartCondition();

            if(InnerUser.IsInner())
            {
                _btnExportLog.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Removes the handlers before adding them, so calling this a second time does not attach
        /// each handler twice.
        /// </summary>
        private void StartCondition()
        {
            StopCondition();

            AppService.GetService<IStopOrderOpService>().StopOrderChanged += OnStopOrderChanged;
            AppService.GetService<IStopOrderOpService>().TriggerPriceChanged += OnTriggerPriceChanged;
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged += OnCondiOrderChanged;
            AppService.GetService<ICondiOrderOpService>().OrderRelativeConditionCreated += OnOrderRelativeConditionCreated;
            AppService.GetService<IConditionRequestService>().Inited += OnCondiRequestInited;
            AppService.GetService<IConditionRequestService>().Requested += OnCondiRequested;
            AppService.GetService<IConditionRequestService>().Responsed += OnCondiResponsed;
            AppService.GetService<IRepositionOrderOpService>().RepositionOrderInfoChanged += RepositionOrderOp_RepositionOrderInfoChanged;
        }
        
        private void StopCondition()
        {
            AppService.GetService<IStopOrderOpService>().StopOrderChanged -= OnStopOrderChanged;
            AppService.GetService<IStopOrderOpService>().TriggerPriceChanged -= OnTriggerPriceChanged;
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged -= OnCondiOrderChanged;
            AppService.GetService<ICondiOrderOpService>().OrderRelativeConditionCreated -= OnOrderRelativeConditionCreated;
            AppService.GetService<IConditionRequestService>().Inited -= OnCondiRequestInited;
            AppService.GetService<IConditionRequestService>().Requested -= OnCondiRequested;
            AppService.GetService<IConditionRequestService>().Responsed -= OnCondiResponsed;
            AppService.GetService<IRepositionOrderOpService>().RepositionOrderInfoChanged -= RepositionOrderOp_RepositionOrderInfoChanged;
        }

        /// <summary>
        /// Empties the log and the detail panes. Setting FirstIndex to 0 redraws every grid row
        /// blank, because the list is now empty.
        /// </summary>
        public void Clear()
        {
            lock (_sync)
            {
                _listAllPackage.Clear();

                L_Manger.maximum = 0;
                L_Manger.value = 0;
                FirstIndex = 0;
                _tbRequestArg.Text = "";
                _tbResponseResult.Text = "";
                _tbResponseInChinese.Text = "";
                _treeViewResult.ItemsSource = null;
                // ItemsSource is cleared first because WPF does not allow Items.Clear while an
                // ItemsSource is set.
                _treeViewResult.Items.Clear();
            }
        }
        private void InitDataGrid()
        {
            _dtGridRequest.AutoGeneratingColumn += (sender, e) =>
            {
                ColumnConfig columnConfig = columnConfigs.Where(r => r.Name == e.PropertyName).ToArray()[0];
                DataGridColumnHeader header = new DataGridColumnHeader()
                {
                    Content = e.PropertyName,
                    Height = 23,
                };
                // Header content is always centred; only the cell text alignment follows the
                // config.
                header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);

                DataGridTextColumn textColumn = new DataGridTextColumn()
                {
                    Binding = new Binding(e.PropertyName),
                    Header = header
                };

                var webstyle = new Style(typeof(TextBlock));
                webstyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));

                textColumn.Width = columnConfig.Width;

                // Center and any other alignment value fall through to centred cell text.
                if (columnConfig.Horizontal == HorizontalAlignment.Left)
                {
                    webstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
                else if (columnConfig.Horizontal == HorizontalAlignment.Right)
                {
                    webstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                }
                else
                {
                    webstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                }

                textColumn.ElementStyle = webstyle;
                e.Column = textColumn;
            };
            _dtGridRequest.SizeChanged += DataGridSizeChanged;
            _dtGridRequest.SelectionChanged += OnDataGridSelectionChanged;
            // The grid only holds one page of rows. Pressing Up on the top row or Down on the
            // bottom row scrolls the page through L_Manger by one row instead, and marks the key
            // handled so the grid does not move the selection itself.
            _dtGridRequest.PreviewKeyDown += (sender, e) =>
             {
                 if (e.Key == Key.Up)
                 {
                     if (_dtGridRequest.SelectedIndex == 0)
                     {
                         L_Manger.prior(1);
                         e.Handled = true;
                     }

                 }
                 else if (e.Key == Key.Down)
                 {
                     if (_dtGridRequest.SelectedIndex == ViewRowCount - 1)
                     {
                         L_Manger.next(1);
                         e.Handled = true;
                     }
                 }
             };

            _dtGridRequest.CanUserSortColumns = false;
            _dtGridRequest.IsReadOnly = true;
            // The grid's own scrollbar is hidden because it would only scroll the fixed row
            // buffer; L_ScrollBar scrolls the full package list instead.
            _dtGridRequest.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _dtGridRequest.SelectionMode = DataGridSelectionMode.Single;

            // ItemsSource is assigned before the columns are added. The DataView follows the table
            // schema, so the columns still reach the grid.
            _dtGridRequest.ItemsSource = _dtTablePackage.DefaultView;

            foreach(var r in columnConfigs)
            {
                _dtTablePackage.Columns.Add(r.Name);
            }

            L_ScrollBar.DataContext = L_Manger;
            L_ScrollBar.Orientation = Orientation.Vertical;
            L_ScrollBar.SmallChange = 1;

            // The binding paths are property names on L_Manger, which is the scrollbar's
            // DataContext. Value is two-way so that dragging the scrollbar writes back into
            // L_Manger.
            Binding bd = new Binding("visibility");
            L_ScrollBar.SetBinding(ScrollBar.VisibilityProperty, bd);
            bd = new Binding("value");
            bd.Mode = BindingMode.TwoWay;
            L_ScrollBar.SetBinding(ScrollBar.ValueProperty, bd);
            bd = new Binding("viewport_size");
            L_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, bd);
            bd = new Binding("maximum");
            L_ScrollBar.SetBinding(ScrollBar.MaximumProperty, bd);

            // Each scrollbar move becomes a FirstIndex assignment, and that assignment clamps the
            // index and redraws the page.
            L_ScrollBar.ValueChanged += (sender, e) =>
            {
                FirstIndex = (int)e.NewValue;
            };
        }
        /// <summary>
        /// Writes the page that starts at CacheIndex into the reused rows. With CacheIndex 100, 120
        /// packages and 25 rows, rows 0 to 19 receive packages 100 to 119 and rows 20 to 24 are
        /// blanked.
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<PackageModel> packs)
        {
            // Before the first size change there are no rows to fill, so nothing is drawn.
            if (_dtTablePackage.Rows.Count <= 0)
            {
                return;
            }
            int contractCount = packs.Count;
            // Relies on the row count equalling ViewRowCount, which DataGridSizeChanged maintains.
            for (int i = 0; i < ViewRowCount; i++)
            {
                DataRow _dt = _dtTablePackage.Rows[i];
                if (i + CacheIndex < contractCount)
                {
                    PackageModel pack = packs[i + CacheIndex];
                    _dt[columnConfigs[0].Name] = pack.ID.ToString();
                    _dt[columnConfigs[1].Name] = pack.Time.ToString();
                    _dt[columnConfigs[2].Name] = pack.Type.GetDescription();
                    _dt[columnConfigs[3].Name] = pack.BUName;
                    _dt[columnConfigs[5].Name] = pack.ResponseDelay;
                    _dt[columnConfigs[6].Name] = pack.Account;
                    _dt[columnConfigs[7].Name] = pack.CompanyName;
                    _dt[columnConfigs[8].Name] = pack.Address;
                    _dt[columnConfigs[4].Name] = GetRequestStatus(pack.Result);

                }
                else
                {
                    // Blank rows have an empty ID cell. This is what makes GetCurrentSelectedPack
                    // return null for them.
                    _dt[columnConfigs[0].Name] = "";
                    _dt[columnConfigs[1].Name] = "";
                    _dt[columnConfigs[2].Name] = "";
                    _dt[columnConfigs[3].Name] = "";
                    _dt[columnConfigs[5].Name] = "";
                    _dt[columnConfigs[6].Name] = "";
                    _dt[columnConfigs[7].Name] = "";
                    _dt[columnConfigs[8].Name] = "";
                    _dt[columnConfigs[4].Name] = "";
                }
            }
        }
        /// <summary>
        /// A ResultInfo maps to "Error" or "OK". Anything else shows "--": pending requests with no
        /// result yet, and pushes whose payload is a string, a bool, an anonymous object or
        /// nothing.
        /// </summary>
        private string GetRequestStatus(object result)
        {
            if (result != null && result is ResultInfo resultInfo)
            {
                return resultInfo.IsError ? "Error" : "OK";
            }
            return "--";
        }

        /// <summary>
        /// Only the ID is set here; callers fill in the remaining fields.
        /// </summary>
        private PackageModel MakeNewPackage()
        {
            PackageModel package = new PackageModel();
            int id = Interlocked.Increment(ref _packID);
            package.ID = id;
            return package;
        }

        /// <summary>
        /// Returns a new list, so callers can hold or count it without being affected by later
        /// additions to _listAllPackage.
        /// </summary>
        private List<PackageModel> GetAllShowPackages()
        {
            List<PackageModel> listResult = new List<PackageModel>();

            if (SelectedIndex == 1)
            {
                listResult.AddRange(_listAllPackage.FindAll(r => r.Type == PackageType.TradeRequest));
            }
            else if (SelectedIndex == 2)
            {
                listResult.AddRange(_listAllPackage.FindAll(r => r.Type == PackageType.TradePush));
            }
            else if (SelectedIndex == 3)
            {
                listResult.AddRange(_listAllPackage.FindAll(r => r.Type == PackageType.CondiRequest));
            }
            else if (SelectedIndex == 4)
            {
                listResult.AddRange(_listAllPackage.FindAll(r => r.Type == PackageType.CondiPush));
            }
            else
            {
                listResult.AddRange(_listAllPackage);
            }

            return listResult;
        }

        /// <summary>
        /// Finds the package by the ID text in the selected row's first cell. The search runs over
        /// the full unfiltered list, which works because IDs are unique.
        /// </summary>
        private PackageModel GetCurrentSelectedPack()
        {
            if (_dtGridRequest.SelectedIndex < 0)
            {
                return null;
            }
            DataRowView selectedItem = _dtGridRequest.SelectedItem as DataRowView;
            DataRow dt = selectedItem == null ? null : selectedItem.Row;
            int id;
            if (dt == null || !int.TryParse(dt[columnConfigs[0].Name].ToString(), out id))
            {
                return null;
            }
            PackageModel package = _listAllPackage.Find(r => r.ID == id);
            return package;
        }

        /// <summary>
        /// Serializes the result with NaN allowed, masks each "Password":"..." value, and reparses
        /// the text. When the result is a completed Task, only its serialized "Result" property is
        /// returned, which is the task's value. If reparsing yields null, the serialized text is
        /// returned as is.
        /// </summary>
        private string GetPackJsonString(PackageModel pack)
        {
            if (pack == null || pack.Result == null)
            {
                return null;
            }
            string result = JsonParser.Instanse.AllowNaNSerialize(pack.Result);

            var removeSensInfoJson = JsonHelper.GetJObjectByString(Regex.Replace(result, "\"Password\":\".*?\"", "\"Password\":\"***\""));
            if (removeSensInfoJson != null)
            {
                if (pack.Result is Task task && task.Status == TaskStatus.RanToCompletion)
                {
                    result = removeSensInfoJson["Result"].ToString();
                }
                else
                {
                    result = removeSensInfoJson.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces every quoted occurrence of each dictionary key with its label, one key after
        /// another. Example: "Available":1 becomes "可用资金":1. A string value that exactly equals a
        /// key is replaced as well.
        /// </summary>
        private string GetPackChineseJsonString(string jsonStr)
        {
            foreach (var item in _dicKeyInstruction)
            {
                Regex reg = new Regex("\"" + item.Key + "\"");
                jsonStr = reg.Replace(jsonStr, "\"" + item.Value + "\"");
            }
            return jsonStr;
        }

        /// <summary>
        /// Push entries have no RequestID, delay, account, broker or address, so those grid cells
        /// stay empty. The default type files an entry under trade pushes; condition handlers pass
        /// CondiPush.
        /// </summary>
        private void AddPushPackage(BusinessType businessType, object result = null, PackageType packageType = PackageType.TradePush)
        {
            if (!_isPushChecked)
            {
                return;
            }
            lock (_sync)
            {
                PackageModel newPack = MakeNewPackage();
                newPack.Time = DateTime.Now;
                newPack.Type = packageType;
                newPack.BUName = businessType.GetDescription();
                newPack.Result = result;
                AddPackage(newPack);
            }
        }
        /// <summary>
        /// The caller must hold _sync. The scroll state is checked before maximum grows: if the
        /// view was at the bottom, the view follows the new entry. Otherwise the visible rows are
        /// left untouched.
        /// </summary>
        private void AddPackage(PackageModel package)
        {
            _listAllPackage.Add(package);
            // Both sides are cast to int before comparing, so a value of 37.0 and a maximum of 37
            // count as being at the bottom.
            bool GoToBottom = (int)L_Manger.value == (int)L_Manger.maximum;

            L_Manger.maximum = GetAllShowPackages().Count;

            // The scroll update is queued on the control's Dispatcher, so it runs on the UI thread
            // after this lock is released. FirstIndex takes _sync again when that happens.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (GoToBottom)
                {
                    // Reassigning FirstIndex when it already equals the maximum redraws through
                    // the setter, because no change of scroll value would happen to trigger a
                    // redraw.
                    if(FirstIndex == L_Manger.maximum)
                    {
                        FirstIndex = (int)L_Manger.maximum;
                    }
                    // Moving value to the maximum fires ValueChanged on the bound scrollbar, and
                    // the FirstIndex clamp then shows the last full page.
                    L_Manger.value = L_Manger.maximum;
                }
            }));
        }
        /// <summary>
        /// Pairs a response with its captured request through RequestID and stores the result. A
        /// response with no captured request is ignored, for example one that arrives while request
        /// capture is off or after Clear.
        /// </summary>
        private void OnResponsed(ResponseArg responseArg)
        {
            if (responseArg == null)
            {
                return;
            }
            lock (_sync)
            {
                var result = _listAllPackage.Where(r => r.RequestID == responseArg.ID);

                if (result == null || !result.Any())
                {
                    return;
                }
                else if (result.Count() > 1)
                {
                    // Two captured packages with the same RequestID are treated as an error, and
                    // the exception propagates to whoever raised the response event.
                    throw new Exception("存在重复id的请求");
                }
                PackageModel findItem = result.First();
                // The delay is measured from the moment the request was captured. A capture at
                // 10:00:00.000 and a response at 10:00:00.250 gives "250ms".
                TimeSpan ts = DateTime.Now - findItem.Time;
                ulong delay = (ulong)ts.TotalMilliseconds;
                findItem.ResponseDelay = $"{delay}ms";
                findItem.Result = responseArg.Result;

                var GoToBottom = (int)L_Manger.value == (int)L_Manger.maximum;

                L_Manger.maximum = GetAllShowPackages().Count;

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (GoToBottom)
                    {
                        if(FirstIndex == L_Manger.maximum)
                        {
                            FirstIndex = (int)L_Manger.maximum;
                        }
                        L_Manger.value = L_Manger.maximum;
                    }
                    else
                    {
                        // Reassigning the current index re-renders the grid in place, keeping the
                        // user's scroll position.
                        FirstIndex = FirstIndex;
                    }
                }));
            }
        }

        /// <summary>
        /// Blanks the bank password, fund password and bank account, or the condition login trade
        /// password, on the first element of an argument list. This changes the stored argument
        /// object in place. Only the first matching type is handled, because each branch returns.
        /// </summary>
        private void ProcessPrivateRequestArgs(object RequestArg)
        {
            List<object> args1 = RequestArg as List<object>;
            if (args1 != null && args1.Any())
            {
                BankBrokerTransferArg transferInfo =  args1[0] as BankBrokerTransferArg;
                if(transferInfo != null)
                {
                    transferInfo.BankPassword = "";
                    transferInfo.FundPassword = "";
                    transferInfo.BankAccount = "";
                    return;
                }
            }

            List<object> args2 = RequestArg as List<object>;
            if (args2 != null && args2.Any())
            {
                GetBankBalanceArg bankBalance = args2[0] as GetBankBalanceArg;
                if (bankBalance != null)
                {
                    bankBalance.BankPassword = "";
                    bankBalance.FundPassword = "";
                    bankBalance.BankAccount = "";
                    return;
                }
            }

            List<object> args3 = RequestArg as List<object>;
            if (args3 != null && args3.Any())
            {
                CondiQueryReq condition = args3[0] as CondiQueryReq;
                if (condition != null && condition.login_data != null)
                {
                    condition.login_data.trade_password = "";
                    return;
                }
            }
        }

        /// <summary>
        /// Blanks BankAccount on every item of a transfer-serial or contract-bank result list,
        /// changing the stored result in place. Other result types pass through unchanged.
        /// </summary>
        private void ProcessPrivateResponse(object response)
        {
            ResultInfo<List<TransferSerial>> transferSerial = response as ResultInfo<List<TransferSerial>>;
            if (transferSerial != null && transferSerial.Data != null)
            {
                var serials = transferSerial.Data;
                if(serials != null && serials.Any())
                {
                    serials.ForEach(r =>
                    {
                        r.BankAccount = "";
                        // This return only ends the lambda for the current item, so the loop
                        // continues over the remaining items.
                        return;
                    });

                    return;
                }
            }

            ResultInfo<List<ContractBank>> contractBanks = response as ResultInfo<List<ContractBank>>;
            if (contractBanks != null && contractBanks.Data != null)
            {
                var data = contractBanks.Data;
                if (data != null && data.Any())
                {
                    data.ForEach(r =>
                    {
                        r.BankAccount = "";
                        return;
                    });
                }
            }
        }

        #region 交易请求响应
        /// <summary>
        /// Trade and condition responses share OnResponsed, because both are matched only by
        /// RequestID.
        /// </summary>
        private void OnTradeResponsed(ResponseArg responseArg)
        {
            OnResponsed(responseArg);
        }
        /// <summary>
        /// Requests are only captured while the request box is checked. The broker, address and
        /// account are taken from the request itself.
        /// </summary>
        private void OnTradeRequested(RequestArg requestArg)
        {
            if (!_isRequestChecked)
            {
                return;
            }
            if (requestArg == null)
            {
                return;
            }
            lock (_sync)
            {
                BusinessType businessType = requestArg.Type;

                PackageModel newPack = MakeNewPackage();
                newPack.RequestID = requestArg.ID;
                newPack.Time = DateTime.Now;
                newPack.Type = PackageType.TradeRequest;
                newPack.BUName = businessType.GetDescription();
                newPack.RequestArg = requestArg.Args;
                newPack.CompanyName = requestArg.BrokerName;
                newPack.Address = requestArg.Address;
                newPack.Account = requestArg.BrokerAccount;
                AddPackage(newPack);
            }
        }
        #endregion

        #region 交易推送请求

        /// <summary>
        /// Each trade push handler logs one event under its own BusinessType as a TradePush entry.
        /// The account argument is not recorded.
        /// </summary>
        private void OnNotify(BrokerAccount account, TradeMsg tradeMsg)
        {
            AddPushPackage(BusinessType.Notify, tradeMsg);
        }
        private void OnExecOrderChanged(BrokerAccount account, ExecOrderInfo execOrder)
        {
            AddPushPackage(BusinessType.ExecOrderChanged, execOrder);
        }
        private void OnConnected(BrokerAccount account, string address)
        {
            AddPushPackage(BusinessType.OnConnected, address);
        }
        private void OnDisConnected(BrokerAccount account, string address)
        {
            AddPushPackage(BusinessType.OnDisConnected, address);
        }
        private void OnBankBrokerChanged(BrokerAccount account)
        {
            // Carries no payload, so the entry shows "--" as its status and selecting it fills no
            // detail pane.
            AddPushPackage(BusinessType.BankBrokerChanged);
        }
        private void OnTradeError(BrokerAccount account, TradeErrorType errorType, string errorDesc)
        {
            // The error type and description are wrapped in an anonymous object so they serialize
            // together as the package result.
            AddPushPackage(BusinessType.OnError, new { ErrorType = errorType, ErrorDesc = errorDesc });
        }
        private void OnTradeTradeChanged(BrokerAccount account, TransactionInfo trade)
        {
            AddPushPackage(BusinessType.TradeChanged, trade);
        }
        private void OnTradeOrderChanged(BrokerAccount account, OrderInfo order)
        {
            AddPushPackage(BusinessType.OrderChanged, order);
        }

        /// <summary>
        /// The stop-order, reposition, trigger-price, condition-order and condition-init handlers
        /// below are filed as CondiPush.
        /// </summary>
        private void OnStopOrderChanged(BrokerAccount account, StopOrderInfo stopOrder)
        {
            AddPushPackage(BusinessType.StopOrderChanged, stopOrder, PackageType.CondiPush);
        }

        private void RepositionOrderOp_RepositionOrderInfoChanged(BrokerAccount account, RepositionOrderInfo repositionOrder)
        {
            AddPushPackage(BusinessType.RepositionOrderChanged, repositionOrder, PackageType.CondiPush);
        }

        private void OnTriggerPriceChanged(BrokerAccount account, string stopID, double triggerPrice)
        {
            AddPushPackage(BusinessType.TriggerPriceChanged, new { code = stopID, price = triggerPrice }, PackageType.CondiPush);
        }

        private void OnCondiOrderChanged(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            AddPushPackage(BusinessType.CondiOrderChanged, condiOrder, PackageType.CondiPush);
        }

        private void OnOrderRelativeConditionCreated(BrokerAccount account, CondiRelativeOrderInfo relativeOrderInfo)
        {
            AddPushPackage(BusinessType.OnOrderRelativeConditionCreated, relativeOrderInfo, PackageType.CondiPush);
        }

        /// <summary>
        /// The bool success flag is stored as the result. It is not a ResultInfo, so the status
        /// column shows "--".
        /// </summary>
        private void OnCondiRequestInited(BrokerAccount account, bool success)
        {
            AddPushPackage(BusinessType.CondiInited, success, PackageType.CondiPush);
        }

        #endregion

        #region 条件请求响应
        private void OnCondiResponsed(ResponseArg responseArg)
        {
            OnResponsed(responseArg);
        }
        /// <summary>
        /// Unlike trade requests, broker details come from _currentTradeCaller's adapter config.
        /// The null-conditional chain leaves them null when the caller or its config is missing.
        /// </summary>
        private void OnCondiRequested(RequestArg requestArg)
        {
            if (!_isRequestChecked)
            {
                return;
            }
            if (requestArg == null)
            {
                return;
            }
            lock (_sync)
            {
                PackageModel newPack = MakeNewPackage();
                newPack.RequestID = requestArg.ID;
                newPack.Time = DateTime.Now;
                newPack.Type = PackageType.CondiRequest;
                newPack.BUName = requestArg.Type.GetDescription();
                newPack.RequestArg = requestArg.Args;
                newPack.CompanyName = _currentTradeCaller?.AdapterCfg?.BrokerName;
                newPack.Address = _currentTradeCaller?.AdapterCfg?.Address;
                newPack.Account = _currentTradeCaller?.AdapterCfg?.BrokerAccount;
                AddPackage(newPack);
            }
        }
        #endregion

        /// <summary>
        /// Fits the row buffer to the grid height. One 23-pixel header row is subtracted and the
        /// rest is divided by the height of the first rendered row, or 23 if no row exists yet.
        /// Example: a height of 483 gives 460 / 23 = 20 rows.
        /// </summary>
        private void DataGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double rowHeight = 23;
            double viewHeight = e.NewSize.Height - 23;
            var row0 = Privotec.Sdk.Helpers.GetFirstVisualChild<DataGridRow>(this);
            if (row0 != null)
            {
                rowHeight = row0.ActualHeight;
            }
            ViewRowCount = (int)(viewHeight / rowHeight);

            // Rows are added or removed only at the end. Newly added rows stay blank until the
            // next FirstIndex assignment redraws the page.
            while (_dtTablePackage.Rows.Count < ViewRowCount)
            {
                _dtTablePackage.Rows.Add();
            }

            while (_dtTablePackage.Rows.Count > ViewRowCount)
            {
                _dtTablePackage.Rows.RemoveAt(_dtTablePackage.Rows.Count - 1);
            }

            // The viewport size tells L_ScrollBar how many rows one page covers.
            L_Manger.viewport_size = ViewRowCount;
        }

        /// <summary>
        /// Clears all detail panes first, so a blank or unknown row leaves them empty.
        /// </summary>
        private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _tbResponseResult.Text = null;
            _tbRequestArg.Text = null;
            _tbResponseInChinese.Text = null;
            _treeViewResult.ItemsSource = null;
            _treeViewResult.Items.Clear();

            var pack = GetCurrentSelectedPack();
            if (pack == null)
            {
                return;
            }

            if (pack.Result != null)
            {
                // Bank accounts are blanked before serializing, so the text panes and the tree
                // never show them.
                ProcessPrivateResponse(pack.Result);
                var resultInfo = GetPackJsonString(pack);
                // For contract-info results, only the tree view is used: the raw and translated
                // tabs are hidden and their text boxes stay empty.
                if (pack.BUName == BusinessType.GetContractInfo.GetDescription())
                {
                    tabItemRow.Visibility = Visibility.Collapsed;
                    tabItemChinese.Visibility = Visibility.Collapsed;
                    tabItemViewer.IsSelected = true;
                }
                else
                {
                    tabItemRow.Visibility = Visibility.Visible;
                    tabItemChinese.Visibility = Visibility.Visible;
                    _tbResponseResult.Text = resultInfo;

                    var reusltInChinese = GetPackChineseJsonString(resultInfo);
                    _tbResponseInChinese.Text = reusltInChinese;
                }

                // The same masked JSON is parsed into a single JsonNode root for the tree view.
                JsonNode rootNode = JsonNode.Parse(resultInfo);
                List<JsonNode> treeViewModelResult = new List<JsonNode>();
                treeViewModelResult.Add(rootNode);
                _treeViewResult.ItemsSource = null;
                _treeViewResult.Items.Clear();
                _treeViewResult.ItemsSource = treeViewModelResult;
            }
            // The request arguments are masked in place, then serialized as they now stand.
            if (pack.RequestArg != null)
            {
                ProcessPrivateRequestArgs(pack.RequestArg);
                _tbRequestArg.Text = JsonParser.Instanse.Serialize(pack.RequestArg);
            }
        }

        /// <summary>
        /// Removes every trade and condition handler. The services' events hold references to this
        /// control, so without this the control stays reachable and keeps capturing.
        /// </summary>
        public void Dispose()
        {
            StopTrade();
            StopCondition();
        }

        private void _btnClear_Click(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// The toggle relies on the button text to know the current state. It starts and stops only
        /// the trade subscriptions; condition capture keeps running.
        /// </summary>
        private void _btnStopOpen_Click(object sender, RoutedEventArgs e)
        {
            if (_btnStopOpen.Content.ToString() == "停止")
            {
                _btnStopOpen.Content = "开启";
                StopTrade();
            }
            else
            {
                _btnStopOpen.Content = "停止";
                StartTrade();
            }
        }

        private void StopTrade()
        {
            AppService.GetService<ITradeCallerService>().OnOrderChanged -= OnTradeOrderChanged;
            AppService.GetService<ITradeCallerService>().OnTransactionChanged -= OnTradeTradeChanged;
            AppService.GetService<ITradeCallerService>().OnExecOrderChanged -= OnExecOrderChanged;
            AppService.GetService<ITradeCallerService>().OnConnected -= OnConnected;
            AppService.GetService<ITradeCallerService>().OnDisConnected -= OnDisConnected;
            AppService.GetService<ITradeCallerService>().OnError -= OnTradeError;
            AppService.GetService<ITradeCallerService>().Notify -= OnNotify;
            AppService.GetService<ITradeCallerService>().Requested -= OnTradeRequested;
            AppService.GetService<ITradeCallerService>().Responsed -= OnTradeResponsed;
            AppService.GetService<ITradeCallerService>().OnBankBrokerChanged -= OnBankBrokerChanged;
        }
        /// <summary>
        /// Has no removal step first, so calling it while already subscribed attaches each handler
        /// a second time.
        /// </summary>
        private void StartTrade()
        {
            AppService.GetService<ITradeCallerService>().OnOrderChanged += OnTradeOrderChanged;
            AppService.GetService<ITradeCallerService>().OnTransactionChanged += OnTradeTradeChanged;
            AppService.GetService<ITradeCallerService>().OnExecOrderChanged += OnExecOrderChanged;
            AppService.GetService<ITradeCallerService>().OnConnected += OnConnected;
            AppService.GetService<ITradeCallerService>().OnDisConnected += OnDisConnected;
            AppService.GetService<ITradeCallerService>().OnError += OnTradeError;
            AppService.GetService<ITradeCallerService>().Notify += OnNotify;
            AppService.GetService<ITradeCallerService>().Requested += OnTradeRequested;
            AppService.GetService<ITradeCallerService>().Responsed += OnTradeResponsed;
            AppService.GetService<ITradeCallerService>().OnBankBrokerChanged += OnBankBrokerChanged;
        }

        /// <summary>
        /// Scrolls three rows per wheel notch through L_Manger. Once value reaches actual_maximum
        /// the event is left unhandled, so the wheel continues to other elements.
        /// </summary>
        private void _dpRequest_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                L_Manger.prior(3);
            }
            else if (e.Delta < 0)
            {
                L_Manger.next(3);
            }
            if (L_Manger.value == L_Manger.actual_maximum)
            {
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Switching the filter recomputes the maximum from the filtered count and jumps to the
        /// bottom of that list.
        /// </summary>
        private void _cbFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedIndex = _cbFilter.SelectedIndex;
            var list = GetAllShowPackages();
            L_Manger.maximum = list.Count;
            if(FirstIndex == L_Manger.maximum)
            {
                FirstIndex = (int)L_Manger.maximum;
            }
            L_Manger.value = L_Manger.maximum;
        }
        /// <summary>
        /// Stores the box's current state; requests raised while it is false are not captured.
        /// </summary>
        private void _cbRequest_Checked(object sender, RoutedEventArgs e)
        {
            _isRequestChecked = _cbRequest.IsChecked.Value;
        }

        private void _cbPush_Checked(object sender, RoutedEventArgs e)
        {
            _isPushChecked = _cbPush.IsChecked.Value;
        }

        /// <summary>
        /// 导出日志按钮点击
        /// </summary>
        private void _btnExportLog_Click(object sender, RoutedEventArgs e)
        {
            // With nothing captured, a notice is shown and no dialog opens.
            if (_listAllPackage.Count == 0)
            {
                MessageBox.Show("没有可导出的日志数据", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var saveDialog = new SaveFileDialog
            {
                Filter = "日志文件 (*.log)|*.log|所有文件 (*.*)|*.*",
                FileName = $"TradeLog_{DateTime.Now:yyyyMMdd_HHmmss}.log",
                Title = "导出交易日志"
            };

            if (saveDialog.ShowDialog() == true)
            {
                try
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("================= Trade Log Export =================");
                    sb.AppendLine($"导出时间: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                    sb.AppendLine($"记录数量: {_listAllPackage.Count}");
                    sb.AppendLine("====================================================");
                    sb.AppendLine();

                    foreach (var pack in _listAllPackage)
                    {
                        sb.AppendLine($"[{pack.Time:yyyy-MM-dd HH:mm:ss.fff}] [{pack.Type.GetDescription()}] [ID:{pack.ID}] [{pack.BUName}]");

                        if (pack.RequestArg != null)
                        {
                            // Masking here changes the stored argument objects in place, just as
                            // it does in the detail view.
                            ProcessPrivateRequestArgs(pack.RequestArg);
                            sb.AppendLine("  [REQ]");
                            sb.AppendLine($"  {Regex.Replace(JsonParser.Instanse.Serialize(pack.RequestArg), "\"Password\":\".*?\"", "\"Password\":\"***\"")}");
                        }

                        if (pack.Result != null)
                        {
                            ProcessPrivateResponse(pack.Result);
                            // Any result that is not an erroring ResultInfo is labelled OK,
                            // including pushes and non-ResultInfo payloads.
                            bool isError = pack.Result is ResultInfo ri && ri.IsError;
                            sb.AppendLine($"  [RSP] {(isError ? "ERROR" : "OK")} [{pack.ResponseDelay}]");
                            sb.AppendLine($"  {Regex.Replace(JsonParser.Instanse.AllowNaNSerialize(pack.Result), "\"Password\":\".*?\"", "\"Password\":\"***\"")}");
                        }
                        sb.AppendLine();
                    }

                    // Errors from writing the file are caught below and reported in a message box
                    // instead of propagating.
                    File.WriteAllText(saveDialog.FileName, sb.ToString());
                    MessageBox.Show($"日志已导出至:\n{saveDialog.FileName}", "导出成功", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"导出失败: {ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
