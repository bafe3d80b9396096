/*
 * Hosts a click-to-trade price ladder: mouseDataGrid raises price-level clicks and
 * mouseOrderButtonControl raises panel buttons, and both pass through mode guards into
 * BusinessModule.MouseOrderOperate calls (one per selected account), a smart trade or a group
 * order. The constructor picks one of two modes. The multi-account panel (_isDiy true) takes its
 * accounts from an injected MultiAccountsControl and stores its layout through
 * GetDiyConfig/SetDiyConfig. The main panel follows the application's main code and main trader
 * and stores its layout in TradePersonConfig. _code and _brokerAccounts are the shared state;
 * SetCode and the account handlers update them and then refresh instructions, hedge options,
 * maximum lots, position text and the auto-stop mark. StartSubscribeAssetInfo opens the trade
 * data, quote and setting subscriptions and StopSubscribeAssetInfo closes them, driven by
 * visibility in the main panel and by the trade lock in the multi-account panel, with Dispose
 * removing the rest.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// MouseOrderControl.xaml 的交互逻辑
    /// </summary>
    public partial class MouseOrderControl : UserControl, IDisposable
    {
        #region  字段或属性
        /// <summary>
        /// 账户选择控件
        /// </summary>
        protected MultiAccountsControl _accountControl;
        /// <summary>
        /// Starts true and mirrors mouseDataGrid.IsSetNewPriceCenter; SetControlStatus assigns both
        /// from one value and iconCenter_MouseDown flips both, which keeps them equal.
        /// </summary>
        bool _isCenter = true;//四个图标的状态
        /// <summary>
        /// True only when the control is built by the constructor that takes a
        /// MultiAccountsControl; it selects the account source, the subscription lifecycle, the
        /// click guards and whether the application's main code is followed.
        /// </summary>
        private bool _isDiy;//普通控制面板
        /// <summary>
        /// Current instrument, assigned only in SetCode together with mouseDataGrid.Code; it is
        /// null until a valid futures code arrives, and most handlers return early while it is
        /// null.
        /// </summary>
        private Code_F _code;//代码

        /// <summary>
        /// Created only by the parameterless constructor, so it is null in the multi-account panel;
        /// the click guards use it only when _isDiy is false, where it exists.
        /// </summary>
        private FlightSecuritySearch _searchBox;//控制面板代码选择

        /// <summary>
        /// True means the left column is collapsed; it is stored as MouseOrderLeftExpand in the
        /// settings entry and as field 0 of GetDiyConfig.
        /// </summary>
        private bool _isHideLeft;//是否隐藏左侧栏
        /// <summary>
        /// True means the top row is collapsed; it is stored as MouseOrderTopExpand in the settings
        /// entry and as field 1 of GetDiyConfig.
        /// </summary>
        private bool _isHideTop;//是否隐藏上侧栏
        #region 展示控件FutureDashWidget
        /// <summary>
        /// Position dashboard that Init places in borPositin; SetCode hands it the resolved
        /// security and Dispose disposes it.
        /// </summary>
        private FutureDashWidget _futureDashWidget;
        #endregion

        /// <summary>
        /// 执行下单的同事方法
        /// </summary>
        private BusinessModule.MouseOrderOperate _mouseOrderExecute;

        /// <summary>
        /// Exists only in the main panel, where it is built at the end of the parameterless
        /// constructor; Dispose disposes it.
        /// </summary>
        private MainTradeAccountSelectControl _mainTradeAccountSelectControl;

        /// <summary>
        /// Accounts that orders go to. Index 0 is used for maximum lots, default volume, smart
        /// trading and single-account orders, while cancel, close and lock actions loop over every
        /// entry. It is null when the multi-account selector has nothing selected.
        /// </summary>
        private List<BrokerAccount> _brokerAccounts;

        #endregion
        #region ini

        /// <summary>
        /// Builds the multi-account panel. _isDiy is set before Init and
        /// RefreshBrokerAccountsFromControl because the latter returns at once when _isDiy is
        /// false.
        /// </summary>
        public MouseOrderControl(MultiAccountsControl accountControl)
        {
            InitializeComponent();
            _isDiy = true;
            _accountControl = accountControl;
            smartTradeControl.OriSource = SmartControlOriSource.MouseOrder;

            // The resource is read with as, so a missing key leaves Style null instead of
            // throwing.
            scrollViewer.Style = Application.Current.Resources["DiyScrollViewer"] as Style;

            Init();

            // The code is shown as text rather than a search row, since this panel creates no
            // search box.
            spCode.Visibility = Visibility.Collapsed;
            spShowCode.Visibility = Visibility.Visible;

            _accountControl.IsShowTradeGroupStrategyText(false);

            // The injected selector becomes a child of plMultiAccountsControl, so it must not
            // already have a parent; WPF throws when an element with a parent is added again.
            _accountControl.Height = 20;
            plMultiAccountsControl.Children.Add(_accountControl);
            plMultiAccountsControl.Visibility = Visibility.Visible;
            plMainTradeAccountSelectControl.Visibility = Visibility.Collapsed;

            // Later selection changes flow through _accountControl_SelectorChanged; the current
            // selection is read directly by the refresh call that follows.
            _accountControl.SelectorChanged += _accountControl_SelectorChanged;
            RefreshBrokerAccountsFromControl();

            // In this mode subscriptions follow the trade lock rather than visibility: unlocking
            // starts them and locking stops them.
            AppService.GetService<ITradeLockManagerService>().LockTrade += TradeLockManager_LockTrade;
            AppService.GetService<ITradeLockManagerService>().UnlockTrade += TradeLockManager_UnlockTrade;
            // The visibility handler registered here only re-evaluates the auto-stop mark; it
            // neither starts nor stops subscriptions.
            this.IsVisibleChanged += DiyMouseOrderControl_IsVisibleChanged;


            tradingInstructionsControl.OpenCloseChanged += OpenCloseChanged;
            tradingInstructionsControl.HedgeFlagChanged += HedgeFlagChanged;


            // Lots type and market equity both affect the maximum lots, so each change recomputes
            // them through SetMaxHand.
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Futures, OnLotsTypeChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Options, OnLotsTypeChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, bool>(s => s.Common.MarketEquity, OnMarketEquityChanged);

            // Accounts are pushed to the grid and subscriptions start here only when at least one
            // trade caller exists and trading is not locked; otherwise StartSubscribeAssetInfo
            // waits for TradeLockManager_UnlockTrade.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0 &&
                !AppService.GetService<ITradeLockManagerService>().IsLock)
            {
                SetBrokerAccount(_brokerAccounts);
                StartSubscribeAssetInfo();
            }
            // Applies the group restrictions for the initial selection before the user can click
            // anything.
            SetTradeGroupShowControl();


            // With a trade group selected, the smart-trade control is told to show its unsupported
            // state; the same check runs again after every selector change.
            if (_accountControl.SelectedGroup != null)
            {
                smartTradeControl?.IsShowUnSupport(true);
            }
            else
            {
                smartTradeControl?.IsShowUnSupport(false);
            }
        }

        /// <summary>
        /// Handler for both LotsType subscriptions; SetMaxHand is started without being awaited, so
        /// the label updates when its lookups complete.
        /// </summary>
        private void OnLotsTypeChanged()
        {
            SetMaxHand();
        }

        /// <summary>
        /// Market equity changes the basis for maximum lots, so the label is recomputed the same
        /// way as for a lots-type change.
        /// </summary>
        private void OnMarketEquityChanged()
        {
            SetMaxHand();
        }

        /// <summary>
        /// Registered only in the multi-account panel, where visibility does not control
        /// subscriptions.
        /// </summary>
        private void DiyMouseOrderControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetAutoStopMarkControlShow();
        }

        /// <summary>
        /// Trade unlock reopens the data and setting subscriptions for this panel.
        /// </summary>
        private void TradeLockManager_UnlockTrade()
        {
            StartSubscribeAssetInfo();
        }

        /// <summary>
        /// Trade lock closes them again, including the grid's data feed.
        /// </summary>
        private void TradeLockManager_LockTrade()
        {
            StopSubscribeAssetInfo();
        }

        /// <summary>
        /// With a group selected, auto direction is disabled, an Unknown direction is forced to
        /// Open and the BackhandPing button is disabled; an Open or Close already chosen is kept.
        /// Without a group, auto direction and BackhandPing are enabled again.
        /// </summary>
        private void SetTradeGroupShowControl()
        {
            if (_accountControl.SelectedGroup != null)
            {
                tradingInstructionsControl.SetAutoIsEnable(false);
                if (tradingInstructionsControl.MouseOrderDirectionType == MouseOrderDirectionType.Unknown)
                {
                    tradingInstructionsControl.MouseOrderDirectionType = MouseOrderDirectionType.Open;
                }
                mouseOrderButtonControl.SetButtonIsEnable(false, MouseOrderType.BackhandPing);
            }
            else
            {
                tradingInstructionsControl.SetAutoIsEnable(true);
                mouseOrderButtonControl.SetButtonIsEnable(true, MouseOrderType.BackhandPing);
            }
        }



        /// <summary>
        /// 获取个性化配置
        /// </summary>
        /// <returns></returns>
        public string GetDiyConfig()
        {
            // Produces eight '|'-separated fields in the order SetDiyConfig reads them: hide-left,
            // hide-top, grid type, centre flag, direction, instruction, hedge flag and
            // comma-joined column widths. Booleans and enums come from ToString, for example
            // False|True|ThinTick|True|Open|GFD|Speculation|60,80,60. Trim(',') only strips
            // separators at the ends.
            return $"{_isHideLeft}|{_isHideTop}|{mouseDataGrid.MouseOrderGridType}|{_isCenter}|{tradingInstructionsControl.MouseOrderDirectionType}|{tradingInstructionsControl.MouseOrderInstruction}|{tradingInstructionsControl.HedgeFlag}|{string.Join(",", mouseDataGrid.ColumnWidths).Trim(',')}";//8:列宽
        }

        /// <summary>
        /// 设置个性化配置
        /// </summary>
        /// <param name="config"></param>
        public void SetDiyConfig(string config)
        {
            // config must be non-null and hold at least six fields, or indexing throws
            // IndexOutOfRangeException. The two hide flags must be exactly "True"
            // (case-sensitive), while field 3 goes through bool.TryParse, which ignores case and
            // yields false on failure.
            var strConfigs = config.Split('|');
            _isHideLeft = strConfigs[0].Equals("True");
            _isHideTop = strConfigs[1].Equals("True");
            var mouseOrderGridType = strConfigs[2];
            bool.TryParse(strConfigs[3], out bool isLastPriceCenter);
            var mouseOrderOpenClose = strConfigs[4];
            var mouseOrderTradingInstructions = strConfigs[5];

            // Column widths are passed on only when an eighth field exists; otherwise null is
            // passed and the grid keeps its current widths.
            var columnwidth = strConfigs.Length > 7 ? strConfigs[7] : null;//列宽
            SetControlStatus(_isHideLeft, _isHideTop, mouseOrderGridType, isLastPriceCenter, mouseOrderOpenClose,
                mouseOrderTradingInstructions, columnwidth);
        }


    
    /// <summary>
    /// Any offset other than Open yields PJ whatever the side; for Open, Buy yields KD and Sell
    /// yields KK. The group-order caller maps an Unknown direction to Offset.Close, so that case
    /// also ends as PJ.
    /// </summary>
    private TradeButtonType GetTradeBtnType(OrderSide orderSide, Offset offset)
        {
            TradeButtonType type = TradeButtonType.KD;
            if (offset != Offset.Open)
            {
                type = TradeButtonType.PJ;
            }
            else
            {
                type = orderSide == OrderSide.Buy ? TradeButtonType.KD : TradeButtonType.KK;
            }
            return type;
        }

        /// <summary>
        /// Returns the current _brokerAccounts instance; a caller that keeps the returned list will
        /// not see a later replacement of the field.
        /// </summary>
        public List<BrokerAccount> BrokerAccounts => _brokerAccounts;


        /// <summary>
        /// When true, Buy and Sell clicks first try to create a smart trade before any plain order.
        /// </summary>
        public bool IsOpen => smartTradeControl.IsOpen;
        #endregion

        /// <summary>
        /// Builds the main panel. It uses the main trader account and the application's main code,
        /// adds a code search box and a main-account selector, and leaves _isDiy false.
        /// </summary>
        public MouseOrderControl()
        {
            InitializeComponent();

            Init();
            smartTradeControl.OriSource = SmartControlOriSource.MouseOrder;

            scrollViewer.Style = Application.Current.Resources["DiyScrollViewer"] as Style;
            //控制面板代码选择控件
            _searchBox = new FlightSecuritySearch(true, ProductClass.All, FlightControllType.FutureOption)
            {
                FontSize = 12,
                Width = 90,
                Height = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            _searchBox.SetBackgroundKey(BrushKeys.F2);
            _searchBox.CatchSpaceHotKey = false;
            // The search box goes into borFlightSecuritySearch; its CodeChanged changes the
            // application main code rather than calling SetCode directly.
            borFlightSecuritySearch.Child = _searchBox;
            //代码选择变化
            _searchBox.CodeChanged += SearchBox_CodeChanged;

            // In this mode visibility drives subscriptions and layout saving; see
            // MouseOrderControl_IsVisibleChanged.
            this.IsVisibleChanged += MouseOrderControl_IsVisibleChanged;
            // A main trader switch replaces the account list and refreshes the whole panel through
            // TradeCallerManager_MainTraderChanged.
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;

            tradingInstructionsControl.OpenCloseChanged += OpenCloseChanged;
            tradingInstructionsControl.HedgeFlagChanged += HedgeFlagChanged;

            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Futures, OnLotsTypeChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Options, OnLotsTypeChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, bool>(s => s.Common.MarketEquity, OnMarketEquityChanged);
            // Returns immediately here because _isDiy is still false. The list then comes from the
            // futures main account or, failing that, the stock-option main account, and stays null
            // if neither exists.
            RefreshBrokerAccountsFromControl();
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() != null)
            {
                _brokerAccounts = new List<BrokerAccount>() { AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() };
            }
            else if (AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() != null)
            {
                _brokerAccounts = new List<BrokerAccount>() { AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() };
            }

            // Order matters: the grid gets its accounts and the hedge options are set before
            // SetCode, because SetCode computes maximum lots, position and instructions from
            // BrokerAccounts.
            SetBrokerAccount(_brokerAccounts);
            SetInsure();
            SetCode(UserManager.Current.MainCode);
            // SetDefaultVolumeBoxByPosition reads BrokerAccounts[0], so it needs at least one
            // account in the list.
            SetDefaultVolumeBoxByPosition();

            // The field already held false by default, so every earlier call behaved as the main
            // panel.
            _isDiy = false;
            plMultiAccountsControl.Visibility = Visibility.Collapsed;
            _mainTradeAccountSelectControl = new MainTradeAccountSelectControl(MainTradeOriSourceType.MouseOrder)
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            plMainTradeAccountSelectControl.Children.Add(_mainTradeAccountSelectControl);
            plMainTradeAccountSelectControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shared by both constructors: wires the lot shortcut buttons, both click sources and
        /// Loaded, and creates the position widget.
        /// </summary>
        private void Init()
        {
            numberSelectTip.IsShowPath = false;
            numberSelectTip.NumberSelectTipButtonWidth = 33;
            numberSelectTip.NumberSelectTipButtonHeight = 18;
            numberSelectTip.SetIndependentButtonType(new Thickness(0, 3, 2, 0));
            // Each shortcut press goes through NumberSelectedChanged, which turns a fixed number
            // or a percentage of the maximum lots into tbHand.
            numberSelectTip.NumberChanged += NumberSelectedChanged;

            // Grid clicks carry the clicked price and a previous price, while panel buttons carry
            // only an action type; each has its own handler.
            mouseDataGrid.ExecuteMouseOrder += MouseDataGrid_ExecuteMouseOrder;
            mouseOrderButtonControl.ExecuteMouseOrder += MouseOrderButtonControl_ExecuteMouseOrder;
            // _mouseOrderExecute is created in the Loaded handler, so order execution depends on
            // Loaded having run.
            this.Loaded += MouseOrderControl_Loaded;

            #region 展示控件
            _futureDashWidget = new FutureDashWidget();
            borPositin.Child = _futureDashWidget;
            #endregion

            // Neither accounts nor a code are set yet at this point, so the mark is updated with a
            // null account and a null code.
            UpdateAutoStopMark();
        }

        /// <summary>
        /// 绑定账户变化
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // The list is replaced at once on the raising thread, but all UI work is queued on the
            // control's dispatcher. SetInsure and SetBrokerAccount run before SetCode so that the
            // code refresh sees the new account.
            _brokerAccounts = new List<BrokerAccount>() { brokerAccount };
            this.Dispatcher.InvokeAsync(() =>
            {
                SetInsure();
                SetBrokerAccount(_brokerAccounts);
                SetCode(UserManager.Current.MainCode);
                SetDefaultVolumeBoxByPosition();
                // Called explicitly because SetCode calls InitData only while the grid reports
                // IsFirstLoad.
                mouseDataGrid.InitData();
                SetMaxHand();
                InitPosition();
                UpdateAutoStopMark();
            });
        }

        /// <summary>
        /// Rebuilds the account list from the selector and pushes it to the grid before InitData;
        /// hedge options, maximum lots, position, group restrictions and the auto-stop mark all
        /// follow from the new list.
        /// </summary>
        private void _accountControl_SelectorChanged(MultiAccountsControl accountControl)
        {
            RefreshBrokerAccountsFromControl();
            SetInsure();

            mouseDataGrid.BrokerAccounts = _brokerAccounts;

            mouseDataGrid.InitData();
            SetMaxHand();
            InitPosition();
            SetTradeGroupShowControl();

            // The group strategy text is hidden again after every change, as in the constructor.
            _accountControl.IsShowTradeGroupStrategyText(false);
            UpdateAutoStopMark();

            if (_accountControl.SelectedGroup != null)
            {
                smartTradeControl?.IsShowUnSupport(true);
            }
            else
            {
                smartTradeControl?.IsShowUnSupport(false);
            }
        }

        /// <summary>
        /// Acts only in the multi-account panel. An empty or null selection sets _brokerAccounts to
        /// null, not to an empty list, which is the state the click guards test for. Otherwise the
        /// selection is copied into a new list, so later changes to the selector's own list do not
        /// alter it.
        /// </summary>
        private void RefreshBrokerAccountsFromControl()
        {
            if (!_isDiy || _accountControl == null)
            {
                return;
            }

            var selectedAccounts = _accountControl.GetSelectedAccounts();
            if (selectedAccounts == null || selectedAccounts.Count == 0)
            {
                _brokerAccounts = null;
                return;
            }

            _brokerAccounts = new List<BrokerAccount>(selectedAccounts);
        }

        /// <summary>
        /// Hedging stays selectable only for a single account whose counter type is none of the
        /// three checked here. With no account, several accounts or one of those counter types, the
        /// option is disabled and a selected Hedge is switched back to Speculation; for example,
        /// two selected accounts always end on Speculation.
        /// </summary>
        private void SetInsure()
        {
            if (BrokerAccounts != null && BrokerAccounts.Count == 1)
            {
                CounterType cType = CompanyCollection.GetCounter(BrokerAccounts[0]).CounterType;
                if (cType == CounterType.CTP || cType == CounterType.XC || cType == CounterType.EMT_中投)
                {
                    tradingInstructionsControl.SetInsureIsEnable(false);
                    if (tradingInstructionsControl.HedgeFlag == MouseOrderHedgeFlag.Hedge)
                    {
                        tradingInstructionsControl.HedgeFlag = MouseOrderHedgeFlag.Speculation;
                    }
                }
                else
                {
                    tradingInstructionsControl.SetInsureIsEnable(true);
                }
            }
            else
            {
                tradingInstructionsControl.SetInsureIsEnable(false);
                if (tradingInstructionsControl.HedgeFlag == MouseOrderHedgeFlag.Hedge)
                {
                    tradingInstructionsControl.HedgeFlag = MouseOrderHedgeFlag.Speculation;
                }
            }

        }

        /// <summary>
        /// Decides which order instructions are selectable. A single account for which
        /// CompanyCollection.IsMoNi is true forces GFD and disables GIS, FOK and FAK. Otherwise the
        /// three are re-enabled, FOK is then removed for DCE and GIS kept only for CZCE, with a
        /// disabled selection falling back to GFD; FAK stays enabled. Example: a DCE code with FOK
        /// selected ends on GFD with FOK and GIS disabled.
        /// </summary>
        private void SetInstruction()
        {
            if (_brokerAccounts != null && _brokerAccounts.Count == 1 && CompanyCollection.IsMoNi(_brokerAccounts[0]))
            {
                //模拟下单有几个委托指令不能选择
                tradingInstructionsControl.MouseOrderInstruction = MouseOrderInstruction.GFD;
                tradingInstructionsControl.SetGISIsEnable(false);
                tradingInstructionsControl.SetFokIsEnable(false);
                tradingInstructionsControl.SetFAkIsEnable(false);
                return;
            }
            // The re-enable step is needed because an earlier simulated account may have disabled
            // all three.
            tradingInstructionsControl.SetGISIsEnable(true);
            tradingInstructionsControl.SetFokIsEnable(true);
            tradingInstructionsControl.SetFAkIsEnable(true);
            // With no code yet, neither exchange check matches, so FOK ends enabled and GIS
            // disabled.
            if (_code != null && _code.Exchange == Exchange_F.DCE)
            {
                tradingInstructionsControl.SetFokIsEnable(false);
                if (tradingInstructionsControl.MouseOrderInstruction == MouseOrderInstruction.FOK)
                {
                    tradingInstructionsControl.MouseOrderInstruction = MouseOrderInstruction.GFD;
                }
            }
            else
            {
                tradingInstructionsControl.SetFokIsEnable(true);
            }
            if (_code != null && _code.Exchange == Exchange_F.CZCE)
            {
                tradingInstructionsControl.SetGISIsEnable(true);
            }
            else
            {
                tradingInstructionsControl.SetGISIsEnable(false);
                if (tradingInstructionsControl.MouseOrderInstruction == MouseOrderInstruction.GIS)
                {
                    tradingInstructionsControl.MouseOrderInstruction = MouseOrderInstruction.GFD;
                }
            }

        }
        /// <summary>
        /// In the multi-account panel nothing happens until the grid has accounts. The rest is
        /// queued at Background priority, so it runs after the current input and layout work on the
        /// dispatcher.
        /// </summary>
        private void HedgeFlagChanged(MouseOrderHedgeFlag mouseOrderHedgeFlag)
        {
            if (_isDiy && mouseDataGrid.BrokerAccounts == null)
            {
                return;
            }
            this.Dispatcher.InvokeAsync(() =>
            {
                // The grid's flag is updated first. Choosing Hedge then asks for confirmation
                // unless the settings entry already has IsShowHedgeTips set.
                mouseDataGrid.HedgeFlag = GetHedgeFlagByInsure(mouseOrderHedgeFlag);
                if (mouseDataGrid.HedgeFlag == HedgeFlag.Hedge)
                {
                    var cConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
                    // Per-account settings live in TradePersonConfig.Accounts; this control always
                    // uses the entry whose Id is "0" and skips the prompt when that entry is
                    // missing.
                    var config = cConfig.Accounts.Where(r => r.Id == 0.ToString()).FirstOrDefault();
                    if (config != null)
                    {
                        if (!config.IsShowHedgeTips)
                        {
                            var result = DialogWindowShow.NoTipShow("套保交易功能目前为Beta版，有较低可能性存在未知风险，是否确认继续使用？", out bool noReminder
                                , "提示", "\u5df2\u786e\u8ba4\u98ce\u9669", "\u53d6\u6d88");
                            if (result == StandardDialogResult.Yes)
                            {
                                // Only a confirmed choice with the do-not-remind box ticked is
                                // saved; confirming without ticking asks again next time.
                                if (noReminder)
                                {
                                    config.IsShowHedgeTips = true;
                                    AppService.ConfigAccessor.Set(cConfig);
                                }
                            }
                            else
                            {
                                // Any answer other than Yes reverts the selector to Speculation.
                                tradingInstructionsControl.HedgeFlag = MouseOrderHedgeFlag.Speculation;
                            }
                        }
                    }
                }
                // The auto-stop mark, grid, position text and maximum lots are then refreshed for
                // the resulting flag.
                SetAutoStopMarkControlShow();
                mouseDataGrid.InitData();
                InitPosition();
                SetMaxHand();
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Direction only affects the auto-stop mark in this control.
        /// </summary>
        private void OpenCloseChanged(MouseOrderDirectionType mouseOrderDirectionType)
        {
            SetAutoStopMarkControlShow();
        }

        /// <summary>
        /// The auto-stop mark is shown only for Open direction with Speculation. The Count check
        /// keeps it from being added twice, since WPF throws when an element that already has a
        /// parent is added again. Any other state clears every child of the panel.
        /// </summary>
        private void SetAutoStopMarkControlShow()
        {
            if (tradingInstructionsControl.MouseOrderDirectionType == MouseOrderDirectionType.Open &&
                tradingInstructionsControl.HedgeFlag == MouseOrderHedgeFlag.Speculation)
            {
                if (_spAutoStopMarkControl.Children.Count == 0)
                {
                    _spAutoStopMarkControl.Children.Add(_autoStopMarkControl);
                }
            }
            else
            {
                _spAutoStopMarkControl.Children.Clear();
            }
        }

        /// <summary>
        /// Removes the trade-data, quote and setting subscriptions that StartSubscribeAssetInfo
        /// adds and stops the grid feed. Removing a .NET event handler that is not attached does
        /// nothing, so visibility, lock and Dispose can each call this.
        /// </summary>
        public void StopSubscribeAssetInfo()
        {
            AppService.TradeDataCenter.OrderDataChanged -= OrderDataChanged;



            AppService.TradeDataCenter.PositionUpdatedNotify -= PositionUpdatedNotify;
            AppService.TradeDataCenter.PositionProfitUpdated -= PositionCenterPositionProfitUpdated;
            QuoteManager.Instance.ReadyDataed -= InstanceReadyDataed;

            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsMultiple, ProductClass.Futures, OnLotsMultipleChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsMultiple, ProductClass.Options, OnLotsMultipleChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsPercent, ProductClass.Futures, OnLotsMultipleChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsPercent, ProductClass.Options, OnLotsMultipleChanged);

            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Options, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Options, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Options, OnDefaultLotsChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, OnDefaultLotsChanged);

            AppService.TradeDataCenter.OnAssetInfoChanged -= AssestCenterOnAssetInfoChanged;
            // The asset handler is detached from both AppService.TradeDataCenter and the
            // ITradeDataCenterService instance, matching the two places Start attaches it.
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged -= AssestCenterOnAssetInfoChanged;
            AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, StockOptionDefalutLotsSettingConfig>(s => s.StockOptionDefaultLotsSettingConfig, OnDefaultLotsChanged);
            mouseDataGrid.StopDataFeed();
            // The main-code subscription exists only in the main panel.
            if (!_isDiy)
            {
                AppService.ConsoleEvent.MainCodeChanged -= MainCodeChangedUpdateUI;
            }

        }

        /// <summary>
        /// Each .NET event handler is removed before it is added, so repeated calls, for example on
        /// repeated visibility changes, leave one subscription per event rather than duplicates.
        /// </summary>
        public void StartSubscribeAssetInfo()
        {
            AppService.TradeDataCenter.OrderDataChanged -= OrderDataChanged;


            AppService.TradeDataCenter.PositionUpdatedNotify -= PositionUpdatedNotify;
            AppService.TradeDataCenter.PositionProfitUpdated -= PositionCenterPositionProfitUpdated;
            QuoteManager.Instance.ReadyDataed -= InstanceReadyDataed;
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsMultiple, ProductClass.Futures, OnLotsMultipleChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsMultiple, ProductClass.Options, OnLotsMultipleChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsPercent, ProductClass.Futures, OnLotsMultipleChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsPercent, ProductClass.Options, OnLotsMultipleChanged);
            AppService.TradeDataCenter.OnAssetInfoChanged -= AssestCenterOnAssetInfoChanged;

            // Order, position and profit events feed the grid and the position labels; quote
            // readiness feeds the ladder prices.
            AppService.TradeDataCenter.OrderDataChanged += OrderDataChanged;
            AppService.TradeDataCenter.PositionUpdatedNotify += PositionUpdatedNotify;
            AppService.TradeDataCenter.PositionProfitUpdated += PositionCenterPositionProfitUpdated;
            QuoteManager.Instance.ReadyDataed += InstanceReadyDataed;


            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsMultiple, ProductClass.Futures, OnLotsMultipleChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsMultiple, ProductClass.Options, OnLotsMultipleChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsPercent, ProductClass.Futures, OnLotsMultipleChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsPercent, ProductClass.Options, OnLotsMultipleChanged);

            //默认手数
            AppService.TradeDataCenter.OnAssetInfoChanged += AssestCenterOnAssetInfoChanged;

            // Money-percent, global points lots and per-variety point settings change the default
            // volume, which OnDefaultLotsChanged writes into tbHand.
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Options, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Options, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Options, OnDefaultLotsChanged);

            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, OnDefaultLotsChanged);
            //股指的手数切换
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged -= AssestCenterOnAssetInfoChanged;
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged += AssestCenterOnAssetInfoChanged;
            AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, StockOptionDefalutLotsSettingConfig>(s => s.StockOptionDefaultLotsSettingConfig, OnDefaultLotsChanged);
            AppService.ConfigAccessor.Subscribe<StockOptionConfig, StockOptionDefalutLotsSettingConfig>(s => s.StockOptionDefaultLotsSettingConfig, OnDefaultLotsChanged);

            // Pairs with StopDataFeed in StopSubscribeAssetInfo.
            mouseDataGrid.StartDataFeed();

            // Only the main panel follows the application's main code; the multi-account panel
            // keeps its own code.
            if (!_isDiy)
            {
                AppService.ConsoleEvent.MainCodeChanged -= MainCodeChangedUpdateUI;
                AppService.ConsoleEvent.MainCodeChanged += MainCodeChangedUpdateUI;
            }

        }

        /// <summary>
        /// tbHand gets the new default for the current code and first account, and the shortcut
        /// buttons redraw.
        /// </summary>
        private void OnDefaultLotsChanged()
        {
            //默认手数变化
            SetDefaultVolumeBoxByPosition();
            numberSelectTip?.RefreshControl();
        }

        /// <summary>
        /// Lots multiple and lots percent only change the shortcut buttons, so tbHand is left as it
        /// is.
        /// </summary>
        private void OnLotsMultipleChanged()
        {
            //默认手数相关变化
            numberSelectTip.RefreshControl();

        }

        /// <summary>
        /// Hiding stops all feeds and, in the main panel, saves column widths, hedge flag,
        /// direction and instruction into the entry with Id "0". Showing restarts the feeds.
        /// </summary>
        private void MouseOrderControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == false)
            {
                StopSubscribeAssetInfo();
                if (!_isDiy)
                {
                    var cConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
                    var config = cConfig.Accounts.Where(r => r.Id == 0.ToString()).FirstOrDefault();
                    if (config == null)
                    {
                        // Without the stored entry the method returns here, before the auto-stop
                        // mark refresh at the end.
                        return;
                    }

                    // Widths are saved only when the grid has some, so an empty list never
                    // overwrites stored widths.
                    if (mouseDataGrid.ColumnWidths != null && mouseDataGrid.ColumnWidths.Count > 0)
                    {
                        config.MouseWindowColumnWidth = string.Join(",", mouseDataGrid.ColumnWidths).Trim(',');//列宽
                    }
                    config.MouseOrderInsure = tradingInstructionsControl.HedgeFlag.ToString();
                    config.MouseOrderOpenClose = tradingInstructionsControl.MouseOrderDirectionType.ToString();
                    config.MouseOrderTradingInstructions = tradingInstructionsControl.MouseOrderInstruction.ToString();
                    AppService.ConfigAccessor.Set(cConfig);
                }
            }
            else
            {
                StartSubscribeAssetInfo();
            }

            SetAutoStopMarkControlShow();
        }

        /// <summary>
        /// Runs once the control is in the visual tree, so ActualHeight means something for
        /// SetMode. The order executor is created here for the owning window, and the click
        /// handlers use it from then on.
        /// </summary>
        private void MouseOrderControl_Loaded(object sender, RoutedEventArgs e)
        {
            _mouseOrderExecute = new BusinessModule.MouseOrderOperate(this.GetOwnerWindow());
            mouseDataGrid.SetMode(mouseDataGrid.MouseOrderGridType, mouseDataGrid.ActualHeight);
            // Restores the main panel's saved layout; in the multi-account panel it does nothing,
            // and the layout comes from SetDiyConfig.
            SetControlStatus();
            SetInstruction();
            SetInsure();
            SetMaxHand();
            // Not awaited: the hedge availability check completes later and may then hide the
            // hedge option.
            SetSetHedgeIsShow();
        }

        /// <summary>
        /// Hides the hedge choice when the IsShowHedge operation config exists with IsAvailable
        /// other than 1, and switches a selected Hedge back to Speculation. A null config leaves
        /// the option visible.
        /// </summary>
        private async Task SetSetHedgeIsShow()
        {
            var opconfig = await OperationManager.Getinstance().GetOperationConfig(FutureOperationType.IsShowHedge);
            if (opconfig != null && opconfig.IsAvailable != 1)
            {
                tradingInstructionsControl.SetInsureIsVisiable(false);
                if (tradingInstructionsControl.HedgeFlag == MouseOrderHedgeFlag.Hedge)
                {
                    tradingInstructionsControl.HedgeFlag = MouseOrderHedgeFlag.Speculation;
                }
                tradingInstructionsControl.SetInsureControlIsVisiable(false);
            }
        }

        /// <summary>
        /// Without accounts or a code both labels are reset. Otherwise positions across every
        /// selected account are filtered to the current symbol and hedge flag before display.
        /// </summary>
        private void InitPosition()
        {
            if (BrokerAccounts == null || _code == null)
            {
                SetPosionInfo(null);
                RefreshPositionProfit(null);
                return;
            }

            var positions = AppService.TradeDataCenter.GetPositionInfos(BrokerAccounts).FindAll(o =>
                o.Symbol == _code.InstrumentId && o.HedgeFlag == GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));

            SetPosionInfo(positions);
            RefreshPositionProfit(positions);
        }

        /// <summary>
        /// Splits the positions into long and short for the current hedge flag. An average price
        /// shows only when one side is held: two sides blank it, and one side averages each
        /// position's OpenAvgPrice after rounding to three decimals. Example: long positions at
        /// 3500.1234 and 3510 give (3500.123 + 3510) / 2 = 3505.0615.
        /// </summary>
        private void SetPosionInfo(List<PositionInfo> positionInfos)
        {



            if (positionInfos != null && positionInfos.Count > 0)
            {
                var mouseOrderInsure = GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag);
                var buyPositions = positionInfos.FindAll(o => o.PosSide == PosSide.Long && o.HedgeFlag == mouseOrderInsure);
                var sellPositions = positionInfos.FindAll(o => o.PosSide == PosSide.Short && o.HedgeFlag == mouseOrderInsure);

                tbPosion.Text = GetShowText(buyPositions, sellPositions);
                if (buyPositions != null && sellPositions != null && buyPositions.Count > 0 && sellPositions.Count > 0)
                {
                    tbAvgPrice.Text = string.Empty;
                }
                else if (buyPositions != null && buyPositions.Count > 0)
                {
                    tbAvgPrice.Text = $"{buyPositions.Average(o => Math.Round(o.OpenAvgPrice, 3))}";
                }
                else if (sellPositions != null && sellPositions.Count > 0)
                {
                    tbAvgPrice.Text =
                        $"{sellPositions.Average(o => Math.Round(o.OpenAvgPrice, 3))}";
                }
            }
            else
            {
                tbPosion.Text = GetShowText(null, null);
                tbAvgPrice.Text = string.Empty;
            }
        }
        /// <summary>
        /// Sums Position on each side, treating a null list as 0, and reports a one-sided or a net
        /// figure. Example: long 5 with short 2 gives net long 3, long 2 with short 5 gives net
        /// short 3, and equal non-zero sides such as 3 and 3 fall through to the zero-net text.
        /// </summary>
        private string GetShowText(List<PositionInfo> longPositionInfos, List<PositionInfo> shortPositionInfos)
        {
            int longpos = 0;
            int shortpos = 0;
            if (longPositionInfos != null)
            {
                longpos = longPositionInfos.Sum(o => o.Position);

            }
            if (shortPositionInfos != null)
            {
                shortpos = shortPositionInfos.Sum(o => o.Position);

            }

            if (longpos > 0 && shortpos == 0)
            {
                return $"多仓: {longpos}";
            }
            else if (longpos == 0 && shortpos > 0)
            {
                return $"空仓: {shortpos}";
            }
            else if (longpos == 0 && shortpos == 0)
            {
                return $"持仓: 0";
            }
            else if (longpos >= 0 && shortpos > 0 && longpos - shortpos > 0)
            {
                return $"净多仓: {longpos - shortpos}";
            }
            else if (longpos >= 0 && shortpos > 0 && longpos - shortpos < 0)
            {
                return $"净空仓: {shortpos - longpos}";
            }
            else
            {
                return "净仓: 0";
            }
        }

        /// <summary>
        /// Filters again by the selected hedge flag, so callers may pass positions of both flags.
        /// The sign of the summed DropIncomeFloat picks the rise, fall or unchanged brush, and the
        /// sum is shown rounded to three decimals. A null list or no matching positions shows 0 in
        /// the unchanged brush.
        /// </summary>
        public void RefreshPositionProfit(List<PositionInfo> positionInfos)
        {
            positionInfos = positionInfos?.FindAll(o => o.HedgeFlag == GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
            if (positionInfos != null && positionInfos.Count > 0)
            {
                var profit = positionInfos.Sum(x => x.DropIncomeFloat);
                if (profit > 0)
                {
                    tbMoney.SetForegroundKey(BrushKeys.DataRise);
                }
                else if (profit < 0)
                {
                    tbMoney.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    tbMoney.SetForegroundKey(BrushKeys.DataUnchanged);
                }
                tbMoney.Text = Math.Round(profit, 3).ToString();
            }
            else
            {
                tbMoney.SetForegroundKey(BrushKeys.DataUnchanged);
                tbMoney.Text = 0.ToString();
            }


        }

        /// <summary>
        /// Ignores other symbols and, instead of the supplied list, reloads the current symbol's
        /// positions across every selected account. The UI work is queued on the control's
        /// dispatcher, so it runs on the control's thread whichever thread raises the event.
        /// </summary>
        private void PositionCenterPositionProfitUpdated(string symbol, List<PositionInfo> positionInfos)
        {
            if (_code == null || symbol != _code.InstrumentId)
                return;

            if (BrokerAccounts == null)
                return;
            positionInfos = AppService.TradeDataCenter.GetPositionInfos(BrokerAccounts).FindAll(o => o.Symbol == _code.InstrumentId);
            this.Dispatcher.InvokeAsync(() =>
            {
                RefreshPositionProfit(positionInfos);
                SetMaxHand();
            });
        }

        /// <summary>
        /// Any account's asset change recomputes maximum lots; neither argument is inspected.
        /// </summary>
        private void AssestCenterOnAssetInfoChanged(BrokerAccount brokerAccount, AssetInfo assetInfo)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                SetMaxHand();
            });
        }

        /// <summary>
        /// Quotes for other symbols are dropped. mouseDataGrid reports through isAskBidTemp when
        /// maximum lots must be recomputed, and only then is SetMaxHand queued. Exceptions are
        /// logged and not rethrown to QuoteManager.
        /// </summary>
        private void InstanceReadyDataed(string symbol, QuoteInfo quoteInfo)
        {
            try
            {
                if (_code == null || _code.InstrumentId != symbol)
                    return;

                mouseDataGrid.InstanceReadyDataed(symbol, quoteInfo, out bool isAskBidTemp);
                if (isAskBidTemp)
                {
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        SetMaxHand();
                    });
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MouseOrderControl.InstanceReadyDataed");
            }
        }

        /// <summary>
        /// Proceeds only when a code is set and the update's account is one of the selected
        /// accounts. Positions are re-read for every selected account on the raising thread; the
        /// labels and grid update at Background priority through the application dispatcher.
        /// </summary>
        private void PositionUpdatedNotify(BrokerAccount brokerAccount, List<PositionInfo> positionInfos)
        {
            try
            {
                //该报价的持仓有变化
                if (_code == null ||
                    BrokerAccounts == null ||
                     BrokerAccounts.Find(o => o == brokerAccount) == null ||
                     BrokerAccounts.Count == 0)
                {
                    return;
                }
                var positions = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(BrokerAccounts).FindAll(o =>
                o.Symbol == _code.InstrumentId);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    SetPosionInfo(positions);
                    mouseDataGrid.PositionUpdatedNotify(brokerAccount, positionInfos);
                }));
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MouseOrderControl.PositionUpdatedNotify");
            }
        }

        /// <summary>
        /// Every order change is passed to the grid without any account or symbol filter here.
        /// </summary>
        private void OrderDataChanged(BrokerAccount brokerAccount, OrderInfo orderInfo)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    mouseDataGrid.OrderDataChanged(brokerAccount, orderInfo);
                }));
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MouseOrderControl.OrderDataChanged");
            }
        }

        /// <summary>
        /// tick表格点击
        /// </summary>
        /// <param name="mouseOrderType"></param>
        /// <param name="nowPrice">这个tick的价格</param>
        /// <param name="prePrice">上一个tick的价格（改价用的）</param>
        private void MouseDataGrid_ExecuteMouseOrder(MouseOrderType mouseOrderType, decimal nowPrice, decimal prePrice)
        {
            // The guards differ by mode: the multi-account panel needs accounts and a valid code,
            // while the main panel continues only when _searchBox.IsTextBadCode returns true.
            if (_isDiy)
            {
                if (BrokerAccounts == null || _code == null || _code.IsBad)
                {
                    return;
                }
            }
            else
            {
                if (!_searchBox.IsTextBadCode(out _))
                {
                    return;
                }
            }

            // When smart trading is on, its config is filled from the first account, the current
            // code, the clicked price and the hedge flag; offset and volume are added later only
            // for Buy and Sell.
            string info = null;
            BaseSmartTradeConfig baseConfig = null;
            if (smartTradeControl.IsOpen)
            {
                baseConfig = smartTradeControl.TradeConfig.GetConfig();
                baseConfig.BrokerAccount = _brokerAccounts[0];
                baseConfig.Symbol = _code.InstrumentId;
                baseConfig.Price = Convert.ToDouble(nowPrice);
                baseConfig.Exchange = _code.Exchange;
                baseConfig.HedgeFlag = GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag);
                baseConfig.OrderSide = mouseOrderType == MouseOrderType.Buy ? OrderSide.Buy : OrderSide.Sell;//智能止损的方向
            }

            #region 显示交易操作气泡提示

            // The tip is shown before the action-specific checks below.
            ShowTradeAction(mouseOrderType);

            #endregion

            switch (mouseOrderType)
            {
                case MouseOrderType.Buy:
                case MouseOrderType.Sell:
                    {
                        var mouseOrderDirectionType = tradingInstructionsControl.MouseOrderDirectionType; //开平方向
                        // tbHand must parse to a positive integer; empty, zero, negative or
                        // non-numeric text ends the click without sending anything.
                        if (!int.TryParse(tbHand.Text, out int count) || count <= 0)//判断手数
                        {
                            return;
                        }
                        // The code's variety must be known to VarietyManager, otherwise a warning
                        // is shown and nothing is sent.
                        if (!VarietyManager.VarietyInfos.TryGetValue(_code.GetVarietyCode(), out var varietyInfo))
                        {
                            MessageTipWindowShow.GlobalTipShow("请输入支持的品种！", "GeometryGroup.Warning");
                            return;
                        }
                        //多账户控制面板的下单
                        if ((_isDiy && _brokerAccounts?.Count > 1))
                        {
                            // Several accounts in the multi-account panel send one group order for
                            // the selected group; an Unknown direction is mapped to Offset.Close
                            // here.
                            var type = GetTradeBtnType(mouseOrderType == MouseOrderType.Buy ? OrderSide.Buy : OrderSide.Sell, mouseOrderDirectionType == MouseOrderDirectionType.Open ? Offset.Open : Offset.Close);
                            _mouseOrderExecute.TradeGroupSendOrder(_accountControl.SelectedGroup, _code, mouseOrderType == MouseOrderType.Buy ? OrderSide.Buy : OrderSide.Sell, Convert.ToDouble(nowPrice), count, type, this);
                        }
                        else
                        {
                            if (smartTradeControl.IsOpen)
                            {
                                if (mouseOrderType == MouseOrderType.Buy || mouseOrderType == MouseOrderType.Sell)//智能下单开启，买卖的时候
                                {
                                    // Smart trading needs a known direction; with Unknown the
                                    // click falls through to the plain ExecuteBuyOrSell below.
                                    if (mouseOrderDirectionType != MouseOrderDirectionType.Unknown)
                                    {
                                        // Only a warning: the smart trade still goes ahead when
                                        // StopAutoWhenOpen is set for this product class.
                                        if (AppService.ConfigAccessor.GetTradeSettingProperty(s => s.StopAutoWhenOpen, _code.ProductClass))
                                        {
                                            MessageTipWindowShow.GlobalTipShow("开启智能交易时，自动止盈止损不生效", "GeometryGroup.Warning");
                                        }

                                        baseConfig.Offset = mouseOrderDirectionType == MouseOrderDirectionType.Open ? Offset.Open : Offset.Close;
                                        baseConfig.TotalVolume = count;
                                        // A created trader is started and the method returns, so
                                        // no usage event is sent for it. On failure the error
                                        // window decides: false ends the click and true falls back
                                        // to a plain order.
                                        var trader = SmartTradeManager.GetInstance().CreateSmartTrade(smartTradeControl.TradeConfig.SmartTradeType, baseConfig, out info);
                                        if (trader != null)
                                        {
                                            trader?.Start();
                                            return;
                                        }
                                        if (!SmartTradeManager.GetInstance().ShowConfigErrorWindow(smartTradeControl.TradeConfig.SmartTradeType, info))
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                            // Plain order for the first account, using the selected direction,
                            // order command and hedge flag.
                            _mouseOrderExecute.ExecuteBuyOrSell(mouseOrderDirectionType,
                                mouseOrderType == MouseOrderType.Buy ? OrderSide.Buy : OrderSide.Sell, count, _code, _brokerAccounts[0],
                                Convert.ToDouble(nowPrice), GetOrderCommandByMouseOrderInstruction(tradingInstructionsControl.MouseOrderInstruction),
                                GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        }
                    }
                    // Sent for every Buy or Sell that passes the lot and variety checks and is not
                    // handed to a smart trade.
                    CbasCenter.SendCbas(565, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                         new[] {
                            "旋风下单",
                            GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag).GetDescription(),
                            GetOrderCommandByMouseOrderInstruction(tradingInstructionsControl.MouseOrderInstruction).GetDescription(),
                            mouseOrderType == MouseOrderType.Buy? "买入":"卖出"});

                    break;
                case MouseOrderType.CancelOrder: //盘口表格撤单
                    {
                        //多账户撤单
                        _brokerAccounts.ForEach(o =>
                        {
                            // Cancels at the clicked price, with one call per selected account.
                            _mouseOrderExecute.ExecuteCancelOrders(_code, o, Convert.ToDouble(nowPrice),
                                GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(566, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "撤单"});
                    }
                    break;
                case MouseOrderType.OrderFollowHandle: //表格改价
                    {
                        _brokerAccounts.ForEach(o =>
                        {
                            // prePrice is the price the orders are moved from and nowPrice the one
                            // they are moved to, with one call per account.
                            _mouseOrderExecute.ExecuteOrderFollowHandle(_code, o, Convert.ToDouble(prePrice), Convert.ToDouble(nowPrice),
                                GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(567, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "改价"});
                    }
                    break;
                case MouseOrderType.CloseLong: //表格平买
                    {
                        //多账户平仓：只平昨
                        _brokerAccounts.ForEach(o =>
                        {
                            // Differs from the panel button's CloseOrder call by passing false and
                            // the side of the clicked column.
                            _mouseOrderExecute.ExecuteClosePosition(_code, o, false, PosSide.Long, SmartTradeType.VarietyPoint, null,
                                GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(568, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "平买仓"});
                    }
                    break;
                case MouseOrderType.CloseShort: //表格平卖
                    {
                        //多账户平仓：只平昨
                        _brokerAccounts.ForEach(o =>
                        {
                            _mouseOrderExecute.ExecuteClosePosition(_code, o, false, PosSide.Short, SmartTradeType.VarietyPoint, null,
                                GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(569, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "平卖仓"});
                    }
                    break;
                case MouseOrderType.CancelAllOrders:
                    {
                        //全撤
                        _brokerAccounts.ForEach(o =>
                        {
                            _mouseOrderExecute.ExecuteCancelAllOrders(_code, o, GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(576, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "全撤"});
                    }
                    break;
            }
        }

        /// <summary>
        /// 显示交易操作气泡提示
        /// </summary>
        /// <param name="mouseOrderType"></param>
        private void ShowTradeAction(MouseOrderType mouseOrderType)
        {
            // Skipped when MouseOrderIsShowTips is off. In the multi-account panel with several
            // accounts the tip names the selected group. Otherwise it names the first account,
            // with a smart-trading suffix for Buy and Sell while smart trading is on.
            if (!AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, bool>(s => s.MouseOrderIsShowTips))
            {
                return;
            }
            //多账户控制面板的下单
            if (_isDiy)
            {
                if (_brokerAccounts?.Count > 1)
                {
                    MessageTip.SetSuccess(mouseOrderType.GetDescription() + " - 旋风下单", _accountControl.SelectedGroup.GroupName);
                    return;
                }
            }
            if (smartTradeControl.IsOpen)
            {
                if (mouseOrderType == MouseOrderType.Buy || mouseOrderType == MouseOrderType.Sell)
                {
                    MessageTip.SetSuccess(mouseOrderType.GetDescription() + " - 旋风下单 (智能交易)", CompanyCollection.GetBrokerAccountName(_brokerAccounts[0]));
                    return;
                }
            }
            MessageTip.SetSuccess(mouseOrderType.GetDescription() + " - 旋风下单", CompanyCollection.GetBrokerAccountName(_brokerAccounts[0]));
        }

        private void MouseOrderButtonControl_ExecuteMouseOrder(MouseOrderType mouseOrderType)
        {
            // Panel buttons use the same mode guards as grid clicks but carry no price, and each
            // action below loops over every selected account.
            if (_isDiy)
            {
                if (BrokerAccounts == null || _code == null || _code.IsBad)
                {
                    return;
                }
            }
            else
            {
                if (!_searchBox.IsTextBadCode(out _))
                {
                    return;
                }
            }
            #region 显示交易操作气泡提示

            ShowTradeAction(mouseOrderType);

            #endregion
            switch (mouseOrderType)
            {
                case MouseOrderType.CancelAllOrders:
                    {
                        _brokerAccounts.ForEach(o =>
                        {
                            _mouseOrderExecute.ExecuteCancelAllOrders(_code, o, GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(561, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "全撤"});
                    }
                    break;
                case MouseOrderType.CloseOrder:
                    {
                        _brokerAccounts.ForEach(o =>
                        {
                            // Passes true with PosSide.Short, unlike the grid's per-side close,
                            // which passes false.
                            _mouseOrderExecute.ExecuteClosePosition(_code, o, true, PosSide.Short, SmartTradeType.VarietyPoint, null,
                                GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(562, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "全平"});
                    }
                    break;
                case MouseOrderType.FlatNetPosition:
                    {
                        _brokerAccounts.ForEach(o =>
                        {
                            // double.NaN fills the price argument, as a button press has no
                            // clicked price.
                            _mouseOrderExecute.ExecuteFlatNetPosition(_code, o, double.NaN, GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(563, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "平净持仓"});
                    }
                    break;
                case MouseOrderType.BackhandPing:
                    // Refused while Hedge is selected and otherwise always sent with Speculation;
                    // in a trade group the button itself is disabled by SetTradeGroupShowControl.
                    if (tradingInstructionsControl.HedgeFlag == MouseOrderHedgeFlag.Hedge)
                    {
                        MessageTipWindowShow.GlobalTipShow("套保持仓不支持反手", TipIconKeys.Fail);
                        break;
                    }
                    _brokerAccounts.ForEach(o =>
                    {
                        _mouseOrderExecute.ExecuteBackhand(_code, o, HedgeFlag.Speculation);
                    });
                    CbasCenter.SendCbas(564, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                    new[] {
                            "旋风下单",
                            "反手"});
                    break;
                case MouseOrderType.OneKeyLock:
                    {
                        _brokerAccounts.ForEach(o =>
                        {
                            _mouseOrderExecute.ExecuteOneKeyLock(_code, o, GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));
                        });
                        CbasCenter.SendCbas(565, FKeyInput.MouseInput, FMouseInput.ButtonClick,
                        new[] {
                            "旋风下单",
                            "锁仓"});
                    }
                    break;
            }
        }








        /// <summary>
        /// 获取委托方式。
        /// </summary>
        /// <param name="mouseOrderInstruction"></param>
        /// <returns></returns>
        private OrderCommand GetOrderCommandByMouseOrderInstruction(MouseOrderInstruction mouseOrderInstruction)
        {
            // Maps the four instructions one to one; any other value falls back to GFD.
            switch (mouseOrderInstruction)
            {
                case MouseOrderInstruction.GFD:
                    return OrderCommand.GFD;
                case MouseOrderInstruction.FAK:
                    return OrderCommand.FAK;
                case MouseOrderInstruction.FOK:
                    return OrderCommand.FOK;
                case MouseOrderInstruction.GIS://委托指令GIS
                    return OrderCommand.GIS;
                default://盘中交易
                    return OrderCommand.GFD;
            }
        }

        /// <summary>
        /// 投机套保
        /// </summary>
        /// <returns></returns>
        private HedgeFlag GetHedgeFlagByInsure(MouseOrderHedgeFlag insure)
        {
            // Any value other than Hedge, including unknown ones, maps to Speculation.
            switch (insure)
            {
                case MouseOrderHedgeFlag.Speculation:
                    return HedgeFlag.Speculation;
                case MouseOrderHedgeFlag.Hedge:
                    return HedgeFlag.Hedge;
                default:
                    return HedgeFlag.Speculation;
            }
        }

        /// <summary>
        /// async void because it is an event handler. A percentage then takes that share of MaxLots
        /// and truncates: "50%" with MaxLots 7 gives 7 * 50 / 100 = 3.5, stored as 3. Other text is
        /// parsed as an integer, and text that does not parse gives 0.
        /// </summary>
        private async void NumberSelectedChanged(string number)
        {
            //先刷新最大可开手数
            await SetMaxHand();

            int count = 0;
            if (number.EndsWith("%"))//为百分比
            {
                number = number.Replace("%", "");
                double.TryParse(number, out double percentNumber);
                count = (int)(tbHand.MaxLots * percentNumber / 100);
            }
            else //是数字
            {
                int value = tbHand.MinValue;
                _ = int.TryParse(number, out int numbers);
                count = numbers;
            }
            tbHand.Text = count.ToString();
            CbasCenter.SendCbas(577, FKeyInput.MouseInput, FMouseInput.ButtonClick, new[] { "旋风下单", "调整手数" });
        }

        /// <summary>
        /// 设置最大可开手数
        /// </summary>
        private async Task SetMaxHand()
        {
            // The property is read once into a local so both lookups use the same list. Without
            // accounts nothing changes, including tbHand.MaxLots, and only the first account is
            // used.
            var brokerAccounts = BrokerAccounts;
            if (brokerAccounts == null || brokerAccounts.Count == 0)
            {
                return;
            }

            int mAXhand = await KeyBoardControlPublicMethod.GetMaxHand(_code, mouseDataGrid.LastPrice, brokerAccounts[0], GetHedgeFlagByInsure(tradingInstructionsControl.HedgeFlag));

            // The font shrinks with the digit count: up to four digits 13, five digits 10, six or
            // more 9. Example: 12345 has length 5 and gets 10.
            int length = mAXhand.ToString().Length;
            if (length > 4 && length < 6)
            {
                tbMaxHand.FontSize = 10;
            }
            else if (length >= 6)
            {
                tbMaxHand.FontSize = 9;
            }
            else
            {
                tbMaxHand.FontSize = 13;
            }
            tbMaxHand.Text = string.Format("≤{0}", mAXhand);//可开的最大手数

            // The limit used for percentage lots comes from a separate lookup that takes no hedge
            // flag.
            tbHand.MaxLots = await KeyBoardControlPublicMethod.GetMaxLotsHand(_code, mouseDataGrid.LastPrice, brokerAccounts[0]);
        }

        /// <summary>
        /// 执行代码的改变
        /// </summary>
        /// <param name="code"></param>
        private void SearchBox_CodeChanged(Code_F code)
        {
            // The search box never calls SetCode itself: it changes the application main code, and
            // the main panel picks that up through MainCodeChangedUpdateUI. The != check avoids
            // re-announcing the code that is already main.
            if (code != UserManager.Current.MainCode)//如果这个代码不是控制面板的代码， 那就得重新赋值
            {
                var mainCodeArgs = new MainCodeArgs { newCode = code };
                UserManager.Current.SetApplicationCode(mainCodeArgs);
            }
        }

        /// <summary>
        /// 主代码变化，需要刷新UI
        /// </summary>
        /// <param name="mainCodeArgs"></param>
        private void MainCodeChangedUpdateUI(MainCodeChangedArg mainCodeArgs)
        {
            // A new Code_F is built from the symbol and compared with _code. Stock options and
            // their underlyings are ignored, so the panel keeps its previous code for them.
            var code = new Code_F(mainCodeArgs.Symbol);
            if (_code != code)
            {
                if (code.IsStockOption() || code.IsStockOptionSubject())
                {
                    return;
                }
                SetCode(code);

                PositionInfo positionInfo = mainCodeArgs.newPositionInfo;
                // The lot box is filled from the position that came with the change.
                SetVolumeBoxByPosition(positionInfo);
                //更新委托指令
                SetInstruction();
                UpdateAutoStopMark();
            }
        }
        /// <summary>
        /// Callers do not await it; BrokerAccounts must hold at least one account, since index 0 is
        /// read.
        /// </summary>
        private async Task SetVolumeBoxByPosition(PositionInfo positionInfo)
        {
            //切换直接是0 避免 续开上一个合约的x数量
            tbHand.Text = await KeyBoardControlPublicMethod.GetVolumeBoxByPosition(_code, BrokerAccounts[0], positionInfo);
        }

        /// <summary>
        /// Shows the default volume for the current code and first account; it needs at least one
        /// account in BrokerAccounts.
        /// </summary>
        private async Task SetDefaultVolumeBoxByPosition()
        {
            int count = await TradeHelper.GetDefaultVolume(_code, BrokerAccounts[0]);
            tbHand.Text = count.ToString();
        }

        public void SetCode(Code_F code)
        {
            // Ignores null, bad and stock-option codes, and codes whose symbol does not resolve to
            // a security, keeping the previous code. On success _code and mouseDataGrid.Code are
            // assigned together so they refer to the same code, and everything that depends on the
            // code is recomputed.
            if (code == null || code.IsBad || code.IsStockOption() || code.IsStockOptionSubject())
            {
                return;
            }

            var security = QuerySupport.ConvertSymbolToSecurity(code.InstrumentId);
            if (Security.IsNullOrBad(security))
                return;
            _futureDashWidget.security = security;
            _code = mouseDataGrid.Code = code;
            txtCode.Text = mouseDataGrid.Code.GetChineseName();

            // InitData runs here only while the grid reports its first load; the account and hedge
            // handlers call it themselves.
            if (mouseDataGrid.IsFirstLoad)
            {
                mouseDataGrid.InitData();
            }

            if (!_isDiy)//控制面板代码
            {
                // Only the main panel has a search box to mirror the code into.
                _searchBox.Text = code.DisplayCode;
            }
            //最大可开手数
            SetMaxHand();
            InitPosition();

            //是否可达指令
            SetInstruction();
            //更新
            UpdateAutoStopMark();

            // The shortcut buttons get the code last, after maximum lots and position have been
            // requested.
            numberSelectTip.CurrentCode = _code;
        }

        private void SetBrokerAccount(List<BrokerAccount> brokerAccounts)
        {
            // Callers pass _brokerAccounts; SetInstruction reads the field itself, not this
            // argument.
            mouseDataGrid.BrokerAccounts = brokerAccounts;
            SetInstruction();

        }


        /// <summary>
        /// 隐藏左侧边栏
        /// </summary>
        private void iconLeftOrRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles and saves the flag. MouseOrderLeftExpand stores the hide flag, so true means
            // collapsed. Nothing is saved when the entry with Id "0" is missing; the save happens
            // in either panel.
            _isHideLeft = !_isHideLeft;
            ShowOrHideLeftControl(_isHideLeft);

            //保存设置
            var cConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var config = cConfig.Accounts.Where(r => r.Id == 0.ToString()).FirstOrDefault();
            if (config != null)
            {
                config.MouseOrderLeftExpand = _isHideLeft;
                AppService.ConfigAccessor.Set(cConfig);
            }
        }

        /// <summary>
        /// 隐藏上侧边栏
        /// </summary>
        private void iconDownOrUp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern as the left toggle: MouseOrderTopExpand stores the hide flag, so true
            // means the top row is collapsed.
            _isHideTop = !_isHideTop;
            ShowOrHideTopControl(_isHideTop);

            //保存设置
            var cConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var config = cConfig.Accounts.Where(r => r.Id == 0.ToString()).FirstOrDefault();
            if (config != null)
            {
                config.MouseOrderTopExpand = _isHideTop;
                AppService.ConfigAccessor.Set(cConfig);
            }
        }

        /// <summary>
        /// 切换最新价居中方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void iconCenter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Flips the field and the grid flag together; they start equal because
            // SetControlStatus assigns both from one value.
            _isCenter = !_isCenter;
            mouseDataGrid.IsSetNewPriceCenter = !mouseDataGrid.IsSetNewPriceCenter;
            IsLastPriceCenter(_isCenter);

            //保存设置
            var cConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var config = cConfig.Accounts.Where(r => r.Id == 0.ToString()).FirstOrDefault();
            if (config != null)
            {
                config.MouseOrderLastPriceIsCenter = _isCenter;
                AppService.ConfigAccessor.Set(cConfig);
            }
        }

        #region 通过控件和参数控制账户
        private void SetControlStatus(bool isHideLeft, bool isHideTop, string girdType, bool isCenter, string mouseOrderOpenClose, string mouseOrderTradingInstructions, string columnsWidth)
        {
            // Applies a saved layout. Empty strings reset to defaults (ThinTick, Unknown
            // direction, GFD), while strings that fail Enum.TryParse keep the current values. An
            // empty grid type only sets ThinTick without calling SetMode. Example widths: "60,80"
            // becomes 60 and 80.
            ShowOrHideLeftControl(isHideLeft);
            ShowOrHideTopControl(isHideTop);

            if (string.IsNullOrEmpty(girdType))
            {
                mouseDataGrid.MouseOrderGridType = MouseOrderGridType.ThinTick;
            }
            else if (Enum.TryParse(girdType, out MouseOrderGridType gridType))
            {
                mouseDataGrid.MouseOrderGridType = gridType;
                mouseDataGrid.SetMode(gridType, this.ActualHeight);
            }

            if (!string.IsNullOrEmpty(columnsWidth))
            {
                var widths = new List<double>();
                Array.ForEach(columnsWidth.Split(','), o => widths.Add(o.ToDouble(0)));
                mouseDataGrid.ColumnWidths = widths;
            }

            // Uses the grid's resulting type, so an unparseable grid type still sets the button
            // opacity for the type the grid keeps.
            SetLimitmouseOrderGridTypeBackColor(mouseDataGrid.MouseOrderGridType);
            _isCenter = isCenter;
            mouseDataGrid.IsSetNewPriceCenter = _isCenter;
            IsLastPriceCenter(_isCenter);
            if (string.IsNullOrEmpty(mouseOrderOpenClose))
            {
                tradingInstructionsControl.MouseOrderDirectionType = MouseOrderDirectionType.Unknown;
            }
            else if (Enum.TryParse(mouseOrderOpenClose, out MouseOrderDirectionType orderDirectionType))
            {
                tradingInstructionsControl.MouseOrderDirectionType = orderDirectionType;
            }

            if (string.IsNullOrEmpty(mouseOrderTradingInstructions))
            {
                tradingInstructionsControl.MouseOrderInstruction = MouseOrderInstruction.GFD;
            }
            else if (Enum.TryParse(mouseOrderTradingInstructions, out MouseOrderInstruction mouseOrderTradingInstructionsType))
            {
                tradingInstructionsControl.MouseOrderInstruction = mouseOrderTradingInstructionsType;
            }
        }

        /// <summary>
        /// 设置牙窥左右边栏、旋风列表四图标状态
        /// </summary>
        private void SetControlStatus()
        {
            // Main panel only; the multi-account panel gets its layout through SetDiyConfig
            // instead.
            if (!_isDiy)//控制面板代码
            {
                var configs = AppService.ConfigAccessor.Get<TradePersonConfig>().Accounts;
                var config = configs.Where(r => r.Id == 0.ToString()).FirstOrDefault();

                if (config == null)
                {
                    return;
                }
                _isHideLeft = config.MouseOrderLeftExpand;
                _isHideTop = config.MouseOrderTopExpand;
                var mouseOrderGridType = config.MouseOrderGridType;
                var isLastPriceCenter = config.MouseOrderLastPriceIsCenter;
                var mouseOrderOpenClose = config.MouseOrderOpenClose;
                var mouseOrderTradingInstructions = config.MouseOrderTradingInstructions;
                var columnwidth = config.MouseWindowColumnWidth;//列宽
                SetControlStatus(_isHideLeft, _isHideTop, mouseOrderGridType, isLastPriceCenter, mouseOrderOpenClose, mouseOrderTradingInstructions, columnwidth);
            }
        }

        /// <summary>
        /// isShow true collapses the left column to width 0; false restores it to 150.
        /// </summary>
        private void ShowOrHideLeftControl(bool isShow)
        {
            if (isShow)
            {
                //收起边栏
                iconLeftOrRight.IconGeometry = Theme.Geometries["GeometryGroup.RightPanel"];
                gridMain.ColumnDefinitions[0].Width = new GridLength(0);
                iconLeftOrRight.ToolTip = "展开左侧栏";
            }
            else
            {
                iconLeftOrRight.IconGeometry = Theme.Geometries["GeometryGroup.LeftPanel"];
                gridMain.ColumnDefinitions[0].Width = new GridLength(150);//这个大小控制左边看几行
                iconLeftOrRight.ToolTip = "隐藏左侧栏";
            }
        }

        /// <summary>
        /// true collapses row 1 of gridRight and hides plTop; false restores height 60 and shows
        /// plTop again.
        /// </summary>
        private void ShowOrHideTopControl(bool isShow)
        {
            if (isShow)
            {
                iconDownOrUp.IconGeometry = Theme.Geometries["GeometryGroup.DownDoubleArrow"];
                gridRight.RowDefinitions[1].Height = new GridLength(0);
                plTop.Visibility = Visibility.Collapsed;
                iconDownOrUp.ToolTip = "展开上侧栏";
            }
            else
            {
                iconDownOrUp.IconGeometry = Theme.Geometries["GeometryGroup.UpDoubleArrow"];
                gridRight.RowDefinitions[1].Height = new GridLength(60);//这个大小控制上侧各行显示
                plTop.Visibility = Visibility.Visible;
                iconDownOrUp.ToolTip = "关闭上侧栏";
            }
        }

        /// <summary>
        /// Only the icon and tooltip change here; callers set the grid's centring flag themselves.
        /// </summary>
        private void IsLastPriceCenter(bool isCenter)
        {
            if (isCenter)
            {
                iconCenter.IconGeometry = Theme.Geometries["GeometryGroup.Center"];
                iconCenter.ToolTip = "最新价居中";
            }
            else
            {
                iconCenter.IconGeometry = Theme.Geometries["GeometryGroup.NoCenter"];
                iconCenter.ToolTip = "最新不居中";
            }
        }


        #region 表格缩放属性重新赋值

        private void iconReduce_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // SetType moves the grid type one step and returns the new type. The button opacity
            // follows it, and the type is saved to the entry with Id "0" when that entry exists.
            var mouseOrderGridType = mouseDataGrid.SetType(MouseOrderGridPlusOrReduce.Reduce, mouseDataGrid.ActualHeight);
            SetLimitmouseOrderGridTypeBackColor(mouseOrderGridType);

            //保存设置
            var cConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var config = cConfig.Accounts.Where(r => r.Id == 0.ToString()).FirstOrDefault();
            if (config != null)
            {
                config.MouseOrderGridType = mouseDataGrid.MouseOrderGridType.ToString();
                AppService.ConfigAccessor.Set(cConfig);
            }
        }

        private void iconAdd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mirror of iconReduce_MouseDown using the Plus step.
            var mouseOrderGridType = mouseDataGrid.SetType(MouseOrderGridPlusOrReduce.Plus, mouseDataGrid.ActualHeight);
            SetLimitmouseOrderGridTypeBackColor(mouseOrderGridType);

            //保存设置
            var cConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var config = cConfig.Accounts.Where(r => r.Id == 0.ToString()).FirstOrDefault();
            if (config != null)
            {
                config.MouseOrderGridType = mouseDataGrid.MouseOrderGridType.ToString();
                AppService.ConfigAccessor.Set(cConfig);
            }
        }

        private void SetLimitmouseOrderGridTypeBackColor(MouseOrderGridType mouseOrderGridType)
        {
            // VeryThinkTick sets iconReduce to 0.3 opacity and VeryThinTickStop sets iconAdd to
            // 0.3; any other type shows both at full opacity.
            if (mouseOrderGridType == MouseOrderGridType.VeryThinkTick)
            {
                iconReduce.Opacity = 0.3;
                iconAdd.Opacity = 1;
            }
            else if (mouseOrderGridType == MouseOrderGridType.VeryThinTickStop)
            {
                iconAdd.Opacity = 0.3;
                iconReduce.Opacity = 1;
            }
            else
            {
                iconAdd.Opacity = 1;
                iconReduce.Opacity = 1;
            }
        }
        #endregion
        /// <summary>
        /// 更新自动止盈止损标志
        /// </summary>
        private void UpdateAutoStopMark()
        {
            // The account is passed only when exactly one is selected; no account or several
            // accounts pass null, with the current code either way.
            if (BrokerAccounts != null && BrokerAccounts.Count == 1)
                _autoStopMarkControl.UpdateStatus(_brokerAccounts[0], _code);
            else
                _autoStopMarkControl.UpdateStatus(null, _code);
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            // GC.SuppressFinalize keeps the finalizer from repeating the teardown after an
            // explicit call.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Detaches the lots-type, market-equity, open/close, lock and main-trader handlers,
            // disposes the child widgets and grid, then closes the data subscriptions through
            // StopSubscribeAssetInfo.
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Futures, OnLotsTypeChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Options, OnLotsTypeChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, bool>(s => s.Common.MarketEquity, OnMarketEquityChanged);

            tradingInstructionsControl.OpenCloseChanged -= OpenCloseChanged;
            AppService.GetService<ITradeLockManagerService>().LockTrade -= TradeLockManager_LockTrade;
            AppService.GetService<ITradeLockManagerService>().UnlockTrade -= TradeLockManager_UnlockTrade;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            _futureDashWidget?.Dispose();
            _mainTradeAccountSelectControl?.Dispose();
            _searchBox?.Dispose();
            mouseDataGrid.Dispose();
            // Only the multi-account panel subscribed to the selector.
            if (_isDiy)
            {
                _accountControl.SelectorChanged -= _accountControl_SelectorChanged;
            }

            StopSubscribeAssetInfo();
        }

        /// <summary>
        /// Runs the same teardown when Dispose was never called.
        /// </summary>
        ~MouseOrderControl()
        {
            Dispose(false);
        }
        #endregion
    }
}
