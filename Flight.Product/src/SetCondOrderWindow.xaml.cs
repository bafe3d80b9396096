/*
 * Builds a WPF dialog, entirely in code, that creates, modifies or reactivates a cloud conditional
 * order for a futures or options symbol. The order fires on a price or time trigger and can carry
 * optional stop-loss and take-profit legs. Init lays out the controls, wires events and applies
 * saved trade settings; the modify constructor then fills them through LoadData and
 * LoadStopOrders. Quotes come from QuoteManager, either read from its cache or through a
 * subscription whose ID lives in _quoteSubID until Closing, and they fill the price labels and the
 * first trigger price. Edits run CheckStopOrderPrice, which enables or disables the submit button,
 * and UpdateExpected, which writes expected loss and profit and feeds two lazily built popups.
 * BtnSubmit_Click turns the form into a CondiOrderInfo, Submit sends it for one account or for the
 * accounts of a trade group, and CreateOrModify picks the service call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Flight.Base;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PrivotecButton = Privotec.CompositeControl.FlightSystemButton;
using PrivotecButtonType = Privotec.CompositeControl.FlightSystemButtonType;
using PrivotecWindow = Privotec.UI.Controls.PrivotecWindow;
using Timer = System.Threading.Timer;
using Jalsavan.Sdk;
using Privotec.UI.StandardWindows;
using Privotec.BusinessModule;
using Flight.BusinessModule;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Panel = System.Windows.Controls.Panel;

namespace Flight.Product
{
    /// <summary>
    /// 设置条件单
    /// </summary>
    internal class SetCondOrderWindow : Privotec.CompositeControl.TradeWindow, IDisposable
    {
        #region 公开属性
        /// <summary>
        /// 当前合约
        /// </summary>
        public string CurrentSymbol
        {
            get => _currentSymbol;
            set
            {
                _currentSymbol = value;
                // Changing the symbol re-checks whether the open-trigger box may be used. While
                // that box is checked, it also moves the time picker to the symbol's next open.
                // The async call is discarded, so the picker can change after the setter has
                // returned.
                UpdateCkbOpenTradeIsEnable();
                _ = SetOpenTradeTimeAsync();
            }
        }
        /// <summary>
        /// 当前条件类型
        /// </summary>
        public static ConditionType CurrentConditionType { get; set; }

        /// <summary>
        /// In multi-account mode this usually stays null and _accountControl supplies the accounts.
        /// The setter re-checks the open-trigger box because the account's counter type decides
        /// whether it may be enabled.
        /// </summary>
        protected BrokerAccount SelectedAccount
        {
            get => _selectedAccount;
            set
            {
                _selectedAccount = value;
                UpdateCkbOpenTradeIsEnable();
            }
        }
        #endregion

        #region 私有属性
        /// <summary>
        /// Popup that hosts _stopPointOtherInputControl. SetStopPointPopUp builds it on first use
        /// and then only moves its PlacementTarget between the stop-loss and take-profit tick
        /// boxes. Several handlers use that target to tell which box the popup currently serves.
        /// </summary>
        private NonTopmostPopup _stopPointPopup;
        private PriceOtherInputControl _stopPointOtherInputControl;
        /// <summary>
        /// Price-mode counterpart of _stopPointPopup. Its PlacementTarget switches between the
        /// stop-loss and take-profit price boxes, and IsStopLossPrice and IsStopProfitPrice read
        /// it.
        /// </summary>
        private NonTopmostPopup _stopPricePopup;
        private PriceOtherInputControl _stopPriceOtherInputControl;
        /// <summary>
        /// False until _tbTriggerPrice has received a value. While false, the next quote callback
        /// overwrites the trigger price with the last price. ResettingControl clears it on a symbol
        /// change so the new symbol's quote can seed the box.
        /// </summary>
        private bool _triggerPriceInited;
        private string _currentSymbol;
        /// <summary>
        /// The order passed to LoadData, null while creating. Submit reads its IDs, parent order
        /// ID, old slide value and stop flag from it.
        /// </summary>
        private CondiOrderInfo _condiOrder;
        /// <summary>
        /// Stays at its default until LoadData assigns it. SearchBox_CodeChanged and
        /// Instance_OnLockCodeEvent act only when it equals Add.
        /// </summary>
        private SetCondOrderType _operateType;
        /// <summary>
        /// Quote subscription ID. It stays 0 when a cached quote made subscribing unnecessary, and
        /// Closing unsubscribes only when it is positive.
        /// </summary>
        private int _quoteSubID;
        /// <summary>
        /// Volume of the loaded order. A modify that keeps this volume skips the risk check in
        /// IsNeedCheckRiskRate.
        /// </summary>
        private int _oldVolume;
        private BrokerAccount _selectedAccount;
        /// <summary>
        /// Display text of the reverse offset item. Reverse is detected by comparing the selected
        /// item's content with this text.
        /// </summary>
        private const string REVERSE_NAME = "反手";
        /// <summary>
        /// True while the open-trigger box is checked. It makes BtnSubmit_Click use the computed
        /// next open time instead of the typed time.
        /// </summary>
        private bool _isTradeOpen;
        /// <summary>
        /// Set when the modified order belongs to a group parent order. IsSupportReverseCondi then
        /// refuses reverse.
        /// </summary>
        private bool _isAccountGroupModify;
        /// <summary>
        /// Warning popup under the time picker, created once by TimeSpanPicker_TimeChanged and then
        /// reused.
        /// </summary>
        private TopMostPopup timePopup;

        /// <summary>
        /// 条件单反手操作显示
        /// 当交易账户支持反手条件单，且不是开盘触发的时间条件单时，显示反手操作
        /// </summary>
        private void SetReverseVisible()
        {
            // LoadData maps IsReverse to index 2, so that slot is handled as the reverse entry
            // here.
            if (_cboOffest.Items.Count > 1)
            {
                if (_cboOffest.Items[2] is ComboBoxItem reverseItem)
                {
                    if (IsSupportReverseCondi())
                    {
                        reverseItem.IsEnabled = true;
                    }
                    else
                    {
                        // A reverse selection that is no longer allowed falls back to the first
                        // offset before the entry is disabled, so a disabled item does not stay
                        // selected.
                        if (_cboOffest.SelectedIndex == 2)
                        {
                            _cboOffest.SelectedIndex = 0;
                        }
                        reverseItem.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// 是否支持反手操作
        /// </summary>
        /// <returns></returns>
        private bool IsSupportReverseCondi()
        {
            // By operator precedence this reads (open trigger checked AND time condition) OR group
            // modify. Either case rules out reverse.
            if (_chkTradeOpen.IsChecked == true && _rdoCondiTypeTime.IsChecked == true || _isAccountGroupModify)
            {
                return false;
            }
            // The result can end true only when no group is selected and the switch service allows
            // reverse for the resolved account. Picking a whole group yields false.
            bool isGroupCreateCondi = false;
            if (_accountControl != null && _accountControl.SelectedGroup != null)
            {
                isGroupCreateCondi = false;
            }
            else
            {
                // Without the multi-account control the window's own account is used; with it, the
                // first selected account is used. No account means reverse is not supported.
                var account = _accountControl == null ? SelectedAccount : _accountControl.GetSelectedAccounts().FirstOrDefault();
                if (account != null && Jalsavan.Sdk.AppService.GetService<IConditionSwitchService>().SupportReverseCondiOrder(account))
                {
                    isGroupCreateCondi = true;
                }
            }
            return isGroupCreateCondi;
        }

        /// <summary>
        /// Finds the time of day of the variety's next session start, using server time. On a trade
        /// day the first entry in TradeTimeList whose start is still ahead wins. For a night
        /// session that start is kept only if IsTradingTime accepts it; otherwise the first
        /// session's start is used. Example: sessions at 09:00, 13:30 and 21:00 with server time
        /// 11:00 on a trade day give 13:30. List order therefore matters, and First() needs at
        /// least one session.
        /// </summary>
        private async Task<TimeSpan> GetNextOpenTradeTimeAsync(VarietyInfo variety)
        {
            var nowTimeSpan = DateTimeService.ServerTime.TimeOfDay;
            TimeSpan setTimeSpan = default(TimeSpan);
            var isTradeDay = await TradeDate.IsTradeDay(DateTimeService.ServerTime);
            bool isGetTimeSpan = false;

            if (isTradeDay)
            {
                foreach (var timeSpan in variety.TradeTimeList)
                {
                    if (nowTimeSpan < timeSpan.StartTime)
                    {
                        if (timeSpan.IsNight)
                        {
                            // The session start is turned into a DateTime from its ticks so it can
                            // be passed to the trading-time check as a point in time.
                            if (TradeTimeServer.IsTradingTime(variety, new DateTime(timeSpan.StartTime.Ticks), 10, 10))
                            {
                                setTimeSpan = timeSpan.StartTime;
                            }
                            else
                            {
                                setTimeSpan = variety.TradeTimeList.First().StartTime;
                            }
                        }
                        else
                        {
                            setTimeSpan = timeSpan.StartTime;
                        }
                        isGetTimeSpan = true;
                        break;
                    }
                }
            }
            // Reached on a non-trade day or when every session start of today has passed. The
            // first session's start then stands for the next open.
            if (!isGetTimeSpan)
            {
                setTimeSpan = variety.TradeTimeList.First().StartTime;
            }
            return setTimeSpan;
        }
        #endregion

        #region 字段

        /// <summary>
        /// Sits at the right edge of the header; its click runs BtnCancel_Click, the same handler
        /// as the cancel button.
        /// </summary>
        public PrivotecButton CloseButton = new PrivotecButton { ButtonType = PrivotecButtonType.Close };
        TextBlock _tbTitle;
        /// <summary>
        /// The last, upper and lower price labels use a hand cursor because clicking them copies
        /// their number into a price box (TxtPrice_LeftMouseDown).
        /// </summary>
        TextBlock _txtLastPx = new TextBlock { Width = 60, VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
        TextBlock _txtUpDownRate = new TextBlock { Width = 60, VerticalAlignment = VerticalAlignment.Center };
        TextBlock _txtUpperPx = new TextBlock { Width = 60, VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
        TextBlock _txtLowerPx = new TextBlock { Width = 60, VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
        FlightSecuritySearch _searchBox;
        RadioButton _rdoCondiTypePrice;
        RadioButton _rdoCondiTypeTime;
        StackPanel _panelPriceCondition;
        StackPanel _panelTimeCondition;
        ComboBox _cboLastPriceIf;
        ComboBox _cboDirect; // 开多、开空
        ComboBox _cboOffest; // 开仓、平仓
        /// <summary>
        /// Holds either a typed numeric order price or an order-type text. Many methods branch on
        /// whether its Text parses as a double.
        /// </summary>
        FlightDoubleTextBoxSpin _cboOrderType;
        ComboBox _cboExpire;

        // 止盈止损
        ComboBox _cboStopOrder;
        /// <summary>
        /// Price-trigger value. Default stop prices are derived from it, and CheckStopOrderPrice
        /// falls back to it when the order price is not a number.
        /// </summary>
        FlightDoubleOnlyTextBoxSpin _tbTriggerPrice;
        private TimeSpanPicker _timeSpanPicker;
        FlightNumberTextBoxSpin _tbTriggerVol;
        /// <summary>
        /// Created by a field initializer, before the constructor body, so the CurrentSymbol and
        /// SelectedAccount setters can already reach it while the window is being built.
        /// </summary>
        CheckBox _chkTradeOpen = new CheckBox { Content = "开盘触发", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 5, 0), IsChecked = false };
        CheckBox _chkPriceLimit;
        FlightNumberTextBoxSpin _tbPriceUnit;
        StackPanel _panelPriceLimit;
        TextBlock _txtPriceUnit;
        StackPanel _panelAddPrice;
        CheckBox _chkAddPrice;
        ComboBox _cboAddPriceOperate;
        FlightDoubleOnlyTextBoxSpin _tbAddPriceValue;
        TextBlock _txtStopLossUnit;
        TextBlock _txtStopProfitUnit;
        TextBlock _txtStopLossPrice;
        TextBlock _txtStopProfitPrice;
        /// <summary>
        /// Expected-loss and expected-profit lines written by UpdateExpected. The loss line also
        /// carries the message for a non-positive track spread.
        /// </summary>
        TextBlock _tbloss = new TextBlock { Opacity = 0.38, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 2, 0, 0) };
        TextBlock _tbprofit = new TextBlock { Opacity = 0.38, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 10, 0, 0) };
        FlightNumberTextBoxSpin _tbStopLossUnit;
        FlightNumberTextBoxSpin _tbStopProfitUnit;
        FlightDoubleOnlyTextBoxSpin _tbStopLossPrice;
        FlightDoubleOnlyTextBoxSpin _tbStopProfitPrice;
        TextBlock _txtErrorMsg;
        Button _btnSubimt;

        private FlightTransparentButton _questionButton;

        //多账户窗口
        MultiAccountsControl _accountControl;
        /// <summary>
        /// Stop-order input groups. SetStopOrderUI shows the group that matches the chosen stop
        /// mode and collapses the others.
        /// </summary>
        StackPanel _stackDynamicTrack;
        StackPanel _stackTriggerPriceInput;
        StackPanel _stackTriggerPointInput;
        StackPanel _stackStopLossText;
        CheckBox _cbDynamicTrack;
        FlightDoubleOnlyTextBoxSpin _txtTrackUnit;
        #endregion

        #region 构造函数
        /// <summary>
        /// 创建条件单构造函数
        /// </summary>
        /// <param name="symbol"></param>
        public SetCondOrderWindow(string symbol = "", BrokerAccount account = null, TradeGroup group = null, bool multiAccount = false) : base(false)
        {
            // In multi-account mode the given account goes to _accountControl after Init instead
            // of to SelectedAccount.
            if (!multiAccount)
            {
                SelectedAccount = account;
            }
            // With neither an account nor a group, the main broker account becomes
            // SelectedAccount, in multi-account mode as well.
            if (account == null && group == null)
            {
                SelectedAccount = Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            }
            HideCaptionBar();
            // Init must run first: LoadLastUI checks radio buttons and check boxes whose handlers
            // toggle panels that InitView creates.
            Init(symbol, multiAccount);
            LoadLastUI();
            // _accountControl exists only when multiAccount is true, because InitView creates it
            // only in that case.
            if (multiAccount)
            {
                _accountControl.SetSelectGroupOrAccount(group, account);
            }

            // Once loaded, the window wires the stop and volume boxes to UpdateExpected and runs
            // the open-trigger and reverse checks against the settled account state.
            Loaded += SetCondOrderWindow_Loaded;
            // The tracking call adds the symbol's product class only when a symbol was given.
            if (!string.IsNullOrEmpty(symbol))
            {
                var code = new Jalsavan.Sdk.Code_F(symbol);
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, code.ProductClass.GetEnumDescription(), "条件单");
            }
            else
            {
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, "条件单");
            }
            // Losing activation closes both stop popups. They are StaysOpen popups, so WPF would
            // otherwise leave them open.
            Deactivated += SetCondOrderWindow_Deactivated;
            //修复MainCode引用丢失，主窗口无法收集问题
            this.Owner = Application.Current.MainWindow;
        }

        private void SetCondOrderWindow_Deactivated(object sender, EventArgs e)
        {
            SetStopPointPopUp(false);
            SetStopPricePopUp(false);
        }

        /// <summary>
        /// 修改策略条件单构造函数
        ///  operateType = 1 修改条件单 
        /// </summary>
        /// <param name="condiOrder"></param>
        /// <param name="operateType">1: 修改条件单、2： 激活失效的条件单</param>
        public SetCondOrderWindow(CondiOrderInfo condiOrder, SetCondOrderType operateType = SetCondOrderType.Modify, bool multiAccount = false) : base(false)
        {
            HideCaptionBar();
            // Init builds the form around the order's symbol. LoadData then overwrites the
            // controls and sets _operateType to modify or activate.
            Init(condiOrder.Symbol, multiAccount);
            LoadData(condiOrder, operateType);
            if (multiAccount)
            {
                TradeGroup tradeGroup = null;
                // An order with no own account ID but with a parent order ID belongs to a group.
                // The parent's GroupID finds the group to show, and _isAccountGroupModify then
                // blocks reverse.
                if (string.IsNullOrEmpty(condiOrder.BrokerAccount?.AccountID) && !string.IsNullOrEmpty(condiOrder.ParentOrderID))
                {
                    var parentOrder = AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrderByID(condiOrder.ParentOrderID);
                    if (parentOrder != null)
                    {
                        tradeGroup = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(x => x.GroupID == parentOrder.GroupID);
                        _isAccountGroupModify = true;
                    }
                }
                _accountControl.SetSelectGroupOrAccount(tradeGroup, condiOrder.BrokerAccount);
                // The selector is locked because a modified order keeps the accounts it was
                // created for.
                _accountControl.IsEnabled = false;
            }
            else
            {
                SelectedAccount = condiOrder.BrokerAccount;
            }
            Loaded += SetCondOrderWindow_Loaded;
            // The tracking call includes the operation type's description besides the product
            // class.
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, condiOrder.ProductClass.GetEnumDescription(), "条件单", operateType.GetEnumDescription());
            Owner = Application.Current.MainWindow;
        }

        private void SetCondOrderWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // These boxes feed UpdateExpected. The four stop boxes also raise
            // OnTbStopOrderPriceTextChanged through BindEvents, so one edit both validates and
            // refreshes the preview.
            _tbStopLossUnit.TextChanged += TbStopLossUnit_TextChanged;
            _tbStopProfitUnit.TextChanged += TbStopLossUnit_TextChanged;
            _tbStopLossPrice.TextChanged += TbStopLossUnit_TextChanged;
            _tbStopProfitPrice.TextChanged += TbStopLossUnit_TextChanged;
            _tbTriggerVol.TextChanged += TbStopLossUnit_TextChanged;
            _cboOrderType.TextChanged += TbStopLossUnit_TextChanged;
            _cboExpire.SelectionChanged += CboExpire_SelectionChanged;
            // Shows the first-use tip stored under this key, if the tip window decides it is due.
            UseTradeTipWindow.ShowTipWindow("FirstUseConditionTrade");
            UpdateCkbOpenTradeIsEnable();
            SetReverseVisible();
        }
        /// <summary>
        /// Shared TextChanged handler that starts UpdateExpected without awaiting it, so every edit
        /// begins a fresh asynchronous refresh.
        /// </summary>
        private void TbStopLossUnit_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateExpected();
        }
        private void Init(string symbol = "", bool multiAccount = false)
        {
            SetShowInTaskbar(false);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Order matters: InitView creates the controls that BindEvents, RestoreDefaultVolumn
            // and LoadConfig use afterwards.
            InitView(symbol, multiAccount);
            BindEvents();
            RestoreDefaultVolumn();
            EnableDragging();

            // The Closing handler releases the quote subscription and the two global hooks added
            // below.
            Closing += SetStopOrderWindow_Closing;
            PreviewKeyDownAction += SetCondOrderWindow_PreviewKeyDownAction;

            // LoadConfig overrides the default order type, expiry and price protection with the
            // per-product-class trade settings.
            LoadConfig();

            // Owner is set again on Loaded, besides the assignment in each constructor.
            Loaded += (sender, e) => { Owner = Application.Current.MainWindow; };
            // Global ReadyDataed and lock-code hooks are removed again in
            // SetStopOrderWindow_Closing.
            QuoteManager.Instance.ReadyDataed += QuoteManger_ReadyDataed;

            AppService.ConsoleEvent.OnLockCodeEvent += Instance_OnLockCodeEvent;
        }

        private void SetCondOrderWindow_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            // Only the EscExtension hotkey closes the window. Marking the event handled keeps it
            // from going any further.
            if (hotkeyEnum == HotkeyEnum.EscExtension)
            {
                e.Handled = true;
                Close();
            }
        }

        private void SetStopOrderWindow_Closing(object sender, CancelEventArgs e)
        {
            // A zero ID means the quote came from cache and nothing was subscribed.
            if (_quoteSubID > 0)
                QuoteManager.Instance.QuoteRequestUnSub(_quoteSubID);

            QuoteManager.Instance.ReadyDataed -= QuoteManger_ReadyDataed;
            AppService.ConsoleEvent.OnLockCodeEvent -= Instance_OnLockCodeEvent;
        }

        private void InitView(string symbol, bool multiAccount = false)
        {
            Width = 634;
            Height = 450;
            // An empty symbol falls back to the user's main code. The setter also refreshes the
            // open-trigger state.
            CurrentSymbol = string.IsNullOrEmpty(symbol) ? UserManager.Current.MainCode.InstrumentId : symbol;
            FontSize = 13;
            var dp = new DockPanel { LastChildFill = true };
            dp.SetBackgroundKey(BrushKeys.F1);

            var gridHead = new Grid { Height = 28 };
            gridHead.SetBackgroundKey(BrushKeys.F3);

            var gridBottom = new Grid { Height = 40 };

            var gridContent = new Grid();
            gridContent.SetResourceReference(ForegroundProperty, BrushKeys.C1);

            dp.AddChildFLight(gridHead, Dock.Top);
            dp.AddChildFLight(gridBottom, Dock.Bottom);
            dp.Children.Add(gridContent);

            _tbTitle = new TextBlock
            {
                Text = "条件单",
                Margin = new Thickness(8, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            _tbTitle.SetForegroundKey(BrushKeys.C1);
            gridHead.Children.Add(_tbTitle);

            CloseButton.HorizontalAlignment = HorizontalAlignment.Right;
            CloseButton.Click += BtnCancel_Click;
            gridHead.Children.Add(CloseButton);

            // add question button

            string tips = "1.条件单不保证成交，50 % 的概率成交在对价，可能会存在1个或者多个点差。\n2.条件单在云端运行，不受软件开启或者关闭影响，同时会自动确认结算单。\n3.条件单有效期为交易日";
            var icon = new PrivotecIcon("GeometryGroup.Question")
            {
                Width = 13,
                Height = 13,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            _questionButton = new FlightTransparentButton { Content = icon, ToolTip = tips, Visibility = Visibility.Visible, Width = 20, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(50, 0, 0, 0) };
            _questionButton.Click += QuestionButton_Click;
            gridHead.Children.Add(_questionButton);

            // Grid 1
            var stackPanel = new StackPanel
            {
                Margin = new Thickness(20, 15, 20, 15),
            };
            // The window grows by 35 pixels to fit the account selector row, which sits above the
            // symbol row.
            if (multiAccount)
            {
                Height += 35;
                _accountControl = new MultiAccountsControl
                {
                    Height = 30,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                _accountControl.SelectorChanged += AccountControl_SelectorChanged;
                stackPanel.Children.Add(_accountControl);
            }

            // row 1 
            var mainCode = string.IsNullOrEmpty(symbol) ? UserManager.Current.MainCode : new Code_F(symbol);
            var stackRow1 = new StackPanel { Height = 24, Orientation = Orientation.Horizontal };
            // The search box starts on the main code's product class and display code; picking
            // another code raises SearchBox_CodeChanged.
            _searchBox = new FlightSecuritySearch(false, mainCode.ProductClass, FlightControllType.FutureOption)
            {
                Width = 130,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 10, 0),
                Text = mainCode.DisplayCode,
                EqualType = MainCodeEqualType.Single
            };
            _searchBox.CodeChanged += SearchBox_CodeChanged;
            _searchBox.LostKeyboardFocus += SearchBox_LostKeyboardFocus;

            var tbCurQuote = new TextBlock
            {
                Text = "最新价：",
                VerticalAlignment = VerticalAlignment.Center
            };
            _txtLastPx.MouseLeftButtonDown += TxtPrice_LeftMouseDown;

            var tbCurDeltaPercent = new TextBlock
            {
                Text = "涨跌幅：",
                VerticalAlignment = VerticalAlignment.Center
            };
            var tbCurUpperPrice = new TextBlock
            {
                Text = "涨停：",
                VerticalAlignment = VerticalAlignment.Center
            };
            _txtUpperPx.SetForegroundKey(BrushKeys.DataRise);
            _txtUpperPx.MouseLeftButtonDown += TxtPrice_LeftMouseDown;

            var tbCurLowerPrice = new TextBlock
            {
                Text = "跌停：",
                VerticalAlignment = VerticalAlignment.Center
            };
            _txtLowerPx.SetForegroundKey(BrushKeys.DataFall);
            _txtLowerPx.MouseLeftButtonDown += TxtPrice_LeftMouseDown;

            stackRow1.Children.Add(_searchBox);
            stackRow1.Children.Add(tbCurQuote);
            stackRow1.Children.Add(_txtLastPx);
            stackRow1.Children.Add(tbCurDeltaPercent);
            stackRow1.Children.Add(_txtUpDownRate);
            stackRow1.Children.Add(tbCurUpperPrice);
            stackRow1.Children.Add(_txtUpperPx);
            stackRow1.Children.Add(tbCurLowerPrice);
            stackRow1.Children.Add(_txtLowerPx);
            stackPanel.Children.Add(stackRow1);

            // row 2
            var stackRow2 = new StackPanel { Orientation = Orientation.Horizontal, Height = 24, Margin = new Thickness(0, 10, 0, 10), };

            _rdoCondiTypePrice = new RadioButton { Content = "价格条件单", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0), IsChecked = true };
            _rdoCondiTypeTime = new RadioButton { Content = "时间条件单", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(30, 0, 0, 0), IsChecked = false };
            _rdoCondiTypePrice.Checked += RdoCondiType_Checked;
            _rdoCondiTypeTime.Checked += RdoCondiType_Checked;

            stackRow2.Children.Add(_rdoCondiTypePrice);
            stackRow2.Children.Add(_rdoCondiTypeTime);

            stackPanel.Children.Add(stackRow2);

            // row 3
            var border = new Border { Height = 120, BorderThickness = new Thickness(1), Margin = new Thickness(0, 0, 0, 20) };
            border.SetBorderBrushKey(BrushKeys.L1);
            var dockPanel = new StackPanel();
            dockPanel.SetBackgroundKey(BrushKeys.F1);
            _panelPriceCondition = new StackPanel { Orientation = Orientation.Horizontal, Height = 32 };
            _panelPriceCondition.SetBackgroundKey(BrushKeys.F1);
            var tbLastPIf = new TextBlock { Text = "最新价", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(13, 0, 7, 0) };
            _cboLastPriceIf = new ComboBox
            {
                Width = 72,
                Height = 24,
                Margin = new Thickness(5, 0, 5, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                SelectedIndex = 0
            };
            // The operator strings are stored as picked, because BtnSubmit_Click joins them with
            // the trigger price into the Condition text.
            _cboLastPriceIf.ItemsSource = new List<string> { "<=", ">=" };
            _cboLastPriceIf.SelectionChanged += CboLastPriceIf_SelectionChanged;

            // The trigger box gets CurrentSymbol at construction. SearchBox_CodeChanged updates
            // its VarietyCode when the symbol changes.
            _tbTriggerPrice = new FlightDoubleOnlyTextBoxSpin(CurrentSymbol)
            {
                Width = 90,
                Height = 24,
                Margin = new Thickness(6, 0, 6, 0),
                SupportNegative = false
            };
            _tbTriggerPrice.ValueChanged += TbTriggerPrice_ValueChanged;
            // The rule builds a fresh Code_F from the search box text on each validation, so it
            // follows whatever symbol is currently typed.
            _tbTriggerPrice.SetValidateRule(
                TextBoxContentValidateHelper.GetPriceValidateRule(() => new Code_F(_searchBox.Text.Trim())), true);

            //row3 配置时间触发
            _panelTimeCondition = new StackPanel { Orientation = Orientation.Horizontal, Height = 32, Visibility = Visibility.Collapsed };
            _panelTimeCondition.SetBackgroundKey(BrushKeys.F1);
            var tbTime = new TextBlock { Text = "时间到达：", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(13, 0, 7, 0) };
            _timeSpanPicker = new TimeSpanPicker() { VerticalContentAlignment = VerticalAlignment.Center };
            // The picker starts at the local clock time, with seconds.
            _timeSpanPicker.TimeSpan = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            _timeSpanPicker.TimeChanged += TimeSpanPicker_TimeChanged;
            _chkTradeOpen.Checked += ChkTradeOpen_Checked;
            _chkTradeOpen.Unchecked += ChkTradeOpen_UnChecked;
            var tbTimeBehavior = new TextBlock { Text = "时，执行：", VerticalAlignment = VerticalAlignment.Center };

            _panelPriceCondition.Children.Add(tbLastPIf);
            _panelPriceCondition.Children.Add(_cboLastPriceIf);
            _panelPriceCondition.Children.Add(_tbTriggerPrice);
            _panelPriceCondition.Children.Add(tbTimeBehavior);

            _panelTimeCondition.Children.Add(tbTime);
            _panelTimeCondition.Children.Add(_timeSpanPicker);
            _panelTimeCondition.Children.Add(_chkTradeOpen);

            dockPanel.Children.Add(_panelPriceCondition);
            dockPanel.Children.Add(_panelTimeCondition);
            border.Child = dockPanel;
            stackPanel.Children.Add(border);

            //row 4 配置下单
            StackPanel stackRow4 = new StackPanel { Orientation = Orientation.Horizontal, Height = 24, Margin = new Thickness(0, 16, 0, 14) };
            var tbBehavior = new TextBlock { Text = "下单操作：", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(13, 0, 5, 0) };
            _cboDirect = new ComboBox { Width = 72, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
            _cboDirect.ItemsSource = CondiOrderData.GetOrderSideItems();
            _cboDirect.SelectedIndex = 0;
            _cboDirect.SelectionChanged += CboDirect_SelectionChanged;
            _cboOffest = new ComboBox { Width = 72, Height = 24, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 5, 0) };
            // Offsets are wrapped in ComboBoxItem so a single entry, the reverse one, can be
            // disabled by SetReverseVisible. Readers take the text from the item's Content.
            CondiOrderData.GetOffsetItems()?.ForEach(o =>
            {
                _cboOffest.Items.Add(new ComboBoxItem { Content = o });
            });
            _cboOffest.SelectedIndex = 0;
            _cboOffest.SelectionChanged += CboOffest_SelectionChanged;

            // The box offers these order types or a typed price. The text it shows drives price
            // protection, stop previews and the submitted order type.
            var priceOrderList = new List<OrderType> { OrderType.CPT, OrderType.LINE, OrderType.LAST, OrderType.MKT, OrderType.OVER };
            _cboOrderType = new FlightDoubleTextBoxSpin(priceOrderList, new List<int> { (int)OrderType.CPT, (int)OrderType.LAST }) { Width = 90, Height = 24 };

            if (!string.IsNullOrEmpty(symbol))
            {
                _cboOrderType.CurrentCode = new Code_F(symbol);
            }
            // Starts on the first order type configured for price conditions; LoadConfig may
            // replace it.
            _cboOrderType.SetOrderTypePrice(CondiOrderData.GetOrderTypes(ConditionType.Price).First());

            // The lambda forwards only when the sender is a TextBox and passes its text to
            // CboOrderType_TextChanged.
            _cboOrderType.TextChanged += (sender, e) =>
            {
                if (!(sender is TextBox tb))
                {
                    return;
                }
                string orderTypeTxt = tb.Text;
                CboOrderType_TextChanged(orderTypeTxt);
            };
            _cboOrderType.SetValidateRule(
                TextBoxContentValidateHelper.GetPriceValidateRule(() => new Code_F(_searchBox.Text.Trim())), true);

            var tbUnit = new TextBlock { Text = "元", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 16, 0) };

            _tbTriggerVol = new FlightNumberTextBoxSpin() { OnlyShowNumPopup = true, Width = 70, Height = 24 };
            _tbTriggerVol.Text = "1";
            _tbTriggerVol.ValueChanged += TbTriggerVol_ValueChanged;
            _tbTriggerVol.LostKeyboardFocus += TbTriggerVol_LostKeyboardFocus;

            var tbHand = new TextBlock { Text = "手", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };

            stackRow4.Children.Add(tbBehavior);
            stackRow4.Children.Add(_cboDirect);
            stackRow4.Children.Add(_cboOffest);
            stackRow4.Children.Add(_cboOrderType);
            stackRow4.Children.Add(tbUnit);
            stackRow4.Children.Add(_tbTriggerVol);
            stackRow4.Children.Add(tbHand);
            dockPanel.Children.Add(stackRow4);

            //row 5
            //价格保护
            _panelPriceLimit = new StackPanel { Orientation = Orientation.Horizontal, };
            // The label reads: price protection, |order price − trigger price| ≤ N ticks.
            _chkPriceLimit = new CheckBox { Content = "价格保护：|委托价-触发价|≤", Margin = new Thickness(83, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            _chkPriceLimit.Checked += ChkPriceLimit_Checked;
            _chkPriceLimit.Unchecked += ChkPriceLimit_Unchecked;
            // Disabled until the protection box is checked or a suitable order type enables it.
            _tbPriceUnit = new FlightNumberTextBoxSpin()
            {
                IsShowPopup = false,
                Width = 70,
                Height = 24,
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = VerticalAlignment.Center,
                IsEnabled = false,
            };
            _tbPriceUnit.Text = "1";
            _tbPriceUnit.ValueChanged += TbPriceUnit_ValueChanged;
            _tbPriceUnit.LostKeyboardFocus += TbPriceUnit_LostKeyboardFocus;
            // The rule validates the tick count typed into the protection box.
            _tbPriceUnit.SetValidateRule(TextBoxContentValidateHelper.OnPriceUnitValidateRule, true);


            var tbPriceUnit = new TextBlock { Text = "个跳点数", VerticalAlignment = VerticalAlignment.Center };
            _txtPriceUnit = new TextBlock { Text = "", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) };

            _panelPriceLimit.Children.Add(_chkPriceLimit);
            _panelPriceLimit.Children.Add(_tbPriceUnit);
            _panelPriceLimit.Children.Add(tbPriceUnit);
            _panelPriceLimit.Children.Add(_txtPriceUnit);
            dockPanel.Children.Add(_panelPriceLimit);

            //附加价格
            _panelAddPrice = new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed };
            // Additional price condition row, shown only for time conditions; its controls stay
            // disabled until its box is checked.
            _chkAddPrice = new CheckBox { Content = "附加条件    价格", Margin = new Thickness(83, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            _chkAddPrice.Checked += ChkAddPrice_Checked;
            _chkAddPrice.Unchecked += ChkAddPrice_Unchecked;
            _cboAddPriceOperate = new ComboBox { Width = 72, Height = 24, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 5, 0), SelectedIndex = 0, IsEnabled = false };
            _cboAddPriceOperate.ItemsSource = new List<string> { "<=", ">=" };
            _tbAddPriceValue = new FlightDoubleOnlyTextBoxSpin(CurrentSymbol) { Width = 90, Height = 24, Margin = new Thickness(6, 0, 6, 0), IsEnabled = false, SupportNegative = false };
            _tbAddPriceValue.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableValidateRule("附加价格"), true);
            _panelAddPrice.Children.Add(_chkAddPrice);
            _panelAddPrice.Children.Add(_cboAddPriceOperate);
            _panelAddPrice.Children.Add(_tbAddPriceValue);
            dockPanel.Children.Add(_panelAddPrice);

            //row 6
            DockPanel stackRow6 = new DockPanel { Margin = new Thickness(14, 0, 14, 0), LastChildFill = false };
            var tbStop = new TextBlock { Text = "止损止盈：", VerticalAlignment = VerticalAlignment.Center };
            _cboStopOrder = new ComboBox { Width = 140, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
            _cboStopOrder.ItemsSource = CondiOrderData.GetStopTypeItems();
            _cboStopOrder.SelectedIndex = 0;
            _cboStopOrder.SelectionChanged += CboStop_SelectionChanged;
            stackRow6.AddChild(tbStop, Dock.Left);
            stackRow6.AddChild(_cboStopOrder, Dock.Left);
            var tbExpireDate = new TextBlock
            {
                Text = "条件单有效期：",
                VerticalAlignment = VerticalAlignment.Center
            };
            _cboExpire = new ComboBox { Width = 120, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
            _cboExpire.ItemsSource = CondiOrderData.GetValidDaysItems();
            stackRow6.AddChild(_cboExpire, Dock.Right);
            stackRow6.AddChild(tbExpireDate, Dock.Right);
            stackPanel.Children.Add(stackRow6);

            // row 7
            _txtStopLossUnit = new TextBlock { Text = "止损跳点：", VerticalAlignment = VerticalAlignment.Center };
            // An empty tick box shows the watermark and produces no stop leg. GetStopOrders skips
            // values that are not positive.
            _tbStopLossUnit = new FlightNumberTextBoxSpin(999999, 0, true) { IsShowPopup = false, Width = 70, Height = 24, Margin = new Thickness(5, 0, 18, 0), VerticalAlignment = VerticalAlignment.Center, WaterMark = "未开启" };
            // A mouse-down anywhere in the window can close the stop popups; see
            // SetCondOrderWindow_PreviewMouseDown.
            PreviewMouseDown += SetCondOrderWindow_PreviewMouseDown;
            _tbStopLossUnit.PreviewMouseDown += TbStopLossUnit_PreviewMouseDown;
            _tbStopLossUnit.SetValidateRule(TextBoxContentValidateHelper.OnNullablePointValidateRule, true);

            _txtStopProfitUnit = new TextBlock { Text = "止盈跳点：", VerticalAlignment = VerticalAlignment.Center };
            _tbStopProfitUnit = new FlightNumberTextBoxSpin(999999, 0, true) { IsShowPopup = false, Width = 70, Height = 24, Margin = new Thickness(5, 0, 18, 0), VerticalAlignment = VerticalAlignment.Center, WaterMark = "未开启" };
            _tbStopProfitUnit.PreviewMouseDown += TbStopProfitUnit_PreviewMouseDown;
            _tbStopProfitUnit.SetValidateRule(TextBoxContentValidateHelper.OnNullablePointValidateRule, true);

            _txtStopLossPrice = new TextBlock { Text = "止损触发价：", VerticalAlignment = VerticalAlignment.Center };
            _tbStopLossPrice = new FlightDoubleOnlyTextBoxSpin(CurrentSymbol) { Width = 90, Height = 24, Margin = new Thickness(5, 0, 18, 0), VerticalAlignment = VerticalAlignment.Center, WaterMark = "未开启", SupportNegative = false };
            // The stop price boxes start empty, so no price leg exists until a price is typed or
            // SetStopOrderUI fills defaults.
            _tbStopLossPrice.Text = "";
            _tbStopLossPrice.UpDownClick += TbStopOrderPrice_UpDownClick;
            _tbStopLossPrice.PreviewMouseDown += TbStopLossPrice_PreviewMouseDown;
            _tbStopLossPrice.SetValidateRule(
                TextBoxContentValidateHelper.GetNullableStopTriggerPriceValidateRule(() =>
                    new Code_F(_searchBox.Text.Trim())), true);

            _txtStopProfitPrice = new TextBlock { Text = "止盈触发价：", VerticalAlignment = VerticalAlignment.Center };
            _tbStopProfitPrice = new FlightDoubleOnlyTextBoxSpin(CurrentSymbol) { Width = 90, Height = 24, Margin = new Thickness(5, 0, 18, 0), VerticalAlignment = VerticalAlignment.Center, WaterMark = "未开启", SupportNegative = false };
            _tbStopProfitPrice.Text = "";
            _tbStopProfitPrice.UpDownClick += TbStopOrderPrice_UpDownClick;
            _tbStopProfitPrice.PreviewMouseDown += TbStopProfitPrice_PreviewMouseDown;
            _tbStopProfitPrice.SetValidateRule(
                TextBoxContentValidateHelper.GetNullableStopTriggerPriceValidateRule(() =>
                    new Code_F(_searchBox.Text.Trim())), true);

            _stackDynamicTrack = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top };
            _cbDynamicTrack = new CheckBox { Content = "动态追踪，回撤价差", Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            _cbDynamicTrack.SetFontSizeKey(FontKeys.Small);
            // The tooltip states the tracking rule: long trigger = highest price − spread, short
            // trigger = lowest price + spread.
            var hint = new PrivotecIcon("GeometryGroup.BlueAsk")
            {
                Width = 12,
                Margin = new Thickness(2, 0, 2, 0),
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "多头动态追踪的触发价=最高价-回撤价差\r\n空头动态追踪的触发价=最低价+回撤价差"
            };
            // The spread box stays disabled until the dynamic-track box is checked.
            // IsDynamicTrackWorked reads it only while it is enabled and visible.
            _txtTrackUnit = new FlightDoubleOnlyTextBoxSpin(CurrentSymbol)
            {
                Width = 100,
                Height = 24,
                Margin = new Thickness(2, 0, 2, 0),
                Text = "0",
                IsEnabled = false,
                SupportNegative = false,
                WaterMark = "未开启"
            };
            _txtTrackUnit.UpDownClick += TbTrackUnit_UpDownClick;
            _txtTrackUnit.SetValidateRule(TextBoxContentValidateHelper.GetPriceDiffValidateRule("回撤价差", () => new Code_F(_searchBox.Text)), true);
            _stackDynamicTrack.Children.Add(_cbDynamicTrack);
            _stackDynamicTrack.Children.Add(hint);
            _stackDynamicTrack.Children.Add(_txtTrackUnit);

            //触发价格设置           
            _stackTriggerPriceInput = new StackPanel();
            var sub1Statck = new StackPanel { Orientation = Orientation.Horizontal };
            sub1Statck.Children.Add(_txtStopLossPrice);
            sub1Statck.Children.Add(_tbStopLossPrice);
            var sub2Statck = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 0) };
            sub2Statck.Children.Add(_txtStopProfitPrice);
            sub2Statck.Children.Add(_tbStopProfitPrice);
            _stackTriggerPriceInput.Children.Add(sub1Statck);
            _stackTriggerPriceInput.Children.Add(sub2Statck);
            //触发点数设置
            _stackTriggerPointInput = new StackPanel { Margin = new Thickness(12, 0, 0, 0) };
            var sub1Trigger = new StackPanel { Orientation = Orientation.Horizontal };
            sub1Trigger.Children.Add(_txtStopLossUnit);
            sub1Trigger.Children.Add(_tbStopLossUnit);
            var sub2Trigger = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 0) };
            sub2Trigger.Children.Add(_txtStopProfitUnit);
            sub2Trigger.Children.Add(_tbStopProfitUnit);
            _stackTriggerPointInput.Children.Add(sub1Trigger);
            _stackTriggerPointInput.Children.Add(sub2Trigger);

            // The row holds, in order, the tick inputs, the price inputs, the tracking inputs and
            // the expected-result text. Only the groups for the current mode are visible.
            var stackRow7 = new WrapPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 10, 0, 10), Height = 60 };
            stackRow7.Children.Add(_stackTriggerPointInput);
            stackRow7.Children.Add(_stackTriggerPriceInput);
            stackRow7.Children.Add(_stackDynamicTrack);

            // 显示点数,点价
            _stackStopLossText = new StackPanel { Margin = new Thickness(10, 0, 0, 0), Width = 350 };
            _stackStopLossText.Children.Add(_tbloss);
            _stackStopLossText.Children.Add(_tbprofit);

            stackRow7.Children.Add(_stackStopLossText);

            stackPanel.Children.Add(stackRow7);

            // 界面调整稳定后，相应提示可以调整
            SetStopOrderUI();

            // 提示信息
            var tbWarn = new TextBlock { TextWrapping = TextWrapping.WrapWithOverflow };
            tbWarn.SetResourceReference(FontSizeProperty, FontKeys.Smaller);
            tbWarn.SetForegroundKey(BrushKeys.C6);
            tbWarn.Inlines.Add("提示：1.条件单不保证成交或以触发价成交，可能会有1个或以上的交易滑点。详见");
            // The risk-book link is tagged with the conditional-order label.
            var tbkRiskTrade = Privotec.CompositeControl.Contorls.TradeRiskTipControls.MakeTbkRiskBook();
            tbkRiskTrade.Tag = "条件单";
            tbWarn.Inlines.Add(tbkRiskTrade);
            tbWarn.Inlines.Add("\r\n         2.当使用自定义页面多账户交易组创建期权或反手条件单时，仅交易组中有权限账户会成功创建。");
            stackPanel.Children.Add(tbWarn);

            gridContent.Children.Add(stackPanel);

            // 报错信息
            _txtErrorMsg = new TextBlock
            {
                Text = "",
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(20, 0, 0, 0)
            };
            _txtErrorMsg.SetForegroundKey(BrushKeys.DataRise);
            _txtErrorMsg.SetResourceReference(FontSizeProperty, FontKeys.Smaller);

            // IsDefault is false, so Enter does not submit the form.
            _btnSubimt = new OkButton
            {
                IsDefault = false,
                Content = "创建",
                Width = 80,
                Height = 28,
                Margin = new Thickness(0, 0, 108, 0),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            _btnSubimt.Click += BtnSubmit_Click;
            var btnCancel = new DialogButton
            {
                Content = "取消",
                Width = 80,
                Height = 28,
                Margin = new Thickness(0, 0, 20, 0),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            btnCancel.Click += BtnCancel_Click;
            gridBottom.Children.Add(_btnSubimt);
            gridBottom.Children.Add(btnCancel);
            gridBottom.Children.Add(_txtErrorMsg);

            Content = dp;
            // Called again now that all controls exist, since the setter call at the top ran
            // before the account selector was built.
            UpdateCkbOpenTradeIsEnable();

            // 初始化行情
            if (QuoteManager.Instance.GetQuoteInfo(CurrentSymbol, out var quote))
            {
                // With a cached quote, the trigger and additional price start at the last price,
                // with NaN shown as 0. No subscription is made, so _quoteSubID stays 0.
                var lastPx = double.IsNaN(quote.LastPrice) ? 0 : quote.LastPrice;
                _tbTriggerPrice.Text = lastPx.ToString();
                _triggerPriceInited = true;
                UpdateQuoteUI(quote);
                _tbAddPriceValue.Text = _tbTriggerPrice.Text;
                return;
            }
            // Otherwise the window subscribes under a new ID, and QuoteManger_ReadyDataed seeds
            // the trigger price from the first update.
            _quoteSubID = QuoteManager.Instance.InstanceID;
            var quoteCode = new Code_F(CurrentSymbol);
            QuoteManager.Instance.QuoteRequestSub(_quoteSubID, new List<Code_F> { quoteCode }, QuoteManger_ReadyDataed);
        }

        /// <summary>
        /// Decides whether the open-trigger box may be used. An unknown variety or a missing
        /// account disables and unchecks it. A selected group leaves it enabled. HK and HKML
        /// counters disable it, and so do CTP on SHFE, DCE or CZCE, and CTP or ZN during trading
        /// time. Every other case enables the box without checking it.
        /// </summary>
        private void UpdateCkbOpenTradeIsEnable()
        {
            // This runs from property setters during construction as well as from events, so the
            // guard keeps it harmless when called early.
            if (_chkTradeOpen == null)
            {
                return;
            }
            var code = new Code_F(CurrentSymbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                _chkTradeOpen.IsEnabled = false;
                _chkTradeOpen.IsChecked = false;
                return;
            }
            // The window's account wins, then the main broker account. With a selector present,
            // its single selected account replaces both.
            var account = SelectedAccount ?? AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (_accountControl != null)
            {
                if (_accountControl.SelectedGroup != null)
                {
                    // A group skips the counter rules here. CheckSupportCreateOpenTrade applies
                    // them to each account at submit time.
                    _chkTradeOpen.IsEnabled = true;
                    return;
                }
                else
                {
                    account = _accountControl.SelectedAccount;
                }
            }
            if (account == null)
            {
                _chkTradeOpen.IsEnabled = false;
                _chkTradeOpen.IsChecked = false;
                return;
            }
            // The 10, 10 arguments are passed through to the trading-time check.
            bool isTrading = TradeTimeServer.IsTradingTime(variety, 10, 10);
            CounterType counterType = account.GetCounterType();
            switch (counterType)
            {
                case CounterType.HK:
                case CounterType.HKML:
                    _chkTradeOpen.IsEnabled = false;
                    _chkTradeOpen.IsChecked = false;
                    break;
                default:
                    // Precedence reads (CTP AND exchange in SHFE/DCE/CZCE) OR ((ZN OR CTP) AND
                    // trading now). Example: a ZN account outside trading time keeps the box
                    // enabled.
                    if (counterType == CounterType.CTP && (code.Exchange == Base.Exchange_F.SHFE || code.Exchange == Base.Exchange_F.DCE || code.Exchange == Base.Exchange_F.CZCE) || ((counterType == CounterType.ZN || counterType == CounterType.CTP) && isTrading))
                    {
                        _chkTradeOpen.IsEnabled = false;
                        _chkTradeOpen.IsChecked = false;
                    }
                    else
                    {
                        _chkTradeOpen.IsEnabled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 止盈价格文本框因鼠标点击合约处获得的聚焦状态显示下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbStopProfitPrice_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // One price popup serves both boxes. If it sits under the loss box it is closed first,
            // then retargeted and reopened under the profit box.
            if (_stopPricePopup != null && _stopPricePopup.PlacementTarget == _tbStopLossPrice)
            {
                SetStopPricePopUp(false, StopType.StopLoss);
            }
            SetStopPricePopUp(true, StopType.StopProfit);
            // The preview is refreshed so the popup shows figures for the box it now serves.
            UpdateExpected();
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "止盈触发价");
        }

        /// <summary>
        /// 止损价格文本框因鼠标点击合约处获得的聚焦状态显示下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbStopLossPrice_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mirror of the profit handler: a popup under the profit box is closed, then reopened
            // under the loss box.
            if (_stopPricePopup != null && _stopPricePopup.PlacementTarget == _tbStopProfitPrice)
            {
                SetStopPricePopUp(false, StopType.StopProfit);
            }
            SetStopPricePopUp(true, StopType.StopLoss);
            UpdateExpected();
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "止损触发价");
        }

        /// <summary>
        /// 止盈点数文本框因鼠标点击合约处获得的聚焦状态显示下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbStopProfitUnit_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same retargeting for the tick popup, moving it from the loss tick box to the profit
            // tick box.
            if (_stopPointPopup != null && _stopPointPopup.PlacementTarget == _tbStopLossUnit)
            {
                SetStopPointPopUp(false, StopType.StopLoss);
            }
            SetStopPointPopUp(true, StopType.StopProfit);
            UpdateExpected();
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "止盈跳点");
        }
        /// <summary>
        /// 止损点数文本框因鼠标点击合约处获得的聚焦状态显示下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbStopLossUnit_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Moves the tick popup from the profit tick box to the loss tick box and refreshes its
            // figures.
            if (_stopPointPopup != null && _stopPointPopup.PlacementTarget == _tbStopProfitUnit)
            {
                SetStopPointPopUp(false, StopType.StopProfit);
            }
            SetStopPointPopUp(true, StopType.StopLoss);
            UpdateExpected();
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "止损跳点");
        }

        /// <summary>
        /// A click that is not inside a FlightTextBoxWithUpDown, found by walking the visual
        /// parents, closes both stop popups. Clicks inside such a box are left to that box's own
        /// handlers.
        /// </summary>
        private void SetCondOrderWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is UIElement))
                return;

            var originalTb = e.OriginalSource as UIElement;
            var triggerTextBox = originalTb.FindVisualParent<FlightTextBoxWithUpDown>();
            if (triggerTextBox == null)
            {
                SetStopPointPopUp(false);
                SetStopPricePopUp(false);
            }
        }

        /// <summary>
        /// Keeps the volume in both popups in step with the volume box so their money figures
        /// match.
        /// </summary>
        private void TbTriggerVol_ValueChanged(int obj)
        {
            if (_stopPointOtherInputControl != null)
            {
                _stopPointOtherInputControl.Volume = obj;
            }
            if (_stopPriceOtherInputControl != null)
            {
                _stopPriceOtherInputControl.Volume = obj;
            }
        }

        /// <summary>
        /// The tick popup writes its tick count back into whichever tick box it is attached to.
        /// isNull empties that box, and an unattached popup writes to the loss box.
        /// </summary>
        private void StopPointOtherInputControl_TriggerPriceChanged(bool isNull, long point, double price, double priceDiff)
        {
            if (_stopPointPopup != null && _stopPointPopup.PlacementTarget == _tbStopProfitUnit)
            {
                _tbStopProfitUnit.Text = isNull ? string.Empty : point.ToString();
            }
            else
            {
                _tbStopLossUnit.Text = isNull ? string.Empty : point.ToString();
            }
        }

        /// <summary>
        /// The price popup writes its price back to the box it is attached to, defaulting to the
        /// loss box. isNull empties it.
        /// </summary>
        private void PriceOtherInputControl_TriggerPriceChanged(bool isNull, long point, double price, double priceDiff)
        {
            if (_stopPricePopup != null && _stopPricePopup.PlacementTarget == _tbStopProfitPrice)
            {
                _tbStopProfitPrice.Text = isNull ? string.Empty : price.ToString();
            }
            else
            {
                _tbStopLossPrice.Text = isNull ? string.Empty : price.ToString();
            }
        }

        /// <summary>
        /// Rebuilds the expected loss and profit lines and feeds the stop popups. It runs only
        /// after load and with a whole-number volume, and it returns quietly when no stop mode is
        /// chosen. The margin ratio is the P&amp;L divided by the whole volume's margin for the open side,
        /// with 0 when the divisor is zero.
        /// </summary>
        private async Task UpdateExpected()
        {
            if (!IsLoaded)
                return;
            int vol;
            if (!int.TryParse(_tbTriggerVol.Text, out vol))
                return;

            Code_F code = new Code_F(CurrentSymbol);

            // The option templates have no percentage placeholder. string.Format ignores the extra
            // ratio argument, so the same calls serve both product classes.
            string templateLoss = code.ProductClass == ProductClass.Options ? "止损价差{0}，预期亏损{1}元" : "止损价差{0}，预期亏损{1}元，百分比{2}";
            string templateProfit = code.ProductClass == ProductClass.Options ? "止盈价差{0}，预期盈利{1}元" : "止盈价差{0}，预期盈利{1}元，百分比{2}";

            string errorTipLoss = "止损触发价格不合理";
            string errorTipProfit = "止盈触发价格不合理";
            string mktOpenPriceTip = "{0}的损盈视具体成交价而定";
            string unSetting = "{0}未设置";
            // GetRealOpenOrderPrice maps empty text and NaN quotes to 0, so this exit is hit
            // mainly when a typed value parses as NaN.
            var openOrderPrice = GetRealOpenOrderPrice();
            if (double.IsNaN(openOrderPrice))
                return;

            string symbol = CurrentSymbol;
            // Margin comes from the window's account, or else from the first selected account of
            // the selector. With neither, the preview stops here.
            var marginAccount = SelectedAccount ?? _accountControl?.GetSelectedAccounts().FirstOrDefault();
            if (marginAccount == null)
                return;
            // Margin is fetched for the whole volume at the open price. The buy side then uses the
            // long margin and the sell side the short margin.
            MarginInfo margin = await marginAccount.GetMargin(symbol, openOrderPrice, vol);
            OrderSide orderSide = CondiOrderData.GetOrderSide(_cboDirect.SelectedItem.ToString());
            double marginPer = orderSide == OrderSide.Buy ? margin.MarginLong : margin.MarginShort;

            var stopOrderType = CondiOrderData.GetStopType(_cboStopOrder.SelectedItem.ToString());
            if (stopOrderType == StopOrderType.None)
                return;

            // With tracking active, a spread of 0 or less replaces the loss line with an error and
            // skips the rest.
            if (IsDynamicTrackWorked(out double trackUnit) && trackUnit <= 0)
            {
                _tbloss.Text = "回撤价差必须大于0";
                return;
            }

            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
                return;

            if (stopOrderType == StopOrderType.LimitPriceStopProfitAndLoss)
            {
                // The popup gets the side, open price, margin and volume before any values are
                // pushed, so its own figures use the same inputs.
                if (_stopPriceOtherInputControl != null)
                {
                    _stopPriceOtherInputControl.OpenOrderSide = orderSide;
                    _stopPriceOtherInputControl.OpenPrice = Convert.ToDouble(openOrderPrice);
                    _stopPriceOtherInputControl.CurrentMargin = marginPer;
                    _stopPriceOtherInputControl.Volume = vol;
                    _stopPriceOtherInputControl.SetConditionStyle(StopOrderType.LimitPriceStopProfitAndLoss);
                }

                // 下单类型为对手价或市价时，按市价对待
                OrderType orderType = TradeHelper.GetOrderType(_cboOrderType.Text);
                double stopLossPrice;
                if (!double.TryParse(_tbStopLossPrice.Text, out stopLossPrice))
                {
                    // An empty or unreadable loss price resets the popup's loss values, and only
                    // while it is attached to the loss box.
                    if (IsStopLossPrice())
                    {
                        _stopPriceOtherInputControl?.SetNullValue(false, false, StopType.StopLoss);
                    }
                    templateLoss = string.Format(unSetting, StopType.StopLoss.GetEnumDescription());
                }
                else if (orderType == OrderType.CPT || orderType == OrderType.LAST ||
                          orderType == OrderType.MKT || orderType == OrderType.LINE)
                {
                    // For CPT, LAST, MKT and LINE the loss line only says the result depends on
                    // the fill. Typed prices and OVER reach the calculation below.
                    templateLoss = string.Format(mktOpenPriceTip, orderType.GetDescription());
                }
                else
                {
                    // Buy example: open 3500, stop 3480, coefficient 10, volume 2 give priceDiff
                    // −20 and priceFloat −400. The line shows spread 20, loss 400 and −400 over
                    // the long margin as a percent. A stop at or above the open price shows the
                    // error tip instead.
                    double priceDiff = Math.Round(stopLossPrice - openOrderPrice, 2);
                    double priceFloat = priceDiff * VarietyManager.GetTradeCoefficient(code) * vol;

                    string marginRatio = string.Empty;
                    bool isError;
                    if (orderSide == OrderSide.Buy)
                    {
                        isError = priceDiff >= 0;
                        marginRatio = Flight.Base.Extension.Divide(priceFloat, marginPer, 0).FormatPercent("0.00");
                        templateLoss = isError ? errorTipLoss : string.Format(templateLoss, -priceDiff, Math.Round(-priceFloat, 2), marginRatio);
                    }
                    else
                    {
                        // Sell mirrors it: the stop must lie above the open price, and the signs
                        // are flipped so spread and loss appear positive.
                        isError = priceDiff <= 0;
                        marginRatio = Flight.Base.Extension.Divide(-priceFloat, marginPer, 0).FormatPercent("0.00");
                        templateLoss = isError ? errorTipLoss : string.Format(templateLoss, priceDiff, Math.Round(priceFloat, 2), marginRatio);
                    }
                    // The popup receives the spread and amount only while it sits under the loss
                    // price box.
                    if (IsStopLossPrice())
                    {
                        _stopPriceOtherInputControl?.SetValue((priceDiff).ToDecimal(), priceFloat, false, false, StopType.StopLoss);
                    }
                }
                _tbloss.Text = templateLoss;

                double stopProfitPrice;
                if (!double.TryParse(_tbStopProfitPrice.Text, out stopProfitPrice))
                {
                    if (IsStopProfitPrice())
                    {
                        _stopPriceOtherInputControl?.SetNullValue(true, true, StopType.StopProfit);
                    }
                    templateProfit = string.Format(unSetting, StopType.StopProfit.GetEnumDescription());
                }
                else if (orderType == OrderType.CPT || orderType == OrderType.LAST
                          || orderType == OrderType.MKT || orderType == OrderType.LINE)
                {
                    // For these order types the profit line is left blank.
                    templateProfit = "";
                }
                else
                {
                    // Buy example: open 3500, target 3530, coefficient 10, volume 1 give priceDiff
                    // 30 and priceFloat 300, and the ratio is 300 over the long margin. A target
                    // at or below the open price is an error; a sell reverses that test.
                    double priceDiff = Math.Round(stopProfitPrice - openOrderPrice, 2);
                    double priceFloat = priceDiff * VarietyManager.GetTradeCoefficient(code) * vol;

                    string marginRatio = string.Empty;
                    bool isError;
                    if (orderSide == OrderSide.Buy)
                    {
                        isError = priceDiff <= 0;
                        marginRatio = Flight.Base.Extension.Divide(priceFloat, marginPer, 0).FormatPercent("0.00");
                        templateProfit = isError ? errorTipProfit : string.Format(templateProfit, priceDiff, Math.Round(priceFloat, 2), marginRatio);
                    }
                    else
                    {
                        isError = priceDiff >= 0;
                        marginRatio = Flight.Base.Extension.Divide(-priceFloat, marginPer, 0).FormatPercent("0.00");
                        templateProfit = isError ? errorTipProfit : string.Format(templateProfit, -priceDiff, Math.Round(-priceFloat, 2), marginRatio);
                    }
                    if (IsStopProfitPrice())
                    {
                        _stopPriceOtherInputControl?.SetValue((priceDiff).ToDecimal(), priceFloat, true, true, StopType.StopProfit);
                    }
                }
                _tbprofit.Text = templateProfit;
            }
            // Tick mode: the spread is ticks × price step and does not depend on the open price,
            // so no order-type text check is needed.
            if (stopOrderType == StopOrderType.LimitPointStopProfitAndLoss)
            {
                double price;
                // A numeric order price lets the popup show amount and proportion; an order-type
                // text shows only the amount.
                if (double.TryParse(_cboOrderType.Text, out price))
                {
                    _stopPointOtherInputControl?.ShowAmountAndProportion();
                }
                else
                {
                    _stopPointOtherInputControl?.OnlyShowAmount();
                }
                if (_stopPointOtherInputControl != null)
                {
                    _stopPointOtherInputControl.OpenOrderSide = orderSide;
                    _stopPointOtherInputControl.OpenPrice = Convert.ToDouble(openOrderPrice);
                    _stopPointOtherInputControl.CurrentMargin = marginPer;
                    _stopPointOtherInputControl.Volume = vol;
                }
                int stopLossUnit;
                if (int.TryParse(_tbStopLossUnit.Text, out stopLossUnit))
                {
                    // Example: 5 ticks with step 0.2 give a spread of 1.0. With coefficient 10 and
                    // volume 3 the loss is 30, and the ratio is −30 over the margin; Divide yields
                    // 0 for a zero margin. Zero or negative ticks show the not-set text.
                    double priceDiff = stopLossUnit * variety.PriceStep;
                    double priceFloat = priceDiff * VarietyManager.GetTradeCoefficient(code) * vol;
                    string marginRatio = Flight.Base.Extension.Divide(-priceFloat, marginPer, 0).FormatPercent("0.00");
                    templateLoss = priceDiff <= 0 ? string.Format(unSetting, StopType.StopLoss.GetEnumDescription()) : string.Format(templateLoss, Math.Round(priceDiff, 2), Math.Round(priceFloat, 2), marginRatio);
                    _tbloss.Text = templateLoss;
                    if (IsStopLossPoint())
                    {
                        _stopPointOtherInputControl?.SetValue((priceDiff).ToDecimal(), priceFloat, false, false, StopType.StopLoss);
                    }
                }
                else
                {
                    if (IsStopLossPoint())
                    {
                        _stopPointOtherInputControl?.SetNullValue(false, false, StopType.StopLoss);
                    }
                    // An empty or unreadable tick box clears the line and, while attached, the
                    // popup's loss values.
                    _tbloss.Text = string.Empty;
                }
                int stopProfitUnit;
                if (int.TryParse(_tbStopProfitUnit.Text, out stopProfitUnit))
                {
                    double priceDiff = stopProfitUnit * variety.PriceStep;
                    double priceFloat = priceDiff * VarietyManager.GetTradeCoefficient(code) * vol;
                    // The profit ratio uses the positive amount, while the loss ratio above uses
                    // the negated one.
                    string marginRatio = Flight.Base.Extension.Divide(priceFloat, marginPer, 0).FormatPercent("0.00");
                    templateProfit = priceDiff <= 0 ? string.Format(unSetting, StopType.StopProfit.GetEnumDescription()) : string.Format(templateProfit, Math.Round(priceDiff, 2), Math.Round(priceFloat, 2), marginRatio);
                    _tbprofit.Text = templateProfit;
                    if (IsStopProfitPoint())
                    {
                        _stopPointOtherInputControl?.SetValue((priceDiff).ToDecimal(), priceFloat, true, true, StopType.StopProfit);
                    }
                }
                else
                {
                    if (IsStopProfitPoint())
                    {
                        _stopPointOtherInputControl?.SetNullValue(true, true, StopType.StopProfit);
                    }
                    _tbprofit.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// These four helpers tell which box a shared popup serves. They are false before the popup
        /// is first built.
        /// </summary>
        private bool IsStopLossPrice()
        {
            return _stopPricePopup != null && _stopPricePopup.PlacementTarget == _tbStopLossPrice;
        }

        private bool IsStopProfitPrice()
        {
            return _stopPricePopup != null && _stopPricePopup.PlacementTarget == _tbStopProfitPrice;
        }

        private bool IsStopLossPoint()
        {
            return _stopPointPopup != null && _stopPointPopup.PlacementTarget == _tbStopLossUnit;
        }

        private bool IsStopProfitPoint()
        {
            return _stopPointPopup != null && _stopPointPopup.PlacementTarget == _tbStopProfitUnit;
        }

        /// <summary>
        /// Returns the price that the stop previews treat as the open price. A typed number is used
        /// as is and empty text gives 0. The over-price text asks TradeHelper.GetOverPrice for the
        /// long or short side. Any other order type reads the quote price for that type and side.
        /// NaN from the quote paths becomes 0.
        /// </summary>
        private double GetRealOpenOrderPrice()
        {
            OrderSide orderSide = CondiOrderData.GetOrderSide(_cboDirect.SelectedItem.ToString());
            double openOrderPrice = 0;  //开仓价格
            double value;
            if (double.TryParse(_cboOrderType.Text, out value))
            {
                return value;
            }
            if (string.IsNullOrEmpty(_cboOrderType.Text))
            {
                return openOrderPrice;
            }
            else if (_cboOrderType.Text.Equals("超价"))
            {
                PosSide posSide = orderSide == OrderSide.Buy ? PosSide.Long : PosSide.Short;
                openOrderPrice = TradeHelper.GetOverPrice(new Code_F(CurrentSymbol), posSide);
            }
            else
            {
                var type = TradeHelper.GetOrderType(_cboOrderType.Text);
                QuoteManager.Instance.GetOrderQuote(CurrentSymbol, type, orderSide, out openOrderPrice);
            }

            if (double.IsNaN(openOrderPrice))
                openOrderPrice = 0;
            return openOrderPrice;
        }

        /// <summary>
        /// Shows or hides the single tick popup. The first show builds a PriceOtherInputControl for
        /// the current symbol, wires its events and wraps it in a bottom-placed NonTopmostPopup.
        /// Later calls only retarget it to the loss or profit tick box. Account and StopType are
        /// set only when the control is built.
        /// </summary>
        private void SetStopPointPopUp(bool isShow, StopType stopType = StopType.StopLoss)
        {
            if (isShow)
            {
                if (_stopPointPopup == null)
                {
                    _stopPointOtherInputControl = new PriceOtherInputControl(new Code_F(CurrentSymbol));
                    _stopPointOtherInputControl.TriggerPriceChanged += StopPointOtherInputControl_TriggerPriceChanged;
                    _stopPointOtherInputControl.SendCbasString += StopPointOtherInputControl_SendCbasString;
                    _stopPointOtherInputControl.Account = SelectedAccount;
                    _stopPointOtherInputControl.StopType = stopType;
                    _stopPointOtherInputControl.SetConditionStyle(StopOrderType.LimitPointStopProfitAndLoss);
                    Border border = new Border
                    {
                        BorderThickness = new Thickness(1),
                        Child = _stopPointOtherInputControl
                    };
                    border.SetBorderBrushKey(BrushKeys.T3);
                    _stopPointPopup = new NonTopmostPopup()
                    {
                        StaysOpen = true,
                        AllowsTransparency = true,
                        Placement = PlacementMode.Bottom,
                        Child = border,
                        HorizontalOffset = 1,
                        VerticalOffset = 1
                    };
                    // The popup is tied to the window that contains this control.
                    PopupHelper.SetPopupPlacementTarget(_stopPointPopup, Window.GetWindow(this));
                }
                if (stopType == StopType.StopLoss)
                {
                    _stopPointPopup.PlacementTarget = _tbStopLossUnit;
                }
                else
                {
                    _stopPointPopup.PlacementTarget = _tbStopProfitUnit;
                }
                // Focus moves to the window before opening. An already open popup just follows its
                // new target.
                if (!_stopPointPopup.IsOpen)
                {
                    Focus();
                    _stopPointPopup.IsOpen = true;
                }
            }
            else
            {
                if (_stopPointPopup != null && _stopPointPopup.IsOpen)
                {
                    _stopPointPopup.IsOpen = false;
                }
            }
        }
        /// <summary>
        /// Same build-once pattern for the price popup, with one difference: it opens only when the
        /// order price box holds a number. With an order-type text it stays closed.
        /// </summary>
        private void SetStopPricePopUp(bool isShow, StopType stopType = StopType.StopLoss)
        {
            if (isShow)
            {
                if (_stopPricePopup == null)
                {
                    _stopPriceOtherInputControl = new PriceOtherInputControl(new Code_F(CurrentSymbol));
                    _stopPriceOtherInputControl.TriggerPriceChanged += PriceOtherInputControl_TriggerPriceChanged;
                    _stopPriceOtherInputControl.SendCbasString += StopPriceOtherInputControl_SendCbasString;
                    _stopPriceOtherInputControl.Account = SelectedAccount;
                    _stopPriceOtherInputControl.StopType = stopType;
                    _stopPriceOtherInputControl.SetConditionStyle(StopOrderType.LimitPriceStopProfitAndLoss);
                    Border border = new Border
                    {
                        BorderThickness = new Thickness(1),
                        Child = _stopPriceOtherInputControl
                    };
                    border.SetBorderBrushKey(BrushKeys.T3);
                    _stopPricePopup = new NonTopmostPopup()
                    {
                        StaysOpen = true,
                        AllowsTransparency = true,
                        Placement = PlacementMode.Bottom,
                        Child = border,
                        HorizontalOffset = 1,
                        VerticalOffset = 1
                    };
                    PopupHelper.SetPopupPlacementTarget(_stopPricePopup, Window.GetWindow(this));
                }
                if (stopType == StopType.StopLoss)
                {
                    _stopPricePopup.PlacementTarget = _tbStopLossPrice;
                }
                else
                {
                    _stopPricePopup.PlacementTarget = _tbStopProfitPrice;
                }
                if (!_stopPricePopup.IsOpen)
                {
                    double price;
                    if (double.TryParse(_cboOrderType.Text, out price))
                    {
                        Focus();
                        _stopPricePopup.IsOpen = true;
                    }
                    else
                    {
                        _stopPricePopup.IsOpen = false;
                    }
                }
            }
            else
            {
                if (_stopPricePopup != null && _stopPricePopup.IsOpen)
                {
                    _stopPricePopup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Tracking from the price popup is labelled by the box it is attached to. Nothing is sent
        /// before the popup exists.
        /// </summary>
        private void StopPriceOtherInputControl_SendCbasString(PriceOtherInputControl control, string action)
        {
            if (_stopPricePopup == null)
            {
                return;
            }
            if (_stopPricePopup.PlacementTarget == _tbStopProfitPrice)
            {
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "止盈触发价", action);
            }
            else
            {
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "止损触发价", action);
            }
        }

        /// <summary>
        /// Tick-popup tracking is labelled loss when attached to the loss tick box and profit
        /// otherwise.
        /// </summary>
        private void StopPointOtherInputControl_SendCbasString(PriceOtherInputControl control, string action)
        {
            if (_stopPointPopup == null)
            {
                return;
            }
            if (_stopPointPopup.PlacementTarget == _tbStopLossUnit)
            {
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "止损跳点", action);
            }
            else
            {
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "止盈跳点", action);
            }
        }
        /// <summary>
        /// Account or group changes re-run the open-trigger and reverse checks, both of which read
        /// the selector.
        /// </summary>
        private void AccountControl_SelectorChanged(MultiAccountsControl accountsControl)
        {
            UpdateCkbOpenTradeIsEnable();
            SetReverseVisible();
        }
        /// <summary>
        /// Tracking-only handlers like this one report the user action with the current symbol's
        /// product class and change no form state.
        /// </summary>
        private void CboExpire_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "有效期限", "设置");
        }

        private void TbPriceUnit_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "跳点数", "设置");
        }

        private void TbTriggerVol_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "手数", "设置");
        }

        private void CboLastPriceIf_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sends the chosen operator text with the event.
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "最新价方向", _cboLastPriceIf.SelectedItem.ToString());
        }

        private void SearchBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "合约代码", "输入");
        }

        private void BindEvents()
        {
            // Edits to stop prices, ticks or the track spread re-validate the stop settings and
            // may disable submit. The dynamic-track box toggles the spread box.
            _cbDynamicTrack.Checked += OnDynamicTrackChecked;
            _cbDynamicTrack.Unchecked += OnDynamicTrackUnChecked;
            _tbStopLossPrice.TextChanged += OnTbStopOrderPriceTextChanged;
            _tbStopProfitPrice.TextChanged += OnTbStopOrderPriceTextChanged;
            _tbStopLossUnit.TextChanged += OnTbStopOrderPriceTextChanged;
            _tbStopProfitUnit.TextChanged += OnTbStopOrderPriceTextChanged;
            _txtTrackUnit.TextChanged += OnTbStopOrderPriceTextChanged;
        }
        private void OnDynamicTrackChecked(object sender, RoutedEventArgs e)
        {
            _txtTrackUnit.IsEnabled = true;
            // Focus moves to the spread box so it can be typed into at once.
            _txtTrackUnit.Focus();
        }

        private void OnDynamicTrackUnChecked(object sender, RoutedEventArgs e)
        {
            _txtTrackUnit.IsEnabled = false;
        }
        private void QuestionButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the usage help in an embedded browser window that Esc closes.
            var browserWindow = new CefBrowserWindow("https://help.vendor.example/special/condition-order.shtml?devicetype=pc", "Product.ConditionDescription");
            browserWindow.EnableEscapeQuit();
            browserWindow.SetTitleContent("条件单使用说明");
            browserWindow.Show();
        }

        /// <summary>
        /// 做一个记忆的功能，下次打开时保持原来的条件类型不变
        /// </summary>
        private void LoadLastUI()
        {
            // CurrentConditionType is static, so the type chosen last in any instance carries
            // over. Price needs no work because the price radio starts checked.
            if (CurrentConditionType == ConditionType.Price)
            {
                return;
            }
            if (CurrentConditionType == ConditionType.TimeAdded)
            {
                // The additional-price box is checked before the time radio so that
                // RdoCondiType_Checked reads it and keeps TimeAdded. An OpenTradeTime value ends
                // as a plain time condition here.
                _chkAddPrice.IsChecked = true;
            }
            _rdoCondiTypeTime.IsChecked = true;
        }

        private void Instance_OnLockCodeEvent(bool isLock)
        {
            // Lock events change the search box only while creating; in modify or activate mode it
            // stays disabled.
            if (_operateType != SetCondOrderType.Add)
                return;
            _searchBox.IsEnabled = !isLock;
        }

        /// <summary>
        /// Builds a hint panel for the time box: Tab moves between hour, minute and second, and the
        /// mouse wheel steps the hovered field.
        /// </summary>
        private UIElement MakeTimeSpanAskContent()
        {
            var border = new Border { BorderThickness = new Thickness(1) };
            border.SetBorderBrushKey(BrushKeys.L1);
            border.SetBackgroundKey(BrushKeys.F1);
            var dockPanel = new DockPanel { Margin = new Thickness(16, 12, 0, 0) };
            TextBlock title = new TextBlock { Text = "时间输入框快捷操作" };
            title.SetResourceReference(FontSizeProperty, FontKeys.Normal);
            title.SetForegroundKey(BrushKeys.T1);

            TextBlock textBlock = new TextBlock { Text = "1.按Tab键，可切换时/分/秒输入框", Margin = new Thickness(0, 9, 0, 5) };
            TextBlock textBlock2 = new TextBlock { Text = "2.悬停时/分/秒，鼠标滚轮支持上下加减", Margin = new Thickness(0, 0, 0, 5) };
            textBlock.SetForegroundKey(BrushKeys.DataUnchanged);
            textBlock2.SetForegroundKey(BrushKeys.DataUnchanged);
            dockPanel.AddChildFLight(title, Dock.Top);
            dockPanel.AddChildFLight(textBlock, Dock.Top);
            dockPanel.AddChildFLight(textBlock2, Dock.Top);
            border.Child = dockPanel;
            return border;
        }

        /// <summary>
        /// async void handler. When IsOnStartTime is false for the chosen time, or the open trigger
        /// is checked, the warning popup is hidden. Otherwise a warning popup is built once and
        /// opened under the picker.
        /// </summary>
        private async void TimeSpanPicker_TimeChanged(TimeSpan obj)
        {
            if (!await TradeTimeServer.IsOnStartTime(new Code_F(CurrentSymbol), obj) || _chkTradeOpen.IsChecked == true)
            {
                if (timePopup != null)
                {
                    timePopup.IsOpen = false;
                }
                return;
            }
            if (timePopup == null)
            {
                var textBlock = new TextBlock { Text = "该时间点下条件单可能出现委托失败的情况" };
                var backColor = Theme.SolidColorBrushes[BrushKeys.Blue3].Color;
                var borderColor = Theme.Brushes[BrushKeys.Blue4];
                var foreColor = Theme.SolidColorBrushes[BrushKeys.Blue3];
                // Built once; later calls only reopen it. StaysOpen false lets WPF close it on an
                // outside click.
                timePopup = new TopMostPopup(textBlock, backColor, borderColor, foreColor) { Focusable = true };
                timePopup.PlacementTarget = _timeSpanPicker;
                timePopup.Topmost = false;
                timePopup.IsActiovePop = false;
                timePopup.StaysOpen = false;
            }
            timePopup.IsOpen = true;
        }

        /// <summary>
        /// Switching type swaps the price and time rows and the protection and additional-price
        /// rows. It stores the type in the static CurrentConditionType and reloads the order types
        /// allowed for that type.
        /// </summary>
        private void RdoCondiType_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == _rdoCondiTypePrice)
            {
                _panelPriceCondition.Visibility = Visibility.Visible;
                _panelTimeCondition.Visibility = Visibility.Collapsed;
                //价格条件单，隐藏附加价格
                _panelPriceLimit.Visibility = Visibility.Visible;
                _panelAddPrice.Visibility = Visibility.Collapsed;
                CurrentConditionType = ConditionType.Price;
                _cboOrderType.UpdateOrderTypeList(CondiOrderData.GetOrderTypes(CurrentConditionType));
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "价格条件单", "选择");
            }
            else if (sender == _rdoCondiTypeTime)
            {
                _panelPriceCondition.Visibility = Visibility.Collapsed;
                _panelTimeCondition.Visibility = Visibility.Visible;

                _panelPriceLimit.Visibility = Visibility.Collapsed;
                _panelAddPrice.Visibility = Visibility.Visible;
                // A time condition with the additional-price box checked becomes TimeAdded;
                // otherwise it is Time.
                CurrentConditionType = _chkAddPrice.IsChecked == true ? ConditionType.TimeAdded : ConditionType.Time;
                _cboOrderType.UpdateOrderTypeList(CondiOrderData.GetOrderTypes(CurrentConditionType));
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "时间条件单", "选择");
            }
            // CheckStopOrderPrice returns early for time conditions after clearing the error, so
            // switching to time removes any stop error left from price mode.
            CheckStopOrderPrice();
            SetReverseVisible();
        }

        private void LoadConfig()
        {
            var code = new Code_F(CurrentSymbol);

            var cboType_Config = AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.CondiDefaultOrderType, code.ProductClass);
            // The saved default order type is applied only when it matches one of the box's types;
            // unknown values leave the current text.
            foreach (var ot in _cboOrderType.OrderTypes)
            {
                if (ot.GetDescription() == cboType_Config)
                    _cboOrderType.Text = cboType_Config;
            }

            var condiExpire = AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.CondiExpire, code.ProductClass);
            // The saved expiry text selects the matching item, or the last item when none matches.
            UpdateCboExpire(condiExpire);

            var priceLimitEnabled = AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.CondiPriceLimitEnabled, code.ProductClass);
            _chkPriceLimit.IsChecked = priceLimitEnabled;
            // The saved tick count is read only when protection is enabled; otherwise the box
            // keeps 1.
            if (priceLimitEnabled)
            {
                var priceLimitUnit_Config = AppService.ConfigAccessor.GetTradeSettingProperty<int>(s => s.CondiPriceLimitUnit, code.ProductClass);
                _tbPriceUnit.Text = priceLimitUnit_Config.ToString();
            }

            // Runs the order-type handler once so the protection controls' enabled state matches
            // the loaded text.
            CboOrderType_TextChanged(_cboOrderType.Text);
        }

        private void CboOrderType_TextChanged(string obj)
        {
            double price;
            // A typed price, MKT or OVER disables protection and its tick box; any other order
            // type enables both.
            if (double.TryParse(obj, out price)
                || CondiOrderData.GetOrderType(obj) == OrderType.MKT
                || CondiOrderData.GetOrderType(obj) == OrderType.OVER)
            {
                _chkPriceLimit.IsEnabled = false;
                _tbPriceUnit.IsEnabled = false;
            }
            else
            {
                _chkPriceLimit.IsEnabled = true;
                _tbPriceUnit.IsEnabled = true;
            }

            CheckStopOrderPrice();

            double value;
            // Tracking fires only for order-type text: numbers, empty text and text containing '-'
            // are skipped.
            if (!double.TryParse(obj, out value) && !string.IsNullOrEmpty(obj) && !obj.Contains("-"))
            {
                var code = new Code_F(CurrentSymbol);
                CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, code.ProductClass.GetEnumDescription(), "条件单", "价格类型", obj);
            }
        }

        private void ChkPriceLimit_Unchecked(object sender, RoutedEventArgs e)
        {
            _tbPriceUnit.IsEnabled = false;
            // The spread hint is hidden while protection is off and shown again by the Checked
            // handler.
            _txtPriceUnit.Visibility = Visibility.Collapsed;
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "价格保护", "取消勾选");
        }

        private void ChkPriceLimit_Checked(object sender, RoutedEventArgs e)
        {
            _tbPriceUnit.IsEnabled = true;
            _txtPriceUnit.Visibility = Visibility.Visible;

            int priceUnit;
            // The hint is refreshed from the current tick count when protection is turned on.
            if (int.TryParse(_tbPriceUnit.Text, out priceUnit))
            {
                SetPriceUnit(priceUnit);
            }
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "条件单", "价格保护", "勾选");
        }

        private void ChkTradeOpen_UnChecked(object sender, RoutedEventArgs e)
        {
            // Undoing the open trigger unlocks the picker, additional price and expiry, and resets
            // the picker to the local time of day.
            SetReverseVisible();
            _timeSpanPicker.IsEnabled = true;
            _chkAddPrice.IsEnabled = true;
            _cboExpire.IsEnabled = true;
            _isTradeOpen = false;
            _timeSpanPicker.TimeSpan = DateTime.Now.TimeOfDay;
        }

        private async void ChkTradeOpen_Checked(object sender, RoutedEventArgs e)
        {
            // Reverse orders cannot use the open trigger. The box is unchecked again with a tip,
            // and that raises ChkTradeOpen_UnChecked.
            if ((((_cboOffest.SelectedItem as ComboBoxItem)?.Content).ToString()) == REVERSE_NAME)
            {
                _chkTradeOpen.IsChecked = false;
                MessageTipWindowShow.GlobalTipShow("开盘触发条件单不支持反手操作", "GeometryGroup.Warning");
                return;
            }
            SetReverseVisible();
            _timeSpanPicker.IsEnabled = false;
            // The additional price is cleared and locked and the expiry is forced to the permanent
            // item, so an open-trigger order is submitted without those choices.
            _chkAddPrice.IsChecked = false;
            _chkAddPrice.IsEnabled = false;
            _cboExpire.IsEnabled = false;
            _isTradeOpen = true;
            foreach (var item in _cboExpire.Items)
            {
                if (item.ToString() == "永久有效")
                {
                    _cboExpire.SelectedItem = item;
                    break;
                }
            }
            // Moves the picker to the next open; the tracking call is sent after this completes.
            await SetOpenTradeTimeAsync();
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, new Code_F(CurrentSymbol).ProductClass.GetEnumDescription(), "创建", "时间条件单", "开盘触发", "设置");
        }

        private void TbPriceUnit_ValueChanged(int obj)
        {
            // After this, SetPriceUnit writes the spread for the value whenever the variety is
            // known.
            if (obj <= 0)
            {
                _txtPriceUnit.Text = "";
            }
            SetPriceUnit(obj);
        }

        /// <summary>
        /// Shows the spread equal to the tick count: 3 ticks with step 0.2 give 0.6, rounded to
        /// three decimals. An unknown variety leaves the text as it was.
        /// </summary>
        private void SetPriceUnit(int priceStep)
        {
            var code = new Code_F(CurrentSymbol);
            if (VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                _txtPriceUnit.Text = $"折合价差{Math.Round(variety.PriceStep * priceStep, 3)}";
            }
        }

        private void ChkAddPrice_Unchecked(object sender, RoutedEventArgs e)
        {
            _cboAddPriceOperate.IsEnabled = false;
            _tbAddPriceValue.IsEnabled = false;
            // 附加价格的类型变为时间条件单
            CurrentConditionType = ConditionType.Time;
        }

        private void ChkAddPrice_Checked(object sender, RoutedEventArgs e)
        {
            _cboAddPriceOperate.IsEnabled = true;
            _tbAddPriceValue.IsEnabled = true;
            // 类型变为附加价格的时间条件单
            CurrentConditionType = ConditionType.TimeAdded;
        }

        private void CboDirect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change of side changes where a stop is valid, so validation runs first.
            // SetStopOrderUI then recomputes default stop values for the new side.
            CheckStopOrderPrice();
            SetStopOrderUI();
            var code = new Code_F(CurrentSymbol);
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, code.ProductClass.GetEnumDescription(), "条件单", "买卖方向", _cboDirect.SelectedItem.ToString());
        }

        private void CboOffest_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any offset change resets the stop mode to its first item, and stops can be chosen
            // only with the open offset.
            _cboStopOrder.SelectedIndex = 0;
            _cboStopOrder.IsEnabled = (((_cboOffest.SelectedItem as ComboBoxItem)?.Content).ToString() == "开仓");
            var code = new Code_F(CurrentSymbol);
            CbasCenter.SendCbas(4096, FKeyInput.Click, FMouseInput.Left, code.ProductClass.GetEnumDescription(), "条件单", "开平方向", (((_cboOffest.SelectedItem as ComboBoxItem)?.Content).ToString()));
        }

        private void CboStop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Panels are switched and defaults filled before validating and refreshing the
            // preview, so both see the new values.
            SetStopOrderUI();
            CheckStopOrderPrice();
            UpdateExpected();
        }

        /// <summary>
        /// Spinning an empty stop price box seeds it with the trigger price. A box that already
        /// holds a number is left to the spin itself.
        /// </summary>
        private void TbStopOrderPrice_UpDownClick(FlightTextBoxWithUpDown tb, bool isUp)
        {
            double val;
            if (double.TryParse(tb.Text, out val))
            {
                return;
            }
            if (double.TryParse(_tbTriggerPrice.Text, out val))
            {
                tb.Text = _tbTriggerPrice.Text;
            }
        }

        /// <summary>
        /// Spinning an empty track box seeds it with one price step of the variety.
        /// </summary>
        private void TbTrackUnit_UpDownClick(FlightTextBoxWithUpDown tb, bool isUp)
        {
            if (string.IsNullOrEmpty(tb.Text))
            {
                var code = new Code_F(CurrentSymbol);
                if (VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
                {
                    tb.Text = (variety.PriceStep * 1).ToString();
                }
            }
        }

        private void TbTriggerPrice_ValueChanged(double obj)
        {
            CheckStopOrderPrice();
        }

        private void OnTbStopOrderPriceTextChanged(object sender, TextChangedEventArgs e)
        {
            CheckStopOrderPrice();
        }

        /// <summary>
        /// Validates the stop settings against the order and disables submit on failure. It first
        /// clears the error and enables submit, so every call starts from a valid state. Time
        /// conditions and the no-stop mode are not checked. The reference price is the typed order
        /// price, else the trigger price, else 0.
        /// </summary>
        private void CheckStopOrderPrice()
        {
            _txtErrorMsg.Text = "";
            _btnSubimt.IsEnabled = true;
            if (_rdoCondiTypeTime.IsChecked == true)
            {
                return;
            }

            if (CondiOrderData.GetStopType(_cboStopOrder.SelectedItem.ToString()) == StopOrderType.None)
            {
                return;
            }

            OrderSide orderSide = CondiOrderData.GetOrderSide(_cboDirect.SelectedItem.ToString());
            double triggerPrice = 0;
            if (!double.TryParse(_cboOrderType.Text, out triggerPrice))
            {
                double.TryParse(_tbTriggerPrice.Text, out triggerPrice);
            }
            var stopType = CondiOrderData.GetStopType(_cboStopOrder.SelectedItem.ToString());
            if (stopType == StopOrderType.LimitPriceStopProfitAndLoss)
            {
                double stopLossPrice;
                // Buy example with reference 3500: a stop loss of 3500 or more, or a take-profit
                // of 3500 or less, is rejected; a sell reverses both. Empty or negative boxes are
                // skipped. When both legs fail, the profit message is the one shown.
                if (double.TryParse(_tbStopLossPrice.Text, out stopLossPrice) && stopLossPrice >= 0)
                {
                    if (orderSide == OrderSide.Buy && stopLossPrice >= triggerPrice
                        || orderSide == OrderSide.Sell && stopLossPrice <= triggerPrice)
                    {
                        _txtErrorMsg.Text = "止损触发价设置不合理";
                        _btnSubimt.IsEnabled = false;
                    }
                }
                double stopProfitPrice;
                if (double.TryParse(_tbStopProfitPrice.Text, out stopProfitPrice) && stopProfitPrice >= 0)
                {
                    if (orderSide == OrderSide.Buy && stopProfitPrice <= triggerPrice
                        || orderSide == OrderSide.Sell && stopProfitPrice >= triggerPrice)
                    {
                        _txtErrorMsg.Text = "止盈触发价设置不合理";
                        _btnSubimt.IsEnabled = false;
                    }
                }
            }
            else if (stopType == StopOrderType.LimitPointStopProfitAndLoss)
            {
                int lossTicks;
                // Only parsed tick counts of 0 or less fail; an empty box means that leg is off.
                if (int.TryParse(_tbStopLossUnit.Text, out lossTicks) && lossTicks <= 0)
                {
                    _txtErrorMsg.Text = "止损跳点设置不合理";
                    _btnSubimt.IsEnabled = false;
                }
                int profitTicks;
                if (int.TryParse(_tbStopProfitUnit.Text, out profitTicks) && profitTicks <= 0)
                {
                    _txtErrorMsg.Text = "止盈跳点设置不合理";
                    _btnSubimt.IsEnabled = false;
                }
            }
            else if (stopType == StopOrderType.DynamicTracing)
            {
                // Dynamic tracing needs a positive spread, and empty text fails too.
                if (!(double.TryParse(_txtTrackUnit.Text, out double trackUnit)) || trackUnit <= 0)
                {
                    _txtErrorMsg.Text = "动态追踪价差设置不合理";
                    _btnSubimt.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Shows the panel for the chosen stop mode by its display text. For the three active modes
        /// it also fills defaults from the variety's stop points, overwriting values already typed
        /// in those boxes. Text that matches no case changes nothing.
        /// </summary>
        private void SetStopOrderUI()
        {
            string type = (_cboStopOrder.SelectedItem.ToString());
            switch (type)
            {
                case "不设置":
                    _stackTriggerPointInput.Visibility = Visibility.Collapsed;
                    _stackTriggerPriceInput.Visibility = Visibility.Collapsed;
                    _stackStopLossText.Visibility = Visibility.Collapsed;
                    _stackDynamicTrack.Visibility = Visibility.Collapsed;
                    break;
                case "限价止损止盈":
                    _stackTriggerPointInput.Visibility = Visibility.Visible;
                    _stackStopLossText.Visibility = Visibility.Visible;
                    _stackTriggerPriceInput.Visibility = Visibility.Collapsed;
                    _stackDynamicTrack.Visibility = Visibility.Collapsed;
                    InitStopOrderPoint();
                    break;
                case "指定价格止损止盈":
                    _stackTriggerPriceInput.Visibility = Visibility.Visible;
                    _stackStopLossText.Visibility = Visibility.Visible;
                    _stackDynamicTrack.Visibility = Visibility.Collapsed;
                    _stackTriggerPointInput.Visibility = Visibility.Collapsed;
                    InitStopOrderPrice();
                    break;
                case "动态追踪":
                    _stackDynamicTrack.Visibility = Visibility.Visible;
                    _stackStopLossText.Visibility = Visibility.Collapsed;
                    _stackTriggerPriceInput.Visibility = Visibility.Collapsed;
                    _stackTriggerPointInput.Visibility = Visibility.Collapsed;
                    InitDynamicTrack();
                    break;
            }
        }
        private void SearchBox_CodeChanged(Code_F code)
        {
            // Ignores repeats of the current symbol and every change outside create mode.
            if (code == null || code.InstrumentId == CurrentSymbol)
                return;

            if (_operateType != SetCondOrderType.Add)
                return;

            // Setting CurrentSymbol first lets ResettingControl, RestoreDefaultVolumn and
            // SetPriceUnit read the new symbol.
            CurrentSymbol = code.InstrumentId;
            ResettingControl();
            int unit;
            if (_tbPriceUnit.IsEnabled)
            {
                if (int.TryParse(_tbPriceUnit.Text, out unit))
                {
                    SetPriceUnit(unit);
                }
            }
            // Existing popups and all price boxes are pointed at the new code so tick sizes and
            // validation follow it.
            if (_stopPriceOtherInputControl != null)
            {
                _stopPriceOtherInputControl.CurrentCode = code;
            }
            if (_stopPointOtherInputControl != null)
            {
                _stopPointOtherInputControl.CurrentCode = code;
            }
            _cboOrderType.CurrentCode = code;
            _tbTriggerPrice.VarietyCode = code.GetVarietyCode();
            _tbAddPriceValue.VarietyCode = code.GetVarietyCode();
            _tbStopLossPrice.VarietyCode = code.GetVarietyCode();
            _tbStopProfitPrice.VarietyCode = code.GetVarietyCode();
            _txtTrackUnit.VarietyCode = code.GetVarietyCode();

            // A cached quote seeds the trigger price and stop defaults at once; otherwise the
            // quote callback does it later.
            if (QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out var quote))
            {
                var lastPx = double.IsNaN(quote.LastPrice) ? 0 : quote.LastPrice;
                _tbTriggerPrice.Text = lastPx.ToString();
                _triggerPriceInited = true;
                SetStopOrderUI();
                UpdateQuoteUI(quote);
                _tbAddPriceValue.Text = _tbTriggerPrice.Text;
            }
            else
            {
                // The old subscription is dropped. No new one is made when the code equals the
                // user's main code.
                QuoteManager.Instance.QuoteRequestUnSub(_quoteSubID);
                if (code != UserManager.Current.MainCode)
                {
                    _quoteSubID = QuoteManager.Instance.InstanceID;
                    QuoteManager.Instance.QuoteRequestSub(_quoteSubID, new List<Code_F> { code }, QuoteManger_ReadyDataed);
                }
            }
            // 设置交易品种后更新开盘触发
            if (CurrentConditionType == ConditionType.Price)
            {
                return;
            }
            // For time conditions the start-time warning is re-evaluated for the new symbol.
            TimeSpanPicker_TimeChanged(_timeSpanPicker.TimeSpan);
        }

        /// <summary>
        /// Clears the trigger, stop and additional prices, sets both tick boxes to 1 and restores
        /// the default volume. _triggerPriceInited is cleared so the next quote refills the trigger
        /// price.
        /// </summary>
        private void ResettingControl()
        {
            _triggerPriceInited = false;
            _tbTriggerPrice.Text = "";
            _tbStopProfitUnit.Text = "1";
            _tbStopLossUnit.Text = "1";
            _tbStopLossPrice.Text = "";
            _tbStopProfitPrice.Text = "";
            _tbAddPriceValue.Text = "";
            RestoreDefaultVolumn();
        }
        /// <summary>
        /// Uses the configured lots for the variety type and product class. An unknown variety or
        /// an empty setting gives 1.
        /// </summary>
        private void RestoreDefaultVolumn()
        {
            string defVolumn = string.Empty;
            var code = new Code_F(CurrentSymbol);
            if (VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                defVolumn = SettingManager.Instance.GetLotsByVariety(variety.Type, code.ProductClass);
            }

            _tbTriggerVol.Text = defVolumn.Length > 0 ? defVolumn : "1";
        }

        /// <summary>
        /// Clicking a quote label copies its number into a focused box. In price-stop mode a
        /// focused stop price box wins; otherwise a focused order price box; otherwise the trigger
        /// price. Labels showing "--" do nothing.
        /// </summary>
        private void TxtPrice_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            var txt = sender as TextBlock;
            if (txt == null)
                return;

            double val;
            if (!double.TryParse(txt.Text, out val))
                return;
            if (CondiOrderData.GetStopType(_cboStopOrder.SelectedItem.ToString()) == StopOrderType.LimitPriceStopProfitAndLoss)
            {
                if (_tbStopLossPrice.IsFocused)
                {
                    _tbStopLossPrice.Text = val.ToString();
                    return;
                }
                if (_tbStopProfitPrice.IsFocused)
                {
                    _tbStopProfitPrice.Text = val.ToString();
                    return;
                }
            }
            if (_cboOrderType.IsFocused)
            {
                _cboOrderType.Text = val.ToString();
                return;
            }
            _tbTriggerPrice.Text = txt.Text;
            _triggerPriceInited = true;
        }

        /// <summary>
        /// Default stop prices sit a configured number of ticks away from the trigger price. Buy
        /// example: trigger 3500, step 1, loss 10 and profit 20 ticks give 3490 and 3520; a sell
        /// gives 3510 and 3480. Zero points leave a box empty.
        /// </summary>
        private void InitStopOrderPrice()
        {
            double triggerPx;
            if (!double.TryParse(_tbTriggerPrice.Text, out triggerPx))
                return;

            var code = new Code_F(CurrentSymbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
                return;

            OrderSide orderSide = CondiOrderData.GetOrderSide(_cboDirect.SelectedItem.ToString());
            int lossPoint, profitPoint;
            // Only the out values are used here; the returned bool is not checked.
            StopLossOpenOperate.TryGetVarietyStopPoint(code, out lossPoint, out profitPoint);
            if (lossPoint > 0)
            {
                _tbStopLossPrice.Text = (orderSide == OrderSide.Buy ? triggerPx - variety.PriceStep * lossPoint : triggerPx + variety.PriceStep * lossPoint).ToString();
            }
            else
            {
                _tbStopLossPrice.Text = "";
            }
            if (profitPoint > 0)
            {
                _tbStopProfitPrice.Text = (orderSide == OrderSide.Buy ? triggerPx + variety.PriceStep * profitPoint : triggerPx - variety.PriceStep * profitPoint).ToString();
            }
            else
            {
                _tbStopProfitPrice.Text = "";
            }
        }

        /// <summary>
        /// Tick-mode defaults: the configured loss and profit points, with an empty box where a
        /// point count is not positive. An unknown variety leaves both boxes untouched.
        /// </summary>
        private void InitStopOrderPoint()
        {
            int lossPoint, profitPoint;
            var code = new Code_F(CurrentSymbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
                return;
            StopLossOpenOperate.TryGetVarietyStopPoint(code, out lossPoint, out profitPoint);
            _tbStopLossUnit.Text = lossPoint > 0 ? lossPoint.ToString() : "";
            _tbStopProfitUnit.Text = profitPoint > 0 ? profitPoint.ToString() : "";
        }

        /// <summary>
        /// Default track spread is loss points × price step; 10 points at a 0.5 step give 5. No
        /// positive point count leaves the box empty.
        /// </summary>
        private void InitDynamicTrack()
        {
            var code = new Code_F(CurrentSymbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                return;
            }
            if (StopLossOpenOperate.TryGetVarietyStopPoint(code, out int lossPoint, out int _) && lossPoint > 0)
            {
                _txtTrackUnit.Text = (variety.PriceStep * lossPoint).ToString();
            }
            else
            {
                _txtTrackUnit.Text = "";
            }
        }
        #endregion

        #region 外部参数，如果要修改条件单使用的参数
        /// <summary>
        /// Fills the form from an existing order and switches it to modify or activate mode. The
        /// symbol is locked, and only the radio of the order's condition kind stays enabled.
        /// </summary>
        public void LoadData(CondiOrderInfo condiOrder, SetCondOrderType operateType = SetCondOrderType.Modify)
        {
            _tbTitle.Text = operateType == SetCondOrderType.Active ? "激活条件单" : "修改条件单";
            _btnSubimt.Content = operateType == SetCondOrderType.Active ? "激活" : "修改";
            CurrentSymbol = condiOrder.Symbol;

            Code_F code = new Code_F(condiOrder.Symbol);
            _searchBox.Text = code.DisplayCode;
            _searchBox.IsEnabled = false;
            _rdoCondiTypePrice.IsEnabled = condiOrder.ConditionType == ConditionType.Price;
            _rdoCondiTypeTime.IsEnabled = condiOrder.ConditionType == ConditionType.Time || condiOrder.ConditionType == ConditionType.TimeAdded || condiOrder.ConditionType == ConditionType.OpenTradeTime;
            _rdoCondiTypePrice.IsChecked = condiOrder.ConditionType == ConditionType.Price;
            _rdoCondiTypeTime.IsChecked = condiOrder.ConditionType == ConditionType.Time || condiOrder.ConditionType == ConditionType.TimeAdded || condiOrder.ConditionType == ConditionType.OpenTradeTime;
            if (condiOrder.ConditionType == ConditionType.Price)
            {
                // Price conditions store the operator in the first two characters and the price
                // after them: "<=3500" gives "<=" and "3500". This is the format BtnSubmit_Click
                // writes.
                var ifFlag = condiOrder.Condition.Substring(0, 2);
                var lastPx = condiOrder.Condition.Substring(2);
                _cboLastPriceIf.SelectedItem = ifFlag;
                _tbTriggerPrice.Text = lastPx;
                _triggerPriceInited = true;
            }
            else if (condiOrder.ConditionType == ConditionType.Time)
            {
                DateTime time;
                // A time that does not parse falls back to now.
                if (!DateTime.TryParse(condiOrder.Condition, out time))
                {
                    time = DateTime.Now;
                }
                _timeSpanPicker.TimeSpan = new TimeSpan(time.Hour, time.Minute, time.Second);
            }
            else if (condiOrder.ConditionType == ConditionType.TimeAdded)
            {
                DateTime time;
                if (!DateTime.TryParse(condiOrder.Condition, out time))
                {
                    time = DateTime.Now;
                }
                _timeSpanPicker.TimeSpan = new TimeSpan(time.Hour, time.Minute, time.Second);
                _chkAddPrice.IsChecked = true;
                // ConditionAdded uses the same two-character operator prefix as a price condition.
                var ifFlag = condiOrder.ConditionAdded.Substring(0, 2);
                var lastPx = condiOrder.ConditionAdded.Substring(2);
                _cboAddPriceOperate.SelectedItem = ifFlag;
                _tbAddPriceValue.Text = lastPx;
            }
            else if (condiOrder.ConditionType == ConditionType.OpenTradeTime)
            {
                // Checking the open-trigger box runs its handler, which locks the picker and
                // computes the next open time.
                _chkTradeOpen.IsChecked = true;
            }
            _cboDirect.SelectedItem = CondiOrderData.GetOrderSide(condiOrder.OrderSide);
            if (condiOrder.IsReverse)
            {
                // Index 2 is the reverse entry, the same index SetReverseVisible enables or
                // disables.
                _cboOffest.SelectedIndex = 2;
            }
            else
            {
                _cboOffest.SelectedIndex = condiOrder.Offset == Offset.Open ? 0 : 1;
            }
            // OrderType None with a non-zero price means a typed price, the form BtnSubmit_Click
            // produces for numeric text; otherwise the order-type text is restored.
            if (condiOrder.OrderType == OrderType.None && condiOrder.OrderPrice != 0)
            {
                _cboOrderType.Text = condiOrder.OrderPrice.ToString();
            }
            else
            {
                _cboOrderType.SetOrderTypePrice(condiOrder.OrderType);
            }
            _tbTriggerVol.Text = condiOrder.Volume.ToString();
            _oldVolume = condiOrder.Volume;
            // Protection counts as on when the stored tick count is positive; the stored count is
            // shown only then.
            _chkPriceLimit.IsChecked = condiOrder.PriceLimitUnit > 0;
            _tbPriceUnit.IsEnabled = _chkPriceLimit.IsChecked == true;
            if (_tbPriceUnit.IsEnabled)
            {
                _tbPriceUnit.Text = condiOrder.PriceLimitUnit.ToString();
            }
            // ValidDays is turned back into its display text so UpdateCboExpire can match it.
            UpdateCboExpire(CondiOrderData.GetValidDay(condiOrder.ValidDays));

            // Both fields are assigned after the controls are filled, so handlers fired while
            // filling still see the previous operation type.
            _condiOrder = condiOrder;
            _operateType = operateType;

            LoadStopOrders(condiOrder);
        }

        /// <summary>
        /// Recovers the stop mode from the stored legs. All price-difference legs mean tick mode,
        /// and all moving-ratio legs mean dynamic tracing. Any other mix of loss and profit legs
        /// means price mode. Legs of other stop types leave the stop controls unchanged.
        /// </summary>
        private void LoadStopOrders(CondiOrderInfo condiOrder)
        {
            if (condiOrder.StopOrders == null || condiOrder.StopOrders.Count == 0)
                return;

            var code = new Code_F(condiOrder.Symbol);
            if (condiOrder.StopOrders.TrueForAll(x => (x.StopType == StopType.StopLoss || x.StopType == StopType.StopProfit) && x.StopTriggerPriceType == TriggerPriceType.PriceDiff))
            {
                _cboStopOrder.SelectedItem = CondiOrderData.GetStopType(StopOrderType.LimitPointStopProfitAndLoss);

                _tbStopLossUnit.Text = "";
                _tbStopProfitUnit.Text = "";

                if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
                    return;

                foreach (var stopOder in condiOrder.StopOrders)
                {
                    // Ticks are the absolute spread divided by the price step: a spread of −10
                    // with step 2 gives 5.
                    var point = (Math.Abs(stopOder.PriceDifference) / variety.PriceStep).ToString();
                    if (stopOder.StopType == StopType.StopLoss)
                    {
                        _tbStopLossUnit.Text = point;
                    }
                    else if (stopOder.StopType == StopType.StopProfit)
                    {
                        _tbStopProfitUnit.Text = point;
                    }
                }
            }
            else if (condiOrder.StopOrders.TrueForAll(x => (x.StopType == StopType.StopLoss || x.StopType == StopType.StopProfit) && x.StopTriggerPriceType == TriggerPriceType.PriceMovingRatio))
            {
                _cboStopOrder.SelectedItem = CondiOrderData.GetStopType(StopOrderType.DynamicTracing);
                _cbDynamicTrack.IsChecked = true;
                // The first leg's absolute spread is used as the track spread.
                _txtTrackUnit.Text = Math.Abs(condiOrder.StopOrders.First().PriceDifference).ToString();
            }
            else if (condiOrder.StopOrders.TrueForAll(x => x.StopType == StopType.StopLoss || x.StopType == StopType.StopProfit))
            {
                _cboStopOrder.SelectedItem = CondiOrderData.GetStopType(StopOrderType.LimitPriceStopProfitAndLoss);
                _tbStopLossPrice.Text = "";
                _tbStopProfitPrice.Text = "";
                foreach (var stopOrder in condiOrder.StopOrders)
                {
                    if (stopOrder.StopType == StopType.StopLoss)
                    {
                        // A loss leg with a positive track unit restores dynamic tracking instead
                        // of a fixed loss price.
                        if (stopOrder.DynamicTrackUnit > 0)
                        {
                            _txtTrackUnit.Text = stopOrder.DynamicTrackUnit.ToString();
                            _cbDynamicTrack.IsChecked = true;
                        }
                        else
                        {
                            _tbStopLossPrice.Text = stopOrder.TriggerPx.ToString();
                        }
                    }
                    else if (stopOrder.StopType == StopType.StopProfit)
                    {
                        _tbStopProfitPrice.Text = stopOrder.TriggerPx.ToString();
                    }
                }
            }
        }
        #endregion

        #region Event Method
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Validates the form and builds a CondiOrderInfo: symbol checks, volume, the trigger for
        /// the chosen condition kind, order price or type, slide settings, and the IDs needed for
        /// modify. Submit then runs with the button disabled, and the button is re-enabled after it
        /// returns.
        /// </summary>
        private async void BtnSubmit_Click(object sender, RoutedEventArgs e)
        {
            var code = new Code_F(CurrentSymbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                MessageTipWindowShow.GlobalTipShow("条件单不支持的合约品种", TipIconKeys.Fail);
                return;
            }
            // The checks reject, in order, unknown varieties, product classes other than futures
            // and options, and TAS contracts.
            if (code.ProductClass != ProductClass.Futures && code.ProductClass != ProductClass.Options)
            {
                MessageTipWindowShow.GlobalTipShow("条件单只支持期货合约", TipIconKeys.Fail);
                return;
            }
            if (code.IsTAS())
            {
                MessageTipWindowShow.GlobalTipShow("TAS合约不支持条件单", TipIconKeys.Fail);
                return;
            }

            OrderSide orderSide = CondiOrderData.GetOrderSide(_cboDirect.SelectedItem.ToString());
            int volume;
            if (!int.TryParse(_tbTriggerVol.Text, out volume))
            {
                MessageTipWindowShow.GlobalTipShow("请输入合理的手数", TipIconKeys.Fail);
                return;
            }
            // The expiry text is mapped to a day count and used for the order and for the same-day
            // time checks below.
            int validdays = CondiOrderData.GetValidDay(_cboExpire.SelectedItem.ToString());

            CondiOrderInfo condiOrder = new CondiOrderInfo();
            //条件单设置
            double triggerPrice = 0;
            if (_rdoCondiTypePrice.IsChecked == true)
            {
                if (!Flight.Base.Extension.ValidAsDouble(_tbTriggerPrice.Text, out triggerPrice))
                {
                    MessageTipWindowShow.GlobalTipShow("触发价格错误", TipIconKeys.Fail);
                    return;
                }
                // Decimal modulo avoids binary rounding: 3500.2 with a 0.2 step passes, while
                // 3500.3 leaves 0.1 and fails.
                if ((decimal)triggerPrice % (decimal)variety.PriceStep != 0)
                {
                    MessageTipWindowShow.GlobalTipShow("触发价应为最小变动价位的整数倍", TipIconKeys.Fail);
                    return;
                }
                string operate = _cboLastPriceIf.SelectedItem.ToString();
                // If the last price already meets the condition, the user must confirm, because
                // the order may fire at once.
                if (CanTriggerNow(code.InstrumentId, operate, triggerPrice))
                {
                    var statue = DialogWindowShow.Show("价格已达到触发条件，可能立即触发，确认继续创建？", "价格已达到触发条件", "确认创建", "取消", this, null, true);
                    if (statue == StandardDialogResult.Cancel)
                    {
                        return;
                    }
                }
                condiOrder.ConditionType = ConditionType.Price;
                // Condition is the operator followed by the trigger text, for example ">=3500";
                // LoadData splits it at two characters.
                condiOrder.Condition = operate + _tbTriggerPrice.Text;
                // Protection is sent only when the box is checked and enabled. A typed price, MKT
                // or OVER leaves it disabled and PriceLimitUnit unset.
                if (_chkPriceLimit.IsChecked == true && _tbPriceUnit.IsEnabled)
                {
                    int priceLimitUnit;
                    if (!int.TryParse(_tbPriceUnit.Text, out priceLimitUnit))
                    {
                        MessageTipWindowShow.GlobalTipShow("请输入价格保护跳点数", TipIconKeys.Fail);
                        return;
                    }
                    condiOrder.PriceLimitUnit = priceLimitUnit;
                }
            }
            else if (_rdoCondiTypeTime.IsChecked == true)
            {
                // Hours are not padded but minutes and seconds are, giving for example 9:05:00.
                string time = $"{_timeSpanPicker.Hour}:{_timeSpanPicker.Minute.ToString().PadLeft(2, '0')}:{_timeSpanPicker.Second.ToString().PadLeft(2, '0')}";
                if (!_isTradeOpen)
                {
                    DateTime dateTime;
                    if (!DateTime.TryParse(time, out dateTime))
                    {
                        MessageTipWindowShow.GlobalTipShow("时间条件设置错误", TipIconKeys.Fail);
                        return;
                    }
                    // A single-day order needs a time after server time. The exception is a local
                    // clock after 18:00 with a trigger before 16:00, which passes.
                    if (dateTime.TimeOfDay <= DateTimeService.ServerTime.TimeOfDay && validdays == (int)ValidDaysHelper.ValidDaySingle)
                    {
                        var dateTimeNow = DateTime.Now;
                        if (!(dateTimeNow.TimeOfDay > new TimeSpan(18, 0, 0) && dateTime.TimeOfDay < new TimeSpan(16, 0, 0)))
                        {
                            MessageTipWindowShow.GlobalTipShow("触发时间必须晚于当前时间", TipIconKeys.Fail);
                            return;
                        }
                    }
                    // Before 16:00 local time, a single-day order timed at 21:00 or later is
                    // refused.
                    if (DateTime.Now.TimeOfDay <= new TimeSpan(16, 0, 0) && dateTime.TimeOfDay >= new TimeSpan(21, 0, 0) && validdays == (int)ValidDaysHelper.ValidDaySingle)
                    {
                        MessageTipWindowShow.GlobalTipShow("当日无法触发条件单，请设置多日有效", TipIconKeys.Fail);
                        return;
                    }
                    condiOrder.ConditionType = ConditionType.Time;
                }
                else
                {
                    // With the open trigger, the next open time is recomputed now and written into
                    // the picker, and that time becomes the condition.
                    var nextOpenTradeTime = await GetNextOpenTradeTimeAsync(variety);
                    if (_timeSpanPicker.TimeSpan != nextOpenTradeTime)
                    {
                        _timeSpanPicker.TimeSpan = nextOpenTradeTime;
                    }
                    time = $"{_timeSpanPicker.Hour}:{_timeSpanPicker.Minute.ToString().PadLeft(2, '0')}:{_timeSpanPicker.Second.ToString().PadLeft(2, '0')}";
                    condiOrder.ConditionType = ConditionType.OpenTradeTime;
                }
                condiOrder.Condition = time;

                // A checked additional-price box turns the type into TimeAdded. The open-trigger
                // handler unchecks and disables that box.
                if (_chkAddPrice.IsChecked == true)
                {
                    if (string.IsNullOrWhiteSpace(_tbAddPriceValue.Text))
                    {
                        MessageTipWindowShow.GlobalTipShow("请输入附加价格", TipIconKeys.Fail);
                        return;
                    }
                    condiOrder.ConditionType = ConditionType.TimeAdded;
                    condiOrder.ConditionAdded = _cboAddPriceOperate.SelectedItem.ToString() + _tbAddPriceValue.Text;
                }
                //时间类型的条件单价格保护设置均为取消勾选
            }

            //下单信息
            condiOrder.Symbol = code.InstrumentId;
            condiOrder.ProductClass = code.ProductClass;
            condiOrder.Exchange = code.Exchange;
            condiOrder.OrderSide = orderSide;
            // The offset comes from the selected item's text; the reverse flag is set separately
            // further down.
            condiOrder.Offset = CondiOrderData.GetOffset(((_cboOffest.SelectedItem as ComboBoxItem)?.Content).ToString());
            double orderPrice = 0;
            // A typed number becomes a None-type order carrying that price, the form LoadData
            // recognises.
            if (double.TryParse(_cboOrderType.Text, out orderPrice))
            {
                condiOrder.OrderType = OrderType.None;
                condiOrder.OrderPrice = orderPrice;
            }
            else
            {
                condiOrder.OrderType = TradeHelper.GetOrderType(_cboOrderType.Text);
            }
            condiOrder.Volume = volume;
            condiOrder.ValidDays = validdays;
            //超价类型才支持设置超价点数
            if (condiOrder.OrderType == OrderType.OVER)
            {
                // Over-price orders carry the configured slide points for the symbol, exchange and
                // side.
                condiOrder.SlidePriceType = SlidePriceType.OverPrivce;
                OrderType orderType = default;
                int overPoint = 0;
                SettingHelpers.GetOverPricePoint(condiOrder.Symbol, condiOrder.Exchange, condiOrder.OrderSide, out orderType, out overPoint);
                condiOrder.SlideValue = overPoint;
            }

            if (_operateType == SetCondOrderType.Modify)
            {
                // A modify needs a condition ID or a parent order ID to address the stored order.
                if (string.IsNullOrEmpty(_condiOrder.ConditionID) && string.IsNullOrEmpty(_condiOrder.ParentOrderID))
                {
                    MessageTipWindowShow.GlobalTipShow("修改失败，条件单编号为空", TipIconKeys.Fail);
                    return;
                }
                condiOrder.ConditionID = _condiOrder.ConditionID;
                condiOrder.PreConditionID = _condiOrder.PreConditionID;
                condiOrder.ParentOrderID = _condiOrder.ParentOrderID;

            }

            // 修改条件单， 原来的条件单设了超价，修改之后会变化，提示用户
            if (_condiOrder != null && condiOrder.SlidePriceType != SlidePriceType.None && _condiOrder.SlidePriceType != SlidePriceType.None)
            {
                // When both old and new orders use slide pricing and the points differ, the user
                // must confirm the new setting.
                if (_operateType == SetCondOrderType.Modify || _operateType == SetCondOrderType.Active)
                {
                    if (_condiOrder.SlideValue != condiOrder.SlideValue)
                    {
                        var state = DialogWindowShow.Show("超价设置已更改，将启用最新设置，是否继续？");
                        if (state == StandardDialogResult.Cancel)
                        {
                            return;
                        }
                    }
                }
            }

            // Reverse is detected from the selected offset text.
            condiOrder.IsReverse = ((_cboOffest.SelectedItem as ComboBoxItem)?.Content).ToString() == REVERSE_NAME;
            // Stored before submitting, so the next window opens on the same condition type even
            // if this submit fails.
            CurrentConditionType = condiOrder.ConditionType;
            _btnSubimt.IsEnabled = false;
            await Submit(condiOrder);
            _btnSubimt.IsEnabled = true;
        }
        /// <summary>
        /// Without a cached quote this returns false and no confirmation is asked. Example: "&lt;="
        /// with last price 3490 and trigger 3500 gives true.
        /// </summary>
        private bool CanTriggerNow(string symbol, string operate, double triggerPx)
        {
            if (!QuoteManager.Instance.GetQuoteInfo(symbol, out var quote))
                return false;

            if (operate == "<=" && quote.LastPrice <= triggerPx)
                return true;
            if (operate == ">=" && quote.LastPrice >= triggerPx)
                return true;
            return false;
        }
        // 设置条件单
        private async Task<bool> Submit(CondiOrderInfo order)
        {
            // The risk check runs only in single-account windows, and only when
            // IsNeedCheckRiskRate asks for it.
            if (IsNeedCheckRiskRate(order) && _accountControl == null)
            {
                if (!await TradeHelper.CheckRiskRate(order, SelectedAccount, this))
                {
                    return false;
                }
            }
            ResultInfo resultInfo = new ResultInfo();
            // Group path: a modify updates each valid child order of the parent with a per-account
            // volume, while a create starts a new ParentOrder for the selected group.
            if (_accountControl?.SelectedGroup != null)
            {
                if (_operateType == SetCondOrderType.Modify)
                {
                    var parentOrder = AppService.GetService<IMultiCondiOrderManagerService>().GetParentOrderByID(_condiOrder.ParentOrderID);
                    if (parentOrder == null)
                    {
                        return false;
                    }

                    // Children that are no longer valid are skipped. The rest are updated only if
                    // open-trigger rules and the switch service allow the account.
                    foreach (var childOrderID in parentOrder.ChildOrderIDs.Values)
                    {
                        var childOrder = AppService.GetService<ICondiOrderOpService>().GetValidOrder(childOrderID);
                        if (childOrder == null)
                        {
                            continue;
                        }
                        if (CheckSupportCreateOpenTrade(childOrder, childOrder.BrokerAccount)
                            && AppService.GetService<IConditionSwitchService>().SupportCreate(childOrder.BrokerAccount, order))
                        {
                            CondiOrderInfo copyOrder = order.DeepCopy();
                            // Each account gets a DeepCopy of the order with its own quantity from
                            // the group service and its own child condition ID.
                            copyOrder.Volume = AppService.GetService<ITradeGroupService>().GetOrderQuantity(parentOrder.GroupID, copyOrder.Volume, childOrder.BrokerAccount);
                            copyOrder.ConditionID = childOrderID;
                            // resultInfo keeps the first child's error, so a later success does
                            // not hide a failure on an earlier account at the end of Submit.
                            var childResult = await CreateOrModify(childOrder.BrokerAccount, copyOrder, parentOrder);
                            if (!resultInfo.IsError)
                            {
                                resultInfo = childResult;
                            }
                        }
                    }
                }
                else
                {
                    ParentOrder parentOrder = new ParentOrder { GroupID = _accountControl.SelectedGroup?.GroupID };
                    foreach (var account in _accountControl.GetSelectedAccounts())
                    {
                        if (AppService.GetService<IConditionSwitchService>().SupportCreate(account, order))
                        {
                            CondiOrderInfo copyOrder = order.DeepCopy();
                            if (CheckSupportCreateOpenTrade(copyOrder, account))
                            {
                                copyOrder.Volume = AppService.GetService<ITradeGroupService>().GetOrderQuantity(parentOrder.GroupID, copyOrder.Volume, account);
                                // Here resultInfo holds the latest account's result, so only that
                                // outcome decides the final tip.
                                resultInfo = await CreateOrModify(account, copyOrder, parentOrder);
                            }
                        }
                    }
                }
            }
            else
            {
                // Single path: the window's account, or the first selected one, must exist and
                // pass the open-trigger rules, or Submit returns false without a tip.
                var account = this._accountControl == null ? SelectedAccount : this._accountControl.GetSelectedAccounts().FirstOrDefault();
                if (account == null)
                {
                    return false;
                }
                if (!CheckSupportCreateOpenTrade(order, account))
                {
                    return false;
                }
                resultInfo = await CreateOrModify(account, order);

            }
            // On error the window stays open with a tip. On success it raises the created event,
            // sends tracking and closes.
            if (resultInfo.IsError)
            {
                MessageTipWindowShow.GlobalTipShow("云条件单创建失败：" + resultInfo.ErrorMsg, TipIconKeys.Fail);
                return false;
            }
            AppService.ConsoleEvent.InvokeOnCondiOrderCreated();
            SendCbas(order);
            Close();
            return true;
        }

        /// <summary>
        /// Chooses the service call. Modify first confirms the order is still valid for the
        /// account. Reverse orders and open-trigger orders without stops then use Modify, orders
        /// with stops now or before use ModifyPlus, and others Modify. New orders go to
        /// CreateReversingTrade, CreateOpenTradeAsync or CreatePlus by reverse flag and condition
        /// type.
        /// </summary>
        private async Task<ResultInfo> CreateOrModify(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null)
        {
            if (!AppService.GetService<IConditionSwitchService>().SupportCreate(account, order.Symbol))
            {
                return new ResultInfo(-1, "该合约暂不支持创建条件单");
            }

            var stopOrders = GetStopOrders(order);
            if (_operateType == SetCondOrderType.Modify)
            {
                // A missing order means it was triggered or expired; the error is also set against
                // the account.
                var condiOrder = AppService.GetService<ICondiOrderOpService>().GetValidOrder(account).Find(x => x.ConditionID == order.ConditionID);
                if (condiOrder == null)
                {
                    Privotec.CompositeControl.MessageTip.SetError("条件单无法修改", "该条件单已触发或已失效", account);
                    return new ResultInfo(-1, "该条件单已触发或已失效");
                }

                // Precedence reads (OpenTradeTime AND no stops) OR reverse.
                if (order.ConditionType == ConditionType.OpenTradeTime && stopOrders.Count == 0 || order.IsReverse)
                {
                    return await AppService.GetService<ICondiOrderOpService>().Modify(account, order, parentOrder);
                }

                var condiResult = new ResultInfo();
                // ModifyPlus is also used when the old order had stops and the new one has none.
                if (stopOrders.Count > 0 || _condiOrder.HasStopOrder)
                {
                    condiResult = await AppService.GetService<ICondiOrderOpService>().ModifyPlus(account, order, stopOrders, parentOrder);
                }
                else
                {
                    condiResult = await AppService.GetService<ICondiOrderOpService>().Modify(account, order, parentOrder);
                }
                return condiResult;
            }

            if (order.IsReverse)
            {
                return await AppService.GetService<ICondiOrderOpService>().CreateReversingTrade(account, order, parentOrder);
            }
            else if (order.ConditionType == ConditionType.OpenTradeTime)
            {
                return await AppService.GetService<ICondiOrderOpService>().CreateOpenTradeAsync(account, order, stopOrders, parentOrder);
            }
            else
            {
                return await AppService.GetService<ICondiOrderOpService>().CreatePlus(account, order, stopOrders, parentOrder, 1);
            }
        }
        /// <summary>
        /// Only open-trigger orders are checked; others pass. The rules match
        /// UpdateCkbOpenTradeIsEnable, but here each failing account gets its own error message. An
        /// unknown variety fails without a message.
        /// </summary>
        private bool CheckSupportCreateOpenTrade(CondiOrderInfo order, BrokerAccount account)
        {
            if (order.ConditionType == ConditionType.OpenTradeTime)
            {
                // The variety and exchange come from CurrentSymbol rather than from the order
                // passed in.
                var code = new Code_F(CurrentSymbol);
                var counterType = account.GetCounterType();
                if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
                {
                    return false;
                }
                if (counterType == CounterType.HK || counterType == CounterType.HKML)
                {
                    MessageTip.SetError("条件单创建失败", counterType.ToString() + "不支持开盘触发条件单", account);
                    return false;
                }
                if (TradeTimeServer.IsTradingTime(variety, 10, 10) && (counterType == CounterType.CTP || counterType == CounterType.ZN))
                {
                    MessageTip.SetError("条件单创建失败", counterType.ToString() + "不允许盘中创建设置开盘触发条件单", account);
                    return false;
                }
                if (counterType == CounterType.CTP && (code.Exchange == Base.Exchange_F.SHFE || code.Exchange == Base.Exchange_F.DCE || code.Exchange == Base.Exchange_F.CZCE))
                {
                    MessageTip.SetError("条件单创建失败", counterType.ToString() + "不支持" + code.Exchange.GetDescription() + "的开盘触发条件单", account);
                    return false;
                }
            }

            return true;
        }
        //设置合理的时间，开盘触发的时间尽量改为起始交易时间
        private async Task SetOpenTradeTimeAsync()
        {
            // Acts only while the open trigger is checked, and needs a known variety with at least
            // one session, which GetNextOpenTradeTimeAsync relies on.
            if (_chkTradeOpen == null || _chkTradeOpen.IsChecked != true)
            {
                return;
            }
            var code = new Code_F(CurrentSymbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                return;
            }
            if (variety.TradeTimeList == null || !variety.TradeTimeList.Any())
            {
                return;
            }
            TimeSpan timeSpan = await GetNextOpenTradeTimeAsync(variety);
            _timeSpanPicker.TimeSpan = timeSpan;
        }

        #region 条件单汇报埋点
        /// <summary>
        /// Reports the submitted order with product class, operation, condition type and stop mode.
        /// A positive protection tick count adds the protection label.
        /// </summary>
        private void SendCbas(CondiOrderInfo order)
        {
            var stopType = CondiOrderData.GetStopType(_cboStopOrder.SelectedItem.ToString());
            var stopTypeDes = stopType == StopOrderType.None ? "" : stopType.GetDescription();

            var code = new Code_F(order.Symbol);
            if (order.PriceLimitUnit <= 0)
            {
                CbasCenter.SendCbas(144, FKeyInput.Click, FMouseInput.Left, code.ProductClass.GetEnumDescription(), _operateType.GetDescription(), order.ConditionType.GetDescription(), stopTypeDes, "设置条件单");
                return;
            }
            CbasCenter.SendCbas(144, FKeyInput.Click, FMouseInput.Left, code.ProductClass.GetEnumDescription(), _operateType.GetDescription(), order.ConditionType.GetDescription(), stopTypeDes, "勾选价格保护", "设置条件单");
        }
        #endregion

        /// <summary>
        /// 组装止损止盈单信息
        /// </summary>
        /// <param name="condiOrder"></param>
        /// <returns></returns>
        private List<StopOrderInfo> GetStopOrders(CondiOrderInfo condiOrder)
        {
            var stopOrders = new List<StopOrderInfo>();
            var code = new Code_F(CurrentSymbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
                return stopOrders;

            var validDay = AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopValidCount, code.ProductClass);
            var validDays = CondiOrderData.GetValidDay(validDay);

            // A buy order is protected by sell stops and a sell order by buy stops.
            OrderSide stopOrderSide = condiOrder.OrderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy;
            var stopOrderType = CondiOrderData.GetStopType(_cboStopOrder.SelectedItem.ToString());
            var stopLossOrderType = AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopOrderPriceType, code.ProductClass);
            var stopProfitOrderType = AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopProfitPriceType, code.ProductClass);
            var defaultTriggerType = AppService.ConfigAccessor.GetTradeSettingProperty<LimitStopBasePrice>(s => s.StopBasePrice, code.ProductClass);
            // 止损止盈
            if (stopOrderType == StopOrderType.LimitPriceStopProfitAndLoss)
            {
                double stopLossPrice;
                if (double.TryParse(_tbStopLossPrice.Text, out stopLossPrice) && stopLossPrice > 0)
                {
                    OrderType orderType = CondiOrderData.GetOrderType(stopLossOrderType);

                    var stopOrder = BuildStopOrder(condiOrder.Symbol, condiOrder.Exchange, stopOrderSide, condiOrder.Volume, orderType, validDays, condiOrder.ProductClass);
                    stopOrder.StopType = StopType.StopLoss;
                    stopOrder.TriggerPx = stopLossPrice;
                    // In price mode the loss leg also carries the track spread when tracking is
                    // active and positive.
                    if (IsDynamicTrackWorked(out double unit) && unit > 0)
                    {
                        stopOrder.DynamicTrackUnit = unit;
                    }
                    stopOrders.Add(stopOrder);
                }

                double stopProfitPrice;
                if (double.TryParse(_tbStopProfitPrice.Text, out stopProfitPrice) && stopProfitPrice > 0)
                {
                    OrderType orderType = CondiOrderData.GetOrderType(stopProfitOrderType);

                    var stopOrder = BuildStopOrder(condiOrder.Symbol, condiOrder.Exchange, stopOrderSide, condiOrder.Volume, orderType, validDays, condiOrder.ProductClass);
                    stopOrder.StopType = StopType.StopProfit;
                    stopOrder.TriggerPx = stopProfitPrice;
                    stopOrders.Add(stopOrder);
                }
            }
            else if (stopOrderType == StopOrderType.LimitPointStopProfitAndLoss)
            {
                int lossPoint;
                if (int.TryParse(_tbStopLossUnit.Text, out lossPoint) && lossPoint > 0)
                {
                    OrderType orderType = CondiOrderData.GetOrderType(stopLossOrderType);
                    var stopOrder = BuildStopOrder(condiOrder.Symbol, condiOrder.Exchange, stopOrderSide, condiOrder.Volume, orderType, validDays, condiOrder.ProductClass);
                    stopOrder.StopType = StopType.StopLoss;

                    // Buy example: 10 loss ticks at step 0.5 give a difference of −5, and 20
                    // profit ticks give +10. A sell flips both signs.
                    double diff = condiOrder.OrderSide == OrderSide.Buy ? -lossPoint * variety.PriceStep : lossPoint * variety.PriceStep;

                    stopOrder.StopBasePrice = defaultTriggerType;
                    stopOrder.StopTriggerPriceType = TriggerPriceType.PriceDiff;
                    stopOrder.PriceDifference = diff;
                    stopOrders.Add(stopOrder);
                }
                int profitPoint;
                if (int.TryParse(_tbStopProfitUnit.Text, out profitPoint) && profitPoint > 0)
                {
                    OrderType orderType = CondiOrderData.GetOrderType(stopProfitOrderType);
                    var stopOrder = BuildStopOrder(condiOrder.Symbol, condiOrder.Exchange, stopOrderSide, condiOrder.Volume, orderType, validDays, condiOrder.ProductClass);
                    stopOrder.StopType = StopType.StopProfit;

                    double diff = condiOrder.OrderSide == OrderSide.Buy ? profitPoint * variety.PriceStep : -profitPoint * variety.PriceStep;

                    stopOrder.StopBasePrice = defaultTriggerType;
                    stopOrder.PriceDifference = diff;
                    stopOrder.StopTriggerPriceType = TriggerPriceType.PriceDiff;
                    stopOrders.Add(stopOrder);
                }
            }
            else if (stopOrderType == StopOrderType.DynamicTracing)
            {
                // Dynamic tracing sends a single loss leg whose difference is the track spread.
                if (double.TryParse(_txtTrackUnit.Text, out double trackPrice) && trackPrice > 0 && IsDynamicTrackWorked(out _))
                {
                    OrderType orderType = CondiOrderData.GetOrderType(stopLossOrderType);
                    var stopOrder = BuildStopOrder(condiOrder.Symbol, condiOrder.Exchange, stopOrderSide, condiOrder.Volume, orderType, validDays, condiOrder.ProductClass);
                    stopOrder.StopType = StopType.StopLoss;
                    stopOrder.StopBasePrice = defaultTriggerType;
                    stopOrder.StopTriggerPriceType = TriggerPriceType.PriceMovingRatio;
                    stopOrder.PriceDifference = trackPrice;
                    stopOrders.Add(stopOrder);
                }
            }
            return stopOrders;
        }

        /// <summary>
        /// Shared template for a stop leg. Every leg closes a position, and an OVER order type adds
        /// the configured slide points like the main order.
        /// </summary>
        private static StopOrderInfo BuildStopOrder(string symbol, Exchange_F exchange, OrderSide orderSide, int volumn, OrderType orderType, int validDays, ProductClass productClass)
        {
            var stopOrder = new StopOrderInfo();
            stopOrder.Symbol = symbol;
            stopOrder.Exchange = exchange;
            stopOrder.OrderSide = orderSide;
            stopOrder.Offset = Offset.Close;
            stopOrder.OrderType = orderType;
            stopOrder.Volume = volumn;
            stopOrder.ValidDays = validDays;
            stopOrder.ProductClass = productClass;

            // 超价类型才支持设置超价点数
            OrderType type = default;
            int overPoint = 0;
            if (orderType == OrderType.OVER)
            {
                stopOrder.SlidePriceType = SlidePriceType.OverPrivce;

                SettingHelpers.GetOverPricePoint(symbol, exchange, orderSide, out type, out overPoint);
                stopOrder.SlideValue = overPoint;
            }

            return stopOrder;
        }

        private void UpdateQuoteUI(QuoteInfo quoteInfo)
        {
            // NaN fields show "--"; prices are rounded to three decimals, and the colour follows
            // the sign of RisePercent.
            _txtLastPx.Text = double.IsNaN(quoteInfo.LastPrice) ? "--" : Math.Round(quoteInfo.LastPrice, 3).ToString();
            _txtLastPx.Foreground = GetBrush(quoteInfo.RisePercent);
            _txtUpDownRate.Foreground = GetBrush(quoteInfo.RisePercent);
            _txtUpDownRate.Text = double.IsNaN(quoteInfo.RisePercent) ? "--" : quoteInfo.RisePercent.FormatPercent("0.00");
            _txtUpperPx.Text = double.IsNaN(quoteInfo.UpperLimitPx) ? "--" : Math.Round(quoteInfo.UpperLimitPx, 3).ToString();
            _txtLowerPx.Text = double.IsNaN(quoteInfo.LowerLimitPx) ? "--" : Math.Round(quoteInfo.LowerLimitPx, 3).ToString();
        }

        /// <summary>
        /// Drops updates for other symbols, then posts the UI work to the dispatcher. The first
        /// update after a reset seeds the trigger price, stop defaults and additional price; later
        /// ones only refresh the labels.
        /// </summary>
        private void QuoteManger_ReadyDataed(string symbol, QuoteInfo quoteInfo)
        {
            if (string.IsNullOrEmpty(CurrentSymbol) || symbol != CurrentSymbol)
                return;
            Dispatcher.InvokeAsync(new System.Action(() =>
            {
                if (!_triggerPriceInited)
                {
                    _tbTriggerPrice.Text = quoteInfo.LastPrice.ToString();
                    SetStopOrderUI();
                    _triggerPriceInited = true;
                    _tbAddPriceValue.Text = _tbTriggerPrice.Text;
                }
                UpdateQuoteUI(quoteInfo);
            }));
        }

        /// <summary>
        /// Positive values get the rise brush and negative values the fall brush. Zero and NaN fall
        /// through to the neutral C1 brush.
        /// </summary>
        private Brush GetBrush(double price)
        {
            if (price > 0)
            {
                return Theme.Brushes[BrushKeys.DataRise];
            }
            else if (price < 0)
            {
                return Theme.Brushes[BrushKeys.DataFall];
            }
            else
            {
                return Theme.Brushes[BrushKeys.C1];
            }
        }

        /// <summary>
        /// 是否需要检查风险度
        /// </summary>
        /// <returns></returns>
        private bool IsNeedCheckRiskRate(CondiOrderInfo order)
        {
            if (order == null)
            {
                return false;
            }
            // 修改条件单，未改变数量时不拦截-条件单修改的情况很常见，频繁触发风控订单操作，放在修改订单时做
            if (_operateType == SetCondOrderType.Modify && order.Volume == _oldVolume)
            {
                return false;
            }
            // Creates and activations always reach here, as does a modify that changes the volume.
            return true;
        }

        /// <summary>
        /// Reports whether tracking applies and returns its spread. Outside price mode the track
        /// box must be checked. In every mode the spread box must be enabled and visible. An
        /// unreadable spread still returns true with 0, which callers treat as not positive.
        /// </summary>
        private bool IsDynamicTrackWorked(out double trackPriceUnit)
        {
            trackPriceUnit = 0;
            if (CondiOrderData.GetStopType(_cboStopOrder.SelectedItem.ToString()) != StopOrderType.LimitPriceStopProfitAndLoss)
            {
                if (!_cbDynamicTrack.IsChecked.Value)
                {
                    return false;
                }
            }
            if (!(_txtTrackUnit.IsEnabled && _txtTrackUnit.IsVisible))
            {
                return false;
            }
            double.TryParse(_txtTrackUnit.Text, out trackPriceUnit);
            return true;
        }

        /// <summary>
        /// Selects the item whose text equals validDays. With no match the last item is chosen, so
        /// an unknown saved value selects the final option.
        /// </summary>
        private void UpdateCboExpire(string validDays)
        {
            _cboExpire.SelectedIndex = -1;
            for (int i = 0; i < _cboExpire.Items.Count; i++)
            {
                if (_cboExpire.Items[i].ToString() == validDays)
                {
                    _cboExpire.SelectedIndex = i;
                    break;
                }
            }
            if (_cboExpire.SelectedIndex < 0)
            {
                _cboExpire.SelectedIndex = _cboExpire.Items.Count - 1;
            }
        }
        #endregion

        #region IDispose Implement
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the account selector is released here. Quote and event hooks are released in the
        /// Closing handler.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _accountControl?.Dispose();
        }
        #endregion
    }
}
