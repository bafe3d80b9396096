/*
 * Drives a price ladder for one instrument. It builds a descending list of prices centred on the
 * last price and pinned between the upper and lower limit prices, and keeps one MouseOrderData row
 * per price, filled with book volumes, open-order totals, per-price traded volume and the latest
 * trade. Quote pushes arrive through InstanceReadyDataed, order and position changes through
 * OrderDataChanged and PositionUpdatedNotify, and the two data feeds through their change events;
 * row changes run on the dispatcher under lockhelper. Mouse presses, drags and clicks on cells
 * raise ExecuteMouseOrder so subscribers can place, cancel or reprice orders. The wheel and arrow
 * handlers index into _prices, so they rely on InitData having filled it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Flight.TradeCenter;
using Privotec.Api.Quotes;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// MouseOrderDataGridControl.xaml 的交互逻辑
    /// </summary>
    public partial class MouseOrderDataGridControl : UserControl, IDisposable
    {
        private Jalsavan.Sdk.Code_F _code;
        /// <summary>
        /// Stays true until the first InitData finishes; the Code setter only rebuilds the ladder
        /// once it is false.
        /// </summary>
        private bool _isFirstLoad = true;
        private List<BrokerAccount> _brokerAccounts;
        /// <summary>
        /// Open orders for the current instrument and HedgeFlag across every broker account;
        /// UpdateOrderInfos swaps in a new list instead of editing this one.
        /// </summary>
        private List<OrderInfo> _orderInfos = new List<OrderInfo>();
        private List<PositionInfo> _positionInfos = new List<PositionInfo>();
        /// <summary>
        /// Static, so every instance of this control shares the same lock; it guards _prices and
        /// the row collection during edits.
        /// </summary>
        private static readonly object lockhelper = new object();
        /// <summary>
        /// Guards the clear-and-refill of _positionInfos in UpdatePositionInfos.
        /// </summary>
        private static readonly object lockPosition = new object();
        /// <summary>
        /// Serialises the asynchronous order refreshes in UpdateOrderInfos.
        /// </summary>
        private static readonly AsyncLock _asyncLock = new AsyncLock();

        private VarietyInfo _varietyInfo;
        private QuoteInfo _quote;
        /// <summary>
        /// Both limits come from the quote in SetQuoteInfo and are pinned as the first and last
        /// ladder rows.
        /// </summary>
        private decimal _upperLimitPx;
        private decimal _lowerLimitPx;
        /// <summary>
        /// The variety's tick size multiplied by the skip setting, set in InitBaseData; every
        /// ladder row is one _priceStep from its neighbour.
        /// </summary>
        private decimal _priceStep;
        private decimal _lastPrice;
        /// <summary>
        /// Reference price for rise and fall colouring; which quote field supplies it depends on
        /// the rise display mode.
        /// </summary>
        private decimal _averagePrice;
        /// <summary>
        /// True once SetQuoteInfo found a quote; while false, each quote push retries the full
        /// setup.
        /// </summary>
        private bool _isInited;

        /// <summary>
        /// Ladder prices from top to bottom: index 0 is the upper limit, the last index is the
        /// lower limit, and the RowNumber - 2 prices between them are one _priceStep apart. Row i
        /// of MouseOrderDatas always shows _prices[i], so every edit must keep both lists aligned.
        /// </summary>
        private List<decimal> _prices = new List<decimal>();
        private int _skipStep = 1;
        /// <summary>
        /// Bound as the grid's DataContext in InitDataGrid; rows are reused in place where
        /// possible, so their previous values matter to SetVolumn.
        /// </summary>
        public MouseOrderViewModel _mouseOrderViewModel = new MouseOrderViewModel
        {
            MouseOrderDatas = new ObservableCollection<MouseOrderData>(),
        };

        /// <summary>
        /// Number of visible ladder rows, including the two pinned limit rows.
        /// </summary>
        private int _rowNumber;

        /// <summary>
        /// Raised with the action, a target price and a second price; only the cancel and reprice
        /// actions fill the second price, buy and sell pass 0, and the header actions pass 0 for
        /// both.
        /// </summary>
        public event Action<MouseOrderType, decimal, decimal> ExecuteMouseOrder;
        /// <summary>
        /// While false, quote pushes don't recentre the ladder; dataGrid_MouseMove clears it and
        /// dataGrid_MouseLeave sets it back.
        /// </summary>
        private bool _isPriceChange = true;
        /// <summary>
        /// Maps a column's DisplayIndex to its column type; RefreshColumn rebuilds it and the mouse
        /// handlers use it to tell which column the pointer is on.
        /// </summary>
        private Dictionary<int, MouseOrderColumnType> _dicColumnType;
        /// <summary>
        /// True from a press on a hang cell until release or leaving the grid; wheel and arrow
        /// scrolling are ignored meanwhile.
        /// </summary>
        private bool _isHangPress = false;
        /// <summary>
        /// The hang cell where the press began, compared with the cell under the pointer at release
        /// in dataGrid_MouseUp.
        /// </summary>
        private MouseOrderHangCell _museOrderHangCell;

        /// <summary>
        /// Sizes in ascending order; SetType moves one place along this list and stops at either
        /// end.
        /// </summary>
        List<MouseOrderGridType> mouseOrderGridTypes = new List<MouseOrderGridType>
        {
            MouseOrderGridType.Younger,
            MouseOrderGridType.Small,
            MouseOrderGridType.NormalMode,
            MouseOrderGridType.Elder
        };

        public MouseOrderGridType MouseOrderGridType { get; set; } = MouseOrderGridType.NormalMode;

        /// <summary>
        /// Feeds for the per-price traded volume column and the latest-trade column; RefreshColumn
        /// starts them and attaches their handlers only for visible columns.
        /// </summary>
        VolumnPriceDataFeed _volumnPriceDataFeed = new VolumnPriceDataFeed();
        LastDealDataFeed _lastDealDataFeed = new LastDealDataFeed();
        /// <summary>
        /// Second condition, next to _isPriceChange, that InstanceReadyDataed needs before
        /// recentring.
        /// </summary>
        private bool _IsSetNewPriceCenter = true;

        #region 属性
        public bool IsFirstLoad
        {
            get { return _isFirstLoad; }
        }

        public Jalsavan.Sdk.Code_F Code
        {
            get { return _code; }
            set
            {
                if (_code != value)
                {
                    _code = value;
                    // Both feeds are pointed at the new instrument, but only the last-deal feed is
                    // restarted here.
                    if (_volumnPriceDataFeed != null)
                    {
                        _volumnPriceDataFeed.security = QuerySupport.ConvertSymbolToSecurity(_code.InstrumentId);
                    }

                    if (_lastDealDataFeed != null)
                    {
                        _lastDealDataFeed.security = QuerySupport.ConvertSymbolToSecurity(_code.InstrumentId);
                        _lastDealDataFeed.StartSubLastDealData();
                    }

                    if (!_isFirstLoad)
                    {
                        //如果是第一次loaded过,说明后续切换合约 表头可能发生变化
                        InitData();
                    }
                }
            }
        }

        public List<BrokerAccount> BrokerAccounts
        {
            get { return _brokerAccounts; }
            set { _brokerAccounts = value; }
        }

        public List<PositionInfo> PositionInfos
        {
            get { return _positionInfos; }
        }

        public decimal LastPrice
        {
            get { return _lastPrice; }
        }

        public HedgeFlag HedgeFlag { get; set; }
        public int RowNumber
        {
            get { return _rowNumber; }
            set
            {
                // Any change rebuilds the ladder, so SetMode and Grid_SizeChanged trigger InitData
                // just by assigning this property.
                if (_rowNumber != value)
                {
                    _rowNumber = value;
                    //调整行数重新初始化数据
                    InitData();
                }
            }
        }

        public bool IsPriceChange
        {
            get
            {
                return _isPriceChange;
            }
            set
            {
                // Only a false-to-true change rebuilds, so the ladder recentres as soon as
                // recentring is allowed again; other assignments just store the value.
                if (!_isPriceChange && value)
                {
                    _isPriceChange = value;
                    InitData();
                }
                else
                {
                    _isPriceChange = value;
                }
            }
        }

        public bool IsSetNewPriceCenter
        {
            get { return _IsSetNewPriceCenter; }
            set { _IsSetNewPriceCenter = value; }
        }
        #endregion

        #region 构造初始化方法
        public MouseOrderDataGridControl()
        {
            InitializeComponent();
            // These subscriptions are removed in Dispose(bool). A skip change rebuilds prices, and
            // a change to the column order rebuilds the columns.
            AppService.ConfigAccessor.Subscribe<MouseOrderItemsConfigModel, MouseOrderItemsSection>(s => s.MouseOrderSettingItems, OnMouseOrderItemsChanged);
            AppService.ConfigAccessor.Subscribe<MouseOrderConfigModel, int>(s => s.MouseOrderSkip, OnMouseOrderSkipChanged);
            dataGrid.PreviewMouseWheel += DataGrid_PreviewMouseWheel;
            Loaded += MouseOrderDataGridControl_Loaded;
            InitDataGrid();
        }
        private void _lastDealDataFeed_TradeHistoryRowDataChange(TradeHistoryRowData tradeHistoryRowData)
        {
            // The update is marshalled to the dispatcher and takes lockhelper, like every other
            // row edit.
            this.Dispatcher.InvokeAsync(() =>
            {
                lock (lockhelper)
                {
                    // Like the other row updates, this stops at the shorter of _prices and
                    // MouseOrderDatas.
                    if (dghLastDeal.Visibility != Visibility.Visible)
                    {
                        return;
                    }
                    for (int i = 0; i < _prices.Count && i < _mouseOrderViewModel.MouseOrderDatas.Count; i++)
                    {

                        // Each row is reset first inside UpdateDealNumber, so only the row at the
                        // trade price ends up showing it.
                        UpdateDealNumber(_mouseOrderViewModel.MouseOrderDatas[i], _prices[i], tradeHistoryRowData);

                    }
                }
            });
        }

        private void _volumnPriceDataFeed_VolumnPriceChange(ConcurrentDictionary<string, PriceVolumeDetail> dic)
        {
            this.Dispatcher.InvokeAsync(() =>
            {

                // Skipped while the column is hidden; RefreshColumn also detaches this handler
                // whenever the column is not configured.
                if (dghVolumnPrice.Visibility != Visibility.Visible)
                {
                    return;
                }
                lock (lockhelper)
                {
                    // An empty feed leaves the rows untouched, and it also avoids calling Max on
                    // no values, which would throw.
                    if (dic.Count <= 0)
                    {
                        return;
                    }

                    // The largest long-plus-short total over every price in the feed, including
                    // prices outside the ladder, is passed to each row as the shared maximum.
                    // Example: entries of 3+4 and 10+2 give 12.
                    var max = dic.Values.Max(o => o.MoreSideTransactionVolumeCount + o.LessSideTransactionVolumeCount);
                    for (int i = 0; i < _prices.Count && i < _mouseOrderViewModel.MouseOrderDatas.Count; i++)
                    {

                        UpdateVolumnPrice(_mouseOrderViewModel.MouseOrderDatas[i], _prices[i], dic, max);

                    }
                }
            });
        }

        void OnMouseOrderSkipChanged()
        {
            CbasCenter.SendCbas(578, FKeyInput.NoKey, FMouseInput.LeftClick, new string[] { "旋风下单", "修改跳点" });
            // InitBaseData multiplies the tick size by the skip setting, so a new skip value needs
            // a full rebuild of prices and rows.
            InitData();
        }
        void OnMouseOrderItemsChanged()
        {
            CbasCenter.SendCbas(577, FKeyInput.NoKey, FMouseInput.LeftClick, new string[] { "旋风下单", "调整表头顺序" });
            // The configured order decides each column's DisplayIndex and which feeds run.
            RefreshColumn();
        }

        private void MouseOrderDataGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Columns are laid out on every Loaded, so a control that is removed and shown again
            // reapplies the configured order.
            RefreshColumn();
        }
        #endregion

        #region 事件处理

        /// <summary>
        /// 表格按上下键  滚动数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_isHangPress) //鼠标点击状态下禁用滚动
            {
                return;
            }

            // Marked handled so the DataGrid doesn't scroll on its own; the ladder moves by
            // shifting prices instead.
            e.Handled = true;
            // A negative Delta takes the down branch and any other value the up branch.
            int status = e.Delta < 0 ? 26 : 24;
            if (status == 24)
            {
                UpOrDownUpdateData(true);
            }
            else
            {
                UpOrDownUpdateData(false);
            }

            // Clears any selection the shift would otherwise leave on a row that now shows another
            // price.
            dataGrid.SelectedIndex = -1;
        }

        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (_isHangPress) //鼠标点击状态下禁用滚动
            {
                return;
            }

            // Every key is marked handled while not pressed, not only Up and Down.
            e.Handled = true;
            if (e.Key == System.Windows.Input.Key.Up)
            {
                UpOrDownUpdateData(true);
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {
                UpOrDownUpdateData(false);
            }
        }

        /// <summary>
        /// Scrolls the ladder by one _priceStep and keeps both limit rows pinned. Because the
        /// middle prices are one step apart, shifting them all and inserting a single new row at
        /// one end leaves each existing row aligned with its new index, so only one row is rebuilt.
        /// _prices must already hold RowNumber entries from GetPriceList.
        /// </summary>
        private void UpOrDownUpdateData(bool isUp)
        {
            List<decimal> newPrice;
            lock (lockhelper)
            {
                newPrice = new List<decimal>();
                if (isUp)
                {
                    // Moves up only while the new top middle price stays strictly below the upper
                    // limit. Example: step 1 and prices [110, 105, 104, 103, 90] become [110, 106,
                    // 105, 104, 90].
                    if (_prices[1] + _priceStep < _upperLimitPx)
                    {

                        _prices.ForEach(o =>
                        {
                            // The upper limit fails the first test and the lower limit fails the
                            // second, so both keep their values.
                            if (o < _upperLimitPx && o != _lowerLimitPx)
                            {
                                newPrice.Add(o + _priceStep);
                            }
                            else
                            {
                                newPrice.Add(o);
                            }

                        });

                        _prices = newPrice;
                        // Runs only when the collection has RowNumber rows. The row at RowNumber -
                        // 2, which held the old bottom middle price, is dropped, and a fresh row
                        // for the new _prices[1] goes in just under the upper limit row; in the
                        // example, 103 is dropped and 106 is inserted.
                        if (_mouseOrderViewModel.MouseOrderDatas.Count > RowNumber - 1)
                        {
                            _mouseOrderViewModel.MouseOrderDatas.Remove(_mouseOrderViewModel.MouseOrderDatas[RowNumber - 2]);

                            _mouseOrderViewModel.MouseOrderDatas.Insert(1, GetMouseOrderData(_prices[1]));
                        }
                    }
                }
                else
                {
                    // Mirror of the up case: the new bottom middle price must stay strictly above
                    // the lower limit, both limits keep their values, and every other price drops
                    // one step.
                    if (_prices[RowNumber - 2] - _priceStep > _lowerLimitPx)
                    {
                        _prices.ForEach(o =>
                        {
                            if (o > _lowerLimitPx && o != _upperLimitPx)
                            {
                                newPrice.Add(o - _priceStep);
                            }
                            else
                            {
                                newPrice.Add(o);
                            }

                        });

                        _prices = newPrice;

                        // The row at index 1, the old top middle price, is dropped, and a new row
                        // for _prices[RowNumber - 2] goes in just above the lower limit row.
                        if (_mouseOrderViewModel.MouseOrderDatas.Count > RowNumber - 1)
                        {
                            _mouseOrderViewModel.MouseOrderDatas.Remove(_mouseOrderViewModel.MouseOrderDatas[1]);

                            _mouseOrderViewModel.MouseOrderDatas.Insert(RowNumber - 2, GetMouseOrderData(_prices[RowNumber - 2]));
                        }
                    }
                }


            }
        }

        public void StartDataFeed()
        {
            _volumnPriceDataFeed?.StartSubVolumnPrice();
            _lastDealDataFeed?.StartSubLastDealData();
        }

        public void StopDataFeed()
        {
            _volumnPriceDataFeed?.StopVolumnPrice();
            _lastDealDataFeed?.StopSubLastDealData();
        }

        /// <summary>
        /// Steps one size larger for Up or one smaller for Down. At either end it returns the
        /// current size without calling SetMode; any other value skips the stepping but still
        /// reapplies the current size.
        /// </summary>
        public MouseOrderGridType SetType(MouseOrderGridPlusOrReduce mouseOrderGridPlusOrReduce, double height)
        {
            if (mouseOrderGridPlusOrReduce == MouseOrderGridPlusOrReduce.Up)
            {
                int currentIndex = mouseOrderGridTypes.FindIndex(o => o == MouseOrderGridType);
                if (currentIndex == mouseOrderGridTypes.Count - 1)
                {
                    return MouseOrderGridType;
                }
                MouseOrderGridType = mouseOrderGridTypes[currentIndex + 1];
            }
            else if (mouseOrderGridPlusOrReduce == MouseOrderGridPlusOrReduce.Down)
            {
                int currentIndex = mouseOrderGridTypes.FindIndex(o => o == MouseOrderGridType);
                if (currentIndex == 0)
                {
                    return MouseOrderGridType;
                }
                MouseOrderGridType = mouseOrderGridTypes[currentIndex - 1];
            }

            SetMode(MouseOrderGridType, height);

            return MouseOrderGridType;
        }

        public void SetMode(MouseOrderGridType mouseOrderGridType, double actualHeight)
        {
            switch (mouseOrderGridType)
            {
                case MouseOrderGridType.Younger:
                    dataGrid.FontSize = 12;
                    dataGrid.RowHeight = 20;
                    dataGrid.ColumnHeaderHeight = 40;
                    break;
                case MouseOrderGridType.Small:
                    dataGrid.FontSize = 13;
                    dataGrid.RowHeight = 22;
                    dataGrid.ColumnHeaderHeight = 42;
                    break;
                case MouseOrderGridType.NormalMode:
                    dataGrid.FontSize = 14;
                    dataGrid.RowHeight = 24;
                    dataGrid.ColumnHeaderHeight = 44;
                    break;
                case MouseOrderGridType.Elder:
                    dataGrid.FontSize = 15;
                    dataGrid.RowHeight = 26;
                    dataGrid.ColumnHeaderHeight = 46;
                    break;
                default:
                    break;
            }

            // Fits as many whole rows as the height allows below the header. Example: NormalMode
            // at 500 high gives (500 - 44) / 24 = 19 after truncation, and a changed count
            // rebuilds through the RowNumber setter.
            RowNumber = (int)((actualHeight - dataGrid.ColumnHeaderHeight) / dataGrid.RowHeight);

        }
        #endregion

        #region 刷新数据
        private void RefreshColumn()
        {
            // Every column starts hidden, and only those in the configured list are shown again,
            // at their list position.
            dghHang.Visibility = Visibility.Collapsed;
            dghBuy.Visibility = Visibility.Collapsed;
            dghSell.Visibility = Visibility.Collapsed;
            dghPrice.Visibility = Visibility.Collapsed;
            dghVolumn.Visibility = Visibility.Collapsed;
            dghVolumnPrice.Visibility = Visibility.Collapsed;
            dghLastDeal.Visibility = Visibility.Collapsed;
            _dicColumnType = new Dictionary<int, MouseOrderColumnType>();
            var list = MouseOrderTradeManager.GetMouseOrderSettingItems();

            //先关闭数量和逐笔
            _volumnPriceDataFeed.StopVolumnPrice();
            // Stopping the feeds and detaching the handlers before the loop means a handler
            // attached again below is attached once, not once per refresh.
            _volumnPriceDataFeed.VolumnPriceChange -= _volumnPriceDataFeed_VolumnPriceChange;
            _lastDealDataFeed.StopSubLastDealData();
            _lastDealDataFeed.TradeHistoryRowDataChange -= _lastDealDataFeed_TradeHistoryRowDataChange;


            for (int i = 0; i < list.Count; i++)
            {
                // The index i is new on each pass, so the check never skips. A type listed twice
                // ends at its later position, and both indices map to it.
                if (!_dicColumnType.ContainsKey(i))
                {
                    _dicColumnType.Add(i, list[i]);
                }
                switch (list[i])
                {
                    case MouseOrderColumnType.Hang:
                        dghHang.DisplayIndex = i;
                        dghHang.Visibility = Visibility.Visible;
                        break;
                    case MouseOrderColumnType.Buy:
                        dghBuy.DisplayIndex = i;
                        dghBuy.Visibility = Visibility.Visible;
                        break;
                    case MouseOrderColumnType.Sell:
                        dghSell.DisplayIndex = i;
                        dghSell.Visibility = Visibility.Visible;
                        break;
                    case MouseOrderColumnType.Price:
                        dghPrice.DisplayIndex = i;
                        dghPrice.Visibility = Visibility.Visible;
                        break;
                    case MouseOrderColumnType.Volumn:
                        dghVolumn.DisplayIndex = i;
                        dghVolumn.Visibility = Visibility.Visible;
                        break;
                    case MouseOrderColumnType.VolumnPrice:
                        dghVolumnPrice.DisplayIndex = i;
                        dghVolumnPrice.Visibility = Visibility.Visible;
                        // The feed is started and its handler attached only when its column is
                        // among the configured items; the top of the method stopped it.
                        _volumnPriceDataFeed.StartSubVolumnPrice();
                        _volumnPriceDataFeed.VolumnPriceChange += _volumnPriceDataFeed_VolumnPriceChange;
                        break;
                    case MouseOrderColumnType.LastDeal:
                        dghLastDeal.DisplayIndex = i;
                        dghLastDeal.Visibility = Visibility.Visible;
                        _lastDealDataFeed.StartSubLastDealData();
                        _lastDealDataFeed.TradeHistoryRowDataChange += _lastDealDataFeed_TradeHistoryRowDataChange;
                        break;
                    default:
                        break;
                }
            }

            dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        private List<double> _columnWidths = new List<double>();

        /// <summary>
        /// Reads the rendered width of every column in collection order, reusing _columnWidths as
        /// the buffer; the setter applies the values through SetColumnWidth.
        /// </summary>
        public List<double> ColumnWidths
        {
            get
            {
                _columnWidths.Clear();
                for (int i = 0; i < dataGrid.Columns.Count; i++)
                {

                    _columnWidths.Add(dataGrid.Columns[i].ActualWidth);
                }

                return _columnWidths;
            }
            set
            {
                _columnWidths = value;
                SetColumnWidth(value);
            }
        }

        /// <summary>
        /// Widths apply in collection order as star weights, so they act as proportions of the grid
        /// width. Entries beyond the column count are ignored.
        /// </summary>
        public void SetColumnWidth(List<double> columnWidth)
        {
            for (int i = 0; i < columnWidth.Count; i++)
            {
                if (i < dataGrid.Columns.Count)
                {
                    dataGrid.Columns[i].Width = new DataGridLength(columnWidth[i], DataGridLengthUnitType.Star);
                }
            }
        }
        #endregion
        #region 初始化数据
        private void InitBaseData()
        {

            // If the variety isn't found, _priceStep keeps its previous value.
            VarietyManager.VarietyInfos.TryGetValue(_code.GetVarietyCode(), out _varietyInfo);
            if (_varietyInfo != null)
            {
                _skipStep = AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, int>(s => s.MouseOrderSkip);
                // Example: a tick of 0.2 with skip 5 gives a ladder step of 1.0.
                _priceStep = _varietyInfo.PriceStep.ToDecimal() * _skipStep;
            }

            SetQuoteInfo();
            // UpdatePositionInfos loops over _brokerAccounts with no null check of its own, so
            // this guard is needed.
            if (_brokerAccounts != null)
            {
                UpdateOrderInfos();
                UpdatePositionInfos();
            }


        }

        public void InitDataGrid()
        {
            dataGrid.DataContext = _mouseOrderViewModel;
        }


        public async Task InitData()
        {
            // Nothing happens without a usable instrument, and _isFirstLoad then stays true.
            if (_code == null || _code.IsBad)
            {
                return;
            }

            // The quote lookup and price building run on a thread-pool thread, and the rows are
            // refilled after the await on the caller's context.
            await Task.Run(() =>
            {
                InitBaseData();
                GetPriceList(_lastPrice);
            });

            InitViewModel();
            // Clearing the flag here lets later Code changes rebuild the ladder directly.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
            }
        }

        private void InitViewModel()
        {
            lock (lockhelper)
            {
                UpdateEntrust();
                UpdatePosition();
                // The first build creates one row per price.
                if (_mouseOrderViewModel.MouseOrderDatas.Count == 0)
                {
                    foreach (var item in _prices)
                    {
                        _mouseOrderViewModel.MouseOrderDatas.Add(GetMouseOrderData(item));
                    }
                }
                else
                {
                    // Otherwise the row count is matched to _prices, by appending blank rows or
                    // removing rows from the front, and then every row is refilled in place.
                    // Example: 19 rows and 15 prices remove the first four rows.
                    if (_mouseOrderViewModel.MouseOrderDatas.Count != _prices.Count)
                    {
                        var count = _prices.Count - _mouseOrderViewModel.MouseOrderDatas.Count;
                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                _mouseOrderViewModel.MouseOrderDatas.Add(new MouseOrderData());
                            }
                        }
                        else
                        {
                            for (int i = 0; i < Math.Abs(count); i++)
                            {
                                _mouseOrderViewModel.MouseOrderDatas.Remove(_mouseOrderViewModel.MouseOrderDatas[0]);
                            }
                        }
                    }

                    for (int i = 0; i < _prices.Count; i++)
                    {
                        GetMouseOrderData(_prices[i], _mouseOrderViewModel.MouseOrderDatas[i]);
                    }
                }
            }
        }



        /// <summary>
        /// Fills a new or recycled row for one price. Price is written last, so UpdateVolumn still
        /// sees the row's previous price and can tell a recycled row from one that kept its price.
        /// </summary>
        private MouseOrderData GetMouseOrderData(decimal price, MouseOrderData mouseOrderData = null)
        {
            if (mouseOrderData == null)
            {
                mouseOrderData = new MouseOrderData();
            }
            // Above _averagePrice gives true, below gives false, and an equal price gives null.
            if (price > _averagePrice)
            {
                mouseOrderData.IsRiseOrFall = true;
            }
            else if (price < _averagePrice)
            {
                mouseOrderData.IsRiseOrFall = false;
            }
            else
            {
                mouseOrderData.IsRiseOrFall = null;
            }

            // Marks the pinned limit rows: true at the upper limit, false at the lower limit, null
            // elsewhere.
            if (price == _upperLimitPx)
            {
                mouseOrderData.IsLimitOrDropPrice = true;
            }
            else if (price == _lowerLimitPx)
            {
                mouseOrderData.IsLimitOrDropPrice = false;
            }
            else
            {
                mouseOrderData.IsLimitOrDropPrice = null;
            }

            if (price == _lastPrice)
            {
                mouseOrderData.IsLastPrice = true;
            }
            else
            {
                mouseOrderData.IsLastPrice = false;
            }

            // IsBuyRightNow is true at or above the best ask and IsSellRightNow at or below the
            // best bid. Example: with ask 101 and bid 100, 101 and up are marked for buying and
            // 100 and down for selling.
            if (dghBuy.Visibility == Visibility.Visible)
            {
                mouseOrderData.IsBuyRightNow = price >= _quote.AskPrice1.ToDecimal() ? true : false;
            }

            if (dghSell.Visibility == Visibility.Visible)
            {
                mouseOrderData.IsSellRightNow = price <= _quote.BidPrice1.ToDecimal() ? true : false;
            }

            if (dghHang.Visibility == Visibility.Visible)
            {
                UpdateHangNumber(mouseOrderData, price);
            }

            // Book volumes are used by the buy and sell columns as well as the volume column.
            if (dghVolumn.Visibility == Visibility.Visible || dghBuy.Visibility == Visibility.Visible
                || dghSell.Visibility == Visibility.Visible)
            {
                UpdateVolumn(mouseOrderData, price);
            }


            mouseOrderData.Price = price.ToString();
            return mouseOrderData;

        }

        /// <summary>
        /// The largest volume across the five ask levels and the five bid levels.
        /// </summary>
        private int GetMaxNumber()
        {
            var list = new List<int>
            {
                _quote.AskVolume1,
                _quote.AskVolume2,
                _quote.AskVolume3,
                _quote.AskVolume4,
                _quote.AskVolume5,
                _quote.BidVolume1,
                _quote.BidVolume2,
                _quote.BidVolume3,
                _quote.BidVolume4,
                _quote.BidVolume5
            };
            return list.Max();
        }

        private void SetVolumn(MouseOrderData mouseOrderData, int Volume, bool isSell, string price)
        {
            mouseOrderData.IsNumberCellIsShow = true;
            // The current number is shown only when the show-number setting is on; UpdateVolumn
            // has already cleared the flag.
            if (AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, bool>(s => s.MouseOrderIsShowNumber))
            {
                mouseOrderData.IsShowCurrentNumber = true;
            }

            // LastNumber is the change since the previous update. It is kept only while the row
            // still shows the same price string, so a row recycled for another price starts at 0.
            // Example: 30 before and 45 now give 15.
            if (Volume != mouseOrderData.CurrentNumber && mouseOrderData.Price == price)
            {
                mouseOrderData.LastNumber = Volume - mouseOrderData.CurrentNumber;
            }
            else
            {
                mouseOrderData.LastNumber = 0;
            }

            mouseOrderData.CurrentNumber = Volume;
            mouseOrderData.IsBuyOrSell = isSell;
        }
        private void UpdateVolumn(MouseOrderData mouseOrderData, decimal price)
        {
            var maxNumber = GetMaxNumber();
            // Flags are cleared first, so a price with no book level shows no volume.
            mouseOrderData.IsNumberCellIsShow = false;
            mouseOrderData.IsShowCurrentNumber = false;
            mouseOrderData.AllNumber = maxNumber;
            var priceStr = price.ToString();
            // Ask levels are checked first, stopping at the first match, and levels with a NaN
            // price are skipped. Ask matches pass false as isSell.
            if (!double.IsNaN(_quote.AskPrice1) && _quote.AskPrice1.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.AskVolume1, false, priceStr);
            }
            else if (!double.IsNaN(_quote.AskPrice2) && _quote.AskPrice2.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.AskVolume2, false, priceStr);

            }
            else if (!double.IsNaN(_quote.AskPrice3) && _quote.AskPrice3.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.AskVolume3, false, priceStr);

            }
            else if (!double.IsNaN(_quote.AskPrice4) && _quote.AskPrice4.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.AskVolume4, false, priceStr);

            }
            else if (!double.IsNaN(_quote.AskPrice5) && _quote.AskPrice5.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.AskVolume5, false, priceStr);
            }

            // Bid levels are checked independently of the ask levels and pass true as isSell. If a
            // price matches on both sides, the bid call runs last, so its volume and flag remain.
            if (!double.IsNaN(_quote.BidPrice1) && _quote.BidPrice1.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.BidVolume1, true, priceStr);
            }
            else if (!double.IsNaN(_quote.BidPrice2) && _quote.BidPrice2.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.BidVolume2, true, priceStr);

            }
            else if (!double.IsNaN(_quote.BidPrice3) && _quote.BidPrice3.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.BidVolume3, true, priceStr);

            }
            else if (!double.IsNaN(_quote.BidPrice4) && _quote.BidPrice4.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.BidVolume4, true, priceStr);

            }
            else if (!double.IsNaN(_quote.BidPrice5) && _quote.BidPrice5.ToDecimal() == price)
            {
                SetVolumn(mouseOrderData, _quote.BidVolume5, true, priceStr);
            }


        }

        private void UpdateDealNumber(MouseOrderData mouseOrderData, decimal price, TradeHistoryRowData tradeHistoryRowData)
        {
            // Every row is reset first, so only the row at the latest trade price shows the cell.
            mouseOrderData.DealNumber = 0;
            mouseOrderData.MouseOrderLastDealCell = false;
            if (tradeHistoryRowData.Latest.ToDecimal() == price)
            {
                var dealType = (int)tradeHistoryRowData.Volclass;
                string unChangeBrushKey = BrushKeys.DataUnchanged;
                // Volclass 5 takes the rise brush and 1 takes the fall brush; any other value
                // keeps the unchanged brush.
                switch (dealType)
                {
                    //"买", 5
                    case 5:
                        unChangeBrushKey = BrushKeys.DataRise;
                        break;
                    //"卖", 1
                    case 1:
                        unChangeBrushKey = BrushKeys.DataFall;
                        break;


                }

                mouseOrderData.MouseOrderLastDealCell = true;
                mouseOrderData.DealNumberBrushKey = unChangeBrushKey;
                mouseOrderData.DealNumber = Convert.ToInt32(tradeHistoryRowData.LatestTransactionVolume);
            }
        }

        private void UpdateVolumnPrice(MouseOrderData mouseOrderData, decimal price, ConcurrentDictionary<string, PriceVolumeDetail> dic, double max)
        {
            mouseOrderData.MouseOrderVolumnPriceCellIsShow = false;

            // Keys are compared with the string form of the ladder price. A decimal keeps its
            // scale when formatted, so 3500.0 and 3500 give different strings and won't match each
            // other.
            if (dic.Keys.Contains(price.ToString()))
            {

                mouseOrderData.MouseOrderVolumnPriceCellIsShow = true;
                var priceDetail = dic[price.ToString()];
                // The (int) casts truncate toward zero.
                mouseOrderData.VolumnPriceMaxNumber = (int)max;
                mouseOrderData.VolumnPriceLongNumber = (int)priceDetail.MoreSideTransactionVolumeCount;
                mouseOrderData.VolumnPriceShortNumber = (int)priceDetail.LessSideTransactionVolumeCount;

            }

        }


        private void UpdateHangNumber(MouseOrderData mouseOrderData, decimal price)
        {
            // A null list leaves the row's previous hang values untouched.
            if (_orderInfos == null)
            {
                return;
            }

            // Reset first so a price with no open orders shows an empty cell.
            mouseOrderData.OrderNumber = string.Empty;
            mouseOrderData.UnsettledNumber = string.Empty;
            mouseOrderData.IsHangCellIsShow = false;
            // Only open orders priced exactly at this ladder price count.
            var priceOrders = _orderInfos.FindAll(o => o.Price.ToDecimal() == price && o.IsOpen());
            if (priceOrders != null && priceOrders.Count > 0)
            {
                GetOrderNumebr(priceOrders, out int OrderNumber, out int unSettleNumber, out bool isBuy);
                mouseOrderData.IsHangCellIsShow = true;
                mouseOrderData.OrderNumber = OrderNumber.ToString();
                mouseOrderData.UnsettledNumber = unSettleNumber.ToString();
                mouseOrderData.IsPositionBuy = isBuy;
            }
            else
            {
                mouseOrderData.IsHangCellIsShow = false;
            }
        }
        /// <summary>
        /// OrderNumber is the total quantity and unSettleNumber is the quantity still unfilled.
        /// Example: buy orders of 5 with 2 filled give 5 and 3.
        /// </summary>
        private void GetOrderNumebr(List<OrderInfo> orders, out int OrderNumber, out int unSettleNumber, out bool isBuy)
        {
            OrderNumber = 0;
            unSettleNumber = 0;
            isBuy = true;
            var buyOrders = orders.FindAll(o => o.OrderSide == OrderSide.Buy);
            var sellOrders = orders.FindAll(o => o.OrderSide == OrderSide.Sell);
            if (buyOrders != null && buyOrders.Count > 0)
            {
                OrderNumber = buyOrders.Sum(o => o.Quantity);
                unSettleNumber = buyOrders.Sum(o => o.Quantity) - buyOrders.Sum(o => o.Filled);
                isBuy = true;

            }

            // Buy totals are computed first. If sell orders also exist at this price, their totals
            // replace the buy ones and isBuy ends false.
            if (sellOrders != null && sellOrders.Count > 0)
            {
                OrderNumber = sellOrders.Sum(o => o.Quantity);
                unSettleNumber = sellOrders.Sum(o => o.Quantity) - sellOrders.Sum(o => o.Filled);
                isBuy = false;
            }


        }


        private void GetPriceList(decimal price)
        {


            // Example for RowNumber 11: lowerCount and upperCount are both 4, so the middle runs
            // from price + 4 steps down to price - 4 steps. For 10 rows, lowerCount is 3 and
            // upperCount is 4, so the extra row goes above the centre. Each branch adds RowNumber
            // - 2 middle prices plus the two limits.
            var lowerCount = (RowNumber - 3) / 2;
            var upperCount = (RowNumber - 3) / 2 + (RowNumber - 1) % 2;
            lock (lockhelper)
            {
                _prices.Clear();
                // Near the upper limit, the middle rows start at the highest step below that
                // limit. Example: upper 100, price 98 and step 1 give lCount 1, so the middle runs
                // down from 99.
                if (price + upperCount * _priceStep >= _upperLimitPx)
                {
                    int lCount = (int)((_upperLimitPx - price) / _priceStep) - 1;
                    var newPrice = price + lCount * _priceStep;
                    _prices.Add(_upperLimitPx);
                    for (int i = 0; i < RowNumber - 2; i++)
                    {
                        _prices.Add(newPrice - i * _priceStep);
                    }

                    _prices.Add(_lowerLimitPx);
                }
                else if (price - upperCount * _priceStep <= _lowerLimitPx)
                {
                    // Near the lower limit, which is also tested with upperCount, the middle rows
                    // end at the lowest step above that limit. Example: lower 50, price 52 and
                    // step 1 give upCount 1, so the bottom middle price is 51.
                    int upCount = (int)((price - _lowerLimitPx) / _priceStep) - 1;
                    var newPrice = price - upCount * _priceStep;
                    for (int i = 0; i < RowNumber - 2; i++)
                    {
                        // Inserting rising prices at the front leaves the list in descending
                        // order.
                        _prices.Insert(0, newPrice + i * _priceStep);
                    }
                    _prices.Add(_lowerLimitPx);
                    _prices.Insert(0, _upperLimitPx);
                }
                else
                {
                    // Inserting at index 0 as i rises puts price + (RowNumber - 3 - lowerCount)
                    // steps first and price - lowerCount steps last.
                    for (int i = 0; i < RowNumber - 2; i++)
                    {
                        _prices.Insert(0, price + (i - lowerCount) * _priceStep);
                    }


                    _prices.Insert(0, _upperLimitPx);
                    _prices.Add(_lowerLimitPx);
                }
            }
        }


        private void SetQuoteInfo()
        {
            // On failure _isInited is false, and InstanceReadyDataed retries the full setup on the
            // next push.
            if (QuoteManager.Instance.GetQuoteInfo(_code.InstrumentId, out _quote))
            {
                _isInited = true;
                _upperLimitPx = _quote.UpperLimitPx.ToDecimal();
                _lowerLimitPx = _quote.LowerLimitPx.ToDecimal();
                // With no last trade yet, the best ask is used as the last price.
                _lastPrice = double.IsNaN(_quote.LastPrice) ? _quote.AskPrice1.ToDecimal() : _quote.LastPrice.ToDecimal();
                // The reference for rise and fall is the pre-settlement price in RaiseRate mode,
                // the open price in RaisePriceForAveragePrice mode, and otherwise the previous
                // close.
                if (RiseType.ShowRiseType == RiseType.RiseFallModeType.RaiseRate)
                {
                    _averagePrice = _quote.PreSettlementPx.ToDecimal();
                }
                else if (RiseType.ShowRiseType == RiseType.RiseFallModeType.RaisePriceForAveragePrice)//平均价
                {
                    _averagePrice = _quote.OpenPrice.ToDecimal();
                }
                else
                {
                    _averagePrice = _quote.PreClosePx.ToDecimal();
                }
            }
            else
            {
                _isInited = false;
            }

        }

        #endregion

        #region 数据变化

        /// <summary>
        /// 订单状态发生变化
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <param name="orderInfo"></param>
        public void OrderDataChanged(BrokerAccount brokerAccount, OrderInfo orderInfo)
        {
            // Changes for accounts this control isn't showing are ignored. Otherwise the order
            // list and header totals are refreshed, then every hang cell.
            this.Dispatcher.InvokeAsync(() =>
            {
                if (_brokerAccounts == null || _brokerAccounts.FindIndex(o => o == brokerAccount) == -1)
                {
                    return;
                }

                UpdateOrderInfos();
                UpdateEntrust();
                lock (lockhelper)
                {
                    for (int i = 0; i < _prices.Count && i < _mouseOrderViewModel.MouseOrderDatas.Count; i++)
                    {

                        UpdateHangNumber(_mouseOrderViewModel.MouseOrderDatas[i], _prices[i]);

                    }
                }
            });
        }

        /// <summary>
        /// Rebuilds _orderInfos from every broker account under _asyncLock. A failure is logged and
        /// leaves the previous list in place.
        /// </summary>
        private async void UpdateOrderInfos()
        {
            if (_code == null || _brokerAccounts == null || _brokerAccounts.Count == 0)
            {
                return;
            }
            try
            {
                using (await _asyncLock.LockAsync())
                {
                    List<OrderInfo> list = new List<OrderInfo>();
                    foreach (var brokerAccount in _brokerAccounts)
                    {
                        // Keeps only open orders for this instrument and this control's HedgeFlag.
                        List<OrderInfo> os = AppService.TradeDataCenter.GetOrderInfos(brokerAccount).FindAll(o => o.Symbol == _code.InstrumentId && o.IsOpen() && o.HedgeFlag == HedgeFlag);
                        if (os != null && os.Count > 0)
                        {
                            list.AddRange(os);
                        }
                    }

                    // The field is replaced as a whole, so a reader still holding the old list
                    // sees it unchanged.
                    _orderInfos = list;
                }

            }
            catch (Exception ex)
            {
                Privotec.Util.APMLogger.AddTradeExceptionAndLocal(ex, "MouseOrderDataGridControl.UpdateOrderInfos", "");
            }
        }
        /// <summary>
        /// Clears and refills _positionInfos in place under lockPosition, with the same instrument
        /// and HedgeFlag filter as orders. Both callers check _brokerAccounts for null first.
        /// </summary>
        private void UpdatePositionInfos()
        {
            lock (lockPosition)
            {
                _positionInfos.Clear();
                foreach (var brokerAccount in _brokerAccounts)
                {
                    //每一次根据头寸查询持仓 
                    var positions = AppService.TradeDataCenter.GetPositionInfos(brokerAccount).FindAll(o => o.Symbol == _code.InstrumentId && o.HedgeFlag == HedgeFlag);
                    if (positions != null && positions.Count > 0)
                    {
                        _positionInfos.AddRange(positions);
                    }
                }
            }
        }
        private void UpdateEntrust()
        {
            if (_orderInfos == null || _orderInfos.Count <= 0) //没有挂单
            {
                // The header controls stay null until their Loaded handlers run, so these calls do
                // nothing before that.
                _mouseOrderHangHeader?.SetBuyAndSellText(0, 0);
                return;
            }

            var buyOrders = _orderInfos.FindAll(o => o.OrderSide == OrderSide.Buy);
            var sellOrders = _orderInfos.FindAll(o => o.OrderSide == OrderSide.Sell);

            // The header totals are the unfilled quantity per side across all prices. Example: buy
            // orders of 5 with 2 filled and of 3 with none filled give 6.
            int buyNumber = buyOrders.Sum(o => o.Quantity) - buyOrders.Sum(o => o.Filled);
            int sellNumber = sellOrders.Sum(o => o.Quantity) - sellOrders.Sum(o => o.Filled);

            _mouseOrderHangHeader?.SetBuyAndSellText(buyNumber, sellNumber);
        }

        /// <summary>
        /// 持仓情况发生变化
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <param name="positionInfos"></param>
        public void PositionUpdatedNotify(BrokerAccount brokerAccount, List<PositionInfo> positionInfos)
        {
            if (_brokerAccounts == null || _brokerAccounts.FindIndex(o => o == brokerAccount) == -1)
            {
                return;
            }

            // The list is rebuilt on the calling thread, and only the header update is sent to the
            // dispatcher.
            UpdatePositionInfos();
            this.Dispatcher.InvokeAsync(() =>
            {
                UpdatePosition();
            });
        }

        /// <summary>
        /// Sums Position per side into the buy and sell headers, and shows 0 for a side with no
        /// positions.
        /// </summary>
        public void UpdatePosition()
        {
            if (_positionInfos == null)
            {
                return;
            }
            var buyPostions = _positionInfos.FindAll(o => o.PosSide == PosSide.Buy);
            var sellPositions = _positionInfos.FindAll(o => o.PosSide == PosSide.Sell);



            if (buyPostions != null && buyPostions.Count > 0)
            {
                _mouseOrderBuyHeader?.SetBuyNumber(buyPostions.Sum(o => o.Position));
            }
            else
            {
                _mouseOrderBuyHeader?.SetBuyNumber(0);
            }

            if (sellPositions != null && sellPositions.Count > 0)
            {
                _mouseOrderSellHeader?.SetSellNumber(sellPositions.Sum(o => o.Position));
            }
            else
            {
                _mouseOrderSellHeader?.SetSellNumber(0);
            }
        }

        /// <summary>
        /// 首次加载完成推送数据时调用
        /// </summary>
        public void InstanceReadyDataed(string symbol, QuoteInfo quoteInfo, out bool isSetMax)
        {
            // isSetMax reports whether the last price moved. Pushes for other instruments are
            // ignored.
            isSetMax = false;
            if (_code == null || _code.InstrumentId != symbol)
            {
                return;
            }

            // Until a quote has been found, each push retries the whole setup on the dispatcher.
            if (!_isInited)
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    SetQuoteInfo();
                    GetPriceList(_lastPrice);
                    InitViewModel();
                });
            }
            else
            {
                // The pushed quote replaces the stored one, so later row updates read these book
                // levels.
                _quote = quoteInfo;
                // The same fallback as SetQuoteInfo: the best ask when there is no last trade.
                var newLastPrice = double.IsNaN(quoteInfo.LastPrice) ? quoteInfo.AskPrice1.ToDecimal() : quoteInfo.LastPrice.ToDecimal();
                bool isLastPricechange = _lastPrice != newLastPrice;
                isSetMax = isLastPricechange;
                _lastPrice = newLastPrice;
                // Recentres only when both flags allow it and the last price moved. GetPriceList
                // runs on this thread under lockhelper, and the rows are refilled later at
                // Background priority.
                if (IsSetNewPriceCenter && isLastPricechange && _isPriceChange)
                {
                    GetPriceList(_lastPrice);
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        InitViewModel();
                    }));
                }
                else
                {
                    // Otherwise the prices stay put, and only the per-row flags and book volumes
                    // are refreshed.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        lock (lockhelper)
                        {
                            for (int i = 0; i < _prices.Count && i < _mouseOrderViewModel.MouseOrderDatas.Count; i++)
                            {
                                // The last-price marker moves only when the price changed, which
                                // avoids touching every row on each push.
                                if (isLastPricechange)
                                {
                                    _mouseOrderViewModel.MouseOrderDatas[i].IsLastPrice = _lastPrice == _prices[i] ? true : false;
                                }

                                UpdateBackgroud(_mouseOrderViewModel.MouseOrderDatas[i], _prices[i]);
                                // Unlike GetMouseOrderData, the buy and sell columns trigger a
                                // volume refresh here only when the show-number setting is on.
                                if (dghVolumn.Visibility == Visibility.Visible
                                    || ((dghBuy.Visibility == Visibility.Visible
                                    || dghSell.Visibility == Visibility.Visible)
                                    && AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, bool>(s => s.MouseOrderIsShowNumber)))
                                {
                                    UpdateVolumn(_mouseOrderViewModel.MouseOrderDatas[i], _prices[i]);
                                }
                            }
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Recomputes the buy-now and sell-now flags against the current best ask and bid.
        /// </summary>
        private void UpdateBackgroud(MouseOrderData mouseOrderData, decimal price)
        {
            mouseOrderData.IsBuyRightNow = price >= _quote.AskPrice1.ToDecimal() ? true : false;
            mouseOrderData.IsSellRightNow = price <= _quote.BidPrice1.ToDecimal() ? true : false;
        }
        #endregion

        #region 下单


        private void dataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GetMouseRowIndexAndColumnIndex(sender, e, out int rowindex, out int columnIndex);
            // A failed hit test gives column -1, which is never a key, so only SetPress(false)
            // runs.
            if (_dicColumnType.ContainsKey(columnIndex))
            {
                MouseOrderColumnType mouseOrderColumnType = _dicColumnType[columnIndex];
                // Nothing more is needed unless a press began on a hang cell.
                if (_museOrderHangCell == null)
                {
                    return;
                }
                if (MouseOrderColumnType.Hang == mouseOrderColumnType)
                {
                    // The cell under the pointer at release is the target, and the pressed cell is
                    // the source; both prices come from the cells as strings.
                    MouseOrderHangCell mouseOrderHangCell = (sender as UIElement).TryFindFromPoint<MouseOrderHangCell>(e.GetPosition(dataGrid));
                    if (mouseOrderHangCell == null)
                    {
                        return;
                    }
                    string sellPrice = mouseOrderHangCell.MouseOrderHangPrice;
                    string buyPrice = _museOrderHangCell.MouseOrderHangPrice;
                    // Press and release on the same price without a drag cancel at that price. A
                    // release on another price reprices, passing the target first and the source
                    // second.
                    if (buyPrice.Equals(sellPrice) && !mouseOrderHangCell.IsDrag)
                    {
                        ExecuteMouseOrder?.Invoke(MouseOrderType.CancelOrder, Convert.ToDecimal(sellPrice), Convert.ToDecimal(buyPrice));
                    }
                    else if (!buyPrice.Equals(sellPrice))
                    {
                        ExecuteMouseOrder?.Invoke(MouseOrderType.UpdatePrice, Convert.ToDecimal(sellPrice), Convert.ToDecimal(buyPrice));
                    }
                    (mouseOrderHangCell)?.SetSelectedRect(false);
                }
            }

            // Ends the press state and restores the arrow cursor.
            SetPress(false);

            //挂单 Hang 买Buy 卖Sell 价格Price 随便Volumn 更多Volumn价格 VolumnPrice 逐笔LastDeal
        }

        private void GetMouseRowIndexAndColumnIndex(object sender, MouseEventArgs e, out int rowindex, out int columnIndex)
        {
            try
            {
                // Any failure, such as no cell under the pointer or no selected cell, lands in the
                // catch and yields -1 for both.
                var cell = (sender as UIElement).TryFindFromPoint<DataGridCell>(e.GetPosition(dataGrid));
                columnIndex = cell.Column.DisplayIndex;

                //获取行
                var selctedcell = dataGrid.SelectedCells;
                rowindex = dataGrid.Items.IndexOf(selctedcell.First().Item);
            }
            catch
            {
                rowindex = -1;
                columnIndex = -1;
            }
        }


        private void MouseOrderHangCell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Trace.WriteLine("点击");
            // Remembers where the press began; SetPress(true) then blocks scrolling until release.
            _museOrderHangCell = (sender as MouseOrderHangCell);
            SetPress(true);
        }

        /// <summary>
        /// Passes the state to the pressed cell and switches the cursor; releasing also forgets the
        /// pressed cell.
        /// </summary>
        private void SetPress(bool isPress)
        {
            _museOrderHangCell?.IsPress(isPress);
            _isHangPress = isPress;
            if (!isPress)
            {
                _museOrderHangCell = null;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            else
            {
                this.Cursor = System.Windows.Input.Cursors.Hand;
            }
        }

        private void dataGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            SetPress(false);
            _museOrderHangCell?.SetSelectedRect(false);
            // Leaving the grid re-enables recentring and rebuilds the ladder around the current
            // last price.
            IsPriceChange = true;
            InitData();

            OrderLineHelper.StopMouseOrderLineDrawing();
        }

        private void GridHeader_MouseEnter(object sender, MouseEventArgs e)
        {
            OrderLineHelper.StopMouseOrderLineDrawing();
        }

        private void dataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // A hit test that finds no cell stops any order line and does nothing else.
            var cell = (sender as UIElement).TryFindFromPoint<DataGridCell>(e.GetPosition(dataGrid));

            if (cell == null)
            {
                OrderLineHelper.StopMouseOrderLineDrawing();
                return;
            }

            int columnIndex = cell.Column.DisplayIndex;
            // Dragging out of the hang column cancels the press, so a drag can only end on another
            // hang cell.
            if (_dicColumnType.ContainsKey(columnIndex))
            {
                MouseOrderColumnType mouseOrderColumnType = _dicColumnType[columnIndex];
                //统一移走
                if (mouseOrderColumnType != MouseOrderColumnType.Hang && _isHangPress)
                {
                    SetPress(false);
                    _museOrderHangCell?.SetSelectedRect(false);
                }

                switch (mouseOrderColumnType)
                {
                    case MouseOrderColumnType.Hang:
                        // During a drag, the hang cell under the pointer is highlighted as the
                        // target; its own MouseLeave clears the highlight.
                        if (_isHangPress)
                        {
                            var canceHang = (sender as UIElement).TryFindFromPoint<MouseOrderHangCell>(e.GetPosition(dataGrid));
                            if (canceHang != null)
                            {
                                canceHang.SetSelectedRect(true);
                            }
                        }
                        OrderLineHelper.StopMouseOrderLineDrawing();
                        break;
                    case MouseOrderColumnType.Buy:
                        var buy = (sender as UIElement).TryFindFromPoint<Product.MouseOrderBuyCell>(e.GetPosition(dataGrid));
                        if (buy != null)
                        {
                            OrderLineHelper.MouseOrderCanDrawOrderLine = true;
                            // Hovering a buy or sell cell draws an order line at that cell's
                            // price.
                            OrderLineHelper.StartOrderLineDrawing(OrderLineHelper.GetCurrentSearchSecurity(Code), buy.MouseOrderBuyPrice);
                        }
                        break;
                    case MouseOrderColumnType.Sell:
                        var sell = (sender as UIElement).TryFindFromPoint<MouseOrderSellCell>(e.GetPosition(dataGrid));
                        if (sell != null)
                        {
                            OrderLineHelper.MouseOrderCanDrawOrderLine = true;
                            OrderLineHelper.StartOrderLineDrawing(OrderLineHelper.GetCurrentSearchSecurity(Code), sell.MouseOrderSellPrice);
                        }
                        break;
                    default:
                        OrderLineHelper.StopMouseOrderLineDrawing();
                        break;
                }

                // Recentring stays paused while the pointer is over a configured column;
                // dataGrid_MouseLeave resumes it.
                IsPriceChange = false;
            }
        }

        private void MouseOrderHangCell_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as MouseOrderHangCell).SetSelectedRect(false);
        }

        #endregion

        #region 点击价格 点击买 点击卖
        private void MouseOrderBuyCell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseOrderBuyCell mouseOrderBuyCell = sender as MouseOrderBuyCell;
            if (mouseOrderBuyCell == null)
            {
                return;
            }

            string sellPrice = mouseOrderBuyCell.MouseOrderBuyPrice;
            // Buys at the clicked cell's price, with the second price passed as 0.
            ExecuteMouseOrder?.Invoke(MouseOrderType.Buy, Convert.ToDecimal(sellPrice), 0);
            // Marked handled so the press does not bubble further up.
            e.Handled = true;
        }

        private void MouseOrderSellCell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseOrderSellCell mouseOrderSellCell = sender as MouseOrderSellCell;
            if (mouseOrderSellCell == null)
            {
                return;
            }

            string sellPrice = mouseOrderSellCell.MouseOrderSellPrice;
            ExecuteMouseOrder?.Invoke(MouseOrderType.Sell, Convert.ToDecimal(sellPrice), 0);
            e.Handled = true;
        }

        private void MouseOrderHangHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The header actions carry no price, so both values are 0.
            ExecuteMouseOrder?.Invoke(MouseOrderType.CancelAll, 0, 0);
        }

        private void MouseOrderBuyHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ExecuteMouseOrder?.Invoke(MouseOrderType.BuyOneClose, 0, 0);
        }

        private void MouseOrderSellHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ExecuteMouseOrder?.Invoke(MouseOrderType.SellOneClose, 0, 0);
        }

        /// <summary>
        /// Header controls are captured in their Loaded handlers and stay null until then, hence
        /// the null-conditional calls.
        /// </summary>
        MouseOrderHangHeader _mouseOrderHangHeader;
        MouseOrderSellHeader _mouseOrderSellHeader;
        MouseOrderBuyHeader _mouseOrderBuyHeader;
        private void MouseOrderHangHeader_Loaded(object sender, RoutedEventArgs e)
        {
            _mouseOrderHangHeader = sender as MouseOrderHangHeader;
        }

        private void MouseOrderSellHeader_Loaded(object sender, RoutedEventArgs e)
        {
            _mouseOrderSellHeader = sender as MouseOrderSellHeader;
        }

        private void MouseOrderBuyHeader_Loaded(object sender, RoutedEventArgs e)
        {
            _mouseOrderBuyHeader = sender as MouseOrderBuyHeader;
        }
        #endregion

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width != e.PreviousSize.Width)
            {
                // Keeps the grid 16 pixels narrower than the control.
                dataGrid.Width = this.ActualWidth - 16;
            }
            if (e.NewSize.Height != e.PreviousSize.Height)
            {
                // Subtracts a fixed 44 for the header, whichever size mode is active. Example: 500
                // high with 24-pixel rows gives 19 rows.
                var rowNumber = (int)((this.ActualHeight - 44) / dataGrid.RowHeight);

                if (rowNumber != RowNumber)
                {
                    RowNumber = rowNumber;
                }
            }
        }

        public void Dispose()
        {
            // 释放托管资源
            Dispose(true);

            // 通知垃圾回收机制不再调用终结器（析构器）
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the same teardown whether it is called from Dispose or from the finalizer: it stops
        /// order-line drawing, removes both config subscriptions, and stops and detaches both
        /// feeds.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            OrderLineHelper.StopMouseOrderLineDrawing();
            AppService.ConfigAccessor.Unsubscribe<MouseOrderItemsConfigModel, MouseOrderItemsSection>(s => s.MouseOrderSettingItems, OnMouseOrderItemsChanged);
            AppService.ConfigAccessor.Unsubscribe<MouseOrderConfigModel, int>(s => s.MouseOrderSkip, OnMouseOrderSkipChanged);
            if (_volumnPriceDataFeed != null)
            {
                _volumnPriceDataFeed.StopVolumnPrice();
                _volumnPriceDataFeed.VolumnPriceChange -= _volumnPriceDataFeed_VolumnPriceChange;
            }
            if (_lastDealDataFeed != null)
            {
                _lastDealDataFeed.StopSubLastDealData();
                _lastDealDataFeed.TradeHistoryRowDataChange -= _lastDealDataFeed_TradeHistoryRowDataChange;
            }
        }

        ~MouseOrderDataGridControl()
        {
            // Reached only when Dispose wasn't called, since Dispose suppresses finalization.
            Dispose(false);
        }
    }
}
