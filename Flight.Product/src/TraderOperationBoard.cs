/*
 * Runs a one-contract trading board: a code search box, lots and price inputs, buy, sell and close
 * buttons with lot-limit labels, a contract description line, a trade log and a condition-order
 * strip, all for the main code and the main broker account. BindEvents wires the board to
 * main-code changes, quotes, positions, asset updates, errors and trade settings, and most of
 * those events end in the same refresh chain: UpdateButtonPrice, UpdateInstrumentAndMarginRate and
 * UpdateLimit. The buttons carry shared state, namely Price, Volume, PositionInfo and Direction,
 * which the refresh methods write and later read back, for example as the price used in margin
 * queries. A button press goes to TradeOperation in three-key mode or to TwoKeyTradeOperation when
 * AutoOpenClose is on. The constructor must build the controls in InitTradeArea before BindEvents
 * runs, and Dispose removes the service-level subscriptions.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Product.CustomControls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace Flight.Product
{
    public partial class TraderOperationBoard : Widget, IDisposable, IHotKeyboardGlobal
    {
        /// <summary>
        /// Label under the buy button showing "≤N", the lots UpdateLimit finds openable on the long
        /// side; clicking it copies N into the lots box when the ClickMaxNum setting is on.
        /// </summary>
        private TextBlock txtLongLimit = new TextBlock
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };

        /// <summary>
        /// Short-side counterpart of txtLongLimit, also written by UpdateLimit and clickable in the
        /// same way.
        /// </summary>
        private TextBlock txtShortLimit = new TextBlock
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };

        /// <summary>
        /// Closable-lots label under the close button; UpdateTradeBtnByPosition fills it from the
        /// held position, and UpdateLimit only clears it when the contract is not in the contract
        /// list.
        /// </summary>
        private TextBlock txtCloseLimit = new TextBlock
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };

        /// <summary>
        /// Holds a list of Runs rather than plain text: the contract's Chinese name, then one run
        /// per held side and a colored profit run, all rebuilt by UpdateInstrumentAndMarginRate.
        /// </summary>
        private TextBlock txtInstrumentPosition = new TextBlock()
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
        };

        /// <summary>
        /// Description line (lots, units, premium or margin, exchange); MaxWidth 310 with wrapping
        /// keeps long names within the board.
        /// </summary>
        private TextBlock txtInstrumentInfo = new TextBlock()
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Bottom,
            TextWrapping = TextWrapping.Wrap,
            MaxWidth = 310,
        };

        /// <summary>
        /// Trading-status text placed after the description; both UpdateInstrumentAndMarginRate and
        /// Trader_Notify write it, so whichever runs last is shown.
        /// </summary>
        private TextBlock txtInstrumentStatus = new TextBlock()
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(5, 0, 0, 0)
        };

        /// <summary>
        /// Base width for the three input columns; OnProductClassChangedUpdateInputs derives the
        /// others from it, giving 112/72/92 for options and 152/72/72 for arbitrage.
        /// </summary>
        static int inputControlWidth = 92;

        // Main Control 
        private TradeButton btnLong = new TradeButton(TradeButtonType.Long) { Height = 60 };
        /// <summary>
        /// The three trade buttons are both display and state: the board sets their Price, Volume,
        /// PositionInfo and Direction, and TradeOperationHandle reads these back when one is
        /// pressed.
        /// </summary>
        private TradeButton btnShort = new TradeButton(TradeButtonType.Short) { Height = 60 };
        private TradeButton btnClose = new TradeButton(TradeButtonType.Close) { Height = 60 };
        /// <summary>
        /// Two-key hint, placed in the same grid cell as stackClose; OnAutoOpenCloseChanged shows
        /// exactly one of the two.
        /// </summary>
        private DockPanel dpTwoKey = new DockPanel() { Visibility = Visibility.Collapsed, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Null whenever no help popup exists; the hover handler creates it and CloseTwoKeyWindow
        /// clears it, and that null check is what keeps a second popup from opening.
        /// </summary>
        private Popup popupTwoKey;

        /// <summary>
        /// Root layout: three star columns sized 10:10:11, row 0 for the trade area, row 1 for the
        /// log, and a third auto row added in the constructor for the condition strip.
        /// </summary>
        private Grid OperationGrid = new Grid();

        /// <summary>
        /// Created in InitTradeArea rather than here because its constructor takes the main code's
        /// product class, so it stays null until that method runs.
        /// </summary>
        private FlightDoubleTextBoxSpin inputPrice;
        /// <summary>
        /// Starts at "1" and is overwritten when RefreshVolume's task completes; its ValueChanged
        /// pushes the number into all three buttons.
        /// </summary>
        private FlightNumberTextBoxSpin inputVolume = new FlightNumberTextBoxSpin() { Text = "1", Height = 24, IsIgnoreSpace = false };
        private FlightSecuritySearch searchBox;
        private PrivotecIcon iconVariety = new PrivotecIcon("GeometryGroup.TradeSearch") { Width = 16, Margin = new Thickness(4) };
        /// <summary>
        /// Set only from the long-limit text in UpdateLimit, 0 when that text is not an integer.
        /// </summary>
        private int MaxLots = 0;
        /// <summary>
        /// Replaced on every pointer enter so each hover has its own cancellation; the previous one
        /// is cancelled first.
        /// </summary>
        private CancellationTokenSource _tipMouseEnterToken = new CancellationTokenSource();

        /// <summary>
        /// Built in InitTradeArea; clicking it restores the default lots, and its tooltip names the
        /// hotkey for the same action.
        /// </summary>
        private PrivotecIcon iconVol;
        /// <summary>
        /// Chosen from the AutoOpenClose setting; when it is AutoOpenAndClose, buy and sell presses
        /// go to the two-key path.
        /// </summary>
        private TradeType _tradeType;
        /// <summary>
        /// Constructed during field initialization with the main account, so the trade-caller
        /// service must already be registered when the board is created.
        /// </summary>
        private ConditionEntryControl _unitConditionEntry = new ConditionEntryControl(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
        StackPanel stackVariety;
        StackPanel stackVolume;
        StackPanel stackPrice;
        StackPanel stackClose;
        StackPanel stackContract;
        TradeLogControl _logPanel;

        /// <summary>
        /// Tab order for the hotkey navigation, filled by InitControlList.
        /// </summary>
        List<UIElement> uiElements;
        /// <summary>
        /// Null until the first Tab press; PreviewKeyDownHandler and the GotFocus hooks keep it in
        /// step with the focused list item.
        /// </summary>
        UIElement currentFocus;
        bool varietySelectionFlag = true;

        public Action<HotkeyEnum, Object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        public Action<HotkeyEnum, Object, KeyEventArgs> KeyDownAction { get; set; }
        /// <summary>
        /// Delegate handed to Dispatcher.BeginInvoke by the quote handler; BindEvents assigns it
        /// before the quote subscription is made.
        /// </summary>
        private Action<QuoteInfo> QuoteUpdateAction;

        /// <summary>
        /// Last code used for each product class; UpdateInputControl seeds them and
        /// MainCodeChangedUpdateUI replaces the slot of each new main code's class.
        /// </summary>
        public Code_F DefaultFutureCode { get; private set; }
        public Code_F DefaultOptionCode { get; private set; }
        public Code_F DefaultArbitrageode { get; private set; }

        /// <summary>
        /// Set on the first kick-off error so ForceExit runs only once.
        /// </summary>
        bool _existed = false;

        public TraderOperationBoard()
        {
            // Focusable lets the grid itself take keyboard focus, so key events can reach the
            // board when no input has focus.
            OperationGrid.Focusable = true;
            this.SetResourceReference(BackgroundProperty, BrushKeys.F1);
            OperationGrid.AddColumns(
                new GridLength(10, GridUnitType.Star),
                new GridLength(10, GridUnitType.Star),
                new GridLength(11, GridUnitType.Star));
            OperationGrid.AddRows(
                GridLength.Auto,
                new GridLength(1, GridUnitType.Star));

            // InitTradeArea has to come first: it creates searchBox, inputPrice, iconVol and the
            // stack panels that BindEvents, InitControlList and UpdateInputControl use, and
            // BindEvents would fail on a null inputPrice or iconVol.
            InitTradeArea();
            // The log panel goes into row 1 of OperationGrid, under the trade area built just
            // above.
            CreateLogger();
            _unitConditionEntry.BorderThickness = new Thickness(0, 1, 0, 0);
            _unitConditionEntry.Margin = new Thickness(0, 2, 0, 2);
            _unitConditionEntry.SetBorderBrushKey(BrushKeys.L2);
            _unitConditionEntry.Height = 30;
            _unitConditionEntry.CurrentCode = UserManager.Current.MainCode;
            // The third row exists only for the condition strip, which is then placed in row 2
            // spanning all three columns.
            OperationGrid.AddRow(new GridLength(1, GridUnitType.Auto));//Row2 Condition Entry
            OperationGrid.AddChildFLight(_unitConditionEntry, 0, 2, 3, 1);
            this.Content = OperationGrid;
            BindEvents();
            InitControlList();
            // Picks the default code for each product class and applies the column layout for the
            // account's default class.
            UpdateInputControl();
            // Sets the initial two-key or three-key layout from the saved setting, since the
            // subscription only fires on later changes.
            OnAutoOpenCloseChanged();
            //Refresh DefaultVolume
            RefreshVolume();
            // Draws the initial stop marks on the buy and sell buttons for the current main code.
            SetButtonCode(UserManager.Current.MainCode);
        }

        private void BindEvents()
        {
            // These services outlive the board and keep references to its handlers; Dispose
            // removes each service-level subscription made in this method, so the board must be
            // disposed to be released.
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            // The hotkey layer calls PreviewKeyDownAction, and Tab and Enter handling comes
            // through here.
            PreviewKeyDownAction += PreviewKeyDownHandler;
            iconVariety.MouseDown += IconVariety_MouseDown;
            iconVol.MouseDown += RestoreVolume;
            // All three buttons share one handler, which uses the button's BtnType to tell them
            // apart.
            btnLong.MouseDown += TradeOperationHandle;
            btnShort.MouseDown += TradeOperationHandle;
            btnClose.MouseDown += TradeOperationHandle;
            // Raised by the close button's side picker, which only appears for TAS codes held on
            // both sides.
            btnClose.OperateClick += BtnClose_OperateClick;
            IsVisibleChanged += OnVisibleChanged;
            inputPrice.GotKeyboardFocus += InputPrice_GotKeyboardFocus;
            inputPrice.TextChanged += PriceTextChanged;
            inputPrice.LostKeyboardFocus += InputPrice_LostKeyboardFocus;
            inputVolume.ValueChanged += VolumeTextChanged;
            inputVolume.LostKeyboardFocus += InputVolume_LostKeyboardFocus;
            txtLongLimit.MouseLeftButtonDown += TxtLimit_MouseLeftButtonDown;
            txtShortLimit.MouseLeftButtonDown += TxtLimit_MouseLeftButtonDown;
            txtCloseLimit.MouseLeftButtonDown += TxtLimit_MouseLeftButtonDown;

            // Assigned before the ReadyDataed subscription below, because the quote handler
            // invokes this delegate.
            QuoteUpdateAction = OnQuotePriceUpdate;
            // Two handlers on the same event: one refreshes this board, the other forwards the
            // code to the quote page.
            AppService.ConsoleEvent.MainCodeChanged += MainCodeChangedUpdateUI;
            AppService.ConsoleEvent.MainCodeChanged += SendMessageToQuoatationPage;
            AppService.ConsoleEvent.OnOperationPriceChanged += OnPriceChanged;
            AppService.ConsoleEvent.ProductClassChanged += OnProductClassChangedUpdateInputs;
            // Trade settings are stored per product class, so each one is subscribed once for
            // futures and once for options.
            AppService.ConfigAccessor.Subscribe<TradeSettings, bool>(s => s.Common.AutoOpenClose, OnAutoOpenCloseChanged);
            AppService.ConsoleEvent.TradeShortCut += TradeBoardShortCut;
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Futures, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Options, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.FirstTypeList, ProductClass.Futures, OnFirstTypeListChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.FirstTypeList, ProductClass.Options, OnFirstTypeListChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Futures, OnOverPriceBasicPriceChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Options, OnOverPriceBasicPriceChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Futures, OnLotsTypeChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Options, OnLotsTypeChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Futures, OnMoneyPercentEnabledChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Options, OnMoneyPercentEnabledChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Futures, OnMoneyPercentChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Options, OnMoneyPercentChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Futures, OnGlobalPointsLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Options, OnGlobalPointsLotsChanged);
            // The common point-set lists reuse the per-class handlers, so editing either list
            // triggers the same refresh as the matching per-class setting.
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, OnGlobalPointsLotsChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.OverPriceSet, OnOverPriceBasicPriceChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, bool>(s => s.Common.MarketEquity, OnMarketEquityChanged);

            // Errors and notifications arrive for every account; the handlers drop those not from
            // the main account.
            AppService.GetService<ITradeCallerService>().OnError += Trader_OnError;
            AppService.GetService<ITradeCallerService>().Notify += Trader_Notify;
            QuoteManager.Instance.ReadyDataed += OnDepthMarketEventHandler;
            AppService.ConsoleEvent.ChangeHotKeyExplain += UpdateHotKeytoText;
            // Position and asset events are also per account and are filtered the same way before
            // any UI work.
            AppService.TradeDataCenter.PositionUpdatedNotify += OnPosionUpdated;
            AppService.TradeDataCenter.OnAssetInfoChanged += OnAssetInfoChanged;

            // Lets merged mode relayout the inputs when another product class becomes active.
            TradeViewContext.Current.ActiveProductClassChanged += OnActiveProductClassChanged;
        }

        private void OnActiveProductClassChanged(ActiveProductClassChangedEventArgs args)
        {
            // In merged mode the inputs follow the active class only while the main code is not
            // locked.
            if (TradeViewContext.Current.IsMergedMode)
            {
                //在混合模式下，更新输入框
                Dispatcher.InvokeAsync(() =>
                {
                    // The lock is read inside the queued lambda, so the state at run time decides,
                    // not the state when the event was raised.
                    if (!UserManager.Current.IsMainCodeLocked)
                    {
                        OnProductClassChangedUpdateInputs(args.ProductClass);
                    }
                });
            }
        }

        /// <summary>
        /// The whole update is queued on the dispatcher because it writes to controls and the
        /// account switch may be raised off the UI thread.
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            Dispatcher.InvokeAsync(() =>
            {
                // The condition strip gets the new account before RefreshEntry, so the refresh
                // reads the new channel's capabilities.
                _unitConditionEntry.Account = brokerAccount;
                _unitConditionEntry.RefreshEntry();

                // _logPanel is null-checked because the event could in principle arrive before
                // CreateLogger ran.
                _logPanel?.ChangeAccount(new List<BrokerAccount>() { brokerAccount });
                // After an account switch the account-dependent parts are refreshed: condition
                // entry, log, margin, layout for the channel's default class and stop marks.
                UpdateInstrumentAndMarginRate();
                //在切换交易通道后，刷新界面选择的合约类型
                var defaultProductClass = TradeHelper.GetDefaultProductClass(brokerAccount.GetCounterType());
                // The new channel's counter type decides the default product class, which resets
                // column widths and the condition strip.
                OnProductClassChangedUpdateInputs(defaultProductClass);
                SetButtonCode(UserManager.Current.MainCode);
            });
        }

        private void InitTradeArea()
        {
            // Inner grid using the same 10:10:11 column ratio as OperationGrid, with fixed row
            // heights 23, 30 and 91 for labels, inputs and buttons, and an auto row for the
            // description.
            var grid = new Grid() { Margin = new Thickness(16, 0, 12, 0) };
            grid.AddColumns(
                new GridLength(10, GridUnitType.Star),
                new GridLength(10, GridUnitType.Star),
                new GridLength(11, GridUnitType.Star));
            grid.AddRows(
                new GridLength(23),//第一行合约代码、输入框标记
                new GridLength(30),//第二行合约代码、价格输入框
                new GridLength(91),//第三行买卖平
                GridLength.Auto);//第四行合约描述
            #region 第一二行的合约输入与价格输入框
            var dp = new DockPanel() { LastChildFill = false };
            // Going by the placements in this file, AddChildFLight takes column, row, column span
            // and row span; here the input dock spans all three columns across rows 0 and 1.
            grid.AddChildFLight(dp, 0, 0, 3, 2);
            var titleVariety = CreateTextPanel("品种");
            iconVariety.ToolTip = "选择品种";
            titleVariety.Children.Add(iconVariety);

            // The search box drives the main code: its CodeChanged ends in SetApplicationCode,
            // which then comes back through MainCodeChangedUpdateUI.
            searchBox = new FlightSecuritySearch(true) { Text = "", Height = 24, HorizontalAlignment = HorizontalAlignment.Stretch };
            searchBox.CodeChanged += SearchBox_CodeChanged;
            searchBox.LostKeyboardFocus += SearchBox_LostKeyboardFocus;
            stackVariety = new StackPanel() { Orientation = Orientation.Vertical };
            stackVariety.Children.Add(titleVariety);
            stackVariety.Children.Add(searchBox);
            dp.AddChild(stackVariety, Dock.Left);

            var titleVol = CreateTextPanel("手数");
            // Has to exist before UpdateToolTipWhenHotKeyChange on the next line, which writes its
            // tooltip.
            iconVol = new PrivotecIcon("GeometryGroup.TradeRefresh") { Width = 12, Margin = new Thickness(4) };
            UpdateToolTipWhenHotKeyChange();
            titleVol.Children.Add(iconVol);
            stackVolume = new StackPanel() { Orientation = Orientation.Vertical };
            stackVolume.Children.Add(titleVol);
            stackVolume.Children.Add(inputVolume);
            dp.AddChild(stackVolume, Dock.Left);

            var titlePrice = CreateTextPanel("价格");
            titlePrice.Height = 24;
            // The product class is given only at construction; later class changes only toggle
            // SupportNegative on it.
            inputPrice = new FlightDoubleTextBoxSpin(UserManager.Current.MainCode.ProductClass, true) { Text = "", Height = 24, HorizontalAlignment = HorizontalAlignment.Stretch, IsIgnoreSpace = false };
            stackPrice = new StackPanel() { Orientation = Orientation.Vertical };
            stackPrice.Children.Add(titlePrice);
            stackPrice.Children.Add(inputPrice);
            dp.AddChild(stackPrice, Dock.Left);
            #endregion
            #region 第三行的买卖平
            var stackLong = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 7, 7, 0)
            };
            var stackShort = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(7, 7, 0, 0)
            };
            // Kept as a field because OnAutoOpenCloseChanged hides it in two-key mode; its larger
            // left margin of 16 separates close from buy and sell.
            stackClose = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(16, 7, 0, 0)
            };
            stackLong.Children.Add(btnLong);
            // Each label is wrapped in a hover-highlighted border so it reads as clickable.
            stackLong.Children.Add(GetLimitVolumeControl(txtLongLimit));
            stackShort.Children.Add(btnShort);
            stackShort.Children.Add(GetLimitVolumeControl(txtShortLimit));
            stackClose.Children.Add(btnClose);
            stackClose.Children.Add(GetLimitVolumeControl(txtCloseLimit));
            grid.AddChildFLight(stackLong, 0, 2, 1, 1);
            grid.AddChildFLight(stackShort, 1, 2, 1, 1);
            grid.AddChildFLight(stackClose, 2, 2, 1, 1);
            #endregion
            #region 两键下单提示
            //auto open close tip
            var autoOpenCloseMsg = new TextBlock()
            {
                Text = "（两键下单",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            var privotecIcon = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(3, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            // Enter starts the delayed popup and leave cancels it; see OnTwoKeyAskMouseEnter.
            privotecIcon.MouseEnter += OnTwoKeyAskMouseEnter;
            privotecIcon.MouseLeave += OnTwoKeyAskMouseLeave;
            var autoOpenCloseMsg2 = new TextBlock()
            {
                Text = "）",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            dpTwoKey.AddChildFLight(autoOpenCloseMsg, Dock.Left);
            dpTwoKey.AddChildFLight(privotecIcon, Dock.Left);
            dpTwoKey.AddChildFLight(autoOpenCloseMsg2, Dock.Left);
            // Placed in column 2, row 2, the cell stackClose uses, so the hint takes the close
            // button's place in two-key mode.
            grid.AddChildFLight(dpTwoKey, 2, 2, 1, 1);
            #endregion
            #region 第四行的合约描述
            // Kept as a field so arbitrage codes can hide the whole description block.
            stackContract = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 10, 0, 10)
            };

            var instrumentNameAndStatus = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 5, 0, 0)
            };

            instrumentNameAndStatus.Children.Add(txtInstrumentInfo);
            instrumentNameAndStatus.Children.Add(txtInstrumentStatus);

            stackContract.Children.Add(txtInstrumentPosition);
            stackContract.Children.Add(instrumentNameAndStatus);

            grid.AddChildFLight(stackContract, 0, 3, 3, 1);
            #endregion
            // The trade area spans all three columns of row 0 in the root grid.
            OperationGrid.AddChildFLight(grid, 0, 0, 3, 1);
        }

        private void InputPrice_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Drawing starts with the current text, so a label such as the counter-price text is
            // passed as well as a number; PriceTextChanged redraws as the user types.
            OrderLineHelper.CanDrawOrderLine = true;
            OrderLineHelper.StartOrderLineDrawing(OrderLineHelper.GetCurrentSearchSecurity(UserManager.Current.MainCode), inputPrice.Text);
        }
        private void InputPrice_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Leaving the price box removes the drawn order line, and Dispose also stops it.
            OrderLineHelper.StopOrderLineDrawing();
            CbasCenter.SendCbas(4096, FKeyInput.Program, FMouseInput.None, "价格", "输入");
        }
        private void InputVolume_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CbasCenter.SendCbas(4096, FKeyInput.Program, FMouseInput.None, "手数", "输入");
        }
        private void SearchBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CbasCenter.SendCbas(4096, FKeyInput.Program, FMouseInput.None, "合约代码", "输入");
        }
        /// <summary>
        /// Returns the label inside a border that turns F4 on hover and transparent on leave; the
        /// border carries the 7-unit gap under the button.
        /// </summary>
        private UIElement GetLimitVolumeControl(TextBlock tbLimit)
        {
            var border = new Border() { Margin = new Thickness(0, 7, 0, 0), CornerRadius = new CornerRadius(2), HorizontalAlignment = HorizontalAlignment.Center };
            border.MouseEnter += (sender, e) =>
             {
                 border.SetBackgroundKey(BrushKeys.F4);
             };
            border.MouseLeave += (sender, e) =>
            {
                border.SetBackgroundKey(BrushKeys.Transparent);
            };
            border.Child = tbLimit;
            return border;
        }
        /// <summary>
        /// SetApplicationCode is skipped when the chosen code already is the main code, so
        /// reselecting it raises no change, but the condition strip is refreshed either way.
        /// </summary>
        private void SearchBox_CodeChanged(Code_F code)
        {
            if (code != UserManager.Current.MainCode)
            {
                MainCodeArgs e = new MainCodeArgs();
                e.newCode = code;
                UserManager.Current.SetApplicationCode(e);
            }
            // The strip depends on the class of the code just chosen, not on the board's layout
            // class.
            UpdateConditionEntryVisibility(code.ProductClass);
        }

        private void UpdateHotKeytoText(HotkeyEnum hotkeyEnum)
        {
            // Only a change to the restore-lots hotkey changes iconVol's tooltip.
            if (hotkeyEnum == HotkeyEnum.SetMainDefaultLots)
                UpdateToolTipWhenHotKeyChange();
        }

        private void UpdateToolTipWhenHotKeyChange()
        {
            // SingleOrDefault yields null when no enabled entry matches, and throws if two enabled
            // entries match.
            string val = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).Where(a => a.GlobalHotkeyEnum == HotkeyEnum.SetMainDefaultLots).SingleOrDefault()?.GlobalHotKeyValue;

            // An empty value and the literal "无" are both treated as no key bound, so the tooltip
            // shows no key.
            if (string.IsNullOrEmpty(val) || val == "无")
            {
                iconVol.ToolTip = "恢复默认手数";
            }
            else
            {
                iconVol.ToolTip = $"恢复默认手数{val}";
            }
        }
        /// <summary>
        /// Picks a default code for each product class. For futures it prefers a CFFEX contract,
        /// then any futures contract; the main code fills the slot of the account's default class.
        /// </summary>
        private void UpdateInputControl()
        {
            // The list search is in order, so the first CFFEX futures contract in the quote
            // contract list wins.
            ContractInfo contract = QuerySupport.ContractInfosFromQuotes.Find(x => x.ProductClass == ProductClass.Futures && x.Exchange == Exchange_F.CFFEX);//优先找中金所
            ContractInfo option = QuerySupport.ContractInfosFromQuotes.Find(x => x.ProductClass == ProductClass.Options);
            ContractInfo arbi = QuerySupport.ContractInfosFromQuotes.Find(x => x.ProductClass == ProductClass.DiyArbitrage);

            if (contract == null)
            {
                contract = QuerySupport.ContractInfosFromQuotes.Find(x => x.ProductClass == ProductClass.Futures);
            }
            // Without a main account the default codes stay unset and the layout is not applied;
            // the constructor carries on regardless.
            var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (account == null)
            {
                return;
            }
            var productClass = TradeHelper.GetDefaultProductClass(account.GetCounterType());
            if (productClass == ProductClass.Options)
            {
                // For an options account the main code fills the options slot and the other slots
                // get the first contract found, or null.
                DefaultFutureCode = contract == null ? null : new Code_F(contract.Symbol);

                DefaultOptionCode = UserManager.Current.MainCode;

                DefaultArbitrageode = arbi == null ? null : new Code_F(arbi.Symbol);
            }
            else if (productClass == ProductClass.DiyArbitrage)
            {
                DefaultFutureCode = contract == null ? null : new Code_F(contract.Symbol);

                DefaultOptionCode = option == null ? null : new Code_F(option.Symbol);
                DefaultArbitrageode = UserManager.Current.MainCode;
            }
            else
            {
                // Every class other than options and arbitrage lands here, treating the main code
                // as the futures default.
                DefaultFutureCode = UserManager.Current.MainCode;
                // A bad main code in the futures slot is replaced with the contract found above.
                if (DefaultFutureCode.IsBad)
                {
                    DefaultFutureCode = new Code_F(contract.Symbol);
                }

                DefaultOptionCode = option == null ? null : new Code_F(option.Symbol);

                DefaultArbitrageode = arbi == null ? null : new Code_F(arbi.Symbol);
            }
            // Applies the widths and visibility for the account's default class, not for the main
            // code's class.
            OnProductClassChangedUpdateInputs(productClass);
        }

        /// <summary>
        /// Resizes the three input columns for the product class. Arbitrage widens the code box,
        /// hides the limit labels and contract text, and allows negative prices because spread
        /// prices can be below zero.
        /// </summary>
        private void OnProductClassChangedUpdateInputs(ProductClass productClass)
        {
            if (productClass == ProductClass.Options)
            {
                // With the base of 92: code 112, lots 72, price 92, with 16-unit gaps.
                this.stackVariety.Width = inputControlWidth + 20;
                this.stackVolume.Width = inputControlWidth - 20;
                this.stackPrice.Width = inputControlWidth;
                stackVolume.Margin = new Thickness(16, 0, 0, 0);
                stackPrice.Margin = new Thickness(16, 0, 0, 0);
            }
            else if (productClass == ProductClass.DiyArbitrage)
            {
                // Arbitrage codes need a wider code box, 152, so lots and price shrink to 72 and
                // the gaps to 6 to fit.
                this.stackVariety.Width = inputControlWidth + 60;
                this.stackVolume.Width = inputControlWidth - 20;
                this.stackPrice.Width = inputControlWidth - 20;
                stackVolume.Margin = new Thickness(6, 0, 0, 0);
                stackPrice.Margin = new Thickness(6, 0, 0, 0);
            }
            else
            {
                // Futures and any other class use the base width of 92 for all three.
                this.stackVariety.Width = inputControlWidth;
                this.stackVolume.Width = inputControlWidth;
                this.stackPrice.Width = inputControlWidth;
                stackVolume.Margin = new Thickness(16, 0, 0, 0);
                stackPrice.Margin = new Thickness(16, 0, 0, 0);
            }

            // The limit labels and the contract block are hidden for arbitrage only, matching
            // UpdateInstrumentAndMarginRate and UpdateLimit, which return early for that class.
            var diyVisible = productClass == ProductClass.DiyArbitrage ? Visibility.Collapsed : Visibility.Visible;
            this.txtLongLimit.Visibility = diyVisible;
            this.txtShortLimit.Visibility = diyVisible;
            this.txtCloseLimit.Visibility = diyVisible;
            this.stackContract.Visibility = diyVisible;

            inputPrice.SupportNegative = productClass == ProductClass.DiyArbitrage;
            // With arbitrage, the space key stays in the code box instead of firing its hotkey.
            searchBox.CatchSpaceHotKey = productClass != ProductClass.DiyArbitrage;
            UpdateConditionEntryVisibility(productClass);
        }

        /// <summary>
        /// The condition-order strip is shown only when the account supports it for the class.
        /// Serial options and CZCE futures are hidden when the channel lacks support for them.
        /// </summary>
        private void UpdateConditionEntryVisibility(ProductClass productClass)
        {
            // The first two checks use the main code while the later ones use only the given
            // class, so a serial option or the named futures kind hides the strip even if the
            // account otherwise supports it.
            var mainCode = UserManager.Current.MainCode;
            var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            var switchService = AppService.GetService<IConditionSwitchService>();
            //如果是商品期权且该合约是连续合约;此时条件委托与盈损控制灰显
            if (productClass == ProductClass.Options && mainCode.IsSerial() && !switchService.SupportSerialOption(account))
            {
                _unitConditionEntry.Visibility = Visibility.Collapsed;
                return;
            }
            //郑商所期货合约，且交易通道不支持郑商所期货合约的条件单和盈损
            if (productClass == ProductClass.Futures && mainCode.IsMaFutures() && !switchService.SupportMaFutures(account))
            {
                _unitConditionEntry.Visibility = Visibility.Collapsed;
                return;
            }
            // 如果是混合模式，只要一个支持条件单的交易通道支持就可以显示条件单盈损
            if (TradeViewContext.Current.IsMergedMode && productClass == default(ProductClass))
            {
                //判断当前交易通道是否支持条件单服务；是否支持期权设定；交易通道判断使用当前交易面板选择的子账户的交易通道
                bool supportCondiOrder = switchService.SupportCondiOrder(account);
                // In merged mode the default class stands for no single class being selected, so
                // support for either service is enough to show the strip.
                bool supportOption = switchService.SupportOption(account);
                _unitConditionEntry.Visibility = supportCondiOrder || supportOption ? Visibility.Visible : Visibility.Collapsed;
                return;
            }
            //判断当前交易通道是否支持条件单服务；是否支持期权设定；交易通道判断使用当前交易面板选择的子账户的交易通道
            if (switchService.SupportCondiOrder(account) && productClass == ProductClass.Futures)
            {
                // Order matters: the merged-mode check above returns first, so these class checks
                // only apply outside that case.
                _unitConditionEntry.Visibility = Visibility.Visible;
                return;
            }
            // Options need SupportOption; any other class, arbitrage included, falls through to
            // the hidden state below.
            if (switchService.SupportOption(account) && productClass == ProductClass.Options)
            {
                _unitConditionEntry.Visibility = Visibility.Visible;
                return;
            }
            _unitConditionEntry.Visibility = Visibility.Collapsed;
        }

        #region HotKey 精英版快捷键tab操作
        private void InitControlList()
        {
            //UI操作排序
            uiElements = new List<UIElement>();
            // The inner text box of the search control is used, since that is the element that
            // takes focus.
            uiElements.Add(searchBox.txtMain);
            uiElements.Add(inputVolume);
            uiElements.Add(inputPrice);
            uiElements.Add(btnLong);
            uiElements.Add(btnShort);
            uiElements.Add(btnClose);

            // Each element gets a GotFocus hook so clicks made after Tab navigation has started
            // move the tracked position as well.
            this.uiElements.ForEach(r =>
            {
                // currentFocus only changes once Tab has set it. A click on a field while it is
                // still null does not start tracking.
                r.GotFocus += (sender, e) =>
                {
                    var currentUI = sender as UIElement;
                    if (currentFocus != null && currentFocus != currentUI)
                    {
                        currentFocus = currentUI;
                    }
                };
            });
        }

        /// <summary>
        /// Tab cycles focus through uiElements, wrapping from the last item to the first. Enter
        /// raises a synthetic left mouse-down on the focused element, which the buttons handle as a
        /// click.
        /// </summary>
        public void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, Object obj, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if (currentFocus == null)
                {
                    currentFocus = this.uiElements.First();
                    currentFocus.Focus();
                }
                else
                {
                    // Example with six elements: from index 5, the close button, the index becomes
                    // 6, which exceeds 5 and wraps to 0, the code box.
                    int index = this.uiElements.IndexOf(currentFocus);
                    index++;
                    if (index > this.uiElements.Count - 1)
                    {
                        index = 0;
                    }
                    currentFocus = this.uiElements[index];
                    currentFocus.Focus();
                }
                // Tab is marked handled so the default focus movement does not run after this one.
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                // Enter is left unhandled; the synthetic mouse-down reaches the button's MouseDown
                // handler, which is TradeOperationHandle for the three trade buttons.
                var newEventArgs = new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, 0, MouseButton.Left);
                newEventArgs.RoutedEvent = MouseDownEvent;
                // With nothing tracked yet, Enter does nothing here.
                currentFocus?.RaiseEvent(newEventArgs);
            }

        }
        #endregion
        private void OnVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // The return comes before the visibility check, so in embedded mode nothing is
            // refreshed on showing or hiding.
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }
            // Becoming visible refreshes code text, buttons and prices, because updates may have
            // been skipped while hidden. Embedded mode skips this.
            if ((bool)e.NewValue && !UserManager.Current.MainCode.IsBad)
            {
                searchBox.Text = UserManager.Current.MainCode.DisplayCode;
                // Passing null lets the buttons take the main code's positions across all hedge
                // flags.
                UpdateTradeBtnByPosition(null);
                UpdateCloseBtn(UserManager.Current.MainCode);
                // Not awaited; the price refresh runs while this handler returns.
                OnMainCodePriceUpdate(null);
            }
        }

        #region 主合约切换
        /// <summary>
        /// Stock options and their underlyings are not traded on this board, so their code changes
        /// are ignored.
        /// </summary>
        private async void MainCodeChangedUpdateUI(MainCodeChangedArg mainCodeArgs)
        {
            // The arg carries a symbol, so a new code object is built and checked before anything
            // on the board changes.
            Code_F code = new Code_F(mainCodeArgs.Symbol);
            if (code.IsStockOption() || code.IsStockOptionSubject())
            {
                return;
            }
            var positionInfo = mainCodeArgs.newPositionInfo;
            // The text is set before any refresh so the search box shows the new code at once.
            searchBox.Text = code.DisplayCode;
            if (code.ProductClass == ProductClass.Futures)
            {
                // Each product class keeps its own last-used default code, updated here as the
                // main code changes.
                DefaultFutureCode = code;
            }
            else if (code.ProductClass == ProductClass.Options)
            {
                DefaultOptionCode = code;
            }
            else if (code.ProductClass == ProductClass.DiyArbitrage)
            {
                DefaultArbitrageode = code;
            }
            // The lots box is set before the buttons so that VolumeTextChanged pushes the new
            // volume into them.
            UpdateVolumeBoxByPosition(positionInfo);
            UpdateTradeBtnByPosition(positionInfo);
            UpdateCloseBtn(code);
            // Stop marks depend on the code, so they are redrawn for each change.
            SetButtonCode(code);
            // ConfigureAwait(false) means the lines after this await may run off the UI thread.
            await OnMainCodePriceUpdate(positionInfo).ConfigureAwait(false);
            // These run after the awaited update and, because of ConfigureAwait(false), may not be
            // on the UI thread.
            _unitConditionEntry.CurrentCode = code;
            inputVolume.CurrentCode = code;
            UpdateConditionEntryVisibility(code.ProductClass);
        }

        private void UpdateCloseBtn(Code_F code)
        {
            // The close button's caption follows the close-priority setting: close today first, or
            // first-in first-out.
            btnClose.message.Content = SettingHelpers.GetIsFirstToday(code) ? "优先平今" : "先开先平";
        }

        private void OnPosionUpdated(BrokerAccount account, List<PositionInfo> positionInfos)
        {
            // Events from accounts other than the main one are ignored, here and in the other
            // account-scoped handlers below.
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            // The buttons only get a position when exactly one matches. Two or more matching
            // positions pass null, just as having none does.
            List<PositionInfo> positionInfo = positionInfos?.FindAll(x => x.Symbol == UserManager.Current.MainCode.InstrumentId);
            PositionInfo firstPositionInfo = null;
            if (positionInfo != null && positionInfo.Count > 0)
            {
                firstPositionInfo = positionInfo.Count == 1 ? positionInfo.First() : null;
            }
            // The button update is queued on the dispatcher because the position event may come
            // from another thread.
            Dispatcher.InvokeAsync(() => { UpdateTradeBtnByPosition(firstPositionInfo); });
        }

        private void SendMessageToQuoatationPage(MainCodeChangedArg mainCodeArgs)
        {
            // The code is pushed to the quote page only in that product type with code linking on.
            // TAS codes are sent as their underlying future.
            bool syncCode = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.LinkCode);

            // Both the product type and the LinkCode setting must hold; otherwise nothing is sent.
            if (ApiController.Instance.ProductType == ProductType.Garvitia
                && syncCode)
            {
                var code = new Code_F(mainCodeArgs.Symbol);
                // Codes changed by this board's own forwarding, bad codes and stock-option codes
                // are not sent back out.
                if (!mainCodeArgs.IsNeedSendParent || code.IsBad || code.IsStockOption() || code.IsStockOptionSubject())
                {
                    return;
                }

                //行情页面只推期货，TAS合约切换成对应的期货代码
                if (code.IsTAS())                
                    code = new Code_F(code.GetTASFutureSymbol());

                // Nothing is sent when the code has no market mapping.
                if (QuerySupport.GetJALSAVANMarketCode(code, out string marketCode, out string algorithm))
                {
                    // The payload is the market code, algorithm and ForceSkip flag joined by "|".
                    string value = $"{marketCode}|{algorithm}|{mainCodeArgs.ForceSkip}";
                    ApiController.Instance.SendAsync(MsgType.SEND_IB_CODE, value);
                }
            }
        }
        #endregion
        #region 初始化及创建逻辑
        private void CreateLogger()
        {
            // The separator and the log share row 1: the separator is a one-pixel top line, and
            // the log's top margin of 5 keeps it below.
            Separator separator = new Separator() { Height = 1, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Top };
            separator.SetBackgroundKey(BrushKeys.L1);
            OperationGrid.AddChildFLight(separator, 0, 1, 3, 1);
            // The log starts on the current main account; TradeCallerManager_MainTraderChanged
            // swaps it with ChangeAccount.
            _logPanel = new TradeLogControl(new List<BrokerAccount>() { AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() }, false) { Margin = new Thickness(0, 5, 0, 0) };
            OperationGrid.AddChildFLight(_logPanel, 0, 1, 3, 1);
        }
        #endregion
        #region 交易品种选择及手数恢复
        /// <summary>
        /// The flag only resets after the dialog closes, which blocks a second selector from
        /// opening during the modal call.
        /// </summary>
        private void IconVariety_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (varietySelectionFlag)
            {
                varietySelectionFlag = false;
                // The selector opens on the user's current product class.
                SecuritySelectorCtl ssc = new SecuritySelectorCtl(SecuritySelectorType.Sellect, UserManager.Current.ProductClass);
                if (new BusinessWindow(ssc) { Title = "选择合约" }.ShowDialog() == StandardDialogResult.OK)
                {
                    var seleted = ssc.SelectedContract;
                    // The selected contract's default lots are written before the code change is
                    // requested.
                    inputVolume.Text = seleted.DefaultLots;
                    MainCodeArgs mainCodeArgs = new MainCodeArgs();
                    mainCodeArgs.newCode = new Code_F(seleted.Symbol);
                    // The board is not changed directly; it updates through the MainCodeChanged
                    // event this raises.
                    UserManager.Current.SetApplicationCode(mainCodeArgs);
                }
                CbasCenter.SendCbas(9, FKeyInput.Program, FMouseInput.None, "选择品种", "三键下单");
            }
            varietySelectionFlag = true;
        }

        private void RestoreVolume(object obj, EventArgs e)
        {
            // Not awaited; the box updates when the default volume arrives.
            RefreshVolume();
            CbasCenter.SendCbas(16, FKeyInput.Program, FMouseInput.None, "恢复默认手数", "三键下单");
        }

        private void TradeBoardShortCut(HotkeyEnum cutType)
        {
            // Only a visible board reacts, so hidden boards ignore the shared shortcut.
            if (this.IsVisible && cutType == HotkeyEnum.SetMainDefaultLots)
            {
                RefreshVolume();
                Privotec.Cbas.CbasControl.SendActionAnywhere(87, "Product.FutureTrade",
                    new Privotec.Cbas.CbasKeyInput() { Shift_press = true, Key_value = 82 },
                    Privotec.Cbas.CbasMouseInput.LeftButtonDown,
                    default(Privotec.Cbas.CbasBurying),
                    null,
                    new string[] { "恢复默认手数", "三键下单" });
            }
            // The lock shortcut needs the search box to be visible, not the whole board.
            if (this.searchBox.IsVisible && cutType == HotkeyEnum.MainContractLock)
            {
                // The lock is handled by the search box itself.
                searchBox.SendLock();

                Privotec.Cbas.CbasControl.SendActionAnywhere(88, "Product.FutureTrade",
                    new Privotec.Cbas.CbasKeyInput() { Shift_press = true, Key_value = 70 },
                    Privotec.Cbas.CbasMouseInput.LeftButtonDown,
                    default(Privotec.Cbas.CbasBurying),
                    null,
                    new string[] { "锁定合约", "三键下单" });
            }
        }

        private async Task RefreshVolume()
        {
            // The default volume depends on both the main code and the main account, so it is
            // fetched again whenever either could have changed.
            var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            // Callers do not await this, so when calls overlap the last task to finish writes the
            // box.
            int volume = await TradeHelper.GetDefaultVolume(UserManager.Current.MainCode, account);
            inputVolume.Text = volume.ToString();
        }
        #endregion
        private void OnPriceChanged(double price)
        {
            // NaN means no price to apply; any other value replaces the box text and so runs
            // PriceTextChanged.
            if (!double.IsNaN(price))
            {
                inputPrice.Text = price.ToString();
            }
        }

        private void VolumeTextChanged(int value)
        {
            // All three buttons share one volume; a change also refreshes the description, whose
            // figures scale with lots.
            btnLong.Volume = value;
            btnShort.Volume = value;
            btnClose.Volume = value;
            UpdateInstrumentAndMarginRate();
        }

        private void PriceTextChanged(object obj, TextChangedEventArgs e)
        {

            // Looked up before parsing because both branches redraw the order line for this
            // security.
            var securityMains = OrderLineHelper.GetCurrentSearchSecurity(UserManager.Current.MainCode);
            if (double.TryParse(inputPrice.Text, out double price))
            {
                // A numeric entry is a limit price used as typed on all three buttons.
                btnLong.Price = price;
                btnShort.Price = price;
                btnClose.Price = price;
                UpdateInstrumentAndMarginRate();
                UpdateLimit();
                OrderLineHelper.StartOrderLineDrawing(securityMains, inputPrice.Text);
            }
            else
            {
                // Non-numeric text is a price label, so the buttons are priced from the current
                // quote instead.
                UpdateButtonPrice();
                UpdateInstrumentAndMarginRate();
                UpdateLimit();
                OrderLineHelper.StartOrderLineDrawing(securityMains, inputPrice.Text);
            }
        }

        private async Task OnMainCodePriceUpdate(PositionInfo position)
        {
            // Order matters: the label text is written first, so UpdateButtonPrice sees a
            // non-numeric entry and prices from quotes, and the last two calls then read the new
            // btnLong.Price.
            UpdateInputPrice();
            UpdateButtonPrice(position);
            UpdateInstrumentAndMarginRate();
            UpdateLimit();
        }

        private void OnQuotePriceUpdate(QuoteInfo quoteInfo = null)
        {
            // The quote argument is unused; the current quote is read again from QuoteManager
            // inside UpdateButtonPrice.
            UpdateButtonPrice();
            UpdateInstrumentAndMarginRate();
            UpdateLimit();
        }

        private void UpdateInputPrice()
        {
            // The "对价" setting is shown as its input-box label "对手价". A TAS code locks the box to
            // settlement price.
            var priceType = AppService.ConfigAccessor.GetTradeSettingProperty(s => s.DefaultOrderPrice, UserManager.Current.MainCode.ProductClass);
            //这个属性变更必须直接更新业务输入框信息

            inputPrice.Text = priceType.Equals("对价") ? "对手价" : priceType;

            // This overrides the setting-based text set above for TAS codes.
            if (UserManager.Current.MainCode.IsTAS())
                inputPrice.Text = "TAS结算价";

            // Disabling the box for TAS stops manual prices, since TAS orders trade at settlement.
            inputPrice.IsEnabled = !UserManager.Current.MainCode.IsTAS();
        }

        /// <summary>
        /// Sets the prices the three trade buttons will send for the main code. It returns early on
        /// a numeric input because the typed price already went to the buttons in PriceTextChanged.
        /// </summary>
        private void UpdateButtonPrice(PositionInfo position = null)
        {
            var code = UserManager.Current.MainCode;
            try
            {
                // Without a quote the buttons keep their prices, but the finally block still
                // resets the TAS labels.
                if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out var quote))
                {
                    return;
                }
                // A TAS contract quotes the previous settlement of its underlying future on both
                // open buttons. The close price is 0 because the TAS close order itself is sent
                // with price 0.
                if (code.IsTAS() && QuoteManager.Instance.GetQuoteInfo(code.GetTASFutureSymbol(), out var tas))
                {
                    btnLong.Price = tas.PreSettlementPx;
                    btnShort.Price = tas.PreSettlementPx;
                    btnClose.Price = 0;
                    return;
                }
                // A numeric entry returns before any quote lookup, leaving the prices
                // PriceTextChanged set.
                if (double.TryParse(inputPrice.Text, out double price))
                {
                    // 输入框是数字，按照输入的价格委托
                    return;
                }

                // 输入框是类似卖一价格的文本，分别取买一、卖一、平仓价
                PosSide posSide = PosSide.Long;
                // 持仓界面选中持仓
                if (position != null)
                {
                    // A position picked in the positions list decides the close side before the
                    // button's stored position does.
                    posSide = position.PosSide;
                }
                // 当前合约有持仓
                else if (btnClose.PositionInfo != null)
                {
                    // Otherwise the close button's stored position decides it, and with neither
                    // the side stays long.
                    posSide = btnClose.PositionInfo.PosSide;
                }

                // "Over price" is taken from the opposite side: a long open crosses the short side
                // and a short open crosses the long side.
                if (inputPrice.Text.Equals("超价"))
                {
                    btnLong.Price = TradeHelper.GetOverPrice(code, PosSide.Short);
                    btnShort.Price = TradeHelper.GetOverPrice(code, PosSide.Long);
                    btnClose.Price = TradeHelper.GetOverPrice(code, posSide);
                    return;
                }
                // The label text, such as the counter price, is mapped to an order type, which
                // selects the quote level for each side.
                var orderType = TradeHelper.GetOrderType(inputPrice.Text);
                // Buy orders use the buy-side quote for that order type.
                QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, OrderSide.Buy, out var priceLongClose);
                btnLong.Price = priceLongClose;
                QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, OrderSide.Sell, out var priceShortClose);
                btnShort.Price = priceShortClose;
                // Closing a long position sells, so the close price is looked up on the short
                // side, and the reverse for a short position.
                QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, posSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy, out var priceCloseClose);
                btnClose.Price = priceCloseClose;
            }
            finally
            {
                // Runs even after an early return, because setting a button price rewrites its
                // caption.
                if (code.IsTAS())
                {
                    //设置价格会覆盖按钮内容，这里要重置
                    this.btnLong.message.Content = "TAS结算价";
                    this.btnShort.message.Content = "TAS结算价";
                }
            }
        }

        /// <summary>
        /// Fills the contract description line (lots, units, premium or margin, exchange, status)
        /// and the current position and profit line for the main code.
        /// </summary>
        private async Task UpdateInstrumentAndMarginRate()
        {
            // The main code is read once, so a code change during the awaits below does not mix
            // contracts within one run.
            Code_F code = UserManager.Current.MainCode;

            //0. 跨式组合返回
            if (code.ProductClass == ProductClass.DiyArbitrage)
            {
                return;
            }

            // 1. 查询当前品种内部名称
            var symbol = code.GetVarietyCode();

            // 2. 查询当前品种信息，如果查询不到则不显示，否则显示内部名
            if (!VarietyManager.VarietyInfos.ContainsKey(symbol))
            {
                return;
            }
            var varietyInfo = VarietyManager.VarietyInfos[symbol];
            // Futures show the variety name and options show their underlying contract id, which
            // may be null and prints as empty.
            var instrumentName = code.ProductClass == ProductClass.Futures ? varietyInfo.Name : code.TargetContract?.InstrumentId;

            // Volume defaults to 1 when the box is empty or not numeric, so the description always
            // shows a per-lot figure.
            double volume = 1;
            if (!string.IsNullOrEmpty(this.inputVolume.Text))
            {
                if (double.TryParse(this.inputVolume.Text, out double parsedVolume))
                    volume = parsedVolume;
            }

            // 3. 查询当前市场代码
            symbol = code.InstrumentId;
            // The null-conditional means a contract list that is not loaded yet gives a null
            // contract and clears the display below.
            var contract = QuerySupport.ContractInfosFromQuotes?
                .Find(r => r.Symbol == symbol);

            // 系统刚启动还没加载出合约列表的情况
            if (contract == null)
            {
                txtInstrumentInfo.Text = "";
                txtInstrumentStatus.Text = "";
                txtInstrumentPosition.Inlines.Clear();
                return;
            }

            // 4. 查询当前合约描述信息：买入价、每手价格、保证金、手续费
            if (!QuoteManager.Instance.GetQuoteInfo(symbol, out var quote))
                return;
            //买入开仓价格 无报价计算方式
            var buyPrice = double.IsNaN(btnLong.Price) ? 0 : btnLong.Price;
            // A placeholder only; the awaited GetMargin result replaces it.
            MarginInfo margin = new MarginInfo();

            var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (account == null)
            {
                return;
            }
            // Callers do not await this method, so several runs may overlap and the last to finish
            // writes the text.
            margin = await account.GetMargin(symbol, buyPrice);

            if (code.ProductClass == ProductClass.Options)
            {
                // For options, MarginLong is shown as the premium and MarginShort as the margin,
                // both multiplied by the volume in the box.
                txtInstrumentInfo.Text = string.Format("*{0} {1}手{2}{3} 权利金{4} 保证金{5}元",
                        instrumentName ?? "",
                        volume,
                        volume * varietyInfo.TradeUnit,
                        varietyInfo.UnitName,
                        (volume * margin.MarginLong).ToString("f1"),
                        (volume * margin.MarginShort).ToString("f1"));

                // Example: 2 lots, trade unit 10, MarginLong 500 and MarginShort 3000 give "2手20…
                // 权利金1000.0 保证金6000.0元".
                txtInstrumentStatus.Text = "";
            }
            else
            {
                // Futures show the larger of the two side margins times the volume. A value of 0
                // is shown as "--" because the margin is not yet known.
                double realmargin = Math.Max(margin.MarginLong, margin.MarginShort);
                // Example: MarginLong 8000, MarginShort 9000 and 2 lots give 保证金18000.0元, followed
                // by the exchange's description.
                txtInstrumentInfo.Text = string.Format("*{0} {1}手{2}{3} 保证金{4}元 {5}",
                    instrumentName ?? "",
                    volume,
                    volume * varietyInfo.TradeUnit,
                    varietyInfo.UnitName,
                    realmargin == 0 ? "--" : (realmargin * volume).ToString("f1"),
                    contract.Exchange.GetEnumDescription());

                // 合约状态
                var statusinfo = AppService.GetService<ITradeCallerService>().GetContractStatus(new GetContractStatusArg()
                {
                    Symbol = code.InstrumentId,
                    BrokerAccount = account
                });

                // A null status result writes null, which shows as empty text.
                txtInstrumentStatus.Text = statusinfo?.TradeStatus.GetEnumDescription();
            }

            // 5. 查询当前持仓 显示在界面上
            txtInstrumentPosition.Inlines.Clear();

            //合约名中文
            string cnName = code.GetChineseName();
            // The name always comes first, even when no position is held.
            txtInstrumentPosition.Inlines.Add(new Run() { Text = cnName });

            // Position lookups use the hedge flag of the long button's position, defaulting to
            // speculative, so hedge and speculative rows are not mixed.
            var hedgeFlag = HedgeFlag.Speculation;
            if (btnLong.PositionInfo != null)
            {
                hedgeFlag = btnLong.PositionInfo.HedgeFlag;
            }
            // The list is searched with Find, so only the first row per side and hedge flag is
            // shown.
            List<PositionInfo> positionInfos = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            var longPosition = positionInfos.Find(a => a.Symbol == symbol && a.PosSide == PosSide.Long && a.HedgeFlag == hedgeFlag);
            var shortPosition = positionInfos.Find(a => a.Symbol == symbol && a.PosSide == PosSide.Short && a.HedgeFlag == hedgeFlag);

            // Digits come from the variety's price step, and profits are rounded to that many
            // places.
            int digital = MathHelper.GetFormat(varietyInfo.PriceStep);
            double lastPrice = quote.LastPrice;
            // Sides holding zero lots are not shown at all.
            if (longPosition != null && longPosition.Position > 0)
            {
                txtInstrumentPosition.Inlines.Add(new Run() { Text = string.Format("  {0}手多仓 ", longPosition.Position) });
                // Profit is skipped when the variety is priced on settlement or there is no last
                // price.
                if (!TradeTimeServer.UseSettlementPx(varietyInfo) && !double.IsNaN(lastPrice))
                {
                    // Profit = (last - open average) × lots excluding TAS lots × trade
                    // coefficient. Example: last 4000, open average 3950, 3 lots with 1 TAS lot,
                    // coefficient 10 gives 50 × 2 × 10 = 1000. An open average of 0 reports 0
                    // instead of a figure based on a zero cost.
                    double profit = longPosition.OpenAvgPrice == 0 ? 0 : (lastPrice - longPosition.OpenAvgPrice) * (longPosition.Position - longPosition.TasPosition) * VarietyManager.GetTradeCoefficient(code);
                    // Rounded here to the price digits, then again to 3 places inside
                    // AddProfitRun.
                    txtInstrumentPosition.Inlines.Add(AddProfitRun(Math.Round(profit, digital)));
                }
            }

            if (shortPosition != null && shortPosition.Position > 0)
            {
                // The short text follows the long text on the same line.
                txtInstrumentPosition.Inlines.Add(new Run() { Text = string.Format("  {0}手空仓 ", shortPosition.Position) });
                if (!TradeTimeServer.UseSettlementPx(varietyInfo) && !double.IsNaN(lastPrice))
                {
                    // The short side mirrors the long formula with the sign reversed: (open
                    // average - last).
                    double profit = shortPosition.OpenAvgPrice == 0 ? 0 : (shortPosition.OpenAvgPrice - lastPrice) * (shortPosition.Position - shortPosition.TasPosition) * VarietyManager.GetTradeCoefficient(code);
                    // Rounded to the same digits as the long profit.
                    txtInstrumentPosition.Inlines.Add(AddProfitRun(Math.Round(profit, digital)));
                }
            }
        }
        /// <summary>
        /// Recomputes the "≤N" openable-lot labels under the long and short buttons. It stops
        /// early, leaving the old text, for arbitrage codes, unknown varieties, a missing asset
        /// record or a missing account.
        /// </summary>
        private async Task UpdateLimit()
        {
            // Read once so every lookup below uses the same code.
            Code_F code = UserManager.Current.MainCode;
            //0. 跨式组合返回
            if (code.ProductClass == ProductClass.DiyArbitrage)
            {
                return;
            }

            // 1. 查询当前品种内部名称
            var symbol = code.GetVarietyCode();
            // 2. 查询当前品种信息，如果查询不到则不显示，否则显示内部名
            if (!VarietyManager.VarietyInfos.ContainsKey(symbol))
            {
                return;
            }

            // The asset record supplies Available, the funds that every limit is divided from.
            AssetInfo assetInfo = AppService.GetService<ITradeDataCenterService>().GetAssetInfo(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());

            if (assetInfo == null)
            {
                return;
            }

            // 3. 查询当前市场代码
            if (QuerySupport.ContractInfosFromQuotes?
                .Find(r => r.Symbol == code.InstrumentId) == null)
            {
                // All three labels are cleared here, including the close label, which is otherwise
                // owned by UpdateTradeBtnByPosition.
                txtLongLimit.Text = "";
                txtShortLimit.Text = "";
                txtCloseLimit.Text = "";
                return;
            }

            // 5. 查询当前持仓 显示在界面上
            symbol = code.InstrumentId;
            // Margin is priced at the long button's price. A NaN price counts as 0, so the margin
            // call still runs before any quote arrives.
            double price = double.IsNaN(btnLong.Price) ? 0 : btnLong.Price;

            var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (account == null)
            {
                return;
            }
            // One margin query, priced at the long button's price, feeds both the long and short
            // limits.
            var margin = await account.GetMargin(symbol, price);
            // The double result is formatted plainly, so a limit of 5 shows as "≤5".
            txtLongLimit.Text = string.Format("≤{0}", await GetExtraOpenLimit(PosSide.Long, code, account, assetInfo, margin));
            txtShortLimit.Text = string.Format("≤{0}", await GetExtraOpenLimit(PosSide.Short, code, account, assetInfo, margin));
            // MaxLots is read back from the long limit text, so it always tracks the long side.
            // Any non-integer text resets it to 0.
            if (!int.TryParse(txtLongLimit.Text.Replace("≤", ""), out MaxLots))
            {
                // TryParse sets MaxLots to 0 on failure anyway; the assignment keeps that
                // explicit.
                MaxLots = 0;
            }

            // inputVolume.MaxLots is only refreshed when a quote for the TAS future symbol exists,
            // so a missing quote leaves the previous cap in place.
            if (QuoteManager.Instance.GetQuoteInfo(code.GetTASFutureSymbol(), out QuoteInfo tasQuote))
            {
                // The cap is priced from the TAS future symbol's last price, converted to decimal.
                this.inputVolume.MaxLots = await KeyBoardControlPublicMethod.GetMaxLotsHand(code, tasQuote.LastPrice.ToDecimal(), AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            }
        }

        /// <summary>
        /// Returns the lots still openable on one side for the main account. Where the exchange
        /// rules let opposite positions share margin, it credits the margin those positions would
        /// free.
        /// </summary>
        private async Task<double> GetExtraOpenLimit(PosSide posSide, Code_F code, BrokerAccount brokerAccount, AssetInfo assetInfo, MarginInfo marginInfo)
        {
            if (code.IsBad) //无效合约使用普通算法
            {
                // Plain formula used whenever the position-sharing rules do not apply:
                // floor(Available / per-lot margin for the side). A negative Available gives 0
                // lots instead of a negative count.
                return assetInfo.Available < 0 ? 0 : Math.Floor(assetInfo.Available.Divide(posSide == PosSide.Long ? marginInfo.MarginLong : marginInfo.MarginShort, 0));
            }
            // Contracts whose futures variety code is "ec" skip the shared-margin logic below.
            // Each side is sized on its own margin only, per the reason given on this line.
            if (code.GetFutureVarietyCode() == "ec")//欧线集运指数由于上期所的问题，不能使用下面普通的加仓计算方式；正常加仓；否则会可开没有加仓时的手数
            {
                // Long orders here are sized only on the long per-lot margin.
                if (posSide == PosSide.Long)//做多加仓，因为部分期货公司开平分开多保证金计算
                {
                    return assetInfo.Available < 0 ? 0 : Math.Floor(assetInfo.Available.Divide(marginInfo.MarginLong, 0));
                }
                else if (posSide == PosSide.Short)//做空加仓，因为部分期货公司开平分开空保证金计算
                {
                    // Short orders here are sized only on the short per-lot margin.
                    return assetInfo.Available < 0 ? 0 : Math.Floor(assetInfo.Available.Divide(marginInfo.MarginShort, 0));
                }
            }
            //期权交易采用正常加仓算法
            List<PositionInfo> positionInfos;
            // On CFFEX futures, treasury futures pool with treasury futures and stock index
            // futures pool with stock index futures. Other CFFEX futures get a null list and fall
            // back to the plain formula.
            if (code.Exchange == Exchange_F.CFFEX && code.ProductClass == ProductClass.Futures)
            {
                // The instrument is first converted to a security so its futures type can be
                // checked.
                if (SecurityHelper.IsTreasuryFuture(QuerySupport.ConvertSymbolToSecurity(code.InstrumentId)))
                {
                    // Pools all CFFEX treasury-future positions of the account, whatever the
                    // contract.
                    positionInfos = AppService.TradeDataCenter.GetPositionInfos(brokerAccount).FindAll(o => o.Exchange == Exchange_F.CFFEX && SecurityHelper.IsTreasuryFuture(QuerySupport.ConvertSymbolToSecurity(o.Symbol)));
                }
                else if (SecurityHelper.IsStockIndexFuture(QuerySupport.ConvertSymbolToSecurity(code.InstrumentId)))
                {
                    // Pools all CFFEX stock-index-future positions of the account in the same way.
                    positionInfos = AppService.TradeDataCenter.GetPositionInfos(brokerAccount).FindAll(o => o.Exchange == Exchange_F.CFFEX && SecurityHelper.IsStockIndexFuture(QuerySupport.ConvertSymbolToSecurity(o.Symbol)));
                }
                else
                {
                    // Null makes the no-positions check below return the plain formula.
                    positionInfos = null;
                }
            }
            else if ((code.Exchange == Exchange_F.SHFE || code.Exchange == Exchange_F.CZCE) && code.ProductClass == ProductClass.Futures)//特殊需求期货保证金共用、上期所、郑商所期货
            {
                //特殊需求，商品期货同品种开仓保证金共用(目前需求只有上期所、郑商所要求做此功能；因为只对期货生效)
                positionInfos = AppService.TradeDataCenter.GetPositionInfos(brokerAccount).FindAll(o => new Code_F(o.Symbol).GetVarietyCode() == code.GetVarietyCode());
            }
            else
            {
                // Every other exchange or class uses the plain formula directly.
                return assetInfo.Available < 0 ? 0 : Math.Floor(assetInfo.Available.Divide(posSide == PosSide.Long ? marginInfo.MarginLong : marginInfo.MarginShort, 0));
            }
            // 没有相关持仓
            if (positionInfos == null || positionInfos.Count == 0)
            {
                // No positions to share with means no margin to credit, so the plain formula
                // applies.
                return assetInfo.Available < 0 ? 0 : Math.Floor(assetInfo.Available.Divide(posSide == PosSide.Long ? marginInfo.MarginLong : marginInfo.MarginShort, 0));
            }
            #region 中金所逻辑
            //多持仓
            var longPosition = positionInfos.FindAll(o => o.PosSide == PosSide.Long);
            //空持仓
            var shortPosition = positionInfos.FindAll(o => o.PosSide == PosSide.Short);

            //空持仓保证金总和
            double shortMargin = 0;
            //多持仓保证金总和
            double longMargin = 0;

            // Totals are lot counts summed over all matching rows on each side, for example 2 + 3
            // short rows give 5.
            var shortPositionCount = shortPosition != null ? shortPosition.Sum(o => o.Position) : 0;
            var longPositionCount = longPosition != null ? longPosition.Sum(o => o.Position) : 0;

            if (shortPosition != null && shortPosition.Count > 0)
            {
                foreach (var posi in shortPosition)
                {
                    // Each pooled position's margin is priced with the main code's instrument at
                    // that position's own hold average price.
                    MarginInfo postionMarg = await brokerAccount.GetMargin(code.InstrumentId, posi.HoldAvgPrice);
                    shortMargin += posi.Position * postionMarg.MarginShort;
                }
            }


            // Mirrors the short-side loop for long positions.
            if (longPosition != null && longPosition.Count > 0)
            {
                foreach (PositionInfo posi in longPosition)
                {
                    MarginInfo postionMarg = await brokerAccount.GetMargin(code.InstrumentId, posi.HoldAvgPrice);
                    // Long positions are summed with MarginShort, the same field used for the
                    // short side, so both totals are priced with one margin figure per lot.
                    longMargin += posi.Position * postionMarg.MarginShort;
                }
            }

            // Net margin this side could release by offsetting the opposite side, floored at 0.
            // Example for a long order: short positions hold 30000 of margin and long ones 10000,
            // so accountMargin is 20000. If long margin is at least short margin, nothing is freed
            // and the value is 0.
            double accountMargin = posSide == PosSide.Long ? Math.Max(shortMargin - longMargin, 0) : Math.Max(longMargin - shortMargin, 0);
            // Lots on the opposite side that are not already offset. Example for a long order: 5
            // short lots and 2 long lots give 3, which is the most lots that can ride on the
            // shared margin.
            int markPosition = posSide == PosSide.Long ? Math.Max(shortPositionCount - longPositionCount, 0) : Math.Max(longPositionCount - shortPositionCount, 0);

            //尚可开仓单次开仓交易量
            double extraOpen = assetInfo.Available < 0 ? 0 : Math.Floor(assetInfo.Available.Divide(posSide == PosSide.Long ? marginInfo.MarginLong : marginInfo.MarginShort, 0));
            //最大开仓交易量
            double extraOpenLimit = Math.Floor((accountMargin + (assetInfo.Available < 0 ? 0 : assetInfo.Available)).Divide(posSide == PosSide.Long ? marginInfo.MarginLong : marginInfo.MarginShort, 0));

            // The result is capped at markPosition + extraOpen. Example: Available 50000 with
            // 10000 per lot gives extraOpen 5. With markPosition 3 and accountMargin 60000,
            // extraOpenLimit is floor(110000 / 10000) = 11, so the cap returns 3 + 5 = 8.
            if (extraOpenLimit > markPosition + extraOpen)
            {
                // Returning the cap keeps the result from counting shared margin beyond the
                // opposite lots it can offset.
                return markPosition + extraOpen;
            }
            // Example under the cap: Available 50000 at 10000 per lot, markPosition 3 and
            // accountMargin 20000 give floor(70000 / 10000) = 7, below 3 + 5 = 8, so 7 is
            // returned.
            return extraOpenLimit;
            #endregion
        }

        private void Trader_Notify(BrokerAccount account, TradeMsg tradeMsg)
        {
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            // Only trade-status query messages update the board.
            if (tradeMsg.MsgType != TradeMsgType.TradeStatusQuery)
            {
                return;
            }

            // Options never take status from here; UpdateInstrumentAndMarginRate also leaves the
            // status empty for them.
            if (UserManager.Current.MainCode.ProductClass == ProductClass.Options)
            {
                return;
            }
            // The payload is cast, and anything that is not a status object is ignored.
            var tradeStatus = tradeMsg.Data as ContractStatusClass;
            if (tradeStatus == null)
            {
                return;
            }
            // Status may be reported per instrument or per variety, so either match updates the
            // label.
            if (UserManager.Current.MainCode.InstrumentId == tradeStatus.Code
                || UserManager.Current.MainCode.GetVarietyCode() == tradeStatus.Code)
            {
                // Queued on the dispatcher because notifications may come from another thread.
                Dispatcher.InvokeAsync(() =>
                {
                    txtInstrumentStatus.Text = tradeStatus.Status.GetEnumDescription();
                });
            }
        }

        /// <summary>
        /// 根据持仓改变按钮状态
        /// </summary>
        /// <param name="info"></param>
        private void UpdateTradeBtnByPosition(PositionInfo info = null)
        {
            // The picker is reset on every call and only the TAS branch turns it back on.
            btnClose.IsShowPopup = false;
            BrokerAccount account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            List<PositionInfo> all = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(account);
            // Starts with every position row of the main instrument, across hedge flags and sides.
            List<PositionInfo> positionInfo = all.FindAll(a => a.Symbol == UserManager.Current.MainCode.InstrumentId);
            if (info != null)
            {
                // A given position narrows the rows to its hedge flag, so a hedge row and a
                // speculative row are not mixed.
                positionInfo = positionInfo.FindAll(a => a.HedgeFlag == info.HedgeFlag);
            }

            // For TAS the positions of the underlying future are used instead, and the close
            // button shows a side picker when both sides are held.
            if (UserManager.Current.MainCode.IsTAS())
            {
                // For TAS the list is rebuilt from the underlying future, which also drops the
                // hedge filter above.
                positionInfo = all.FindAll(a => a.Symbol == UserManager.Current.MainCode.GetTASFutureSymbol());
                if (positionInfo.Count == 2)
                    btnClose.IsShowPopup = true;
            }

            // 根据持仓情况更新按钮状态
            btnLong.Direction = DirectionType.None;
            // Directions reset first so a change from two positions to one clears the Both state.
            btnShort.Direction = DirectionType.None;
            btnClose.Direction = DirectionType.None;
            // 没有持仓
            if (positionInfo == null || positionInfo.Count == 0)
            {
                btnLong.PositionInfo = null;
                btnShort.PositionInfo = null;
                btnClose.PositionInfo = null;
                // No position shows "≤0" under close.
                txtCloseLimit.Text = string.Format("≤{0}", 0);
                return;
            }
            // 有单一持仓
            if (positionInfo.Count == 1)
            {
                var position = positionInfo.FirstOrDefault();
                // With a single position every button gets it, which is how the close button knows
                // its side.
                btnLong.PositionInfo = position;
                btnShort.PositionInfo = position;
                btnClose.PositionInfo = position;
                // Closable lots are the position minus frozen lots. Example: 5 held with 2 frozen
                // gives "≤3".
                txtCloseLimit.Text = string.Format("≤{0}", position.Position - position.Frozen);
                return;
            }
            // 多空双向持仓
            if (positionInfo.Count == 2)
            {
                btnLong.Direction = DirectionType.Both;
                btnShort.Direction = DirectionType.Both;
                btnClose.Direction = DirectionType.Both;
                // With both sides held the buttons keep only the selected position, which may be
                // null; TradeOperation then asks the user to pick a row.
                btnLong.PositionInfo = info;
                btnShort.PositionInfo = info;
                btnClose.PositionInfo = info;
                // The closable count is blank because it depends on which side is closed.
                txtCloseLimit.Text = "";
            }
        }

        /// <summary>
        /// When a position row is clicked and the setting asks for closable volume, the lots box
        /// gets the unfrozen lots, or 1 if none are free. All other paths reset the box to the
        /// default volume.
        /// </summary>
        private void UpdateVolumeBoxByPosition(PositionInfo info = null)
        {
            // 点击持仓列表
            if (info != null)
            {
                // The setting is stored as text and compared with the description of the
                // closable-volume choice.
                if (AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.PointPositionListNum, info.ProductClass)
                     .Equals((ClosePositionVolumeType.ClosableVol).GetDescription()))
                {
                    if (info != null)
                    {
                        // Example: 5 held with 2 frozen fills 3, and 5 held with 5 frozen fills 1.
                        int sum = info.Position - info.Frozen;
                        inputVolume.Text = sum > 0 ? sum.ToString() : "1";
                    }
                    else
                    {
                        List<PositionInfo> positionInfo = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()).Where(x => x.Symbol.Equals(UserManager.Current.MainCode.InstrumentId))?.ToList();

                        if (positionInfo != null && positionInfo.Count == 1)
                        {
                            var firPosition = positionInfo.First().Position - positionInfo.First().Frozen;
                            inputVolume.Text = firPosition > 0 ? firPosition.ToString() : "1";
                            return;
                        }
                    }
                }
            }
            // Not awaited; the default volume is written when the query completes.
            RefreshVolume();
        }

        private void OnAssetInfoChanged(BrokerAccount account, AssetInfo assetInfo)
        {
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            // Queued because asset events may arrive off the UI thread, and IsVisible is read
            // inside, when the update actually runs.
            Dispatcher.InvokeAsync(() =>
            {
                // Limits are only recomputed while the board is visible.
                if (!IsVisible)
                {
                    return;
                }
                // Not awaited; the labels change once the margin queries finish.
                UpdateLimit();
            });
        }

        #region 处理类
        private void OnAutoOpenCloseChanged()
        {
            // The subscription callback has no arguments, so the current value is read each time.
            bool isAutoOpenClose = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.AutoOpenClose);
            _tradeType = isAutoOpenClose ? TradeType.AutoOpenAndClose : TradeType.Normal;
            if (_tradeType == TradeType.Normal)
            {
                btnLong.IsTwoKey = false;
                btnShort.IsTwoKey = false;
                // Three-key mode rebuilds the button captions from the button's own state.
                btnLong.UpdateButtonContent();
                btnShort.UpdateButtonContent();
                stackClose.Visibility = Visibility.Visible;
                dpTwoKey.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnLong.IsTwoKey = true;
                btnShort.IsTwoKey = true;
                // Two-key captions are plain buy and sell, since a press may open or close.
                btnLong.ButtonAction = "买入";
                btnShort.ButtonAction = "卖出";
                // The close column is hidden and the two-key hint takes its cell.
                stackClose.Visibility = Visibility.Collapsed;
                dpTwoKey.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// The two-key help popup opens after the pointer rests on the icon for 500 ms. Each enter
        /// or leave cancels the pending token, so a quick pass never opens it.
        /// </summary>
        private void OnTwoKeyAskMouseEnter(object sender, MouseEventArgs e)
        {
            // Cancelling first means a pending open from an earlier hover cannot fire.
            _tipMouseEnterToken.Cancel();
            _tipMouseEnterToken = new CancellationTokenSource();
            // The continuation runs on the thread pool, so the popup is created through
            // Dispatcher.Invoke below.
            Task.Delay(500).ContinueWith(task =>
                {
                    // The token is read from the field, so a later enter or leave cancels this
                    // wait as well.
                    if (!_tipMouseEnterToken.IsCancellationRequested)
                    {
                        // Only one popup exists at a time. It is cleared when it closes, so a
                        // later hover can open it again.
                        if (this.popupTwoKey != null)
                        {
                            return;
                        }
                        Dispatcher.Invoke(() =>
                        {
                            // StaysOpen false closes the popup on a click outside it, and that
                            // close ends in CloseTwoKeyWindow.
                            popupTwoKey = new Popup()
                            {
                                Width = 375,
                                Height = 149,
                                Placement = PlacementMode.Mouse,
                                PlacementTarget = dpTwoKey,
                                StaysOpen = false
                            };
                            popupTwoKey.Child = MakeTwoKeyAskContent();
                            // Clearing the field on close is what lets the next hover open a new
                            // popup.
                            popupTwoKey.Closed += (sender1, e1) =>
                            {
                                CloseTwoKeyWindow();
                            };
                            // Opening it is the last step, after content and handlers are in
                            // place.
                            popupTwoKey.IsOpen = true;
                        });
                    }
                });
        }

        private void OnTwoKeyAskMouseLeave(object sender, MouseEventArgs e)
        {
            // Only cancels a pending open; a popup already shown stays until it closes.
            _tipMouseEnterToken.Cancel();
        }

        private UIElement MakeTwoKeyAskContent()
        {
            // Builds the help content fresh for each popup.
            var border = new Border() { BorderThickness = new Thickness(1) };
            border.SetBorderBrushKey(BrushKeys.L2);
            border.SetBackgroundKey(BrushKeys.F1);

            var dockPanel = new DockPanel()
            {
                Margin = new Thickness(16, 12, 0, 0),
            };
            var autoOpenCloseMsg = new TextBlock()
            {
                Text = "两键下单，禁止双向持仓，自动分配开仓/平仓",
            };
            autoOpenCloseMsg.SetResourceReference(FontSizeProperty, FontKeys.Normal);
            autoOpenCloseMsg.SetForegroundKey(BrushKeys.C1);
            var autoSwitchOpenInfo = new TextBlock()
            {
                Text = "1.有多头持仓时，点击卖出按钮自动平仓，点击买入按钮自动开仓",
                Margin = new Thickness(0, 9, 0, 5),
            };
            var autoSwitchOpenInfo2 = new TextBlock()
            {
                Text = "2.有空头持仓时，点击卖出按钮自动开仓，点击买入按钮自动平仓",
                Margin = new Thickness(0, 0, 0, 5),
            };
            var autoSwitchOpenInfo3 = new TextBlock()
            {
                Text = "3.以上规则同样适用于键盘下单、旋风下单等功能中的自动开平仓",
            };
            var twoKeyTip = new TextBlock()
            {
                Text = "模式",
                Margin = new Thickness(10, 0, 0, 5),
            };
            autoSwitchOpenInfo.SetForegroundKey(BrushKeys.DataUnchanged);
            autoSwitchOpenInfo2.SetForegroundKey(BrushKeys.DataUnchanged);
            autoSwitchOpenInfo3.SetForegroundKey(BrushKeys.DataUnchanged);
            twoKeyTip.SetForegroundKey(BrushKeys.DataUnchanged);
            var tbChangeToThreeKey = new TextBlock()
            {
                Text = "切换为三键下单",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 5)
            };
            tbChangeToThreeKey.SetForegroundKey(BrushKeys.Blue6);
            tbChangeToThreeKey.SetResourceReference(FontSizeProperty, FontKeys.Normal);
            tbChangeToThreeKey.MouseEnter += (sender, e) => { tbChangeToThreeKey.Opacity = 0.8; };
            tbChangeToThreeKey.MouseLeave += (sender, e) => { tbChangeToThreeKey.Opacity = 1; };
            // The switch to three-key mode closes the popup, saves AutoOpenClose as false (the
            // setting OnAutoOpenCloseChanged is subscribed to), and tells other listeners the
            // trade type changed.
            tbChangeToThreeKey.MouseLeftButtonDown += (sender, e) =>
            {
                CloseTwoKeyWindow();
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.AutoOpenClose, false);
                AppService.ConsoleEvent.InvokeTradeTypeChanged(TradeType.Normal);
            };
            dockPanel.AddChildFLight(autoOpenCloseMsg, Dock.Top);
            dockPanel.AddChildFLight(autoSwitchOpenInfo, Dock.Top);
            dockPanel.AddChildFLight(autoSwitchOpenInfo2, Dock.Top);
            dockPanel.AddChildFLight(autoSwitchOpenInfo3, Dock.Top);
            dockPanel.AddChildFLight(twoKeyTip, Dock.Top);
            dockPanel.AddChildFLight(tbChangeToThreeKey, Dock.Top);
            border.Child = dockPanel;
            return border;
        }

        private void CloseTwoKeyWindow()
        {
            // Returns at once when there is no popup, so repeated calls do nothing.
            if (popupTwoKey == null)
            {
                return;
            }
            if (popupTwoKey.IsOpen)
            {
                // Closing raises Closed, which calls this method again; that nested call finds
                // IsOpen false and just clears the field.
                popupTwoKey.IsOpen = false;
            }
            popupTwoKey = null;
        }

        /// <summary>
        /// Profit is green or red by sign, and a zero profit keeps the default color.
        /// </summary>
        private Run AddProfitRun(double profit)
        {
            // Zero profit gets no foreground, so it keeps the default text color.
            var run = new Run();
            if (profit > 0)
            {
                run.Foreground = Theme.Brushes[BrushKeys.DataRise];
            }
            else if (profit < 0)
            {
                run.Foreground = Theme.Brushes[BrushKeys.DataFall];
            }
            // Example: 12.34567 shows as 12.346.
            run.Text = Math.Round(profit, 3).ToString();
            return run;
        }

        private DockPanel CreateTextPanel(string title)
        {
            DockPanel dockPanel = new DockPanel() { LastChildFill = false };
            // Returns the dock so callers can append icons after the title.
            dockPanel.Children.Add(new TextBlock() { Text = title, VerticalAlignment = VerticalAlignment.Center });
            return dockPanel;
        }

        private void TxtLimit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a TextBlock sender is used.
            if ((sender as TextBlock) == null)
            {
                return;
            }
            if (AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.ClickMaxNum))
            {
                // Strips the "≤" prefix; an empty label, such as the close label while both sides
                // are held, fills nothing.
                var txt = (sender as TextBlock).Text.Replace("≤", "");
                if (txt.Length > 0)
                {
                    this.inputVolume.Text = txt;
                    LogHelper.Trade.LogInfo("手动点击使用最大手数");
                    CbasCenter.SendCbas(4096, FKeyInput.Program, FMouseInput.None, "最大手数", "填充");
                }
            }
        }

        private void OnDefaultOrderPriceChanged()
        {
            // The label text in the price box follows the default order price setting.
            UpdateInputPrice();
        }

        private void OnFirstTypeListChanged()
        {
            // The close caption follows the close-priority setting.
            UpdateCloseBtn(UserManager.Current.MainCode);
        }

        private void OnOverPriceBasicPriceChanged()
        {
            // Same chain as a quote update, since the over-price base changes the button prices
            // and the figures derived from them.
            UpdateButtonPrice();
            UpdateInstrumentAndMarginRate();
            UpdateLimit();
        }

        private void OnLotsTypeChanged()
        {
            // Only the limit labels depend on the lots type here.
            UpdateLimit();
        }

        private void OnMoneyPercentEnabledChanged()
        {
            // The default lots depend on the money-percent setting, so the box is refilled.
            RefreshVolume();
        }

        private void OnMoneyPercentChanged()
        {
            // Refills the lots box for the new percentage.
            RefreshVolume();
        }

        private void OnGlobalPointsLotsChanged()
        {
            // Also bound to the common point-set list, so either change refills the lots box.
            RefreshVolume();
        }

        private void OnMarketEquityChanged()
        {
            // Only the limit labels are recomputed.
            UpdateLimit();
        }

        /// <summary>
        /// Stop marks on the long and short buttons depend on the main account, so nothing changes
        /// when there is none.
        /// </summary>
        private void SetButtonCode(Code_F code)
        {
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() == null)
            {
                return;
            }
            // Only buy and sell carry stop marks; the close button is left as it is.
            btnLong.UpdateStopMark(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), code);
            btnShort.UpdateStopMark(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), code);
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            // Mirrors BindEvents; the board's own control handlers are not removed here.
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            AppService.GetService<ITradeCallerService>().OnError -= Trader_OnError;
            AppService.GetService<ITradeCallerService>().Notify -= Trader_Notify;
            QuoteManager.Instance.ReadyDataed -= OnDepthMarketEventHandler;

            AppService.TradeDataCenter.PositionUpdatedNotify -= OnPosionUpdated;
            AppService.TradeDataCenter.OnAssetInfoChanged -= OnAssetInfoChanged;
            AppService.ConsoleEvent.ChangeHotKeyExplain -= UpdateHotKeytoText;

            AppService.ConsoleEvent.MainCodeChanged -= MainCodeChangedUpdateUI;
            AppService.ConsoleEvent.MainCodeChanged -= SendMessageToQuoatationPage;
            AppService.ConsoleEvent.OnOperationPriceChanged -= OnPriceChanged;
            AppService.ConsoleEvent.ProductClassChanged -= OnProductClassChangedUpdateInputs;
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, bool>(s => s.Common.AutoOpenClose, OnAutoOpenCloseChanged);
            AppService.ConsoleEvent.TradeShortCut -= TradeBoardShortCut;
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Futures, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Options, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.FirstTypeList, ProductClass.Futures, OnFirstTypeListChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.FirstTypeList, ProductClass.Options, OnFirstTypeListChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Futures, OnOverPriceBasicPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Options, OnOverPriceBasicPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Futures, OnLotsTypeChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LotsType, ProductClass.Options, OnLotsTypeChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Futures, OnMoneyPercentEnabledChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Options, OnMoneyPercentEnabledChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Futures, OnMoneyPercentChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Options, OnMoneyPercentChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Futures, OnGlobalPointsLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Options, OnGlobalPointsLotsChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, OnGlobalPointsLotsChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.OverPriceSet, OnOverPriceBasicPriceChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, bool>(s => s.Common.MarketEquity, OnMarketEquityChanged);
            // Drops any order line still drawn for the price box.
            OrderLineHelper.StopOrderLineDrawing();
            // The price-box handlers are removed so no late text change reaches the board after
            // disposal.
            inputPrice.GotKeyboardFocus -= InputPrice_GotKeyboardFocus;
            inputPrice.TextChanged -= PriceTextChanged;
            inputPrice.LostKeyboardFocus -= InputPrice_LostKeyboardFocus;

            // Last subscription from BindEvents removed.
            TradeViewContext.Current.ActiveProductClassChanged -= OnActiveProductClassChanged;
        }

        private void Trader_OnError(BrokerAccount account, TradeErrorType errorType, string errorMsg)
        {
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            // Query failures show an error tip on the UI thread, tagged with the account.
            if (errorType == TradeErrorType.QueryStatusError)
            {
                Dispatcher.InvokeAsync(() =>
                {
                    MessageTip.SetError("询价失败", errorMsg, account);
                });
            }
            else if (errorType == TradeErrorType.DisconnectError)
            {
                // 进程断开链接
                LogHelper.Trade.LogWarn("DisConnectError...");
                // A disconnect is logged and an empty SET_PLUGIN message is sent.
                ApiController.Instance.SendAsync(MsgType.SET_PLUGIN, "");
            }
            else if (errorType == TradeErrorType.UserKickoff || errorType == TradeErrorType.UserKickoff)
            {
                LogHelper.Trade.LogWarn(errorType + "...");
                // The force exit runs only once, even if kick-off errors keep arriving.
                if (_existed)
                {
                    return;
                }
                _existed = true;
                // The flag is set before ForceExit so later kick-off errors return early.
                ForceExit(errorMsg);
            }
        }

        private void ForceExit(string errorMsg)
        {
            // After a kick-off the tip shows first. In embedded mode the host is told and given a
            // second before every window closes.
            Dispatcher.InvokeAsync(() =>
            {
                // The failure tip shows before any window closes.
                MessageTipWindowShow.GlobalTipShow(errorMsg, TipIconKeys.Fail, null, 3);
                if (AppManager.GetInstance().Embed)
                {
                    // The wait runs on a pool thread so the UI thread stays free to show the tip;
                    // closing is sent back with Dispatcher.Invoke.
                    Task.Run(() =>
                    {
                        AppManager.GetInstance().SendEmbedMessage(false);
                        Thread.Sleep(1000);
                        Dispatcher.Invoke(() =>
                        {
                            AppManager.GetInstance().CloseAll();
                        });
                    });
                }
                else
                {
                    // Outside embedded mode everything closes right away.
                    AppManager.GetInstance().CloseAll();
                }
            });
        }
        #endregion

        /// <summary>
        /// Quotes arrive for all instruments, so each one is matched against the main code before
        /// anything is queued.
        /// </summary>
        private void OnDepthMarketEventHandler(string InstrumentID, QuoteInfo dic)
        {
            // For options, quotes of the underlying also refresh the board, because the
            // description depends on the target contract.
            if (InstrumentID == UserManager.Current.MainCode.InstrumentId || (UserManager.Current.MainCode.ProductClass == ProductClass.Options && InstrumentID == UserManager.Current.MainCode.TargetContract.InstrumentId))
            {
                // Quote events arrive off the UI thread, so the update is queued on the
                // dispatcher.
                this.Dispatcher.BeginInvoke(QuoteUpdateAction, new object[] { dic });
            }
        }

        #region Operation
        /// <summary>
        /// 三键下单模式下交易操作
        /// </summary>
        /// <param name="code">合约</param>
        /// <param name="price">价格</param>
        /// <param name="volume">手数</param>
        /// <param name="actionName">操作名称</param>
        /// <param name="btnType">Button类型</param>
        /// <param name="btnDirection">按钮持仓方向</param>
        /// <param name="position">持仓</param>
        /// <param name="account">交易账户</param>
        /// <returns></returns>
        private async Task TradeOperation(Code_F code, double price, int volume, string actionName, TradeButtonType btnType, DirectionType btnDirection, PositionInfo position = null, BrokerAccount account = null)
        {
            #region 多空平分组合
            // Close checks run in this order: a side must be picked when both sides are held, TAS
            // is routed to its own close, a matching position must exist, hedge positions are
            // refused, then the volume is capped at the available lots.
            if (btnType == TradeButtonType.Close)
            {
                //弹个框选择持仓
                if (btnDirection == DirectionType.Both && position == null)
                {
                    // With both sides held the board cannot choose a side, so a positions-list row
                    // is required.
                    MessageTipWindowShow.GlobalTipShow("请在持仓列表选择具体持仓项！", "GeometryGroup.Warning");
                    return;
                }
                if (code.IsTAS())
                {
                    if (position == null)
                    {
                        // A TAS close needs a position to know which side to close.
                        MessageTipWindowShow.GlobalTipShow($"该合约未建仓，无法进行平仓操作！", TipIconKeys.Fail);
                        return;
                    }
                    // TAS closes leave here, skipping the confirmation and smart-trade steps
                    // below.
                    await CloseTAS(code, volume, position.PosSide, account);
                    return;
                }
                // The position must be the main instrument's, so a row left over from another
                // contract cannot be closed.
                if (position == null || code.InstrumentId != position.Symbol)
                {
                    MessageTipWindowShow.GlobalTipShow($"该合约未建仓，无法进行平仓操作！", TipIconKeys.Fail);
                    return;
                }
                // Closing a hedge position is refused outright.
                if (position.HedgeFlag == HedgeFlag.Hedge)
                {
                    MessageTipWindowShow.GlobalTipShow("交易主界面不支持套保持仓平仓", TipIconKeys.Fail);
                    return;
                }
                // 平仓手数不能超过可用
                var avail = position.Position - position.Frozen;
                // Example: 5 held with 5 frozen gives 0 and the close is refused.
                if (avail <= 0)
                {
                    MessageTipWindowShow.GlobalTipShow($"可用仓位不足", TipIconKeys.Fail);
                    return;
                }

                // An oversized close is cut to the available lots. The confirm dialog only appears
                // when CloseAvailableConfirm is on, and ticking "don't show again" turns that
                // setting off for the product class.
                if (avail < volume)
                {
                    var showNoTip = false;
                    // With the setting off there is no dialog and the volume is still cut.
                    if (AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.CloseAvailableConfirm, code.ProductClass))
                    {
                        if (DialogWindowShow.NoTipShow($"可用持仓手数：{avail}\r\n确认按照可用手数发出委托？", out showNoTip, "平仓手数确认", "确认委托", "取消") != StandardDialogResult.OK)
                        {
                            return;
                        }
                    }
                    if (showNoTip)
                    {
                        AppService.ConfigAccessor.SetTradeSettingProperty(s => s.CloseAvailableConfirm, false, code.ProductClass);
                    }
                    // Example: 3 available and 5 requested sends 3 lots.
                    volume = avail;
                }

                // If the position is also held inside a spread (DiyArbitrage) combination, closing
                // it needs an extra confirmation.
                if (DiyArbiPosManager.Instance.Contains(account, code.InstrumentId, position.PosSide))
                {
                    //存在跨式平仓持仓时弹窗确认
                    if (!Privotec.CompositeControl.DiyArbitrage.DiyArbitrageWindowManager.ShowCloseOrderConfirmWindow())
                        return;
                }
            }
            else
            {
                // Hedge positions only trigger a warning on open. The order below is always built
                // without a hedge flag, which the message shows as speculative.
                if (position != null)
                {
                    // Opening continues after the warning.
                    if (position.HedgeFlag == HedgeFlag.Hedge)
                    {
                        MessageTipWindowShow.GlobalTipShow("交易主界面不支持套保持仓开仓，已转为投机开仓", TipIconKeys.Fail);
                    }
                }
            }
            // The action type and hedge text are built from the button type, not from actionName.
            var actionType = btnType == TradeButtonType.Close ? "平仓" : "开仓";
            // This list is the content of the order-confirmation dialog.
            List<string> marks = new List<string>()
            {
                code.ToString(),
                price.ToString(),
                actionName,
                actionType,
                $"{volume}手",
                btnType == TradeButtonType.Close ? position.HedgeFlag.GetDescription() : HedgeFlag.Speculation.GetDescription(),
            };
            if (btnType != TradeButtonType.Close)
            {
                // Auto-stop tip lines are added for opens only, and the smart-trade list below
                // replaces the whole list without them.
                var details = StopLossOpenOperate.GetAutoStopTip(account, code);
                marks.AddRange(details);
            }
            #endregion
            #region 智能交易

            // With smart trading on, the confirmation lists the algorithm type in place of the
            // price.
            if (SmartTradeManager.GetInstance().SmartTradeStatus != null && SmartTradeManager.GetInstance().SmartTradeStatus.IsOpen)//保留普通下单
            {
                var logger = SmartTradeManager.GetInstance().TradeConfig;
                marks = new List<string>()
                {
                    code.ToString(),
                    actionName,
                    actionType,
                    string.Concat(volume.ToString(), "手"),
                    btnType == TradeButtonType.Close ? position.HedgeFlag.GetDescription() : HedgeFlag.Speculation.GetDescription(),
                    $"{logger.SmartTradeType.GetDescription()}算法",
                };
                // Declining the dialog aborts before any order is built.
                var result = DialogWindowShow.QuestionAction(code.ProductClass, actionName, marks);
                if (!result)
                {
                    return;
                }
            }
            else
            {
                // Same confirmation for a normal order.
                var result = DialogWindowShow.QuestionAction(code.ProductClass, actionName, marks);
                if (!result)
                {
                    return;
                }
            }
            #endregion
            // args collects the legs to send; arg is a limit-order template used only for buy and
            // sell.
            var args = new List<SendOrderArg>();
            var arg = new SendOrderArg()
            {
                Exchange = code.Exchange,
                Symbol = code.InstrumentId,
                Price = price,
                OrderType = OrderType.LMT,
            };
            #region 智能交易
            if (SmartTradeManager.GetInstance().SmartTradeStatus != null && SmartTradeManager.GetInstance().SmartTradeStatus.IsOpen)//保留普通下单
            {
                var config = SmartTradeManager.GetInstance().TradeConfig;
                // The smart-trade config is filled from this order's account, code, price and
                // volume.
                BaseSmartTradeConfig smartConfig = config.GetConfig();
                smartConfig.BrokerAccount = account;
                smartConfig.Symbol = code.InstrumentId;
                smartConfig.Price = price;
                smartConfig.Exchange = code.Exchange;
                // Smart-trade closes always use CloseToday as the offset, unlike normal closes,
                // which take their legs from CloseOrderArgs.
                smartConfig.Offset = btnType == TradeButtonType.Close ? Offset.CloseToday : Offset.Open;
                if (btnType == TradeButtonType.Close)
                {
                    // The close side is opposite to the held side: a long position is sold.
                    smartConfig.OrderSide = position.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;
                }
                else if (btnType == TradeButtonType.Short)
                {
                    smartConfig.OrderSide = OrderSide.Sell;
                }
                else if (btnType == TradeButtonType.Long)
                {
                    smartConfig.OrderSide = OrderSide.Buy;
                }
                // The whole volume goes to the algorithm as one total.
                smartConfig.TotalVolume = volume;
                //智能交易开启状态下，止盈止损不生效
                if (AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, code.ProductClass))
                {
                    // This is only a warning; the smart trade still starts.
                    MessageTipWindowShow.GlobalTipShow("开启智能交易时，自动止盈止损不生效", "GeometryGroup.Warning");
                }
                string message = null;
                var smartTrade = SmartTradeManager.GetInstance().CreateSmartTrade(config.SmartTradeType, smartConfig, out message);
                if (smartTrade != null)
                {
                    // A started smart trade returns here, so no normal order is sent.
                    await smartTrade.Start();
                    return;
                }
                else
                {
                    // 智能交易创建失败时弹窗提示，确认后按普通委托下单
                    bool test = SmartTradeManager.GetInstance().ShowConfigErrorWindow(config.SmartTradeType, message);
                    // When the user accepts the error window, execution falls through to a normal
                    // order.
                    if (!test)
                    {
                        return;
                    }
                }
            }
            #endregion
            if (btnType == TradeButtonType.Close)
            {
                // The position builds the close legs, so a single close may send several orders.
                args = position.CloseOrderArgs(volume, price);
            }
            else if (btnType == TradeButtonType.Short)
            {
                arg.Offset = Offset.Open;
                arg.Quantity = volume;
                arg.OrderSide = OrderSide.Sell;
                args.Add(arg);
            }
            else if (btnType == TradeButtonType.Long)
            {
                arg.Offset = Offset.Open;
                arg.Quantity = volume;
                arg.OrderSide = OrderSide.Buy;
                args.Add(arg);
            }
            // Orders are only sent when the risk-rate check passes. Each leg is sent separately,
            // and one failure does not stop the rest.
            if (await TradeHelper.CheckRiskRate(args, account))
            {
                // Each leg goes through the auto-stop path, which may attach stop orders to it.
                foreach (var i in args)
                {
                    var result = await StopLossOpenOperate.SendOrderAutoStop(account, i);
                    if (result.IsError)
                    {
                        // A failed leg shows an error and the loop moves on.
                        MessageTip.SetError("委托失败", result.ErrorMsg, account);
                    }
                }
            }
        }

        /// <summary>
        /// 三键下单: a press on the buy, sell or close button places its order at the button's
        /// price and the board's volume, on the main contract and the main account; in two-key
        /// mode (AutoOpenClose) buy and sell open or close automatically.
        /// </summary>
        private async void TradeOperationHandle(object sender, MouseButtonEventArgs e)
        {
            // The lots box must parse as a positive integer; anything else ignores the press.
            if (!(sender is TradeButton button) || !int.TryParse(inputVolume.Text.Trim(), out int volume) || volume <= 0)
            {
                return;
            }
            // In two-key mode buy and sell route away from the three-key logic; the close button
            // still uses it.
            if (_tradeType == TradeType.AutoOpenAndClose && button.BtnType != TradeButtonType.Close)
            {
                TwoKeyTradeOperation(UserManager.Current.MainCode, volume, button.Price, button.BtnType,
                    AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                return;
            }
            // For close, a long position gives the sell label, and a short or absent position
            // gives buy.
            var actionName = button.BtnType == TradeButtonType.Long ? "买" : button.BtnType == TradeButtonType.Short ? "卖"
                : button.PositionInfo?.PosSide == PosSide.Long ? "卖" : "买";
            // Price, direction and position all come from the pressed button's stored state.
            await TradeOperation(UserManager.Current.MainCode, button.Price, volume, actionName, button.BtnType, button.Direction, button.PositionInfo,
                AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
        }

        private void BtnClose_OperateClick(PosSide posSide)
        {
            // Same volume check as a button press.
            if (!int.TryParse(inputVolume.Text.Trim(), out int volume) || volume <= 0)
            {
                return;
            }
            if (UserManager.Current.MainCode.IsTAS())
            {
                // Only TAS codes act on the side picker, and the close task is not awaited.
                CloseTAS(UserManager.Current.MainCode, volume, posSide, AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            }
        }

        /// <summary>
        /// 平掉TAS委托
        /// </summary>
        /// <param name="code"></param>
        /// <param name="volume"></param>
        /// <param name="posSide"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        private async Task CloseTAS(Code_F code, int volume, PosSide posSide, BrokerAccount account)
        {
            // A TAS close is sent against the TAS symbol, with legs taken from the underlying
            // future's position on the chosen side, at price 0.
            if (!DialogWindowShow.QuestionAction(code.ProductClass, "", new List<string>() { code.ToString(), "结算价", "平仓", $"{volume}手" }))
            {
                return;
            }
            // The position is looked up on the underlying future, on the side chosen.
            var postion = AppService.TradeDataCenter.GetPositionInfos(account).Find(x => x.Symbol == code.GetTASFutureSymbol() && x.PosSide == posSide);
            if (postion == null)
            {
                MessageTipWindowShow.GlobalTipShow(code.DisplayCode + "对应持仓为空", TipIconKeys.Fail);
                return;
            }
            // Legs are priced 0 and then redirected to the TAS instrument and the given account.
            var args = postion.CloseOrderArgs(volume, 0);
            foreach (var arg in args)
            {
                arg.Symbol = code.InstrumentId;
                arg.BrokerAccount = account;
                // Each leg is sent on its own; a failure shows an error and the loop continues.
                var result = await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                if (result.IsError)
                {
                    MessageTip.SetError("委托失败", result.ErrorMsg, account);
                }
            }
        }
        /// <summary>
        /// 两键下单模式下交易操作
        /// </summary>
        /// <param name="code"></param>
        /// <param name="volumn"></param>
        /// <param name="price"></param>
        /// <param name="tradeButtonType"></param>
        private async void TwoKeyTradeOperation(Code_F code, int volumn, double price, TradeButtonType tradeButtonType, BrokerAccount account)
        {
            // The side label follows the button; the dialog shows the instrument, price, side and
            // an auto open-close mark.
            string side = tradeButtonType == TradeButtonType.Long ? "买" : "卖";
            if (!DialogWindowShow.QuestionAction(code.ProductClass, "委托",
              new List<string>() { code.InstrumentId, price.ToString(), side, "自动开平" }))
            {
                return;
            }

            bool autoCancel = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.AutoCancelOrder);
            // The helper decides whether the press opens, closes or both; null means there is
            // nothing to send.
            var orderArgs = await TwoKeyTradeOperate.GetTwoKeySendOrderAgrs(account, code, volumn, price, tradeButtonType, autoCancel);
            if (orderArgs == null)
            {
                return;
            }

            // A failed risk check sends no legs.
            if (!await TradeHelper.CheckRiskRate(orderArgs, account))
            {
                return;
            }
            foreach (var i in orderArgs)
            {
                //非只开仓时如果存在跨式平仓持仓时弹窗提示
                if (i.Offset != Offset.Open)
                {
                    // A buy that is not an open closes a short position and a sell closes a long
                    // one, so the opposite side is checked for spread holdings.
                    if (DiyArbiPosManager.Instance.Contains(account, i.Symbol,
                        i.OrderSide == OrderSide.Buy ? PosSide.Short : PosSide.Long))
                    {
                        //自动开平仓且存在跨式平仓持仓时弹窗提示
                        if (Privotec.CompositeControl.DiyArbitrage.DiyArbitrageWindowManager.ShowCloseOrderConfirmWindow())
                            break;
                        else
                            return;
                    }
                }
            }

            // Each leg gets the account before sending, and failures are reported one by one.
            foreach (var i in orderArgs)
            {
                i.BrokerAccount = account;
                var result = await AppService.GetService<ITradeCallerService>().SendOrder(i);
                if (result.IsError)
                {
                    MessageTip.SetError("委托失败", result.ErrorMsg, account);
                }
            }
        }
        #endregion
    }
}
