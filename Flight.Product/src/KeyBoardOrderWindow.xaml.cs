/*
 * Runs a floating keyboard-trading window for the application's main code: an 11-row price ladder,
 * plus funds, maximum lots, position, profit and pending-order text. Quote, order, position,
 * asset, main-code and account events arrive from application services; control updates go through
 * the dispatcher. InitData loads base data and the price list on a worker thread, then builds or
 * refreshes the rows on the UI thread. Row index i always describes _prices[i], and lockhelper
 * guards both lists while they are rebuilt, shifted or patched. Key presses reach
 * ExecuteKeyBoardOrder and go to KeyBoardControlPublicMethod. Closing saves the window position
 * and expand state, and Dispose removes the event handlers.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Product.CustomControls;
using Flight.Sdk;
using Flight.Sdk.Business;
using Flight.Quote;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Flight.Product
{
    public partial class KeyBoardOrderWindow : TradeWindow, IKeyBoardOrder, IDisposable
    {
        /// <summary>
        /// Account whose funds, orders and positions are shown. Asset, order and position events
        /// for any other account are dropped by comparing against it. It is replaced when the main
        /// trader changes.
        /// </summary>
        private BrokerAccount _brokerAccount;
        /// <summary>
        /// Main code loaded by InitBaseData. It stays null until the first InitData worker step
        /// runs, and the quote, profit and max-lots paths return early while it is null.
        /// </summary>
        private Code_F _code;
        private string _symbol;
        /// <summary>
        /// Set by SetQuoteInfo once a cached quote exists, and reset when the main code changes.
        /// While it is false, the next quote tick for the symbol builds the ladder instead of
        /// patching rows.
        /// </summary>
        private bool _isInited;
        private VarietyInfo _varietyInfo;
        /// <summary>
        /// Available funds from the asset service, floored to a whole number before display.
        /// </summary>
        private double _available;
        private QuoteInfo _quote;
        /// <summary>
        /// Open speculation orders for the main symbol only; UpdateHangNumber and UpdateEntrust
        /// count remaining quantity from this list.
        /// </summary>
        private List<OrderInfo> _orderInfos;
        /// <summary>
        /// Speculation positions for the main symbol; GetLongAndPrice takes the first long and
        /// first short from it.
        /// </summary>
        private List<PositionInfo> _positionInfos;
        private KeyBoardOrderOperate _keyBoardOrderExecute = new KeyBoardOrderOperate();
        private decimal _upperLimitPx;
        private decimal _lowerLimitPx;
        private decimal _priceStep;
        private decimal _lastPrice;
        /// <summary>
        /// Reference price for rise/fall colouring of ladder rows, chosen in SetQuoteInfo by the
        /// configured rise/fall mode.
        /// </summary>
        private decimal _averagePrice;
        private NonTopmostPopup _tipSettingPop;
        private bool _isShowMoney = true;
        /// <summary>
        /// Whether the ladder is shown. While false, quote ticks are ignored and row updates are
        /// skipped; the value is saved on close and restored by SetLocation.
        /// </summary>
        private bool _isExpand = true;

        private FlightSecuritySearch _searchBox;
        private OrderHeaderControl _orderHeaderControl;

        /// <summary>
        /// Rows bound to dataGrid. Row 0 holds the highest price, and row i must stay aligned with
        /// _prices[i].
        /// </summary>
        public ObservableCollection<KeyBoardOrderData> KeyBoardOrderDatas { get; set; }
            = new ObservableCollection<KeyBoardOrderData>();

        /// <summary>
        /// Eleven ladder prices in descending order, one price step apart. GetPriceList rebuilds it
        /// and UpOrDownUpdateData replaces it with a shifted copy.
        /// </summary>
        private List<decimal> _prices = new List<decimal>();
        /// <summary>
        /// Static, so every instance of this window shares one lock. GetPriceList can run on a
        /// worker thread inside InitData or on a quote event thread, so the lock keeps the price
        /// list and rows from being read mid-rebuild.
        /// </summary>
        private static readonly object lockhelper = new();

        /// <summary>
        /// Opens the window for the current main code. The window registers with the keyboard trade
        /// manager before InitializeComponent. It then hosts the search box, subscribes to events,
        /// sets the volume box and restores the saved position. InitData is started but not
        /// awaited, so the constructor returns before the ladder is filled.
        /// </summary>
        public KeyBoardOrderWindow(int volumn = 1, bool isSetDefaultVolum = true)
            : base(false)
        {
            // Makes this window the target of keyboard order actions; both close paths remove it
            // again.
            KeyBoardTradeManager.SetKeyBoardOrderUserControl(this);

            Owner = Application.Current.MainWindow;

            InitializeComponent();

            // The search box is built in code and hosted in borFlightSecuritySearch. Choosing a
            // code there sets the application main code, and that change comes back through
            // MainCodeChangedUpdateUI.
            _searchBox = new FlightSecuritySearch(true, ProductClass.Options, FlightControllType.FutureOption)
            { 
                FontSize = 12, 
                Width = 90, 
                Height = 20, 
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin=new Thickness(4,0,20,0)
            };
            borFlightSecuritySearch.Child = _searchBox;
            _searchBox.CodeChanged += SearchBox_CodeChanged;
            _searchBox.Text = UserManager.Current.MainCode.DisplayCode;

            EnableDragging();
            HideCaptionBar();

            tbHand.Nullable = false;

            // Handlers that touch controls marshal through Dispatcher.InvokeAsync. Dispose removes
            // these subscriptions when the window closes.
            AppService.ConsoleEvent.MainCodeChanged += MainCodeChangedUpdateUI;
            AppService.TradeDataCenter.OrderDataChanged += OrderDataChanged;
            AppService.TradeDataCenter.PositionUpdatedNotify += PositionUpdatedNotify;
            AppService.TradeDataCenter.PositionProfitUpdated += PositionCenter_PositionProfitUpdated;
            QuoteManager.Instance.ReadyDataed += Instance_ReadyDataed;
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged += AssestCenter_OnAssetInfoChanged;
            AppService.GetService<IConsoleEventService>().OnLockCodeEvent += ChangeLockState;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;

            dataGrid.PreviewKeyDown += DataGrid_PreviewKeyDown;
            dataGrid.PreviewMouseWheel += DataGrid_PreviewMouseWheel;
            this.Closing += KeyBoardOrderWindow_Closing;
            this.Loaded += KeyBoardOrderWindow_Loaded;


            MouseDown += KeyBoardOrderWindow_MouseDown;
            IsVisibleChanged += KeyBoardOrderWindow_IsVisibleChanged;
            PreviewKeyDownAction += HotKeyHandle;
            // A change of rise/fall mode reloads the data, so SetQuoteInfo picks a new reference
            // price and every row's IsRiseOrFall is recomputed.
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, OnRiseAndFallModeChanged);
            dataGrid.ItemsSource = KeyBoardOrderDatas;
            _brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            KeyOrderSwitch.IsChecked = KeyBoardTradeManager.IsOpenKeyBoradOrder;
            // With the default flag, the volume box is filled asynchronously from the default
            // volume for the main code. Otherwise it shows the given value; for example, new
            // KeyBoardOrderWindow(3, false) shows 3.
            if (isSetDefaultVolum)
            {
                SetDefaultVolumeBoxByPosition();
            }
            else
            {
                tbHand.Text = volumn.ToString();
            }

            // SetLocation runs before InitData. When a saved expanded state exists,
            // ShowOrHideExpand(true) also starts an InitData, so two loads can run one after the
            // other.
            SetLocation();
            InitData();
        }

        /// <summary>
        /// Reloads so the new rise/fall reference price is applied to every row.
        /// </summary>
        private void OnRiseAndFallModeChanged()
        {
            InitData();
        }

        /// <summary>
        /// Recomputes the max-lots text and limit; the returned task is not awaited.
        /// </summary>
        void OnLotsTypeChanged()
        {
            SetMaxHand();
        }

        /// <summary>
        /// Switches to the new account before reloading, so later events from the old account fail
        /// the account comparison.
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            _brokerAccount = brokerAccount;
            InitData();
        }

        /// <summary>
        /// The tip popup is not tied to the window's visibility, so it is opened and closed by hand
        /// whenever the window is shown or hidden.
        /// </summary>
        private void KeyBoardOrderWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_tipSettingPop != null)
            {
                if (IsVisible)
                {
                    _tipSettingPop.IsOpen = true;
                }
                else
                {
                    _tipSettingPop.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Passes the lock state on together with the current account.
        /// </summary>
        public  void ChangeLockState(bool isLock)
        {
            KeyBoardControlPublicMethod.ChangeLockState(isLock, _brokerAccount);
        }
        #region 热键处理
        /// <summary>
        /// Only the keyboard-order hotkey is handled here; marking it handled stops other key
        /// handlers from also acting on it.
        /// </summary>
        private void HotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            if (hotkeyEnum == HotkeyEnum.KeyBoardOrder)
            {
                CustomHelper.OpenKeyBoardOrderWindow();
                e.Handled = true;
            }
        }
        #endregion
        /// <summary>
        /// Any click on the window body moves keyboard focus to the main grid and out of the text
        /// inputs.
        /// </summary>
        private void KeyBoardOrderWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            girdMain.Focus();
        }

        private void KeyBoardOrderWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ShowSettingsTipMessage();
        }

        /// <summary>
        /// Reads the account record with Id "0", the same record that Closing and iconEmed write.
        /// The saved point is "X,Y" text, and Point.Parse reads it with the invariant culture. For
        /// example, "120,80" puts the window at Left 120, Top 80. A point off every screen, or a
        /// missing value, falls back to centring the window.
        /// </summary>
        private  void SetLocation()
        {
            var account = AppService.ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (account is null)
            {
                return;
            }
            ShowOrHideExpand(account.KeyBoardExpand);
            _isExpand = account.KeyBoardExpand;
            string valueStr = account.KeyBoardWindowPoint;
            if (!string.IsNullOrWhiteSpace(valueStr))
            {
                Point valuePoint = Point.Parse(valueStr);
                if (ScreenHelper.IsPointWithinScreen(valuePoint, Width, Height))
                {
                    Left = valuePoint.X;
                    Top = valuePoint.Y;
                }
                else
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// The tip shows only while the guide key has no stored value. The close icon and the
        /// settings icon both store a value, so after either is used the tip is not built again.
        /// The popup is anchored under iconSettings.
        /// </summary>
        private void ShowSettingsTipMessage()
        {
            var isShowTip = FuncGuideConfigManager.instance.GetValue("IsShowKeyBoardOrderTips");
            if (!string.IsNullOrEmpty(isShowTip))
            {
                return;
            }
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            TextBlock tb = new TextBlock() { Text = "请设置键值后,再使用键盘下单功能" };
            var closeIcon = CreateCloseIcon();
            sp.Children.Add(tb);
            sp.Children.Add(closeIcon);
            _tipSettingPop = new NonTopmostPopup()
            {
                Topmost = false,
                StaysOpen = true,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Slide,
                Placement = PlacementMode.Bottom,
                HorizontalOffset = -17,//微调目标点与小三角的偏移
            };
            PopupHelper.SetPopupPlacementTarget(_tipSettingPop, this);
            var child = PopUpTipslHelper.GetTipPopupChildTop(sp, width: 300);
            _tipSettingPop.Child = child;
            _tipSettingPop.PlacementTarget = iconSettings;
            _tipSettingPop.IsOpen = true;
        }
        /// <summary>
        /// Builds the close icon shown inside the tip; clicking it dismisses the tip for good.
        /// </summary>
        private PrivotecIcon CreateCloseIcon()
        {
            PrivotecIcon privotecIcon = new PrivotecIcon("GeometryGroup.CloseBtn");
            privotecIcon.SizePattern = IconSizePattern.Pattern12;
            privotecIcon.MouseLeftButtonDown += Close_MouseLeftButtonDown;
            privotecIcon.Cursor = Cursors.Hand;
            privotecIcon.Margin = new Thickness(5, 0, 0, 0);
            return privotecIcon;
        }


        /// <summary>
        /// Stores the guide flag so later windows skip the tip. The field is also cleared so that
        /// IsVisibleChanged no longer reopens the popup.
        /// </summary>
        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FuncGuideConfigManager.instance.SetValue("IsShowKeyBoardOrderTips", "Ture");
            if (_tipSettingPop != null)
            {
                _tipSettingPop.IsOpen = false;
                _tipSettingPop = null;
            }
        }

        /// <summary>
        /// Only the shown account's assets count. Funds are floored; for example, 10234.87 becomes
        /// 10234. The masked text is kept when funds are hidden, and the maximum lots are
        /// recomputed because they depend on funds.
        /// </summary>
        private void AssestCenter_OnAssetInfoChanged(BrokerAccount account, AssetInfo assetInfo)
        {
            if (account != _brokerAccount)
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                _available = Math.Floor(assetInfo.Available);
                tbMoney.Text = _isShowMoney ? $"(可用资金: {_available})" : "(可用资金: *****)";
                //买入手数可增加（用于最大手数的判断）
                SetMaxHand();
            });
        }


        /// <summary>
        /// Returns at once while no code is loaded. Both lookups use the current _lastPrice, so a
        /// call made after a price update reflects the new price. tbMaxHand shows the value as
        /// "≤N", and tbHand.MaxLots takes the second value. When called from the UI thread, each
        /// await resumes there before writing the controls.
        /// </summary>
        private async Task SetMaxHand()
        {
            if (this._code == null)
            {
                return;
            }
            //根据资金和手续费率确定最大可开
            var maxHand = await KeyBoardControlPublicMethod.GetMaxHand(this._code, this._lastPrice, this._brokerAccount);
            this.tbMaxHand.Text = string.Format("≤{0}", maxHand);
            //根据交易设置里定义的最大开仓手数定义买入数量
            tbHand.MaxLots = await KeyBoardControlPublicMethod.GetMaxLotsHand(this._code, this._lastPrice, this._brokerAccount);
        }

        #region 键盘下单上下滚动事件
        /// <summary>
        /// In recentre-on-last-price mode the ladder moves by itself, so the wheel is left
        /// unhandled and only the selection is cleared. Otherwise, a forward turn (Delta ≥ 0)
        /// shifts the ladder up one price step and a backward turn shifts it down. Clearing the
        /// selection stops a row from staying highlighted.
        /// </summary>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (KeyBoardTradeManager.KeyBoardOrderKeys.IsSetNewPriceCenter)
            {
                dataGrid.SelectedIndex = -1;
                return;
            }
            e.Handled = true;
            var isUp = e.Delta >= 0 ? Key.Up : Key.Down;
            if (isUp == Key.Up)
            {
                UpOrDownUpdateData(true);
            }
            else
            {
                UpOrDownUpdateData(false);
            }
                  
            dataGrid.SelectedIndex = -1;
        }
        /// <summary>
        /// Outside recentre mode, every key is marked handled, so the grid's own keyboard
        /// navigation never runs. Only Up and Down shift the ladder. Focus is kept on the grid so
        /// repeated arrow presses keep scrolling.
        /// </summary>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (KeyBoardTradeManager.KeyBoardOrderKeys.IsSetNewPriceCenter)
            {
                dataGrid.SelectedIndex = -1;
                return;
            }
            e.Handled = true;
            if (e.Key == Key.Up)
            {
                UpOrDownUpdateData(true);
            }
            else if (e.Key == Key.Down)
            {
                UpOrDownUpdateData(false);
            }
            dataGrid.Focus();
            dataGrid.SelectedIndex = -1;
        }
        /// <summary>
        /// Shifts all 11 prices by one step only if the new edge stays within the limit. For
        /// example, with step 0.2, prices 101.0 to 99.0 and an upper limit of 101.2, Up gives 101.2
        /// to 99.2; a second Up is refused because 101.4 exceeds 101.2. Only one row is replaced,
        /// so the others keep their data and stay aligned. This needs _prices to hold 11 entries.
        /// </summary>
        private void UpOrDownUpdateData(bool isUp)
        {
            lock (lockhelper)
            {
                KeyBoardOrderData keyBoardOrderData = new KeyBoardOrderData();
                List<decimal> newPrice = new List<decimal>();
                if (isUp)
                {
                    if (_prices[0] + _priceStep <= _upperLimitPx)
                    {
                        _prices.ForEach(o =>
                        {
                            newPrice.Add(o + _priceStep);
                        });
                        _prices = newPrice;
                        // Rows exist only after a build, so the count check skips row changes
                        // while the ladder is empty. Going up drops the bottom row and adds a
                        // fresh top row.
                        if (KeyBoardOrderDatas.Count > 10)
                        {
                            KeyBoardOrderDatas.Remove(KeyBoardOrderDatas[10]);
                            KeyBoardOrderDatas.Insert(0, GetKeyBoardOrderData(_prices[0]));
                        }
                    }
                }
                else
                {
                    if (_prices[10] - _priceStep >= _lowerLimitPx)
                    {
                        _prices.ForEach(o =>
                        {
                            newPrice.Add(o - _priceStep);
                        });
                        _prices = newPrice;
                        // Going down drops the top row and appends a fresh bottom row for the new
                        // lowest price.
                        if (KeyBoardOrderDatas.Count > 10)
                        {
                            KeyBoardOrderDatas.Remove(KeyBoardOrderDatas[0]);
                            KeyBoardOrderDatas.Add(GetKeyBoardOrderData(_prices[10]));
                        }
                    }
                }
                ShowNewPriceButton();
            }
        }

        /// <summary>
        /// The new-price button appears only when the last price is not among the ladder prices,
        /// for example after scrolling it out of view. The comparison is exact on decimals.
        /// </summary>
        private void ShowNewPriceButton()
        {
            btnNewPrice.Visibility = _prices.FindIndex(o => o == _lastPrice) > -1 ? Visibility.Hidden : Visibility.Visible;
        }
        #endregion

        /// <summary>
        /// Builds one row using the current long and short positions; used when scrolling adds a
        /// single row.
        /// </summary>
        private KeyBoardOrderData GetKeyBoardOrderData(decimal price)
        {
            PositionInfo longPositionInfo = null;
            PositionInfo shortPositionInfo = null;
            decimal longPrice, shortPrice;
            GetLongAndPrice(ref longPositionInfo, out longPrice, ref shortPositionInfo, out shortPrice);
            return GetKeyBoardOrderData(price, longPositionInfo, shortPositionInfo, longPrice, shortPrice);
        }

        /// <summary>
        /// Fills a new row, or refills an existing one when it is passed in, so InitViewModel can
        /// update the bound rows in place. IsRiseOrFall is true above the reference price, false
        /// below it and null at it; with a reference of 100, a row at 100.2 gets true. Position
        /// sizes appear only on the row equal to the tick-rounded average open price.
        /// </summary>
        private KeyBoardOrderData GetKeyBoardOrderData(decimal price, PositionInfo longPositionInfo,
            PositionInfo shortPositionInfo, decimal longPrice, decimal shortPrice, KeyBoardOrderData keyBoardOrderData = null)
        {
            if (keyBoardOrderData == null)
            {
                keyBoardOrderData = new KeyBoardOrderData();
            }
            keyBoardOrderData.Price = price.ToString();
            if (price > _averagePrice)
            {
                keyBoardOrderData.IsRiseOrFall = true;
            }
            else if (price < _averagePrice)
            {
                keyBoardOrderData.IsRiseOrFall = false;
            }
            else
            {
                keyBoardOrderData.IsRiseOrFall = null;
            }
            if (price == _lastPrice)
            {
                keyBoardOrderData.IsLastPrice = true;
            }
            else
            {
                keyBoardOrderData.IsLastPrice = false;
            }
            if (longPositionInfo != null && longPrice == price)
            {
                keyBoardOrderData.MultiNumber = longPositionInfo.Position.ToString();
            }
            else
            {
                keyBoardOrderData.MultiNumber = string.Empty;
            }
            if (shortPositionInfo != null && shortPrice == price)
            {
                keyBoardOrderData.EmptyNumber = shortPositionInfo.Position.ToString();
            }
            else
            {
                keyBoardOrderData.EmptyNumber = string.Empty;
            }
            UpdateBackgroud(keyBoardOrderData, price);
            UpdateHangNumber(keyBoardOrderData, price);
            UpdateVolumn(keyBoardOrderData, price);
            return keyBoardOrderData;
        }

        /// <summary>
        /// Uses level-one quotes only, and leaves the fields unchanged when either side is NaN. For
        /// example, with bid 100.0 and ask 100.4: 99.8 and 100.0 are true, 100.2 is null, and 100.4
        /// is false. The best bid and best ask rows are bold.
        /// </summary>
        private void UpdateBackgroud(KeyBoardOrderData keyBoardOrderData, decimal price)
        {
            if (!double.IsNaN(_quote.AskPrice1) && !double.IsNaN(_quote.BidPrice1))
            {
                if (price <= _quote.BidPrice1.ToDecimal())
                {
                    keyBoardOrderData.IsBuyOrSell = true;
                }
                else if (price > _quote.BidPrice1.ToDecimal() && price < _quote.AskPrice1.ToDecimal())
                {
                    keyBoardOrderData.IsBuyOrSell = null;
                }
                else
                {
                    keyBoardOrderData.IsBuyOrSell = false;
                }
                if (price == _quote.BidPrice1.ToDecimal() || price == _quote.AskPrice1.ToDecimal())
                {
                    keyBoardOrderData.IsBold = true;
                }
                else
                {
                    keyBoardOrderData.IsBold = false;
                }
            }
        }

        /// <summary>
        /// Totals the remaining buy and sell quantity over all open orders for the header control;
        /// nothing is shown until that control has loaded.
        /// </summary>
        private void UpdateEntrust()
        {
            var openOrders = _orderInfos.FindAll(o => o.IsOpen());
            GetOrderNumebr(openOrders, out int longNumber, out int shortNumber);

            _orderHeaderControl?.SetBuyAndSellText(longNumber, shortNumber);
        }

        /// <summary>
        /// Clears both counts, then shows the remaining buy and sell quantity of open orders priced
        /// exactly at this row. For example, two buys of 5 with 1 filled each and a 3-lot sell give
        /// "8" and "3", and the separator shows. With one side only, the separator stays hidden.
        /// </summary>
        private void UpdateHangNumber(KeyBoardOrderData keyBoardOrderData, decimal price)
        {
            keyBoardOrderData.LongNumber = string.Empty;
            keyBoardOrderData.ShortNumber = string.Empty;
            keyBoardOrderData.Splitvisibility = Visibility.Collapsed;

            var hangOrders = _orderInfos.FindAll(o => o.Price.ToDecimal() == price && o.IsOpen());
            if (hangOrders != null && hangOrders.Count > 0)
            {
                GetOrderNumebr(hangOrders, out int longNumber, out int shortNumber);
                if (longNumber > 0 && shortNumber > 0)
                {
                    keyBoardOrderData.LongNumber = longNumber.ToString();
                    keyBoardOrderData.ShortNumber = shortNumber.ToString();
                    keyBoardOrderData.Splitvisibility = Visibility.Visible;
                }
                else if (longNumber > 0 && shortNumber <= 0)
                {
                    keyBoardOrderData.LongNumber = longNumber.ToString();
                    keyBoardOrderData.Splitvisibility = Visibility.Collapsed;
                }
                else if (longNumber <= 0 && shortNumber > 0)
                {
                    keyBoardOrderData.ShortNumber = shortNumber.ToString();
                    keyBoardOrderData.Splitvisibility = Visibility.Collapsed;
                }
                else
                {
                    keyBoardOrderData.LongNumber = string.Empty;
                    keyBoardOrderData.ShortNumber = string.Empty;
                    keyBoardOrderData.Splitvisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Remaining quantity per side is the sum of Quantity minus the sum of Filled. Orders whose
        /// side is neither Buy nor Sell are counted in neither total.
        /// </summary>
        private void GetOrderNumebr(List<OrderInfo> orders, out int longNumber, out int shortNumber)
        {
            longNumber = 0;
            shortNumber = 0;
            var longorders = orders.FindAll(o => o.OrderSide == OrderSide.Buy);
            var shortorders = orders.FindAll(o => o.OrderSide == OrderSide.Sell);
            if (longorders != null)
            {
                longNumber = longorders.Sum(o => o.Quantity) - longorders.Sum(o => o.Filled);
            }
            if (shortorders != null)
            {
                shortNumber = shortorders.Sum(o => o.Quantity) - shortorders.Sum(o => o.Filled);
            }
        }


        /// <summary>
        /// Checks the five ask levels, then the five bid levels, skipping NaN prices. A bid match
        /// overwrites an ask match at the same price, and a row matching no level shows an empty
        /// volume.
        /// </summary>
        private void UpdateVolumn(KeyBoardOrderData keyBoardOrderData, decimal price)
        {
            keyBoardOrderData.Number = string.Empty;
            if (!double.IsNaN(_quote.AskPrice1) && _quote.AskPrice1.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.AskVolume1.ToString();
            }
            else if (!double.IsNaN(_quote.AskPrice2) && _quote.AskPrice2.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.AskVolume2.ToString();
            }
            else if (!double.IsNaN(_quote.AskPrice3) && _quote.AskPrice3.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.AskVolume3.ToString();
            }
            else if (!double.IsNaN(_quote.AskPrice4) && _quote.AskPrice4.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.AskVolume4.ToString();
            }
            else if (!double.IsNaN(_quote.AskPrice5) && _quote.AskPrice5.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.AskVolume5.ToString();
            }
            if (!double.IsNaN(_quote.BidPrice1) && _quote.BidPrice1.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.BidVolume1.ToString();
            }
            else if (!double.IsNaN(_quote.BidPrice2) && _quote.BidPrice2.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.BidVolume2.ToString();
            }
            else if (!double.IsNaN(_quote.BidPrice3) && _quote.BidPrice3.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.BidVolume3.ToString();
            }
            else if (!double.IsNaN(_quote.BidPrice4) && _quote.BidPrice4.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.BidVolume4.ToString();
            }
            else if (!double.IsNaN(_quote.BidPrice5) && _quote.BidPrice5.ToDecimal() == price)
            {
                keyBoardOrderData.Number = _quote.BidVolume5.ToString();
            }
        }

        /// <summary>
        /// Updates the position text and recomputes profit from the stored position list.
        /// </summary>
        private void SetPositionInfo(PositionInfo longPositionInfo, PositionInfo shortPositionInfo)
        {
            tbPosition.Text = KeyBoardControlPublicMethod.GetShowText(longPositionInfo, shortPositionInfo);
            KeyBoardControlPublicMethod.RefreshPositionProfit(tbProfitAndLoss, this._positionInfos);
        }

        /// <summary>
        /// Ticks for other symbols, and all ticks while the ladder is collapsed, are ignored.
        /// Before initialisation, the cached quote is read and the ladder is built on the UI
        /// thread. Afterwards, the tick replaces the stored quote, and the last price falls back to
        /// ask 1 when LastPrice is NaN.
        /// </summary>
        private void Instance_ReadyDataed(string symbol, QuoteInfo quoteInfo)
        {
            if (_code == null || _code.InstrumentId != symbol || !_isExpand)
            {
                return;
            }
            //刷新行情
            if (!_isInited)//未初始化，去初始化
            {
                Dispatcher.InvokeAsync(() =>
                {
                    SetQuoteInfo();
                    GetPriceList();
                    InitViewModel();
                });
            }
            else
            {
                //更新数据
                _quote = quoteInfo;
                decimal newLastPrice = double.IsNaN(quoteInfo.LastPrice) ? quoteInfo.AskPrice1.ToDecimal() : quoteInfo.LastPrice.ToDecimal();
                bool isLastPricechange = _lastPrice != newLastPrice;
                _lastPrice = newLastPrice;
                // In recentre mode, a changed last price rebuilds the price list right away on the
                // event's thread, then refreshes every row on the UI thread.
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsSetNewPriceCenter & isLastPricechange)
                {
                    GetPriceList();
                    Dispatcher.InvokeAsync(() =>
                    {
                        InitViewModel();
                        ShowNewPriceButton();
                        SetMaxHand();
                    });
                    return;
                }

                // Otherwise only the quote-dependent row fields are patched. IsLastPrice is
                // recomputed only when the last price moved. The index check guards against there
                // being fewer rows than prices.
                Dispatcher.InvokeAsync(() =>
                {
                    lock (lockhelper)
                    {
                        for (int i = 0; i < _prices.Count; i++)
                        {
                            //最新价
                            if (isLastPricechange && i < KeyBoardOrderDatas.Count)
                            {
                                if (_lastPrice == _prices[i])
                                {
                                    KeyBoardOrderDatas[i].IsLastPrice = true;
                                }
                                else
                                {
                                    KeyBoardOrderDatas[i].IsLastPrice = false;
                                }
                            }

                            if (i < KeyBoardOrderDatas.Count)
                            {
                                UpdateVolumn(KeyBoardOrderDatas[i], _prices[i]);
                                UpdateBackgroud(KeyBoardOrderDatas[i], _prices[i]);
                            }
                        }
                        ShowNewPriceButton();
                        SetMaxHand();
                    }
                });
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private async Task InitData()
        {
            await Task.Run(() =>
            {
                InitBaseData();
                GetPriceList();
            });
            InitViewModel();
            ShowNewPriceButton();
            _autoStopMarkControl.UpdateStatus(this._brokerAccount, this._code);
        }

        /// <summary>
        /// 初始化基础数据
        /// </summary>
        private void InitBaseData()
        {
            _code = UserManager.Current.MainCode;
            var assetInfo = AppService.TradeDataCenter.GetAssetInfo(this._brokerAccount);
            _available = Math.Floor(assetInfo.Available);

            VarietyManager.VarietyInfos.TryGetValue(_code.GetVarietyCode(), out _varietyInfo);
            if (_varietyInfo != null)
            {
                _priceStep = _varietyInfo.PriceStep.ToDecimal();
            }
            SetQuoteInfo();

            if (this._brokerAccount != null)
            {
                _orderInfos = AppService.TradeDataCenter.GetOrderInfos(this._brokerAccount)
                   .FindAll(o => o.Symbol == _code.InstrumentId && o.IsOpen() && o.HedgeFlag == HedgeFlag.Speculation);
                _positionInfos = AppService.TradeDataCenter.GetPositionInfos(this._brokerAccount)
                    .FindAll(o => o.Symbol == _code.InstrumentId && o.HedgeFlag == HedgeFlag.Speculation);

            }
        }

        /// <summary>
        /// Does nothing when no cached quote exists, so _isInited stays false and the first quote
        /// tick builds the ladder instead. The reference price is the pre-settlement price in
        /// Presettlement mode, the open price in NowPrice mode, and the previous close otherwise.
        /// </summary>
        private void SetQuoteInfo()
        {
            if (QuoteManager.Instance.GetQuoteInfo(_code.InstrumentId, out _quote))
            {
                _isInited = true;
                _upperLimitPx = _quote.UpperLimitPx.ToDecimal();
                _lowerLimitPx = _quote.LowerLimitPx.ToDecimal();
                if (double.IsNaN(_quote.LastPrice))
                {
                    _lastPrice = _quote.AskPrice1.ToDecimal();
                }
                else
                {
                    _lastPrice = _quote.LastPrice.ToDecimal();
                }
                if (RiseType.ShowRiseType == RiseType.RiseFallModeType.Presettlement)
                {
                    _averagePrice = _quote.PreSettlementPx.ToDecimal();
                }
                else if (RiseType.ShowRiseType == RiseType.RiseFallModeType.NowPrice)
                {
                    _averagePrice = _quote.OpenPrice.ToDecimal();
                }
                else
                {
                    _averagePrice = _quote.PreClosePx.ToDecimal();
                }
            }
        }

        /// <summary>
        /// Builds 11 descending prices. When last plus five steps exceeds the upper limit, the list
        /// starts at that limit: last 104, step 0.5 and upper 105 give 105 down to 100. When last
        /// minus five steps is below the lower limit, it ends at that limit. Otherwise last sits at
        /// index 5: last 100 and step 0.5 give 102.5 down to 97.5. The upper check is made first.
        /// </summary>
        private void GetPriceList()
        {
            lock (lockhelper)
            {
                _prices.Clear();
                //判断是否在涨跌停的10档内
                if (_lastPrice + 5 * _priceStep > _upperLimitPx)
                {
                    for (int i = 0; i <= 10; i++)
                    {
                        _prices.Add(_upperLimitPx - i * _priceStep);
                    }
                }
                else if (_lastPrice - 5 * _priceStep < _lowerLimitPx)
                {
                    for (int i = 0; i <= 10; i++)
                    {
                        _prices.Insert(0, _lowerLimitPx + i * _priceStep);
                    }
                }
                else
                {
                    for (int i = 0; i <= 10; i++)
                    {
                        _prices.Insert(0, _lastPrice + (i - 5) * _priceStep);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. The funds text is written only when funds are visible, so the
        /// masked text stays in place. The first build adds one row per price. Later calls refill
        /// rows by index, which needs at least as many rows as prices. While collapsed, rows are
        /// left alone until expanding reloads.
        /// </summary>
        private void InitViewModel()
        {
            if (_isShowMoney)
            {
                tbMoney.Text = $"(可用资金: {_available})";
            }

            PositionInfo longPositionInfo = null;
            PositionInfo shortPositionInfo = null;
            decimal longPrice, shortPrice;
            GetLongAndPrice(ref longPositionInfo, out longPrice, ref shortPositionInfo, out shortPrice);
            SetPositionInfo(longPositionInfo, shortPositionInfo);


            if (_orderInfos.FindAll(o => o.IsOpen())?.Count is int openCount)
            {
                UpdateEntrust();
                this.tbOrder.Text = $"挂单={openCount}";
            }
            SePositiontHeader(longPositionInfo, shortPositionInfo);
            SetMaxHand();
            if (_isExpand)
            {
                lock (lockhelper)
                {
                    if (KeyBoardOrderDatas.Count == 0)
                    {
                        foreach (var price in _prices)
                        {
                            KeyBoardOrderDatas.Add(GetKeyBoardOrderData(price, longPositionInfo, shortPositionInfo, longPrice, shortPrice));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < _prices.Count; i++)
                        {
                            GetKeyBoardOrderData(_prices[i], longPositionInfo, shortPositionInfo, longPrice, shortPrice, KeyBoardOrderDatas[i]);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The notified list is not used; positions are queried again with the same filter as
        /// InitBaseData, and the rows are updated on the UI thread.
        /// </summary>
        private void PositionUpdatedNotify(BrokerAccount brokerAccount, List<PositionInfo> positionInfos)
        {
            if (brokerAccount != _brokerAccount)
            {
                return;
            }
            this._positionInfos = AppService.TradeDataCenter.GetPositionInfos(this._brokerAccount)
                    .FindAll(o => o.Symbol == _code.InstrumentId && o.HedgeFlag == HedgeFlag.Speculation);
            Dispatcher.InvokeAsync(() =>
            {
                UpdatePosition();
            });
        }
        /// <summary>
        /// 持续刷新浮动盈亏
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="positionInfos"></param>
        private void PositionCenter_PositionProfitUpdated(string symbol, List<PositionInfo> positionInfos)
        {
            if (_code == null || symbol != _code.InstrumentId)
            {
                return;
            }
            var pos = positionInfos.FindAll(x => x.BrokerAccount == _brokerAccount);
            Dispatcher.InvokeAsync(() => {
                KeyBoardControlPublicMethod.RefreshPositionProfit(tbProfitAndLoss, pos);
            });

        }


        /// <summary>
        /// Takes the first long and first short position and rounds each average open price to the
        /// tick, using Buy rounding for long and Sell rounding for short. A side without a position
        /// leaves its price at decimal.MinValue, which UpdatePosition checks for explicitly.
        /// </summary>
        private void GetLongAndPrice(ref PositionInfo longPositionInfo, out decimal longPrice,
            ref PositionInfo shortPositionInfo, out decimal shortPrice)
        {
            longPrice = decimal.MinValue;
            shortPrice = decimal.MinValue;
            if (this._positionInfos != null && this._positionInfos.Count > 0)
            {
                longPositionInfo = this._positionInfos.Find(o => o.PosSide == PosSide.Long);
                if (longPositionInfo != null)
                {
                    longPrice = TradeHelper.GetNearestPrice(longPositionInfo.OpenAvgPrice, Convert.ToDouble(_priceStep), OrderSide.Buy);
                }

                shortPositionInfo = this._positionInfos.Find(o => o.PosSide == PosSide.Short);
                if (shortPositionInfo != null)
                {
                    shortPrice = TradeHelper.GetNearestPrice(shortPositionInfo.OpenAvgPrice, Convert.ToDouble(_priceStep), OrderSide.Sell);
                }

            }
        }

        /// <summary>
        /// Column headers show the long and short position sizes, or 0 when there is no position on
        /// that side.
        /// </summary>
        private void SePositiontHeader(PositionInfo longPositionInfo, PositionInfo shortPositionInfo)
        {
            if (longPositionInfo != null)
            {
                dgcLong.Header = "多仓(" + longPositionInfo.Position.ToString() + ")";
            }
            else
            {
                dgcLong.Header = "多仓(0)";
            }

            if (shortPositionInfo != null)
            {
                dgcShort.Header = "空仓(" + shortPositionInfo.Position.ToString() + ")";
            }
            else
            {
                dgcShort.Header = "空仓(0)";
            }
        }


        /// <summary>
        /// Clears every row's position markers, then sets the size only on the row whose price
        /// equals the rounded average open price.
        /// </summary>
        private void UpdatePosition()
        {
            PositionInfo longPositionInfo = null;
            PositionInfo shortPositionInfo = null;
            decimal longPrice, shortPrice;
            GetLongAndPrice(ref longPositionInfo, out longPrice, ref shortPositionInfo, out shortPrice);
            SePositiontHeader(longPositionInfo, shortPositionInfo);
            SetPositionInfo(longPositionInfo, shortPositionInfo);
            KeyBoardControlPublicMethod.RefreshPositionProfit(tbProfitAndLoss, _positionInfos);

            if (_isExpand)
            {
                lock (lockhelper)
                {
                    for (int i = 0; i < _prices.Count; i++)
                    {
                        KeyBoardOrderDatas[i].MultiNumber = string.Empty;
                        KeyBoardOrderDatas[i].EmptyNumber = string.Empty;
                        if (longPrice != decimal.MinValue && longPrice == _prices[i])
                        {
                            KeyBoardOrderDatas[i].MultiNumber = longPositionInfo.Position.ToString();
                        }
                        if (shortPrice != decimal.MinValue && shortPrice == _prices[i])
                        {
                            KeyBoardOrderDatas[i].EmptyNumber = shortPositionInfo.Position.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The account check and the order re-query both run on the UI thread. The list is fetched
        /// again instead of applying the single changed order. The pending count, the header totals
        /// and each row's pending quantities are then recomputed.
        /// </summary>
        private void OrderDataChanged(BrokerAccount brokerAccount, OrderInfo orderInfo)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (brokerAccount != _brokerAccount)
                {
                    return;
                }
                this._orderInfos = AppService.TradeDataCenter.GetOrderInfos(this._brokerAccount)
                   .FindAll(o => o.Symbol == _code.InstrumentId && o.IsOpen() && o.HedgeFlag == HedgeFlag.Speculation);
                if (_orderInfos?.Count is int openCount)
                {
                    tbOrder.Text = $"挂单={openCount}";
                }
                else
                {
                    tbOrder.Text = $"挂单={0}";
                }
                //委买委卖信息
                UpdateEntrust();
                //重新刷新挂单信息
                if (_isExpand)
                {
                    lock (lockhelper)
                    {
                        for (int i = 0; i < _prices.Count; i++)
                        {
                            UpdateHangNumber(KeyBoardOrderDatas[i], _prices[i]);
                        }
                    }
                }
            });
        }


        /// <summary>
        /// Pushes the code only when it differs from the main code. Setting the main code raises
        /// MainCodeChanged, which writes back into the search box, so this check stops a loop.
        /// </summary>
        private void SearchBox_CodeChanged(Code_F code)
        {
            if (code != UserManager.Current.MainCode)
            {
                MainCodeArgs _newCode = new MainCodeArgs { newCode = code };
                UserManager.Current.SetApplicationCode(_newCode);
            }
        }

        /// <summary>
        /// Stock option codes are ignored. For a different code, the init flag is reset first so
        /// the next tick rebuilds the ladder. The load is awaited so the volume box and new-price
        /// button use the new code's data.
        /// </summary>
        async void MainCodeChangedUpdateUI(MainCodeChangedArg mainCodeArgs)
        {
            var newCode = new Code_F(mainCodeArgs.Symbol);
            if (newCode.IsStockOption())
            {
                return;
            }
            if (_code != newCode)
            {
                _isInited = false;
                _searchBox.Text = newCode.DisplayCode;
                await InitData();

                var newPositionInfo = mainCodeArgs.newPositionInfo;
                UpdateVolumeBoxByPosition(newPositionInfo, newCode.ProductClass);
                ShowNewPriceButton();
            }
        }
        /// <summary>
        /// The default volume is also stored in KeyBoardTradeManager.Volumn, and the box shows it.
        /// </summary>
        private async Task SetDefaultVolumeBoxByPosition()
        {
            KeyBoardTradeManager.Volumn = await TradeHelper.GetDefaultVolume(UserManager.Current.MainCode, _brokerAccount);
            tbHand.Text = KeyBoardTradeManager.Volumn.ToString();
        }
        /// <summary>
        /// When the product-class setting selects the contract's full available position, the
        /// volume is Position minus Frozen, with "1" when that is not positive; Position 5 with
        /// Frozen 2 gives "3". Without passed info, the account's positions are used only if
        /// exactly one matches the main code. Any other case falls back to the default volume.
        /// </summary>
        private void UpdateVolumeBoxByPosition(PositionInfo info, ProductClass productClass)
        {
            if (SettingManager.Instance.GetValue(ConfigureKeys.PointPositionListNum, productClass).Equals("该合约全部可用持仓"))
            {
                if (info != null)
                {
                    var count = info.Position - info.Frozen;
                    tbHand.Text = count > 0 ? count.ToString() : "1";
                    return;
                }
                else
                {
                    var infoList = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(_brokerAccount)?.Where(x => x.Symbol.Equals(UserManager.Current.MainCode.InstrumentId))?.ToList();
                    if (infoList != null && infoList.Count == 1)
                    {
                        var count = infoList.First().Position - infoList.First().Frozen;
                        tbHand.Text = count > 0 ? count.ToString() : "1";
                        return;
                    }
                }
            }
            //如果不是持仓为可用 则默认输入栏也为1
            RefreshVolume();
        }
        /// <summary>
        /// Looks up the default volume for the loaded code and account; the task is not awaited by
        /// its caller.
        /// </summary>
        private async Task RefreshVolume()
        {
            var curVal = await TradeHelper.GetDefaultVolume(this._code, this._brokerAccount);
            tbHand.Text = curVal.ToString();
        }
        #region 界面点击事件
        /// <summary>
        /// Unregisters the window and sets the keyboard-order flag before closing. Closing then
        /// runs its own cleanup as well.
        /// </summary>
        private void iconClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            KeyBoardTradeManager.RemoveKeyBoardOrderUserControl();
            KeyBoardTradeManager.IsOpenKeyBoradOrder = true;

            Flight.Sdk.CbasCenter.SendCbas(310, FKeyInput.None, FMouseInput.Click, "键盘下单", "关闭键盘下单");
            this.Close();
        }

        /// <summary>
        /// Saves Left and Top as "X,Y" in the invariant culture so SetLocation can parse them back,
        /// and saves the expand state to account "0". The order executor's handler and this
        /// window's subscriptions are then removed.
        /// </summary>
        private void KeyBoardOrderWindow_Closing(object sender, CancelEventArgs e)
        {
            KeyBoardTradeManager.RemoveKeyBoardOrderUserControl();


            var config = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var account = config.Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (account != null)
            {
                account.KeyBoardWindowPoint = this.Left.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + this.Top.ToString(System.Globalization.CultureInfo.InvariantCulture);
                account.KeyBoardExpand = _isExpand;
                AppService.ConfigAccessor.Set(config);
            }
            _keyBoardOrderExecute.RemoveOrderDataChangedEvent();
            Dispose();
        }

        /// <summary>
        /// 隐藏或显示资金
        /// </summary>
        private void iconNotSee_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the mask on available funds; the icon and tooltip change with it.
            _isShowMoney = !_isShowMoney;
            PrivotecIcon privotecIcon = sender as PrivotecIcon;
            if (_isShowMoney)
            {
                privotecIcon.ToolTip = "显示资金";
                privotecIcon.IconGeometry = Theme.Geometries["GeometryGroup.Drawline.Tool.Hide"];

                tbMoney.Text = $"(可用资金: {_available})";
            }
            else
            {
                privotecIcon.ToolTip = "隐藏资金";
                privotecIcon.IconGeometry = Theme.Geometries["GeometryGroup.Drawline.Tool.Visible"];
                tbMoney.Text = "(可用资金: *****)";
            }
        }

        private void iconExpand_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Flips the expanded state and applies it to the grid.
            _isExpand = !_isExpand;
            ShowOrHideExpand(_isExpand);
        }

        private void ShowOrHideExpand(bool isShow)
        {
            if (isShow)
            {
                iconExpand.ToolTip = "点击隐藏";
                iconExpand.IconGeometry = Theme.Geometries["GeometryGroup.UpDoubleArrow"];
                ShowQuoteInfo(true);
                Flight.Sdk.CbasCenter.SendCbas(311, FKeyInput.None, FMouseInput.Click, "键盘下单", "点击展开");

            }
            else
            {
                iconExpand.ToolTip = "点击展开";
                iconExpand.IconGeometry = Theme.Geometries["GeometryGroup.DownDoubleArrow"];
                ShowQuoteInfo(false);
                Flight.Sdk.CbasCenter.SendCbas(312, FKeyInput.None, FMouseInput.Click, "键盘下单", "点击隐藏");
            }
        }

        /// <summary>
        /// Row 2 of girdMain holds the ladder grid. Expanding reloads the data because quote ticks
        /// were ignored while the grid was collapsed; collapsing sets the row height to zero.
        /// </summary>
        private void ShowQuoteInfo(bool isShow)
        {
            if (isShow)
            {
                dataGrid.Visibility = Visibility.Visible;
                girdMain.RowDefinitions[2].Height = GridLength.Auto;
                this.InitData();
            }
            else
            {
                dataGrid.Visibility = Visibility.Collapsed;
                girdMain.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
            }
        }

        #endregion

        #region 键盘下单总开关
        /// <summary>
        /// Takes the master on/off state from the checkbox and shows a message with the account
        /// name.
        /// </summary>
        private void KeyOrderSwitch_Click(object sender, RoutedEventArgs e)
        {
            KeyBoardTradeManager.IsOpenKeyBoradOrder = (sender as System.Windows.Controls.CheckBox).IsChecked.Value;
            if (KeyBoardTradeManager.IsOpenKeyBoradOrder)
            {
                MessageTip.SetSuccess("键盘下单已开启", CompanyCollection.GetBrokerAccountName(this._brokerAccount));
            }
            else
            {
                MessageTip.SetSuccess("键盘下单已关闭", CompanyCollection.GetBrokerAccountName(this._brokerAccount));
            }
        }
        #endregion

        #region 交易设置
        /// <summary>
        /// Stores the same guide flag as the tip's close icon, opens the keyboard parameter
        /// settings for this account and closes any open tip.
        /// </summary>
        private void iconSettings_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FuncGuideConfigManager.instance.SetValue("IsShowKeyBoardOrderTips", "Ture");
            AppService.GetService<IWindowManageService>().ShowTradeSettingWindow(_brokerAccount, SettingType.KeyBoardParaSetting);
            if (_tipSettingPop != null)
            {
                _tipSettingPop.IsOpen = false;
                _tipSettingPop = null;
            }
        }
        #endregion

        #region 键盘下单事件：重写
        /// <summary>
        /// Called with the key configuration matched to a key press. It does nothing while an input
        /// control has focus, marks the key handled when LimitClick throttles it, and stops when
        /// the search box code check fails; the checked code is used for orders. The type checks
        /// are separate ifs, so each matching action runs and marks the key handled. Only the limit
        /// buy and sell paths show a tip.
        /// </summary>
        public void ExecuteKeyBoardOrder(KeyboardConfig config, KeyEventArgs e)
        {
            //设置键值弹窗中的文本框获取焦点后，不执行键盘下单功能
            if (KeyBoardControlPublicMethod.IsInputControl())
            {
                return;
            }
            if (_keyBoardOrderExecute.LimitClick(e.Timestamp,100))
            {
                e.Handled = true;
                return;
            }
            if (KeyBoardControlPublicMethod.IsTextBadCode(_searchBox, out Code_F code) == false)
            {
                return;
            }
            if (config is HandPlusOrReduce h)
            {
                KeyBoardControlPublicMethod.ExecuteHandPlusOrReduce(this.tbHand, config as HandPlusOrReduce, _brokerAccount);
                e.Handled = true;
            }
            if (config is SpecifiedQuantity spec)
            {
                KeyBoardControlPublicMethod.ExecuteSpecifiedQuantity(this.tbHand, config as SpecifiedQuantity, _brokerAccount);
                e.Handled = true;
            }
            if (config is PlusOrReduceMultiple pl)
            {
                KeyBoardControlPublicMethod.ExecutePlusOrReduceMultiple(this.tbHand, config as PlusOrReduceMultiple, _brokerAccount);
                e.Handled = true;
            }
            if (config is Purchaselimit pcl)
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetSuccess("限价买入 - 键盘下单", CompanyCollection.GetBrokerAccountName(this._brokerAccount));
                }
                KeyBoardControlPublicMethod.ExecutePurchaselimit(this.tbHand, this._keyBoardOrderExecute, config as Purchaselimit, code, _brokerAccount);
                e.Handled = true;
            }
            if (config is SellLimit sell)
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetSuccess("限价卖出 - 键盘下单", CompanyCollection.GetBrokerAccountName(this._brokerAccount));
                }
                KeyBoardControlPublicMethod.ExecuteSellLimit(this.tbHand, this._keyBoardOrderExecute, config as SellLimit, code, _brokerAccount);
                e.Handled = true;
            }
            if (config is OtherTradeBoardKey other)
            {
                KeyBoardControlPublicMethod.ExecuteOtherTradeBoardKey(this._keyBoardOrderExecute, config as OtherTradeBoardKey, code, _brokerAccount);
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// 新价格
        /// </summary>
        private void BtnNewPrice_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the price list around the current last price on the UI thread, then queues
            // the row refresh.
            GetPriceList();
            Dispatcher.InvokeAsync(() =>
            {
                InitViewModel();
                ShowNewPriceButton();
            });
        }
        #region 修改手数
        private void tbHand_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Returns focus to the grid after editing the volume so the arrow keys scroll the
            // ladder again.
            dataGrid.Focus();
        }
        /// <summary>
        /// 收起
        /// </summary>
        private void iconEmed_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The typed volume is kept only if it is a positive integer. The window then closes,
            // KeyBoardEmed is saved as false, and a display event is sent with "True".
            if (int.TryParse(tbHand.Text, out int n) && n > 0)
            {
                KeyBoardTradeManager.Volumn = n;
            }
            this.Close();
            var config = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var account = config.Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (account!=null)
            {
                account.KeyBoardEmed = false;
                AppService.ConfigAccessor.Set(config);
            }
            ApiController.Instance.SendAsync(MsgType.HedgeFlag_SendKeyBoardWindowDisPlayEvnet,"True");         
        }
        #endregion


        #region IDisposable Support
        /// <summary>
        /// Called from Closing. It removes this window's handlers and configuration subscriptions
        /// so the services stop calling into it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.LotsType, ProductClass.Stock, OnLotsTypeChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.LotsType, ProductClass.Options, OnLotsTypeChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, bool>(s => s.Common.MarketEquity, OnLotsTypeChanged);

            AppService.ConsoleEvent.MainCodeChanged -= MainCodeChangedUpdateUI;
            AppService.TradeDataCenter.OrderDataChanged -= OrderDataChanged;
            AppService.TradeDataCenter.PositionUpdatedNotify -= PositionUpdatedNotify;
            AppService.TradeDataCenter.PositionProfitUpdated -= PositionCenter_PositionProfitUpdated;
            QuoteManager.Instance.ReadyDataed -= Instance_ReadyDataed;
            AppService.TradeDataCenter.OnAssetInfoChanged -= AssestCenter_OnAssetInfoChanged;
            AppService.ConsoleEvent.OnLockCodeEvent -= ChangeLockState;

            PreviewKeyDownAction -= HotKeyHandle;
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, OnRiseAndFallModeChanged);

            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
        }
        #endregion

        /// <summary>
        /// 委托悬浮窗重新加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderHeaderControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the header control once it loads; until then, UpdateEntrust skips it.
            _orderHeaderControl = sender as OrderHeaderControl;
        }

        /// <summary>
        /// 说明文档
        /// </summary>
        private void iconQuestion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reuses an open help window by restoring it; otherwise it opens a 596 by 700 window
            // owned by this one.
            WebWindow win = AppManager.GetInstance().GetOpenedWin<WebWindow>();
            if (win == null)
            {
                win = new WebWindow("键盘下单使用说明", UrlType.KeyboardOrder, 596, 700)
                {
                    Owner = this,
                };
                win.Show();
            }
            else
            {
                win.WindowState = WindowState.Normal;
            }
        }
    }
}
