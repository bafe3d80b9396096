/*
 * Runs a one-row quick-trade bar tied to the current main contract and main broker account. It
 * shows available funds, the contract lock, a position summary and floating profit, and turns the
 * volume box, price box and buttons into limit orders, reverse orders and cancels. Events from the
 * platform (main account, main contract, quotes, positions, open orders, assets and trade
 * settings) lead into RefreshData or narrower Update methods, and most of them are queued on the
 * Dispatcher before they touch controls. Assigning PositionInfoList or OrderInfoList is the shared
 * hub, because each setter re-derives its labels and button states. A lazily built
 * OpenOrderPositionWidget, hosted in a popup TradeWindow, mirrors the same two lists.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using Grid = System.Windows.Controls.Grid;
using Label = System.Windows.Controls.Label;

namespace Flight.Product.TradeToolBar
{
    /// <summary>
    /// 快速交易工具栏
    /// </summary>
    public class TradeToolBarWidget : Widget, IDisposable
    {
        /// <summary>
        /// Backing list for PositionInfoList. Only the property setter writes it, so the summary
        /// label, profit and button states are always rebuilt together.
        /// </summary>
        private List<PositionInfo> _positionInfoList;
        /// <summary>
        /// Backing list for OrderInfoList. It is null for combination contracts or when the data
        /// center returns no list, and UpdateCancelButtonByOpenOrder treats null the same as empty.
        /// </summary>
        private List<OrderInfo> _orderInfosList;
        /// <summary>
        /// Local copy of UserManager.Current.IsMainCodeLocked. OnLockMouseDown flips it and
        /// ChangeLockState overwrites it from outside, and it decides which lock icon _lblImage
        /// shows.
        /// </summary>
        private bool _isMainCodeLocked;
        private readonly Grid _gridBar;
        private MainTradeAccountSelectControl _mainTradeAccountSelectControl;
        /// <summary>
        /// Shows the floored available funds only while IsAvailableCanSee is true; otherwise it
        /// carries the masked text.
        /// </summary>
        private readonly Label _lblAvailableProperty;
        private readonly Label _lblIconSee;
        /// <summary>
        /// The see and unsee icons are swapped in as the Content of _lblIconSee when the eye is
        /// clicked.
        /// </summary>
        private readonly PrivotecIcon _iconSee;
        private readonly PrivotecIcon _iconUnsee;
        private readonly Label _lblImage;
        /// <summary>
        /// The lock and unlock icons are swapped into _lblImage according to _isMainCodeLocked.
        /// </summary>
        private readonly PrivotecIcon _iconlock;
        private readonly PrivotecIcon _iconUnlock;
        private readonly Label _lblSymbol;
        /// <summary>
        /// UpdateLimit fills this with the affordable-lots hint, or leaves it empty when the
        /// returned margin is zero.
        /// </summary>
        private readonly Label _lblLimitPosition;
        private readonly Label _lblPosition;
        private readonly Label _lblProfit;
        /// <summary>
        /// Order volume. Its ValueChanged copies the value to all four trade buttons, and
        /// RefreshVolume overwrites it with the default volume for the main code.
        /// </summary>
        private readonly FlightNumberTextBoxSpin _inputVolume;
        private readonly PrivotecIcon _iconRefresh;
        /// <summary>
        /// Not readonly because InitGrid creates it, using the main code's product class at that
        /// moment. BindingEvents attaches handlers to it, so it must exist before that call.
        /// </summary>
        private FlightDoubleTextBoxSpin _inputPrice;
        private readonly TradeButton _btnLong;
        private readonly TradeButton _btnShort;
        private readonly TradeButton _btnClose;
        /// <summary>
        /// Second close button, typed Close like _btnClose. It is made visible only when there are
        /// exactly two positions, and it then carries the short position while _btnClose carries
        /// the long one.
        /// </summary>
        private readonly TradeButton _btnCloseShort;
        private readonly Button _btnPosition;
        private readonly Button _btnCancel;
        /// <summary>
        /// Reverse button. It is visible with zero or one position, disabled when there are none,
        /// and collapsed when there are two.
        /// </summary>
        private readonly StopMarkButton _btnBackHand;
        private readonly PrivotecIcon _iconClose;
        /// <summary>
        /// Popup that hosts openOrderPositionWidget. It is null whenever no popup is open, and the
        /// position and cancel buttons test for that before they build a new one.
        /// </summary>
        private TradeWindow _orderPositionWindow;
        /// <summary>
        /// Created lazily by InitOpenOrderPositionWindow and reused across popups. While it is
        /// non-null, every position or order refresh is pushed into it.
        /// </summary>
        public OpenOrderPositionWidget openOrderPositionWidget;

        /// <summary>
        /// 可用策略能见度
        /// </summary>
        public bool IsAvailableCanSee { get; set; }

        /// <summary>
        /// 可用余额
        /// </summary>
        public double AccountAvailable { get; set; }

        /// <summary>
        /// 持仓
        /// </summary>
        public List<PositionInfo> PositionInfoList
        {
            get => _positionInfoList;
            set
            {
                // Any assignment, including the same list again, re-derives the summary label, the
                // profit, the positions bound to the buttons and the reverse/close-short
                // visibility. SetPositionInfoList is the usual writer.
                _positionInfoList = value;
                UpdatePositionSurvey();
                UpdatePositionProfit();
                UpdateTradeButtonPosition();
                UpdateBackHandByPosition();
            }
        }

        /// <summary>
        /// 委托单
        /// </summary>
        public List<OrderInfo> OrderInfoList
        {
            get => _orderInfosList;
            set
            {
                // Assigning re-evaluates the cancel button. SetOrderInfoList is the usual writer.
                _orderInfosList = value;
                UpdateCancelButtonByOpenOrder();
            }
        }

        /// <summary>
        /// The bar under the chart: the main account and its available funds, the linked contract
        /// with its lock, limit, position and profit, the volume and price boxes, and the buy,
        /// sell, close, back-hand, cancel and position buttons. It follows the main account, the
        /// main contract, its quotes, positions, open orders and the trade settings it prices and
        /// sizes by (Dispose undoes each subscription).
        /// </summary>
        public TradeToolBarWidget()
        {
            // The controls are only built here. InitGrid arranges them and also creates
            // _inputPrice, so the price box does not exist until InitGrid runs.
            _gridBar = new Grid { Height = 36 };
            _mainTradeAccountSelectControl = new MainTradeAccountSelectControl { VerticalAlignment = VerticalAlignment.Center };
            // Starts masked, which matches IsAvailableCanSee starting as false.
            _lblAvailableProperty = NewLabel("（可用：******元）");
            _iconSee = NewIcon("GeometryGroup.See");
            _iconUnsee = NewIcon("GeometryGroup.UnSee");
            _lblIconSee = NewLabel(null);
            _lblIconSee.Cursor = Cursors.Hand;
            _iconlock = NewIcon("GeometryGroup.Lock");
            _iconUnlock = NewIcon("GeometryGroup.UnLock");
            _lblImage = NewLabel(null);
            _lblImage.Cursor = Cursors.Hand;
            _lblSymbol = NewLabel(null);
            _lblLimitPosition = NewLabel(null);
            _lblPosition = NewLabel(null);
            _lblProfit = NewLabel(null);
            // Starts at one lot until RefreshVolume loads the configured default, which happens on
            // load, on a main-code change or on a settings change.
            _inputVolume = new FlightNumberTextBoxSpin(999999, 1) { Text = "1", Width = 80, Height = 24, Margin = new Thickness(5, 0, 5, 0) };
            _iconRefresh = NewIcon("GeometryGroup.TradeRefresh");
            _iconRefresh.Cursor = Cursors.Hand;
            _btnLong = new TradeButton(TradeButtonType.Buy) { Margin = new Thickness(2, 0, 2, 0), MinWidth = 80, Height = 26 };
            _btnShort = new TradeButton(TradeButtonType.Sell) { Margin = new Thickness(2, 0, 2, 0), MinWidth = 80, Height = 26 };
            _btnClose = new TradeButton(TradeButtonType.Close) { Margin = new Thickness(2, 0, 2, 0), MinWidth = 80, Height = 26 };
            // Created collapsed. UpdateBackHandByPosition shows it only when two positions exist.
            _btnCloseShort = new TradeButton(TradeButtonType.Close) { Margin = new Thickness(2, 0, 2, 0), MinWidth = 80, Height = 26, Visibility = Visibility.Collapsed };
            _btnBackHand = new StopMarkButton { Content = "反手", Margin = new Thickness(2, 0, 2, 0), Height = 26, Visibility = Visibility.Collapsed };
            // Stays disabled until OrderInfoList holds at least one open order.
            _btnCancel = new Button { Content = "撤单", Margin = new Thickness(2, 0, 2, 0), Height = 26, IsEnabled = false };
            _btnPosition = new Button { Content = "持仓", Margin = new Thickness(2, 0, 2, 0), Height = 26 };
            _iconClose = NewIcon("GeometryGroup.CloseBtn");
            _iconClose.Cursor = Cursors.Hand;

            // InitGrid must run before BindingEvents, because BindingEvents subscribes to
            // _inputPrice and InitGrid is what creates it. Swapping the two calls would
            // dereference a null field.
            Content = InitGrid();
            BindingEvents();
            // The first full load comes from RefreshData on Loaded. UpdateLimit, which RefreshData
            // calls, does nothing while IsVisible is false.
            Loaded += OnTradeToolBarLoaded;

            // Platform events for account, quotes, main code, lock, positions, orders, settings
            // and assets. The handlers for quotes, positions, orders, settings and assets queue
            // their UI work on the Dispatcher.
            AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            QuoteManager.Instance.ReadyDataed += OnDepthMarketEventHandler;
            AppService.ConsoleEvent.MainCodeChanged += OnMainCodeChanged;
            AppService.ConsoleEvent.OnLockCodeEvent += ChangeLockState;
            AppService.ConsoleEvent.PositionUpdatedToTradetoolbar += OnPositionUpdate;
            AppService.ConsoleEvent.OpenOrderUpdatedToTradetoolbar += OnEffectOrderChanged;
            AppService.ConsoleEvent.SettingsUpdateToTradetoolBar += OnSettingsUpdateToTradetoolBar;
            AppService.TradeDataCenter.OnAssetInfoChanged += Instance_OnAssetInfoChanged;

            // The same handlers are registered once per product class. A change under either
            // Futures or Options settings therefore triggers them, whatever class the main code
            // belongs to, and Dispose has to remove both registrations.
            foreach (var productClass in new[] { ProductClass.Futures, ProductClass.Options })
            {
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.DefaultOrderPrice, productClass, OnDefaultOrderPriceChanged);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, productClass, OnOverPriceBasicPriceChanged);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsType, productClass, OnLotsTypeChanged);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, productClass, OnMoneyPercentEnabledChanged);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercent, productClass, OnMoneyPercentChanged);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.GlobalPointsLots, productClass, OnGlobalPointsLotsChanged);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.StopAutoWhenOpen, productClass, OnStopAutoWhenOpen);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.StopDefaultStrategy, productClass, OnStopDefaultStrategy);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LossGlobalPoint, productClass, UpdateButtonIconMark);
                AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.ProfitGlobalPoint, productClass, UpdateButtonIconMark);
            }
            // These common settings are not split by product class, so each one is subscribed
            // once.
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(config => config.Common.DefaultLotsPointSet, OnGlobalPointsLotsChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(config => config.Common.StopLossProfitPointSet, UpdateButtonIconMark);
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(config => config.Common.OverPriceSet, OnOverPriceSetChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, bool>(config => config.Common.MarketEquity, OnMarketEquityChanged);
        }

        /// <summary>
        /// Shared label style: zero padding, a 5-pixel left gap and vertical centring. Null content
        /// leaves the label empty until an update fills it.
        /// </summary>
        private static Label NewLabel(string content)
        {
            return new Label
            {
                Content = content,
                Padding = new Thickness(0),
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
        }

        /// <summary>
        /// Builds a 14x14 icon from a geometry resource key with the bar's two brush keys,
        /// vertically centred with 5-pixel side margins.
        /// </summary>
        private static PrivotecIcon NewIcon(string geometryKey)
        {
            return new PrivotecIcon(geometryKey, BrushKeys.C2, BrushKeys.C1)
            {
                Width = 14,
                Height = 14,
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        /// <summary>
        /// 交易权限发生了变化
        /// </summary>
        private void OnMarketEquityChanged()
        {
            // Only the lots limit and max lots are recomputed, and UpdateLimit skips even that
            // while the bar is hidden.
            UpdateLimit();
        }

        /// <summary>
        /// 超价大小发生了变化
        /// </summary>
        private void OnOverPriceSetChanged()
        {
            // Calls the text-changed handler directly with null args, because the box text itself
            // did not change. When the text is not a number, this reprices the buttons from the
            // new over-price settings.
            PriceTextChanged(_inputPrice, null);
        }

        /// <summary>
        /// 止损默认改变
        /// </summary>
        private void OnStopDefaultStrategy()
        {
            // Only the auto-stop marks on the buttons depend on this setting.
            UpdateButtonIconMark();
        }

        /// <summary>
        /// 下单后自动开启止损止盈改变
        /// </summary>
        private void OnStopAutoWhenOpen()
        {
            // Re-evaluates whether the buy, sell and reverse buttons show the auto-stop mark.
            UpdateButtonIconMark();
        }

        private void OnGlobalPointsLotsChanged()
        {
            // The default lots may now differ, so the volume box is reloaded from
            // TradeHelper.GetDefaultVolume, which replaces any volume the user typed.
            RefreshVolume();
        }

        /// <summary>
        /// 默认手数改变
        /// </summary>
        private void OnMoneyPercentChanged()
        {
            // Reloads the default volume, because the money-percent setting feeds into it.
            RefreshVolume();
        }

        /// <summary>
        /// 按折算值下单改变
        /// </summary>
        private void OnMoneyPercentEnabledChanged()
        {
            RefreshVolume();
        }

        /// <summary>
        /// 默认手数类型改变
        /// </summary>
        private void OnLotsTypeChanged()
        {
            // Changes the limit label and max lots only, not the text in the volume box.
            UpdateLimit();
        }

        /// <summary>
        /// 超价基准发生了变化
        /// </summary>
        private void OnOverPriceBasicPriceChanged()
        {
            // Same direct handler call as OnOverPriceSetChanged, made here for a change of the
            // over-price base.
            PriceTextChanged(_inputPrice, null);
        }

        /// <summary>
        /// 默认价格发生了改变
        /// </summary>
        private void OnDefaultOrderPriceChanged()
        {
            // Rewriting the price box text raises TextChanged when the text differs, and that
            // reprices the buttons.
            UpdateInputPriceText();
        }

        /// <summary>
        /// 交易模块 主账户发生了变化
        /// </summary>
        /// <param name="brokerAccount"></param>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // A new main account changes funds, positions, open orders and limits, so everything
            // is reloaded. The auto-stop marks are then re-evaluated for that account.
            RefreshData();
            UpdateButtonIconMark();
        }

        /// <summary>
        /// 整体网格
        /// </summary>
        /// <returns></returns>
        private Grid InitGrid()
        {
            _gridBar.SetBackgroundKey(BrushKeys.F2);//设置背景色

            // Three columns: the left and right columns share the free width 3:7, and the middle
            // column sizes to its content.
            _gridBar.AddColumns(//标准化Grid布局：设置__个列
                new GridLength(3, GridUnitType.Star),
                new GridLength(3, GridUnitType.Auto),
                new GridLength(7, GridUnitType.Star));

            //左侧区域
            DockPanel leftPanel = new DockPanel//★将DockPanel到网格
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                LastChildFill = false
            };
            // The left panel holds the account selector, the masked funds label and the eye icon.
            leftPanel.AddChildFLight(_mainTradeAccountSelectControl);//添加控件
            leftPanel.AddChildFLight(_lblAvailableProperty);
            leftPanel.AddChildFLight(_lblIconSee);
            // The eye label starts with the see icon.
            _lblIconSee.Content = _iconSee;

            //★向表格添加控件
            _gridBar.AddChildFLight(leftPanel, 0, 0, 1, 1);

            //中间区域
            DockPanel centerPanel = new DockPanel
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                LastChildFill = false
            };
            // Each child is docked right after the previous one, so it lands to the left of it.
            // The on-screen order, left to right, becomes lock icon, contract name, lots limit,
            // position summary, profit.
            centerPanel.AddChildFLight(_lblProfit, Dock.Right);//靠右排列
            centerPanel.AddChildFLight(_lblPosition, Dock.Right);
            centerPanel.AddChildFLight(_lblLimitPosition, Dock.Right);
            centerPanel.AddChildFLight(_lblSymbol, Dock.Right);
            // Shows the unlocked icon until ChangeLockState applies the stored lock state.
            _lblImage.Content = _iconUnlock;
            centerPanel.AddChildFLight(_lblImage, Dock.Right);
            _gridBar.AddChildFLight(centerPanel, 1, 0, 1, 1);

            //右侧区域
            DockPanel rightPanel = new DockPanel
            {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                LastChildFill = false
            };
            Label labelvolume = new Label
            {
                Content = "手数",
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            // The font size follows the theme resource, so the text resizes when the resource
            // changes.
            _inputVolume.SetResourceReference(FontSizeProperty, FontKeys.Smaller);
            // Docked right in reverse, so this panel reads left to right as the 手数 label, the
            // refresh icon, the volume box.
            rightPanel.AddChildFLight(_inputVolume, Dock.Right);
            rightPanel.AddChildFLight(_iconRefresh, Dock.Right);
            rightPanel.AddChildFLight(labelvolume, Dock.Right);


            DockPanel pricePanel = new DockPanel
            {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                LastChildFill = false
            };
            Label lblPrice = new Label
            {
                Content = "价格",
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            // Built with the main code's product class at construction time, so
            // UserManager.Current.MainCode must already be set when the widget is constructed.
            _inputPrice = new FlightDoubleTextBoxSpin(UserManager.Current.MainCode.ProductClass, true)
            {
                Text = "",
                Width = 97,
                Height = 24,
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                IsIgnoreSpace = false
            };
            _inputPrice.SetResourceReference(FontSizeProperty, FontKeys.Smaller);
            pricePanel.AddChildFLight(_inputPrice, Dock.Right);
            pricePanel.AddChildFLight(lblPrice, Dock.Right);


            // Holds every right-hand control. MinWidth 750 keeps the button row from shrinking
            // below that width.
            DockPanel rightPanel1 = new DockPanel
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                LastChildFill = false,
                MinWidth = 750
            };
            _btnLong.SetBackgroundKey(BrushKeys.Red6);
            _btnShort.SetBackgroundKey(BrushKeys.Green6);
            // The close icon is docked first, so it ends up at the far right. Left to right, the
            // final order is volume panel, price panel, buy, sell, close, close-short, reverse,
            // cancel, position, close icon.
            rightPanel1.AddChildFLight(_iconClose, Dock.Right);
            rightPanel1.AddChildFLight(_btnPosition, Dock.Right);
            rightPanel1.AddChildFLight(_btnCancel, Dock.Right);
            rightPanel1.AddChildFLight(_btnBackHand, Dock.Right);
            rightPanel1.AddChildFLight(_btnCloseShort, Dock.Right);
            rightPanel1.AddChildFLight(_btnClose, Dock.Right);
            rightPanel1.AddChildFLight(_btnShort, Dock.Right);
            rightPanel1.AddChildFLight(_btnLong, Dock.Right);

            rightPanel1.AddChildFLight(pricePanel, Dock.Right);

            rightPanel1.AddChildFLight(rightPanel, Dock.Right);
            _gridBar.AddChildFLight(rightPanel1, 2, 0, 1, 1);


            return _gridBar;
        }
        /// <summary>
        /// 注册窗体事件
        /// </summary>
        private void BindingEvents()
        {
            // Any hide, including one caused by a parent collapsing, runs CloseTradeToolBar, so
            // the popup never outlives a hidden bar.
            this.IsVisibleChanged += (sender, e) =>
            {
                if (!this.IsVisible)
                {
                    CloseTradeToolBar();
                }
            };
            //可用示例显示与隐藏
            _lblIconSee.MouseLeftButtonDown += (sender, e) =>
            {
                if (!(sender is Label lb))
                {
                    return;
                }
                // The eye toggle only flips the flag and rewrites the text. The amount shown is
                // whatever AccountAvailable last held, which is already floored to whole yuan.
                IsAvailableCanSee = !IsAvailableCanSee;
                _lblIconSee.Content = IsAvailableCanSee ? _iconSee : _iconUnsee;

                if (IsAvailableCanSee)
                {
                    _lblAvailableProperty.Content = string.Format("（可用：{0}元）", AccountAvailable);
                }
                else
                {
                    var str = "******";
                    _lblAvailableProperty.Content = string.Format("（可用：{0}元）", str);
                }
            };

            //锁定主联动合约
            _lblImage.MouseLeftButtonDown += (sender, e) =>
            {
                // Toggles the lock and broadcasts it; see OnLockMouseDown.
                OnLockMouseDown();
            };

            //关闭快捷工具栏
            _iconClose.MouseLeftButtonDown += (sender, e) =>
            {
                // Collapses the bar and closes its popup. The subscriptions stay in place until
                // Dispose.
                CloseTradeToolBar();
            };

            //委托操作按钮，按钮类型 类型
            _btnLong.PreviewMouseLeftButtonDown += TradeOperationHandle;
            // The trade buttons act on the preview mouse-press event, not on Click. All four share
            // TradeOperationHandle, which reads type, direction and position from the sender.
            _btnShort.PreviewMouseLeftButtonDown += TradeOperationHandle;
            _btnClose.PreviewMouseLeftButtonDown += TradeOperationHandle;
            _btnCloseShort.PreviewMouseLeftButtonDown += TradeOperationHandle;

            //反手
            _btnBackHand.Click += BackHandButtonClick;

            //撤单
            _btnCancel.Click += CancelOrderButtonClick;

            //持仓界面按钮
            _btnPosition.Click += OrderPositionButtonClick;

            //委托价格，获得高亮
            _inputPrice.GotKeyboardFocus += InputPrice_GotKeyboardFocus;
            //价格输入发生变化
            _inputPrice.TextChanged += PriceTextChanged;
            //委托价格，失去高亮
            _inputPrice.LostKeyboardFocus += InputPrice_LostKeyboardFocus;

            //委托数量
            _inputVolume.ValueChanged += (volumn) =>
            {
                // Keeps each trade button's Volume in step with the box. TradeOperationHandle
                // still parses the box text itself when sending.
                _btnLong.Volume = volumn;
                _btnShort.Volume = volumn;
                _btnClose.Volume = volumn;
                _btnCloseShort.Volume = volumn;
            };
            _iconRefresh.MouseDown += (sender, e) =>
            {
                // Reloads the default volume on demand, overwriting anything typed.
                this.RefreshVolume();
            };
        }

        /// <summary>
        /// 窗体加载初始化数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTradeToolBarLoaded(object sender, RoutedEventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// 刷新初始化数据
        /// </summary>
        private void RefreshData()
        {

            // Funds come from the data center's asset snapshot for the main broker account. A null
            // snapshot leaves the previous funds and label untouched.
            var assetinfo = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeDataCenterService>().GetAssetInfo(
                Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());

            //账户可用
            if (assetinfo != null)
            {
                // Floored to whole units before display; for example, 12345.67 shows as 12345.
                AccountAvailable = Math.Floor(assetinfo.Available);

                if (IsAvailableCanSee)
                {
                    _lblAvailableProperty.Content = string.Format("（可用：{0}元）", AccountAvailable);
                }
            }
            //套利合约隐藏掉账户可用区域
            if (UserManager.Current.MainCode.ProductClass == ProductClass.Combination)
            {
                // For a combination contract the funds still update above, but the contract labels
                // are hidden and every later step is skipped.
                ClearData();
                return;
            }

            //锁定状态
            ChangeLockState(UserManager.Current.IsMainCodeLocked);
            //主联动合约
            UpdateSymbol();
            //默认价格
            UpdateInputPriceText();
            //买卖按钮价格
            UpdateButtonPrice();
            //组合持仓持仓view内容
            //持仓摘要显示净仓、净多仓、净空仓
            //持仓界面
            SetPositionInfoList();
            //组合委托
            SetOrderInfoList();
            //限仓查询
            UpdateLimit();
            //手数
            RefreshVolume();
        }

        /// <summary>
        /// 行情变化,执行一次
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="quoteinfo"></param>
        private void OnDepthMarketEventHandler(string symbol, QuoteInfo quoteinfo)
        {
            // Quotes for other instruments are dropped before any UI work. The symbol comparison
            // is exact and case-sensitive.
            if (!symbol.Equals(Flight.Sdk.UserManager.Current.MainCode.InstrumentId))
                return;

            // Queued on the dispatcher because the work touches controls. The profit is recomputed
            // from the latest quote each time the queued action runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //买卖按钮价格
                UpdateButtonPrice();

                //持仓相关
                UpdatePositionProfit();
            }));
        }

        /// <summary>
        /// 主联动合约发生变化
        /// </summary>
        /// <param name="mainCodeArgs"></param>
        private void OnMainCodeChanged(Privotec.Interface.MainCodeChangedArg mainCodeArgs)
        {
            //套利合约隐藏掉账户可用区域
            if (UserManager.Current.MainCode.ProductClass == ProductClass.Combination)
            {
                // Same combination handling as RefreshData: reset the price and volume, hide the
                // contract labels and stop.
                ClearData();
                return;
            }
            // Labels hidden by an earlier combination contract are shown again before they are
            // refilled.
            SetControlsVisibility(Visibility.Visible);//开启
            // The position carried by the event decides which side the close button is priced
            // from. PositionInfoList for the new code is only loaded further down.
            var positionInfo = mainCodeArgs.newPositionInfo;
            //默认订单价格
            UpdateInputPriceText();
            //手数
            RefreshVolume();
            //买卖按钮价格
            UpdateButtonPrice(positionInfo);
            //主联动合约
            UpdateSymbol();
            //组合持仓持仓view内容
            //持仓摘要显示净仓、净多仓、净空仓
            //持仓界面
            SetPositionInfoList();
            //组合委托
            SetOrderInfoList();
            // The auto-stop switch is looked up for the new contract.
            UpdateButtonIconMark();
        }

        /// <summary>
        /// 清数据
        /// </summary>
        private void ClearData()
        {
            // Resets the price text from settings and the volume to one lot.
            UpdateInputPriceText();
            _inputVolume.Text = "1";
            SetControlsVisibility(Visibility.Collapsed);//关闭

            // The popup loses its symbol and positions, and its order list is refilled from
            // whatever OrderInfoList currently holds.
            if (openOrderPositionWidget != null)
            {
                openOrderPositionWidget.txtSymbol.Text = "";
                openOrderPositionWidget.FillPosition(null);
                openOrderPositionWidget.FillOpenOrder(OrderInfoList);
            }
        }

        /// <summary>
        /// 设置行情显示隐藏
        /// </summary>
        /// <param name="vsblity"></param>
        private void SetControlsVisibility(Visibility vsblity)
        {
            // Only the five contract labels toggle. The account area, the inputs and the buttons
            // stay visible.
            _lblImage.Visibility = vsblity;
            _lblSymbol.Visibility = vsblity;
            _lblLimitPosition.Visibility = vsblity;
            _lblPosition.Visibility = vsblity;
            _lblProfit.Visibility = vsblity;
        }

        /// <summary>
        /// 资金改变
        /// </summary>
        /// <param name="account"></param>
        /// <param name="asset"></param>
        private void Instance_OnAssetInfoChanged(BrokerAccount account, AssetInfo asset)
        {
            // Events for other accounts, or with no asset data, are ignored before anything is
            // dispatched.
            if (asset == null || account != AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }

            // Moves to the UI thread, because labels are updated.
            Dispatcher.InvokeAsync(() =>
            {
                // The visibility check runs on the UI thread. A hidden bar keeps its old funds
                // until the next RefreshData.
                if (!IsVisible)
                {
                    return;
                }
                // Floored the same way as in RefreshData, so both paths show whole units.
                AccountAvailable = Math.Floor(asset.Available);
                if (IsAvailableCanSee)
                {
                    _lblAvailableProperty.Content = string.Format("（可用：{0}元）", AccountAvailable);
                }
                // The new funds change the affordable-lots figure.
                UpdateLimit();
            });
        }

        /// <summary>
        /// 关闭快捷交易工具栏
        /// </summary>
        public void CloseTradeToolBar()
        {
            // Hiding the bar also raises IsVisibleChanged, whose handler calls this method again.
            // The null check means the popup is closed only once, whichever call reaches it first.
            this.Visibility = Visibility.Collapsed;
            if (_orderPositionWindow != null)
            {
                // Close raises Closing, whose handler also clears the field and reactivates the
                // popup's owner.
                _orderPositionWindow.Close();
                _orderPositionWindow = null;
            }
        }

        /// <summary>
        /// 委托价格输入框失去焦点定价，取消绘制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputPrice_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

            //停止绘制
            OrderLineHelper.StopOrderLineDrawing();
        }

        /// <summary>
        /// 请求委托价格输入框获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputPrice_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Enables order-line drawing and starts it from the box's current text for the main
            // code's security. PriceTextChanged redraws as the text changes, and focus loss stops
            // the drawing.
            OrderLineHelper.CanDrawOrderLine = true;
            OrderLineHelper.StartOrderLineDrawing(
                OrderLineHelper.GetCurrentSearchSecurity(
                    UserManager.Current.MainCode),
                _inputPrice.Text);
        }
        /// <summary>
        /// 多空平空的默认价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PriceTextChanged(object sender, TextChangedEventArgs e)
        {
            // Settings handlers also call this directly, passing _inputPrice and null args, to
            // force a reprice.
            if (!(sender is TextBox txt))
            {
                return;
            }
            // The security is looked up on every call, so the line follows the current main code.
            var security = OrderLineHelper.GetCurrentSearchSecurity(UserManager.Current.MainCode);//证券实体

            // Numeric text prices all four buttons alike; for example, "3500" sets buy, sell,
            // close and close-short to 3500. Text such as "对手价" or "超价" does not parse and goes to
            // UpdateButtonPrice, which derives each price from quotes.
            if (double.TryParse(txt.Text, out double price))
            {
                // Going through SetBtnLongPrice also recomputes the lots limit, which is based on
                // the buy price.
                SetBtnLongPrice(price);
                _btnShort.Price = price;
                _btnClose.Price = price;
                _btnCloseShort.Price = price;

                //重绘
                OrderLineHelper.StartOrderLineDrawing(security, _inputPrice.Text);
            }
            else
            {
                UpdateButtonPrice();
                // Drawing restarts in both branches with the raw text, whether it is numeric or
                // not.
                OrderLineHelper.StartOrderLineDrawing(security, _inputPrice.Text);
            }

        }

        /// <summary>
        /// 刷新手数
        /// </summary>
        /// <returns></returns>
        private async Task RefreshVolume()
        {
            // CurrentCode is set before the lookup, so the spin box works with the new contract.
            // Callers start this without awaiting, and the box text is replaced when
            // TradeHelper.GetDefaultVolume completes.
            _inputVolume.CurrentCode = UserManager.Current.MainCode;
            var defaultVolume = await TradeHelper.GetDefaultVolume(UserManager.Current.MainCode,AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());
            _inputVolume.Text = defaultVolume.ToString();
        }
        /// <summary>
        /// 更新快捷交易 主联动合约
        /// </summary>
        private void UpdateSymbol()
        {
            // The bar shows the name from GetChineseName, while the popup shows the instrument id
            // in parentheses.
            var name = UserManager.Current.MainCode.GetChineseName();//合约中文名
            _lblSymbol.Content = name;

            if (openOrderPositionWidget != null)
                openOrderPositionWidget.txtSymbol.Text = string.Format("({0})", UserManager.Current.MainCode.InstrumentId);
        }

        /// <summary>
        /// 更新买卖按钮价格 和 委托手数
        /// </summary>
        private void UpdateButtonPrice(PositionInfo position = null)
        {
            // Without a quote snapshot for the main code, every button keeps its old price.
            if (!QuoteManager.Instance.GetQuoteInfo(UserManager.Current.MainCode.InstrumentId, out var quote))
            {
                return;
            }

            // Numeric box text is left alone here, because PriceTextChanged has already put that
            // number on every button.
            if (!double.TryParse(_inputPrice.Text, out double price))
            {
                // Picks the side used to price the close button. The position passed in wins, then
                // the close button's current position; otherwise Long is used, so with no position
                // the close button is priced as a sell.
                var posSide = PosSide.Long;
                if (position != null)
                {
                    posSide = position.PosSide;
                }
                else if (_btnClose.PositionInfo != null)
                {
                    posSide = _btnClose.PositionInfo.PosSide;
                }

                // "超价" is priced through TradeHelper.GetOverPrice. The buy button is given the
                // result for PosSide.Short, the sell button the result for PosSide.Long, the close
                // button the result for the held side, and close-short the result for
                // PosSide.Short.
                if (_inputPrice.Text.Equals("超价"))//判断超价成交
                {
                    SetBtnLongPrice(TradeHelper.GetOverPrice(UserManager.Current.MainCode, PosSide.Short));
                    _btnShort.Price = TradeHelper.GetOverPrice(UserManager.Current.MainCode, PosSide.Long);
                    _btnClose.Price = TradeHelper.GetOverPrice(UserManager.Current.MainCode, posSide);
                    _btnCloseShort.Price = TradeHelper.GetOverPrice(UserManager.Current.MainCode, PosSide.Short);
                }
                else
                {
                    // Any other text is mapped to an order type, and GetOrderQuote returns the
                    // quote price for that type and order side.
                    var orderType = TradeHelper.GetOrderType(_inputPrice.Text);//订单类型

                    //判断市价
                    QuoteManager.Instance.GetOrderQuote(UserManager.Current.MainCode.InstrumentId, orderType, OrderSide.Buy, out double orderpricebuy);
                    SetBtnLongPrice(orderpricebuy);

                    //判断市价
                    QuoteManager.Instance.GetOrderQuote(UserManager.Current.MainCode.InstrumentId, orderType, OrderSide.Sell, out double orderpricesell);
                    _btnShort.Price = orderpricesell;

                    //判断市价
                    QuoteManager.Instance.GetOrderQuote(UserManager.Current.MainCode.InstrumentId, orderType, posSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy, out double orderpriceclose);
                    _btnClose.Price = orderpriceclose;

                    // Close-short buys back, so it reuses the buy-side price.
                    _btnCloseShort.Price = orderpricebuy;
                }
            }
        }

        /// <summary>
        /// 设置买多的按钮价格
        /// </summary>
        /// <param name="price"></param>
        private void SetBtnLongPrice(double price)
        {
            // The lots limit depends on the buy price, so every change to the buy price also
            // recomputes it.
            _btnLong.Price = price;
            UpdateLimit();
        }

        /// <summary>
        /// 根据持仓更新交易按钮
        /// </summary>
        private void UpdateTradeButtonPosition()
        {
            // Directions are reset first, so going from two positions down to one or none clears
            // the Both state.
            _btnLong.Direction = DirectionType.None;
            _btnShort.Direction = DirectionType.None;
            _btnClose.Direction = DirectionType.None;
            if (PositionInfoList == null || PositionInfoList.Count == 0)
            {
                // With no position, the three main buttons drop any held position.
                _btnLong.PositionInfo = null;
                _btnShort.PositionInfo = null;
                _btnClose.PositionInfo = null;
            }
            else if (PositionInfoList.Count == 1)
            {
                // A single position, long or short, is shared by buy, sell and close.
                var first = PositionInfoList.FirstOrDefault();
                _btnLong.PositionInfo = first;
                _btnShort.PositionInfo = first;
                _btnClose.PositionInfo = first;
            }
            else if (PositionInfoList.Count == 2)
            {
                // With two entries, all three buttons take direction Both. The long position goes
                // to buy and close, and the short position goes to sell and close-short.
                _btnLong.Direction = DirectionType.Both;
                _btnShort.Direction = DirectionType.Both;
                _btnClose.Direction = DirectionType.Both;
                //多头平多持仓,空头平空持仓
                var longPosition = PositionInfoList.Find(r => r.PosSide == PosSide.Long);
                _btnClose.PositionInfo = longPosition;
                var shortPosition = PositionInfoList.Find(r => r.PosSide == PosSide.Short);
                // _btnCloseShort.PositionInfo is assigned only in this branch; other counts leave
                // it as it was while the button is hidden.
                _btnCloseShort.PositionInfo = shortPosition;

                _btnLong.PositionInfo = longPosition;
                _btnShort.PositionInfo = shortPosition;
            }
        }

        /// <summary>
        /// 是否显示反手或者平空按钮
        /// </summary>
        private void UpdateBackHandByPosition()
        {
            if (PositionInfoList == null || PositionInfoList.Count == 0)
            {
                // With no position, reverse is shown but disabled.
                _btnBackHand.Visibility = Visibility.Visible;
                _btnCloseShort.Visibility = Visibility.Collapsed;
                _btnBackHand.IsEnabled = false;
            }
            else if (PositionInfoList.Count == 1)
            {
                _btnBackHand.Visibility = Visibility.Visible;
                _btnCloseShort.Visibility = Visibility.Collapsed;
                // With one position, reverse is enabled and acts on that position.
                _btnBackHand.IsEnabled = true;
            }
            else if (PositionInfoList.Count == 2)
            {
                // With two positions, reverse is replaced by the second close button. IsEnabled is
                // not changed in this branch.
                _btnBackHand.Visibility = Visibility.Collapsed;
                _btnCloseShort.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 根据委托判断能否使用撤单按钮
        /// </summary>
        private void UpdateCancelButtonByOpenOrder()
        {
            // Null and empty lists both disable cancel.
            if (OrderInfoList == null || OrderInfoList.Count == 0)
            {
                _btnCancel.IsEnabled = false;
            }
            else
            {
                _btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// 更新可开手数
        /// </summary>
        /// <returns></returns>
        private async Task UpdateLimit()
        {
            // Does nothing while the bar is hidden. Callers start this without awaiting it.
            if (!IsVisible)
            {
                return;
            }
            var accountInfo = AppService.GetService<Privotec.Interface.ITradeDataCenterService>().GetAssetInfo(
                AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());
            // No asset snapshot leaves the previous limit label in place.
            if (accountInfo == null)
            {
                return;
            }

            string id = UserManager.Current.MainCode.InstrumentId;
            // A NaN buy price, for example before any quote arrives, is sent to the margin query
            // as 0.
            double price = double.IsNaN(_btnLong.Price) ? 0 : _btnLong.Price;
            int volume = 1;
            // Margin for a single speculative lot at the buy price; the limit is funds divided by
            // that amount.
            var marginResult = await TradeCallerExtension.GetMargin(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), id, price, volume, HedgeFlag.Speculation);

            // Negative funds are clamped to 0, which gives "可开 <= 0".
            var available = accountInfo.Available < 0 ? 0 : accountInfo.Available;
            // Example: available 10000 and MarginLong 3000 divide to about 3.33, and the int cast
            // truncates this to 3, giving " , 可开 <= 3". A zero MarginLong gives an empty label
            // instead.
            var lblText = marginResult.MarginLong == 0 ? "" : $" , 可开 <= {(int)available.Divide(marginResult.MarginLong)}";

            _lblLimitPosition.Content = lblText;

            // MaxLots on the volume box is updated only when a quote exists for the symbol from
            // GetTASFutureSymbol; it uses that quote's last price.
            if (QuoteManager.Instance.GetQuoteInfo(UserManager.Current.MainCode.GetTASFutureSymbol(), out var quoteInfo))
            {
                _inputVolume.MaxLots = await KeyBoardControlPublicMethod.GetMaxLotsHand(UserManager.Current.MainCode, quoteInfo.LastPrice.ToDecimal(), AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());
            }
        }

        /// <summary>
        /// 设置持仓合约
        /// </summary>
        /// <param name="isUpdate">是否刷新快捷交易持仓组件</param>
        private void SetPositionInfoList(bool isUpdate = false)
        {
            //套利合约不查询持仓
            if (UserManager.Current.MainCode.ProductClass == ProductClass.Combination)
            {
                // Combination contracts get a null list, which the setter shows as no position.
                PositionInfoList = null;
            }
            else
            {
                var resultInfo = AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount();

                // Keeps only the main instrument's speculative positions, using an exact symbol
                // comparison.
                List<PositionInfo> resultList = AppService.GetService<Privotec.Interface.ITradeDataCenterService>().GetPositionInfos(resultInfo).Where(x => x.Symbol.Equals(UserManager.Current.MainCode.InstrumentId)
                                                                && x.HedgeFlag == HedgeFlag.Speculation)?.ToList();

                // Logs the account, the count and the main code each time positions are reloaded.
                LogHelper.Trade.LogInfo($"TradeToolBar.SetPositionInfoList mainAccount={resultInfo?.AccountID} listPosition={resultList?.Count} mainCode={UserManager.Current.MainCode?.InstrumentId}");
                // The setter rebuilds the summary, profit and button states.
                PositionInfoList = resultList;
            }

            // The popup, if one exists, receives the same list, and isUpdate is passed through to
            // it.
            if (openOrderPositionWidget != null)
                openOrderPositionWidget.FillPosition(PositionInfoList, isUpdate);
        }

        /// <summary>
        /// 设置委托合约
        /// </summary>
        private void SetOrderInfoList()
        {
            //套利合约不查询委托
            if (UserManager.Current.MainCode.ProductClass == ProductClass.Combination)
            {
                // Combination contracts get no open orders, which disables cancel.
                OrderInfoList = null;
            }
            else
            {
                // Same filter as for positions: the main instrument and speculation only. A null
                // result from the data center stays null.
                List<OrderInfo> resultList = AppService.GetService<Privotec.Interface.ITradeDataCenterService>().GetOpenOrderInfos(
                    AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount())?.Where(x => x.Symbol.Equals(UserManager.Current.MainCode.InstrumentId)
                                                                && x.HedgeFlag == HedgeFlag.Speculation)?.ToList();
                OrderInfoList = resultList;
            }

            if (openOrderPositionWidget != null)
                openOrderPositionWidget.FillOpenOrder(OrderInfoList);
        }

        /// <summary>
        /// 更新持仓摘要
        /// </summary>
        private void UpdatePositionSurvey()
        {
            // Filters to speculative positions again, so a list assigned from elsewhere is handled
            // the same way.
            var filterPositionInfoList = PositionInfoList?.FindAll(x => x.HedgeFlag == HedgeFlag.Speculation);
            if (filterPositionInfoList == null || filterPositionInfoList.Count == 0)
            {
                // Null, empty or fully filtered-out lists show a position of 0.
                _lblPosition.Content = " , 持仓 = 0";
            }
            //更新持仓摘要
            else if (filterPositionInfoList.Count == 1)
            {
                var position = filterPositionInfoList.FirstOrDefault();
                // A single position is labelled long or short with its size.
                if (position.PosSide == PosSide.Long)
                {
                    _lblPosition.Content = string.Format(" , 多仓 = {0}", position.Position);
                }
                else if (position.PosSide == PosSide.Short)
                {
                    _lblPosition.Content = string.Format(" , 空仓 = {0}", position.Position);
                }
            }
            else if (filterPositionInfoList.Count == 2)
            {
                var longPosition = filterPositionInfoList.Find(r => r.PosSide == PosSide.Long);
                var shortPosition = filterPositionInfoList.Find(r => r.PosSide == PosSide.Short);
                // With two entries, the first Long and first Short are netted. For example, long 5
                // and short 3 show 净多仓 = 2, long 2 and short 4 show 净空仓 = 2, and equal sizes show
                // 净仓 = 0. Counts above two leave the label unchanged.
                var result = longPosition.Position - shortPosition.Position;
                if (result > 0)
                {
                    _lblPosition.Content = string.Format(" , 净多仓 = {0}", result);
                }
                else if (result < 0)
                {
                    _lblPosition.Content = string.Format(" , 净空仓 = {0}", Math.Abs(result));
                }
                else
                {
                    _lblPosition.Content = string.Format(" , 净仓 = {0}", result);
                }
            }
        }

        /// <summary>
        /// 持仓盈亏
        /// </summary>
        private void UpdatePositionProfit()
        {
            if (PositionInfoList == null || !PositionInfoList.Any())
            {
                // No position clears the profit label.
                _lblProfit.Content = "";
                return;
            }
            var varietycode = UserManager.Current.MainCode.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietycode))
            {
                // An unknown variety returns early and leaves the previous profit on screen.
                return;
            }
            var varietyinfo = VarietyManager.VarietyInfos[varietycode];
            if (!QuoteManager.Instance.GetQuoteInfo(UserManager.Current.MainCode.InstrumentId, out var quote) 
                || double.IsNaN(quote.LastPrice))
            {
                // A missing quote or a NaN last price also leaves the previous profit on screen.
                return;
            }
            //如果休市不显示盈亏
            if (TradeTimeServer.IsClosedTime(varietyinfo, 10))
            {
                // The label is blanked when TradeTimeServer.IsClosedTime reports the variety
                // closed.
                _lblProfit.Content = "";
                return;
            }
            //2笔，净仓 = 合成多仓 - 合成空仓
            var longPosition = PositionInfoList.Find(r => r.PosSide == PosSide.Long && r.HedgeFlag == HedgeFlag.Speculation);
            var shortPosition = PositionInfoList.Find(r => r.PosSide == PosSide.Short && r.HedgeFlag == HedgeFlag.Speculation);
            double longprofit = 0, shortprofit = 0;
            if (longPosition != null && longPosition.Position > 0)
            {
                // Long profit is (last - average open) x (position - TAS position) x trade
                // coefficient. For example, last 3600, average 3580, position 3, TAS 1 and
                // coefficient 10 give 20 x 2 x 10 = 400. A zero average open price counts as 0.
                longprofit = longPosition.OpenAvgPrice == 0 ? 0 : (quote.LastPrice - longPosition.OpenAvgPrice) * (longPosition.Position - longPosition.TasPosition) * VarietyManager.GetTradeCoefficient(new Code_F(longPosition.Symbol));
            }

            if (shortPosition != null && shortPosition.Position > 0)
            {
                // Short profit mirrors this as (average open - last). A short opened at 3620 with
                // the same numbers gives 20 x 2 x 10 = 400.
                shortprofit = shortPosition.OpenAvgPrice == 0 ? 0 : (shortPosition.OpenAvgPrice - quote.LastPrice) * (shortPosition.Position - shortPosition.TasPosition) * VarietyManager.GetTradeCoefficient(new Code_F(shortPosition.Symbol));
            }

            // The sum is rounded to the number of digits MathHelper.GetFormat returns for the
            // variety's price step.
            var format = MathHelper.GetFormat(varietyinfo.PriceStep);
            var profit = longprofit + shortprofit;
            SetProfit(profit, format);

        }

        /// <summary>
        /// 显示盈亏
        /// </summary>
        /// <param name="profit"></param>
        private void SetProfit(double profit, int format)
        {
            // A new panel is built on every call. The ", " prefix keeps the profit joined to the
            // position summary while only the number is coloured.
            Label pre = new Label
            {
                Content = " , "
            };
            StackPanel stackPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            Label content = new Label();
            content.Content = string.Format("{0}", Math.Round(profit, format));

            stackPanel.Children.Add(pre);
            stackPanel.Children.Add(content);
            _lblProfit.Content = stackPanel;

            // Positive values use the rise brush, negative values the fall brush and zero the
            // unchanged brush.
            if (profit > 0)
            {
                content.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (profit < 0)
            {
                content.SetForegroundKey(BrushKeys.DataFall);
            }
            else
            {
                content.SetForegroundKey(BrushKeys.DataUnchanged);
            }
        }

        /// MainCode锁定相关

        /// <summary>
        /// 鼠标点击，锁定或解锁主连代码
        /// </summary>
        private void OnLockMouseDown()
        {
            // Flips the lock, stores it in UserManager and broadcasts OnLockCodeEvent. This widget
            // also listens to that event through ChangeLockState, which just reapplies the same
            // state.
            _isMainCodeLocked = !_isMainCodeLocked;

            Flight.Sdk.UserManager.Current.IsMainCodeLocked = _isMainCodeLocked;
            AppService.ConsoleEvent.InvokeOnLockCodeEvent(_isMainCodeLocked);
            _lblImage.Content = _isMainCodeLocked ? _iconlock : _iconUnlock;
        }

        /// <summary>
        /// 改变锁定状态
        /// </summary>
        /// <param name="islock"></param>
        private void ChangeLockState(bool islock)
        {
            // Only applies the state; it does not raise the event again, so a broadcast does not
            // loop back.
            _isMainCodeLocked = islock;
            _lblImage.Content = islock ? _iconlock : _iconUnlock;
        }

        /// <summary>
        /// 更新自动止损单icon标记
        /// </summary>
        private void UpdateButtonIconMark()
        {
            // The mark is shown whenever GetAutoStopSwitch returns true; the two switch values it
            // outputs are not used here. The close buttons never carry the mark.
            if (StopLossOpenOperate.GetAutoStopSwitch(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(),
                    UserManager.Current.MainCode,
                    out var stoplosswitch,
                    out var stopprofitswitch))
            {
                _btnLong.MarkVisibility = _btnShort.MarkVisibility = _btnBackHand.MarkVisibility = Visibility.Visible;
            }
            else
            {
                _btnLong.MarkVisibility = _btnShort.MarkVisibility = _btnBackHand.MarkVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 点击按钮委托交易
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private async void TradeOperationHandle(object obj, RoutedEventArgs e)
        {
            // Only TradeButton senders are handled. The button supplies the type, direction, price
            // and position for the order.
            if (!(obj is TradeButton tradeButton))
            {
                return;
            }
            // The main code is read once and used for every check and for the order itself.
            var code = Sdk.UserManager.Current.MainCode;

            //未选择主联动合约
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo variety))
            {
                // A code without variety info is rejected; the variety's PriceStep is needed for
                // the tick check below.
                MessageTipWindowShow.GlobalTipShow("当前合约不支持工具条下单", TipIconKeys.Fail);
                return;
            }

            if (code.IsTAS())
            {
                MessageTipWindowShow.GlobalTipShow("TAS合约不支持工具条下单", TipIconKeys.Fail);
                return;
            }

            //套利合约不支持工具条交易
            if (code.ProductClass == ProductClass.Combination)
            {
                MessageTipWindowShow.GlobalTipShow("套利合约不支持工具条下单", TipIconKeys.Fail);
                return;
            }

            //手数
            if (!int.TryParse(_inputVolume.Text.Trim(), out int volume) || volume <= 0)
            {
                // The volume must parse as a positive int, so "0", "-1" and "1.5" are all
                // rejected.
                MessageTipWindowShow.GlobalTipShow("请输入正确的手数", TipIconKeys.Fail);
                return;
            }

            //买卖按钮价格和委托手数
            UpdateButtonPrice();

            // The price is read after UpdateButtonPrice, so quote-derived prices reflect the
            // latest snapshot. With numeric text, the button keeps the typed number.
            var orderprice = tradeButton.Price;//委托价格
            //委托价格
            if (string.IsNullOrEmpty(_inputPrice.Text) || double.IsNaN(orderprice))//无法解析则有误
            {
                // Empty text, or a button price of NaN, stops the order.
                MessageTipWindowShow.GlobalTipShow("请输入正确的价格！", TipIconKeys.Fail);
                return;
            }

            if (orderprice < 0 || orderprice > int.MaxValue)//小于0或大于21亿则有误
            {
                MessageTipWindowShow.GlobalTipShow("价格输入有误！", TipIconKeys.Fail);
                return;
            }

            // The tick check runs in decimal, so binary fractions do not leave a residue. With a
            // step of 0.5, 3501.5 passes and 3501.3 leaves 0.3 and is rejected.
            if (Decimal.Remainder((decimal)orderprice, (decimal)variety.PriceStep) != 0) //是否整数倍
            {
                MessageTipWindowShow.GlobalTipShow("价格应为最小变动价位的整数倍", TipIconKeys.Fail);
                return;
            }

            // These values come from the clicked button, as last set by UpdateTradeButtonPosition
            // and UpdateButtonPrice.
            var btntype = tradeButton.BtnType;//按钮类型开平
            var buttondirectoin = tradeButton.Direction;//方向
            var position = tradeButton.PositionInfo;//持仓
            var tip = tradeButton.ButtonAction;//交易提示

            //平仓按钮判断持仓有效性
            if (btntype == TradeButtonType.Close)
            {
                //按钮方向为both时要根据方向取分开仓与持仓信息
                if (buttondirectoin == DirectionType.Both)
                {
                    //持仓模型判断
                    if (position == null)
                    {
                        // A close button in Both mode with no position gets its own warning before
                        // the general check.
                        MessageTipWindowShow.GlobalTipShow("请在持仓列表选择具体持仓项！", "GeometryGroup.Warning");
                        return;
                    }
                }

                // Also rejects a position whose symbol differs from the current main code, which
                // can happen when the button still holds an earlier contract's position.
                if (position == null || code.InstrumentId != position.Symbol)
                {
                    MessageTipWindowShow.GlobalTipShow("该合约未建仓，无法进行平仓操作！", TipIconKeys.Fail);
                    return;
                }
                // Closable lots are position minus frozen; for example, 5 held with 2 frozen
                // leaves 3.
                var availablePosition = position.Position - position.Frozen;
                if (availablePosition <= 0)
                {
                    MessageTipWindowShow.GlobalTipShow("可用仓位不足", TipIconKeys.Fail);
                    return;
                }

                if (availablePosition < volume)
                {
                    // Stock options use their own confirmation flag; other classes compare the
                    // stored setting to "true". A declined dialog stops the order.
                    if (position.ProductClass == ProductClass.StockOption)
                    {
                        if (StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.CloseAvailableConfirm && DialogWindowShow.Show("可用持仓手数：" + availablePosition + "\r\n确认按照可用手数发出委托？", "平仓手数确认", "确认委托", "取消", null, tradeButton) != StandardDialogResult.OK)
                        {
                            return;
                        }
                    }
                    else if (SettingManager.Instance.GetValue(ConfigureKeys.CloseAvailableConfirm, code.ProductClass) == "true" && DialogWindowShow.Show("可用持仓手数：" + availablePosition + "\r\n确认按照可用手数发出委托？", "平仓手数确认", "确认委托", "取消", null, tradeButton) != StandardDialogResult.OK)
                    {
                        return;
                    }
                    // The volume is capped at what can be closed. For example, asking for 4 with 3
                    // available sends 3; when confirmation is off, this happens without asking.
                    volume = availablePosition;
                }
            }

            // The confirmation text lists code, price, action, open or close, and lots.
            string handleType = btntype == TradeButtonType.Close ? "平仓" : "开仓";
            List<string> tips = new List<string> { UserManager.Current.MainCode.ToString(), orderprice.ToString(), tip, handleType, volume.ToString() + "手" };

            if (btntype != TradeButtonType.Close)
            {
                // Auto-stop details are appended only for opening orders.
                List<string> list = StopLossOpenOperate.GetAutoStopTip(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), code);
                tips.AddRange(list);
            }

            // If the user declines, nothing is sent.
            if (!DialogWindowShow.QuestionAction(code.ProductClass, tip, tips, tradeButton))
            {
                return;
            }

            List<SendOrderArg> orderArgs = new List<SendOrderArg>();//委托实体列表

            //委托实体
            var orderarg = new SendOrderArg()
            {
                Exchange = code.Exchange,
                Symbol = code.InstrumentId,
                Price = orderprice,
                OrderType = OrderType.LMT
            };

            //构造委托实体
            if (btntype == TradeButtonType.Close)//平仓，根据持仓信息至少构造一个委托实体
            {
                // Close orders are built by TradeHelper.CloseOrderArgs from the held position,
                // volume and price. The prepared orderarg is not used on this path.
                orderArgs = TradeHelper.CloseOrderArgs(position, volume, orderprice);
            }
            else if (btntype == TradeButtonType.CloseShort)
            {
                // CloseShort is the same value as Sell: this is the 卖空 (open short) button.
                orderarg.Offset = Offset.Open;
                orderarg.Quantity = volume;
                orderarg.OrderSide = OrderSide.Sell;
                orderArgs.Add(orderarg);
            }
            else if (btntype == TradeButtonType.Open)
            {
                // Opening buy as a limit order at the button price.
                orderarg.Offset = Offset.Open;
                orderarg.Quantity = volume;
                orderarg.OrderSide = OrderSide.Buy;
                orderArgs.Add(orderarg);
            }

            // The risk check uses the hosting window as owner. A false result stops before
            // anything is sent.
            var window = Window.GetWindow(this);
            if (!await TradeHelper.CheckRiskRate(orderArgs, AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), window))
                return;
            
            //委托操作
            foreach (var arg in orderArgs)
            {
                // Orders are sent one at a time through the auto-stop path. A failure shows its
                // message, and the loop goes on with the remaining orders.
                var result = await StopLossOpenOperate.SendOrderAutoStop(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), arg);
                if (result.IsError)
                {
                    MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
                }
            }

            //平今仓和平仓不要统计
            if (btntype != TradeButtonType.Close)
            {
                // The statistics event carries the button action, the product class description,
                // the auto-stop content and the source label.
                CbasCenter.SendCbas(17, FKeyInput.Keyboard, FMouseInput.None, new string[]
                {
                tradeButton.ButtonAction,
                Sdk.UserManager.Current.ProductClass.GetEnumDescription(),
                StopLossOpenOperate.GetAutoStopCbasContent(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(),code),
                "工具条下单"
                });
            }
        }

        //快捷交易快捷下按钮

        /// <summary>
        /// 反手
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackHandButtonClick(object sender, RoutedEventArgs e)
        {
            // Reverse acts only when exactly one position exists.
            if (PositionInfoList == null || PositionInfoList.Count != 1)
            {
                return;
            }
            var position = PositionInfoList.FirstOrDefault();
            var code = new Code_F(position.Symbol);
            // A symbol that Code_F cannot parse aborts without a message.
            if (code.IsBad)
            {
                return;
            }

            if (code.IsTAS())
            {
                MessageTipWindowShow.GlobalTipShow("TAS合约不支持工具条下单", TipIconKeys.Fail);
                return;
            }

            // The reverse order type comes from settings. OVER is turned into a limit order at the
            // over price for the position's side, and any other type is sent with a NaN price.
            var ordertype = Sdk.SettingHelpers.GetPriceOrderType(ConfigureKeys.BackhandOrderType, code.ProductClass);
            if (ordertype == OrderType.OVER)
            {
                var price = TradeHelper.GetOverPrice(code, position.PosSide);
                SendBackHandOrder(position, OrderType.LMT, price);
            }
            else
            {
                SendBackHandOrder(position, ordertype);
            }
        }

        /// <summary>
        /// 发送反手指令
        /// </summary>
        /// <param name="position"></param>
        /// <param name="orderType"></param>
        /// <param name="price"></param>
        private async void SendBackHandOrder(PositionInfo position, OrderType orderType, double price = double.NaN)
        {
            // A null position shows a warning asking the user to choose again.
            if (position == null)
            {
                MessageTipWindowShow.GlobalTipShow("持仓已刷新，请重新选择", "GeometryGroup.Warning");
                return;
            }
            // The default reverse volume is the closable lots, position minus frozen.
            var availablePosition = position.Position - position.Frozen;
            //反手设置确认
            if (AppService.ConfigAccessor.GetTradeSettingProperty(s => s.BackHandConfirm, position.ProductClass))
            {
                // When confirmation is on, the dialog is placed like a popup at the reverse button
                // and lets the user edit the volume.
                var backHand = new BackHandWindow(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), UserManager.Current.MainCode.DisplayCode, availablePosition, position.PosSide);
                backHand.Owner = AppManager.GetInstance().ParentWindow;
                backHand.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                DialogWindowShow.LocateWindowLikePopup(_btnBackHand, backHand);
                if (backHand.ShowDialog() != StandardDialogResult.OK)
                {
                    return;
                }
                // The edited volume replaces the default and must be above zero.
                availablePosition = backHand.Volume;
                if (availablePosition <= 0)
                {
                    MessageTipWindowShow.GlobalTipShow("反手数量必须大于0!", TipIconKeys.Fail);
                    return;
                }
            }
            //止损止盈单执行反手操作
            ResultInfo resultInfo = await BackHandOperate.SendBackHandOrder(AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(),position, availablePosition, orderType, price);
            // BackHandOperate does the actual reverse; only its error message reaches the user.
            if (resultInfo.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(resultInfo.ErrorMsg, TipIconKeys.Fail);
            }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CancelOrderButtonClick(object sender, RoutedEventArgs e)
        {
            // No open orders means nothing to cancel.
            if (OrderInfoList == null || OrderInfoList.Count == 0)
            {
                return;
            }

            // With several orders, the popup lets the user pick which to cancel. An already open
            // popup is left as it is.
            if (OrderInfoList.Count > 1)
            {
                //多条委托显示撤单窗口
                if (_orderPositionWindow == null)
                {
                    InitOpenOrderPositionWindow();
                }
                return;
            }

            // A single order is cancelled straight away, without confirmation, for the main broker
            // account.
            var order = OrderInfoList.FirstOrDefault();
            CancelOrderArg arg = new CancelOrderArg()
            {
                OrderID = order.OrderID,
                Exchange = order.Exchange,
                Symbol = order.Symbol,
                BrokerAccount = AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount()
            };
            var result = await AppService.GetService<Privotec.Interface.ITradeCallerService>().CancelOrder(arg);
            if (result.IsError)
            {
                // The failure text is shown with a "撤单失败：" prefix.
                MessageTipWindowShow.GlobalTipShow("撤单失败：" + result.ErrorMsg, TipIconKeys.Fail);
            }
        }

        /// <summary>
        /// 持仓界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderPositionButtonClick(object sender, RoutedEventArgs e)
        {
            // Builds the popup if none is open; otherwise it only makes the existing one visible.
            if (_orderPositionWindow == null)
            {
                InitOpenOrderPositionWindow();
            }
            else
            {
                _orderPositionWindow.Visibility = Visibility.Visible;
            }
        }

        /// MARK: 快捷交易持仓界面
        /// <summary>
        /// 展示快捷交易持仓界面
        /// </summary>
        private void InitOpenOrderPositionWindow()
        {
            // Extra height added when the position section is visible, so the window grows from
            // 200 to 400.
            int windowOffsetHeightWithoutPosition = 200;
            if (openOrderPositionWidget == null)
            {
                // Built and filled once, then reused by every later popup.
                openOrderPositionWidget = new OpenOrderPositionWidget();
                openOrderPositionWidget.FillOpenOrder(OrderInfoList);
                openOrderPositionWidget.FillPosition(PositionInfoList);
                // Subscribed only at creation, so the close handler is not added again for later
                // windows.
                openOrderPositionWidget.CloseButton.Click += (sender, e) =>
                {
                    this._orderPositionWindow.Close();
                    this._orderPositionWindow = null;
                };
            }

            // The reused widget is detached from the previous window's presenter first, because a
            // WPF element can have only one visual parent.
            if (VisualTreeHelper.GetParent(openOrderPositionWidget) is ContentPresenter oldHost)
            {
                oldHost.Content = null;
            }

            // Owned by the main window and hidden from the taskbar.
            _orderPositionWindow = new TradeWindow(false)
            {
                Width = 450,
                Height = 200,
                Owner = System.Windows.Application.Current.MainWindow,
                Content = openOrderPositionWidget
            };
            _orderPositionWindow.SetShowInTaskbar(false);
            _orderPositionWindow.SetBorderBrushKey(BrushKeys.L1);

            if (openOrderPositionWidget.PositionWidgetField.Visibility == Visibility.Visible)
            {
                _orderPositionWindow.Height += windowOffsetHeightWithoutPosition;//header + paging + padding
            }

            // Caption and min/max buttons are hidden once loaded, and double-clicks on the caption
            // are marked handled so they do nothing.
            this._orderPositionWindow.Loaded += (sender1, e1) =>
            {
                this._orderPositionWindow.CaptionBar.Visibility = Visibility.Collapsed;
                this._orderPositionWindow.MinimizeButton.Visibility = Visibility.Collapsed;
                this._orderPositionWindow.MaximizeButton.Visibility = Visibility.Collapsed;

                this._orderPositionWindow.CaptionBar.PreviewMouseDoubleClick += (sender3, e3) =>
                {
                    e3.Handled = true;
                };
            };

            // Closing by any route clears the field, so the next click builds a new window, and
            // the owner is reactivated.
            _orderPositionWindow.Closing += (sender, e) =>
            {
                (sender as TradeWindow).Owner?.Activate();
                this._orderPositionWindow = null;
            };

            // Placed like a popup at the position button, then shown. The borderless WindowChrome
            // is applied after Show.
            DialogWindowShow.LocateWindowLikePopup(_btnPosition, _orderPositionWindow);
            this._orderPositionWindow.Show();

            // No caption, no glass and square corners, with a 3-pixel border kept for resizing.
            var orderWindowChrome = new System.Windows.Shell.WindowChrome()
            {
                UseAeroCaptionButtons = false,
                CaptionHeight = 0,
                GlassFrameThickness = new Thickness(0),
                ResizeBorderThickness = new Thickness(3, 3, 3, 3),
                CornerRadius = new CornerRadius(0)
            };
            System.Windows.Shell.WindowChrome.SetWindowChrome(this._orderPositionWindow, orderWindowChrome);
        }

        /// <summary>
        /// 持仓更新后Widget响应
        /// onPositionUpdate
        /// </summary>
        /// <param name="isUpdate">是否刷新快捷交易持仓组件</param>
        private void OnPositionUpdate(bool isUpdate)
        {
            // Positions are reloaded on the UI thread, and isUpdate is passed through to the
            // popup.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetPositionInfoList(isUpdate);
            }));
        }

        /// <summary>
        /// 委托挂单更新后Widget响应
        /// OnEffectOrderChanged
        /// </summary>
        private void OnEffectOrderChanged()
        {
            // Open orders are reloaded on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetOrderInfoList();
            }));
        }

        /// <summary>
        /// 设置、持仓列表设定、快捷交易设置有修改时，都需要更新界面
        /// </summary>
        private void OnSettingsUpdateToTradetoolBar()
        {
            // Only the price box text is reapplied from settings.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateInputPriceText();
            }));
        }

        /// <summary>
        /// 默认订单价格，更新_inputPrice的值
        /// </summary>
        private void UpdateInputPriceText()
        {
            //由于TransactionSettingConfig的价格设置可能有改变
            var text = AppService.ConfigAccessor.GetTradeSettingProperty(s => s.DefaultOrderPrice, UserManager.Current.MainCode.ProductClass);
            // The setting value "对价" is shown as "对手价"; other texts pass through unchanged.
            _inputPrice.Text = text.Equals("对价") ? "对手价" : text;

            //toolbar控件赋值
            if (UserManager.Current.MainCode.IsTAS())
            {
                // TAS contracts override the text and disable the box.
                _inputPrice.Text = "TAS结算价";
            }
            _inputPrice.IsEnabled = !UserManager.Current.MainCode.IsTAS();
        }

        #region 释放

        public void Dispose()
        {
            // Releases the account selector and then detaches the platform events subscribed in
            // the constructor.
            _mainTradeAccountSelectControl?.Dispose();
            AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;

            QuoteManager.Instance.ReadyDataed -= OnDepthMarketEventHandler;

            AppService.ConsoleEvent.MainCodeChanged -= OnMainCodeChanged;
            AppService.ConsoleEvent.OnLockCodeEvent -= ChangeLockState;
            AppService.ConsoleEvent.PositionUpdatedToTradetoolbar -= OnPositionUpdate;
            AppService.ConsoleEvent.OpenOrderUpdatedToTradetoolbar -= OnEffectOrderChanged;
            AppService.ConsoleEvent.SettingsUpdateToTradetoolBar -= OnSettingsUpdateToTradetoolBar;

            AppService.TradeDataCenter.OnAssetInfoChanged -= Instance_OnAssetInfoChanged;

            // Clears any order line still drawn on the chart.
            OrderLineHelper.StopOrderLineDrawing();//清除K线委托线绘制

            // Detaches the price box handlers added in BindingEvents.
            _inputPrice.GotKeyboardFocus -= InputPrice_GotKeyboardFocus;
            _inputPrice.TextChanged -= PriceTextChanged;
            _inputPrice.LostKeyboardFocus -= InputPrice_LostKeyboardFocus;
            // Each product-class registration made in the constructor is removed separately.
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Futures, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Options, OnDefaultOrderPriceChanged);

            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Futures, OnOverPriceBasicPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Options, OnOverPriceBasicPriceChanged);

            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Futures, OnLotsTypeChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Options, OnLotsTypeChanged);

            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Futures, OnMoneyPercentEnabledChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Options, OnMoneyPercentEnabledChanged);

            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Futures, OnMoneyPercentChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Options, OnMoneyPercentChanged);


            // Common settings were registered once each, so they are removed once each.
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(config => config.Common.DefaultLotsPointSet, OnGlobalPointsLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Futures, OnGlobalPointsLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Options, OnGlobalPointsLotsChanged);

            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopAutoWhenOpen, ProductClass.Futures, OnStopAutoWhenOpen);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopAutoWhenOpen, ProductClass.Options, OnStopAutoWhenOpen);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopDefaultStrategy, ProductClass.Futures, OnStopDefaultStrategy);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopDefaultStrategy, ProductClass.Options, OnStopDefaultStrategy);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LossGlobalPoint, ProductClass.Options, UpdateButtonIconMark);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LossGlobalPoint, ProductClass.Futures, UpdateButtonIconMark);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.ProfitGlobalPoint, ProductClass.Options, UpdateButtonIconMark);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.ProfitGlobalPoint, ProductClass.Futures, UpdateButtonIconMark);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(config => config.Common.StopLossProfitPointSet, UpdateButtonIconMark);

            AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(config => config.Common.OverPriceSet, OnOverPriceSetChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, bool>(config => config.Common.MarketEquity, OnMarketEquityChanged);
        }

        #endregion
    }
}
