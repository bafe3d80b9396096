/*
 * Runs a grid trading strategy from a parameter panel: the inputs are checked and turned into a
 * GridStrategyConfig, which either starts a live GridStrategy on one selected account or drives a
 * GridStrategyTest back-test over history quotes for a chosen intraday range. A live start first
 * checks the account, its login, the config, that no other grid strategy is running, and that the
 * symbol has no position or open order. It then subscribes to DateTimeService ticks, which drive a
 * countdown dialog before the close and a forced stop in the last minute. Strategy and test
 * callbacks may arrive off the UI thread, so all UI work is queued on the dispatcher, and
 * StrategyClosed detaches the live handlers. The state shared across handlers is _strategy, _test,
 * _countDownWindow, _closeTime, _isNoTrading and one profit snapshot for each mode. Width changes
 * rebuild the grids in one of two layouts.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Flight.Product.Controls;
using Flight.Quote;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.CompositeControl.FlightBussinessControl;
using Privotec.DrawLineTool.UIControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using static Privotec.UI.Theme;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls.Strategy
{
    /// <summary>
    /// GridStrategyPage.xaml 的交互逻辑
    /// </summary>
    public partial class GridStrategyPage : UserControl, IDisposable
    {
        /// <summary>
        /// Backing field for Code. Validators, spinner handlers and quote lookups read
        /// Code.InstrumentId directly, so they expect a code to be assigned before the user can
        /// act.
        /// </summary>
        Code_F _code = null;

        /// <summary>
        /// 订阅行情 ID
        /// </summary>
        int _quoteSubID;
        /// <summary>
        /// The live strategy of the latest start. It is replaced on each start and not cleared on
        /// stop, so the StrategyState getter and the stop and close handlers can still read its
        /// Symbol, RunningInfo and positions afterwards.
        /// </summary>
        GridStrategy _strategy;
        /// <summary>
        /// The latest back-test. Its RunningInfo and TradeInfos are read by Test_OnStrategyClosed
        /// and by the trade-detail window after the test ends.
        /// </summary>
        GridStrategyTest _test;
        /// <summary>
        /// Keys 1, 2 and 3 are the values that cmbStopType_SelectionChanged and GetStopOrderConfig
        /// parse and switch on, in the order point, amount, price.
        /// </summary>
        Dictionary<int, string> StopTypes = new();

        /// <summary>
        /// 闭市时间
        /// </summary>
        DateTime _closeTime = DateTime.MaxValue;
        /// <summary>
        /// Set only by DateTimeService ticks while a strategy runs. It keeps its last value once
        /// ticks are detached, and the stop and close buttons consult it through WhenIsNoTrading.
        /// </summary>
        bool _isNoTrading;
        /// <summary>
        /// Null means this run has not yet opened the countdown dialog. It is reset on each start.
        /// A non-null value also arms the one-minute forced stop in DateTimeService_DataTimeChange.
        /// </summary>
        StrategyStopConfirmWindow _countDownWindow;
        /// <summary>
        /// Base texts of the two stop buttons. The countdown appends "(m:ss)" to them, and
        /// RefreshUI puts these bare texts back on stop.
        /// </summary>
        string _stopBtnContent = "结束并保留持仓";
        string _closeBtnContent = "结束并平仓";
        /// <summary>
        /// Last profit figures of the live mode and of the test mode. btnRun_Click and
        /// btnHistoryTest_Click each redisplay the one for their mode, so switching tabs never
        /// mixes the two.
        /// </summary>
        StrategyProfitInfo _lastRunProfit = new StrategyProfitInfo();
        StrategyProfitInfo _lastTestProfit = new StrategyProfitInfo();
        /// <summary>
        /// 上一次测试日期
        /// </summary>
        DateTime _lastTestTime = DateTime.MinValue;

        /// <summary>
        /// Account picker supplied by the host. It is placed in borderMultiAccountsControl and
        /// hidden while in history-test mode.
        /// </summary>
        protected MultiAccountsControl _accountControl;
        /// <summary>
        /// Lets InitTimeSpanControl load the default open and close times only on its first call.
        /// </summary>
        bool _isInited;

        /// <summary>
        /// 策略状态变化事件
        /// </summary>
        public event Action<StrategyState> StrategyStateChanged;

        /// <summary>
        /// 策略品种
        /// </summary>
        public Code_F Code
        {
            get => _code;
            set
            {
                // The old code's quote subscription is released before the field is replaced; a
                // null or bad code is stored but leaves the controls untouched.
                UnSub(_code);
                _code = value;

                if (value == null || value.IsBad)
                    return;

                // Resets the stop prices and the open price for the new contract, subscribes its
                // quotes and reloads the test time range.
                UpdateControlByCode(_code);
            }
        }

        /// <summary>
        /// 网格策略状态
        /// </summary>
        public StrategyState StrategyState
        {
            get
            {
                // None until the first start. After that, it reports the state of the latest
                // strategy, even when that strategy has stopped.
                if (_strategy != null)
                    return _strategy.State;

                return StrategyState.None;
            }
        }

        /// <summary>
        /// 布局变化
        /// </summary>
        public event Action<double> LayoutChanged;

        /// <summary>
        /// Starts at 1, so a first width under 520 px rebuilds nothing and the markup's layout
        /// stays. The first width of 520 px or more switches to layout 2.
        /// </summary>
        int _currentLayout = 1;
        public GridStrategyPage(MultiAccountsControl accountControl)
        {
            InitializeComponent();
            // InitControl runs before _accountControl is assigned, so nothing it wires up may read
            // the account while it runs.
            InitControl();
            _accountControl = accountControl;
            borderMultiAccountsControl.Child = accountControl;
            this.SizeChanged += new SizeChangedEventHandler(GridStrategyPage_SizeChanged);
            // The agreement event can come from elsewhere; Dispose unsubscribes it.
            DistributedEventBus.Instance.Subscribe<GridTradeRiskAgreementEvent>(SignedSucceed);
        }

        /// <summary>
        /// Builds the stop-type list, attaches validation rules, limits the open-price box to three
        /// order types, adds the clock and help icons and the agreement overlay, and wires the stop
        /// boxes to the running strategy.
        /// </summary>
        private void InitControl()
        {
            StopTypes.Add(1, StrategyStopType.Point.GetDescription());
            StopTypes.Add(2, StrategyStopType.Amount.GetDescription());
            StopTypes.Add(3, StrategyStopType.Price.GetDescription());
            cmbStopType.ItemsSource = StopTypes;
            cmbStopType.SelectedIndex = 0;

            // Amount spinners step by 10, the same value TxtStopLossAmount_UpDownClick seeds into
            // an empty amount box.
            txtStopLossAmount.PriceStep = 10;
            txtStopProfitAmount.PriceStep = 10;

            txtLongPoint.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("点数"));
            txtShortPoint.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("点数"));
            txtRunTimes.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("次数"));
            txtStopLossUnit.SetValidateRule((arg) => TextBoxContentValidateHelper.OnNullablePointValidateRule(arg));
            txtStopProfitUnit.SetValidateRule((arg) => TextBoxContentValidateHelper.OnNullablePointValidateRule(arg));
            // Amount boxes reject only 0. The price boxes cross-check each other and the day's
            // limit prices through StopLossPriceRule and StopProfitPriceRule.
            txtStopLossAmount.SetValidateRule((arg) => StopAmountRule(arg));
            txtStopProfitAmount.SetValidateRule((arg) => StopAmountRule(arg));
            txtStopLossPrice.SetValidateRule((arg) => StopLossPriceRule(arg));
            txtStopProfitPrice.SetValidateRule((arg) => StopProfitPriceRule(arg));

            // The open-price box takes either a typed price or one of these three order-type
            // names; CheckConfig turns a name into a price from the current quote.
            txtOpenPrice.SetOrderTypes(new List<OrderType>
            {
                OrderType.LMT,
                OrderType.LAST,
                OrderType.MKT
            });
            txtOpenPrice.SetOrderTypePrice(OrderType.LMT);
            // The rule gets Code through a lambda, so it checks against the contract selected when
            // validation runs, not the one at setup.
            txtOpenPrice.SetValidateRule(TextBoxContentValidateHelper.GetPriceValidateRule(() => Code));

            PrivotecIconConst iconTime = new PrivotecIconConst("DrawingGroup.Clock")
            {
                Width = 14,
                VerticalAlignment = VerticalAlignment.Center
            };
            borderClock.Child = iconTime;

            PrivotecIcon iconTimesAsk = new PrivotecIcon("GeometryGroup.BlueAsk")
            {
                Width = 12,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "一开一平记为一次循环"
            };
            gridRunTimesAsk.Children.Add(iconTimesAsk);

            PrivotecIcon iconStopTypeAsk = new PrivotecIcon("GeometryGroup.BlueAsk")
            {
                Width = 12,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "共三种止损止盈方式\n" +
                          "累计盈亏点数：按照策略运行过程中的累计盈亏点数止损止盈。\n" +
                          "累计盈亏金额：按照策略运行过程中的累计盈亏金额止损止盈。\n" +
                          "固定损盈价格：行情到达固定价格即止损或止盈"
            };
            gridStopOrderAsk.Children.Add(iconStopTypeAsk);

            InitUnSignedPanel();

            // Both loss boxes of every stop type write StopLossValue, and both profit boxes write
            // StopProfitValue, on the running strategy. While running, EnableInputControl makes
            // these boxes confirm on every text change, so edits apply at once.
            txtStopLossUnit.TextChangeConfirmed += UpdateStopLossValue;
            txtStopProfitUnit.TextChangeConfirmed += UpdateStopProfitValue;
            txtStopLossAmount.TextChangeConfirmed += UpdateStopLossValue;
            txtStopProfitAmount.TextChangeConfirmed += UpdateStopProfitValue;
            txtStopLossPrice.TextChangeConfirmed += UpdateStopLossValue;
            txtStopProfitPrice.TextChangeConfirmed += UpdateStopProfitValue;

            // The amount handler serves both amount boxes and the price handler serves both price
            // boxes, because seeding does not depend on loss or profit.
            txtStopLossAmount.UpDownClick += TxtStopLossAmount_UpDownClick;
            txtStopProfitAmount.UpDownClick += TxtStopLossAmount_UpDownClick;
            txtStopProfitPrice.UpDownClick += TxtStopLossPrice_UpDownClick;
            txtStopLossPrice.UpDownClick += TxtStopLossPrice_UpDownClick;

            // Warnings start cleared. CheckConfig turns them on for the box that fails.
            txtLongPoint.IsWarning = false;
            txtShortPoint.IsWarning = false;
            txtMaxPosition.IsWarning = false;
            txtVolume.IsWarning = false;
            // Amounts and prices cannot be negative. The point boxes keep their own nullable-point
            // rule instead.
            txtStopLossAmount.SupportNegative = txtStopProfitAmount.SupportNegative = txtStopLossPrice.SupportNegative = txtStopProfitPrice.SupportNegative = false;
        }

        /// <summary>
        /// Covers the page with a semi-transparent overlay holding a sign button until the risk
        /// agreement is signed. Its initial visibility comes from HasSigned at construction time.
        /// </summary>
        private void InitUnSignedPanel()
        {
            var btnSignAgreement = new OkButton
            {
                Height = 28,
                Width = 79,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                Content = "签署协议",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                IsDefault = false
            };
            btnSignAgreement.SetForegroundKey(BrushKeys.Gray8);
            var brush = SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F1, 0.7);
            borderUnSigned.SetBackgroundKey(brush);

            this.borderUnSigned.Child = btnSignAgreement;
            btnSignAgreement.Click += BtnSignAgreement_Click;
            // An agreement signed later on another page reaches this one through SignedSucceed,
            // which hides the overlay.
            if (GridTradeRiskAgreementWindow.HasSigned())
            {
                borderUnSigned.Visibility = Visibility.Collapsed;
            }
            else
            {
                borderUnSigned.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the overlay only when CheckGridRiskAgreement reports a signature; a cancelled
        /// dialog leaves the page covered.
        /// </summary>
        private void BtnSignAgreement_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckGridRiskAgreement()) return;

            this.borderUnSigned.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true at once if the agreement is already signed. Otherwise it shows the
        /// agreement modally, owned by this page's window, and returns true only for a dialog
        /// result of true; false or null both count as not signed.
        /// </summary>
        private bool CheckGridRiskAgreement()
        {
            if (GridTradeRiskAgreementWindow.HasSigned()) return true;

            var wnd = new GridTradeRiskAgreementWindow { Owner = Window.GetWindow(this) };
            var rt = wnd.ShowDialog();
            if (rt != true) return false;

            return true;
        }

        private void SignedSucceed(GridTradeRiskAgreementEvent data)
        {
            // The event may arrive off the UI thread, so the overlay is hidden on the dispatcher.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (borderUnSigned.Visibility == Visibility.Visible)
                {
                    borderUnSigned.Visibility = Visibility.Collapsed;
                }
            });
        }

        private void TxtStopLossPrice_UpDownClick(TextBox obj, bool arg)
        {
            // The up/down spinners only seed a value when the box holds no number: the last price
            // for price boxes, or 10 for amount boxes.
            if (double.TryParse(obj.Text, out double _)) return;

            // The seed needs a quote for the current code. A NaN last price leaves the box empty,
            // and the direction flag is not used.
            if (QuoteManager.Instance.GetQuoteInfo(Code.InstrumentId, out QuoteInfo quote))
            {
                if (!double.IsNaN(quote.LastPrice))
                {
                    obj.Text = quote.LastPrice.ToString();
                }
            }
        }

        /// <summary>
        /// Any non-numeric text, including empty, is replaced by "10"; a number already in the box
        /// is left for the spinner to adjust.
        /// </summary>
        private void TxtStopLossAmount_UpDownClick(TextBox obj, bool arg)
        {
            if (double.TryParse(obj.Text, out double _)) return;

            obj.Text = "10";
        }

        /// <summary>
        /// Pushes a confirmed loss value into the running strategy's StopConfig. Before the first
        /// start there is no strategy and the edit is ignored. Unparsable text, such as a cleared
        /// box, leaves the previous value in place.
        /// </summary>
        void UpdateStopLossValue(string text)
        {
            if (_strategy == null)
                return;

            if (double.TryParse(text, out double value))
                _strategy.StopConfig.StopLossValue = value;
        }

        /// <summary>
        /// Same as UpdateStopLossValue for the profit side of StopConfig.
        /// </summary>
        void UpdateStopProfitValue(string text)
        {
            if (_strategy == null)
                return;

            if (double.TryParse(text, out double value))
            {
                _strategy.StopConfig.StopProfitValue = value;
            }
        }

        /// <summary>
        /// Stop prices are cleared because they belonged to the previous contract. The price boxes
        /// get the new variety code and the open-price box gets the new code.
        /// </summary>
        private void UpdateControlByCode(Code_F code)
        {
            txtStopLossPrice.Text = "";
            txtStopProfitPrice.Text = "";
            txtStopLossPrice.VarietyCode = code.GetVarietyCode();
            txtStopProfitPrice.VarietyCode = code.GetVarietyCode();
            txtOpenPrice.CurrentCode = code;
            // A typed price belonged to the old contract, so it is swapped for the limit
            // order-type text, which makes CheckConfig price from the new contract's quote
            // instead.
            if (double.TryParse(txtOpenPrice.Text, out double _)) //如果是数字
            {
                txtOpenPrice.Text = OrderType.LMT.GetDescription();
            }
            // The subscription ID is taken again on every code change and reused to unsubscribe on
            // the next change.
            _quoteSubID = QuoteManager.Instance.InstanceID;
            QuoteManager.Instance.QuoteRequestSub(_quoteSubID, new List<Code_F> { code });

            // Started without waiting; the pickers update later, on the dispatcher, once both
            // trading times arrive.
            RefreshTestTime();
        }

        private void UnSub(Code_F code)
        {
            // _quoteSubID is zero until the first subscription, so nothing is unsubscribed before
            // that.
            if (_quoteSubID == 0 || code == null || code.IsBad)
                return;

            QuoteManager.Instance.QuoteRequestUnSub(_quoteSubID);
        }

        /// <summary>
        /// Shows only the panel for the selected stop type. A value other than 1, 2 or 3 leaves all
        /// three panels as they were.
        /// </summary>
        private void cmbStopType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int.TryParse(cmbStopType.SelectedValue.ToString(), out int stopType);
            switch (stopType)
            {
                case 1:
                    gridStopByUnit.Visibility = Visibility.Visible;
                    gridStopByAmount.Visibility = Visibility.Collapsed;
                    gridStopByPrice.Visibility = Visibility.Collapsed;
                    break;

                case 2:
                    gridStopByUnit.Visibility = Visibility.Collapsed;
                    gridStopByAmount.Visibility = Visibility.Visible;
                    gridStopByPrice.Visibility = Visibility.Collapsed;
                    break;

                case 3:
                    gridStopByUnit.Visibility = Visibility.Collapsed;
                    gridStopByAmount.Visibility = Visibility.Collapsed;
                    gridStopByPrice.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Checks run from cheapest to costliest: account count, login, full config with margin,
        /// other running grid strategies, then existing positions and open orders for the symbol.
        /// The first failure shows a tip or dialog and aborts. For example, two selected accounts
        /// stop at the second check with the single-account tip.
        /// </summary>
        private async void btnStart_Click(object sender, RoutedEventArgs e)
        {
            if (_accountControl.GetSelectedAccounts().Count == 0)
            {
                MessageTipWindowShow.GlobalTipShow("请选择指定交易账户", "GeometryGroup.Warning");
                return;
            }

            if (_accountControl.GetSelectedAccounts().Count > 1)
            {
                MessageTipWindowShow.GlobalTipShow("网格策略仅支持单账户运行", "GeometryGroup.Warning");
                return;
            }

            var account = _accountControl.GetSelectedAccounts().First();
            // The account must have a trade caller registered for grid-strategy use; without one
            // the user is asked to log in first.
            if (!AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(account, UseTraderMember.GridStrategy))
            {
                DialogWindowShow.OnlyLeftButtonShow($"{account.AccountID}账户未登录，请先登录");
                return;
            }

            // A null config means CheckConfig has already flagged and focused the failing box, so
            // nothing more is shown here.
            var config = await CheckConfig();
            if (config == null)
                return;

            //检验重复运行策略
            if (AppService.GetService<IGridStrategyManageService>().GetStrategyInfos()
                .Exists(x => x.StrategyType == StrategyType.GridStrategy && x.State == Flight.Base.StrategyState.Running))
            {
                MessageTipWindowShow.GlobalTipShow("不可同时运行多个网格策略", TipIconKeys.Fail);
                return;
            }
            //检验是否有持仓
            if (AppService.TradeDataCenter.GetPositionInfos(account).Exists(x => x.Symbol == Code.InstrumentId))
            {
                // A strategy may only start on a contract with no existing position or open order
                // in this account, so the strategy alone owns everything traded on that symbol.
                MessageTipWindowShow.GlobalTipShow("请平仓后再执行策略交易", TipIconKeys.Fail);
                return;
            }

            //检验未平挂单
            if (AppService.TradeDataCenter.GetOrderInfos(account).Exists(x => x.Symbol == Code.InstrumentId && x.IsOpen()))
            {
                MessageTipWindowShow.GlobalTipShow("请撤单后再执行策略交易", TipIconKeys.Fail);
                return;
            }

            // Clears the previous run's dialog so this run can open its own countdown. The
            // handlers are attached before Start, so events raised during Start are not lost.
            _countDownWindow = null;
            _strategy = new GridStrategy(account, config);
            _strategy.OnProfitChanged += Strategy_OnProfitChanged;
            _strategy.OnStrategyStoped += Strategy_OnStrategyStoped;
            _strategy.OnStrategyClosed += Strategy_OnStrategyClosed;
            _strategy.Start();
            RefreshUI(StrategyState.Running);
            // Zeroes the live figures for the new run; the _lastRunProfit snapshot is only
            // overwritten by the first profit event.
            UpdateProfitInfo(new StrategyProfitInfo());
            // Ticks drive the close countdown and the trading flag. StrategyClosed removes this
            // handler when the strategy closes.
            DateTimeService.DataTimeChange += DateTimeService_DataTimeChange;
            // The close time is fetched only after the strategy has started; until it arrives
            // _closeTime keeps its previous value, which is MaxValue on the first run and disables
            // the countdown.
            _closeTime = await TradeTimeServer.GetCloseTime(Code);
            //发送CBAS
            SendCbas(config);
        }

        /// <summary>
        /// 检查配置
        /// </summary>
        private async Task<GridStrategyConfig> CheckConfig(bool isTrade = true)
        {
            if (Code.IsBad)
            {
                MessageTipWindowShow.GlobalTipShow("当前品种不支持网格交易", TipIconKeys.Fail);
                return null;
            }

            if (!int.TryParse(txtLongPoint.Text, out int longPoint))
            {
                txtLongPoint.IsWarning = true;
                txtLongPoint.Focus();
                return null;
            }

            if (!int.TryParse(txtShortPoint.Text, out int shortPoint))
            {
                txtShortPoint.IsWarning = true;
                txtShortPoint.Focus();
                return null;
            }

            if (!int.TryParse(txtVolume.Text, out int volume))
            {
                txtVolume.IsWarning = true;
                txtVolume.Focus();
                return null;
            }

            if (!int.TryParse(txtMaxPosition.Text, out int maxPosition))
            {
                txtMaxPosition.IsWarning = true;
                txtMaxPosition.Focus();
                return null;
            }

            // The maximum must be a whole multiple, at least two, of the lot size. For example,
            // volume 2 with max 6 passes (N=3); max 5 fails because 5 % 2 = 1; max 2 fails because
            // 2 < 4.
            if (volume <= 0 || maxPosition < 2 * volume || maxPosition % volume != 0)
            {
                txtMaxPosition.IsWarning = true;
                txtMaxPosition.WarningText = "最大持仓手数=N*每笔交易手数，N≥2";
                txtMaxPosition.Focus();
                return null;
            }

            // RunTimes 0 means run forever; a typed 0 is therefore rejected so it cannot silently
            // turn into endless running.
            int runTimes = 0;
            if (ckbKeepRun.IsChecked == true)
            {
                runTimes = 0;
            }
            else if (!int.TryParse(txtRunTimes.Text, out runTimes) || runTimes == 0)
            {
                txtRunTimes.Focus();
                return null;
            }

            // Sell only when rdoSell is checked; any other state, including neither button
            // checked, gives Buy.
            var buySell = rdoSell.IsChecked == true ? OrderSide.Sell : OrderSide.Buy;
            var orderType = OrderType.None;
            // A non-numeric or non-positive price is read as an order type name, and the price is
            // then taken from the current quote for that type and side; orderType stays None when
            // a typed limit price is used.
            if (!double.TryParse(txtOpenPrice.Text, out var openPrice) || openPrice <= 0)
            {
                orderType = TradeHelper.GetOrderType(txtOpenPrice.Text);
                // GetOrderQuote fills openPrice from the quote for that order type and side, so
                // the config carries a real price even for market or last orders.
                if (orderType == OrderType.None || !QuoteManager.Instance.GetOrderQuote(Code.InstrumentId, orderType, buySell, out openPrice))
                {
                    txtOpenPrice.WarningText = "请输入价格";
                    txtOpenPrice.IsWarning = true;
                    txtOpenPrice.Focus();
                    return null;
                }
            }

            if (QuoteManager.Instance.GetQuoteInfo(Code.InstrumentId, out QuoteInfo quote))
            {
                // An upper limit of 0 is treated as unknown and skips the upper check; the lower
                // check always applies. Without quote data the config is rejected with no message.
                if (openPrice < quote.LowerLimitPx || (quote.UpperLimitPx > 0 && openPrice > quote.UpperLimitPx))
                {
                    txtOpenPrice.WarningText = "价格超过当日涨跌限制";
                    txtOpenPrice.IsWarning = true;
                    txtOpenPrice.Focus();
                    return null;
                }
            }
            else
                return null;

            if (!GetStopOrderConfig(out StrategyStopConfig allConfig))
                return null;

            // AutoClose is read from the global trade settings at this moment. Later changes to
            // that setting do not reach a strategy that is already running.
            var config = new GridStrategyConfig
            {
                Symbol = Code.InstrumentId,
                Exchange = Code.Exchange,
                OpenOrderSide = buySell,
                LongPoint = longPoint,
                ShortPoint = shortPoint,
                Volume = volume,
                MaxPosition = maxPosition,
                OrderType = orderType,
                OpenPrice = openPrice,
                RunTimes = runTimes,
                StopConfig = allConfig,
                AutoClose = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.GridStrategyAutoClosePosition),
            };

            try
            {
                //点数检查
                var minPoint = await StrategyHelper.GetMinProfitPoint(_accountControl.GetSelectedAccount(), Code, openPrice);
                if (longPoint < minPoint)
                {
                    txtLongPoint.IsWarning = true;
                    txtLongPoint.WarningText = $"点数的盈利需大于手续费，至少大于{(int)minPoint}";
                    txtLongPoint.Focus();
                    return null;
                }
                if (shortPoint < minPoint)
                {
                    txtShortPoint.IsWarning = true;
                    txtShortPoint.WarningText = $"点数的盈利需大于手续费，至少大于{(int)minPoint}";
                    txtShortPoint.Focus();
                    return null;
                }

                // Back-tests (isTrade false) skip the margin check, because no real account funds
                // are used.
                if (!isTrade)
                    return config;

                //持仓检查
                var maxVolume1 = await StrategyHelper.GetMaxVolume(_accountControl.SelectedAccount, Code, openPrice);
                if (maxVolume1 < maxPosition)
                {
                    txtMaxPosition.IsWarning = true;
                    txtMaxPosition.WarningText = $"保证金仅可支持{maxVolume1}手持仓";
                    txtMaxPosition.Focus();
                    return null;
                }
                else
                {
                    txtMaxPosition.IsWarning = false;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "GridStrategyPage.CheckConfig", ex.ToString());
                return null;
            }

            return config;
        }

        /// <summary>
        /// Runs on every clock tick while the strategy runs. It updates the trading flag, skips
        /// non-trading time, and with under five minutes left either opens the countdown dialog,
        /// refreshes its text, or, under one minute with the dialog already shown, stops the
        /// strategy.
        /// </summary>
        private void DateTimeService_DataTimeChange(DateTime time)
        {
            if (_strategy == null || _strategy.State != StrategyState.Running)
                return;

            _isNoTrading = TradeTimeServer.IsNoTrading(_strategy.Config.Exchange, time);
            if (_isNoTrading)
                return; //非交易时间不执行
            // DateTime.MaxValue marks that no close time was obtained, so the countdown never
            // starts; once the clock reaches or passes the close time nothing further is done
            // either.
            if (_closeTime == DateTime.MaxValue || time >= _closeTime) //没有获取到收盘时间 或 时间大于闭市时间
                return;

            // For example, a close of 15:00 and a tick at 14:58:20 leave 1:40, which refreshes the
            // countdown; a tick at 14:59:20 leaves 0:40, and if the dialog was opened earlier the
            // strategy is stopped.
            var closeSpan = _closeTime - time; //距离收盘时间
            if (closeSpan < new TimeSpan(0, 5, 0)) //距离收盘时间不超过5分钟
            {
                // Inside the last minute the strategy is stopped only if the countdown window is
                // already showing; if it was never opened, this branch is skipped and the dialog
                // is opened instead below.
                if (closeSpan < new TimeSpan(0, 1, 0) && _countDownWindow != null) //距离收盘时间不至于1分钟 弹窗显示中
                {
                    //主动调用停止策略
                    _strategy.Stop(StopStrategyMode.ActivateStop, _strategy.Config.AutoClose);
                    // Closing the window raises CountDownWindow_Closed, which stops again only if
                    // the dialog result is true.
                    Dispatcher.InvokeAsync(() =>  //执行结束弹窗
                    {
                        _countDownWindow?.Close();
                    });
                    return;
                }

                Dispatcher.InvokeAsync(() =>
                {
                    // Seconds are padded to two digits and minutes are not, so 65 seconds reads
                    // "1:05".
                    string ts = closeSpan.Seconds.ToString().PadLeft(2, '0');
                    // The strategy is announced to end one minute before the real close because
                    // the stop branch above fires under one minute; e.g. 4:30 left shows "3:30" as
                    // the time until the strategy stops.
                    var content = $"{_strategy.Symbol}交易时间将在{closeSpan.Minutes}:{ts}后结束，请及时结束网格策略，否则策略将在{closeSpan.Minutes - 1}:{ts}后结束运行，是否要结束并平仓？";

                    if (_countDownWindow == null && _strategy.State == StrategyState.Running) //策略执行中
                    {
                        _countDownWindow = new StrategyStopConfirmWindow(StrategyType.GridStrategy);
                        _countDownWindow.Closed += CountDownWindow_Closed;
                        // ShowDialog blocks inside this dispatcher callback, so later ticks queue
                        // their own callbacks that reach the else branch and refresh the text of
                        // the open window.
                        _countDownWindow.ShowDialog();
                    }
                    else
                    {
                        // With AutoClose the countdown goes on the close button and in the
                        // dialog's confirm text; otherwise it goes on the keep-position stop
                        // button.
                        if (_strategy.Config.AutoClose)
                        {
                            btnClose.Content = string.Format($"{_closeBtnContent}({closeSpan.Minutes - 1}:{ts})");
                            _countDownWindow.SetContent(content, btnClose.Content.ToString());
                        }
                        else
                        {
                            // The stop button font is shrunk to fit the appended countdown;
                            // RefreshUI sets it back to 14 on stop.
                            if (btnStop.FontSize > 12)
                            {
                                btnStop.FontSize = 12;
                            }
                            btnStop.Content = string.Format($"{_stopBtnContent}({closeSpan.Minutes - 1}:{ts})");
                            _countDownWindow.SetContent(content, btnStop.Content.ToString());
                        }
                    }
                });
            }
        }

        /// <summary>
        /// CountDownWindow 关闭
        /// </summary>
        private void CountDownWindow_Closed(object sender, EventArgs e)
        {
            // Only a confirmed dialog stops the strategy and clears the field; a cancelled or
            // closed window leaves _countDownWindow set, which keeps the one-minute auto stop
            // armed.
            if (_countDownWindow.DialogResult != true)
                return;

            _strategy.Stop(StopStrategyMode.ActivateStop, _strategy.Config.AutoClose);
            _countDownWindow = null;
        }

        /// <summary>
        /// Builds the stop settings for the selected type. Values not entered stay at
        /// StrategyStopConfig's defaults. A false return gives no tip, only focus on the offending
        /// box, and CheckConfig then returns null.
        /// </summary>
        private bool GetStopOrderConfig(out StrategyStopConfig stragetyStopConfig)
        {
            stragetyStopConfig = new StrategyStopConfig();

            // An unparsable selection aborts the whole config, the same as an invalid value.
            if (!int.TryParse(cmbStopType.SelectedValue.ToString(), out int stopType))
                return false;

            if (stopType == 1)
            {
                stragetyStopConfig.StopType = StrategyStopType.Point;
                if (double.TryParse(txtStopLossUnit.Text, out double lossUnitValue))
                {
                    // A blank stop value means no stop on that side and leaves the default; only
                    // an explicit 0 is rejected, because 0 is reserved for "not set".
                    if (lossUnitValue == 0)
                    {
                        txtStopLossUnit.Focus();
                        return false;
                    }
                    stragetyStopConfig.StopLossValue = lossUnitValue;
                }

                if (double.TryParse(txtStopProfitUnit.Text, out double profitUnitValue))
                {
                    if (profitUnitValue == 0)
                    {
                        txtStopProfitUnit.Focus();
                        return false;
                    }

                    stragetyStopConfig.StopProfitValue = profitUnitValue;
                }
            }

            // Amount stops follow the same blank-means-none and zero-is-rejected rule as point
            // stops.
            if (stopType == 2)
            {
                stragetyStopConfig.StopType = StrategyStopType.Amount;
                if (double.TryParse(txtStopLossAmount.Text, out double lossAmount))
                {
                    if (lossAmount == 0)
                    {
                        txtStopLossAmount.Focus();
                        return false;
                    }

                    stragetyStopConfig.StopLossValue = lossAmount;
                }
                if (double.TryParse(txtStopProfitAmount.Text, out double profitAmount))
                {
                    if (profitAmount == 0)
                    {
                        txtStopProfitAmount.Focus();
                        return false;
                    }

                    stragetyStopConfig.StopProfitValue = profitAmount;
                }
            }

            if (stopType == 3)
            {
                stragetyStopConfig.StopType = StrategyStopType.Price;
                // Price stops rely on the boxes' own validation warnings, which enforce loss below
                // profit and both inside the day's limit prices.
                if (txtStopLossPrice.IsWarning)
                {
                    txtStopLossPrice.Focus();
                    return false;
                }
                // Blank price boxes pass, because the boxes' own rules accept non-numeric text,
                // and they leave that side unset.
                if (double.TryParse(txtStopLossPrice.Text, out double lossPrice))
                {
                    stragetyStopConfig.StopLossValue = lossPrice;
                }
                if (txtStopProfitPrice.IsWarning)
                {
                    txtStopProfitPrice.Focus();
                    return false;
                }
                if (double.TryParse(txtStopProfitPrice.Text, out double profitPrice))
                {
                    stragetyStopConfig.StopProfitValue = profitPrice;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns code 0 for accepted input and -1 with a message for rejected input. Non-numeric
        /// text, including blank, is accepted so that a stop side can be left unset.
        /// </summary>
        ResultInfo StopAmountRule(string arg)
        {
            if (!double.TryParse(arg, out double amount)) return new ResultInfo(0, "ok");
            if (amount == 0) return new ResultInfo(-1, "金额不可为0");

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Accepts blank text and rejects 0, a price not below the profit price, and a price under
        /// the day's lower limit. For example, profit 3600 with loss 3600 fails the ordering check;
        /// lower limit 3400 with loss 3350 fails the limit check. Without a quote, the limit check
        /// is skipped.
        /// </summary>
        ResultInfo StopLossPriceRule(string arg)
        {
            if (!double.TryParse(arg, out double lossPrice)) return new ResultInfo(0, "ok");
            if (lossPrice == 0) return new ResultInfo(-1, "价格不可为0");

            var profitPrice = txtStopProfitPrice.Text.ToDouble();
            // A profit price that is empty or unparsable reads as 0, and then the ordering check
            // is skipped so each side can be entered alone.
            if (profitPrice != 0 && lossPrice >= profitPrice) return new ResultInfo(-1, "最低价需小于最高价");

            var result = QuoteManager.Instance.GetQuoteInfo(Code.InstrumentId, out QuoteInfo quote);
            if (result && quote.LowerLimitPx > lossPrice) return new ResultInfo(-1, $"最低价不能低于跌停价:{quote.LowerLimitPx}");

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Mirror of StopLossPriceRule. The profit price must be above the loss price and not above
        /// the day's upper limit; only a quote that is present is checked.
        /// </summary>
        ResultInfo StopProfitPriceRule(string arg)
        {
            if (!double.TryParse(arg, out double profitPrice)) return new ResultInfo(0, "ok");
            if (profitPrice == 0) return new ResultInfo(-1, "价格不可为0");

            var lossPrice = txtStopLossPrice.Text.ToDouble();
            if (lossPrice != 0 && profitPrice <= lossPrice) return new ResultInfo(-1, "最高价需大于最低价");

            var result = QuoteManager.Instance.GetQuoteInfo(Code.InstrumentId, out QuoteInfo quote);
            if (result && quote.UpperLimitPx < profitPrice) return new ResultInfo(-1, $"最高价不能高于涨停价:{quote.UpperLimitPx}");

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Only Running and Stop change the buttons. Every state, including any other value, is
        /// still passed on through StrategyStateChanged.
        /// </summary>
        private void RefreshUI(StrategyState state)
        {
            if (state == StrategyState.Running)
            {
                btnStart.Visibility = Visibility.Collapsed;
                btnStop.Visibility = Visibility.Visible;
                btnClose.Visibility = Visibility.Visible;
                EnableInputControl(false);
            }

            if (state == StrategyState.Stop)
            {
                btnStop.Visibility = Visibility.Collapsed;
                btnClose.Visibility = Visibility.Collapsed;
                btnStart.Visibility = Visibility.Visible;
                // Restores the button texts and font changed by the countdown, so the next run
                // starts with plain buttons.
                btnStop.Content = _stopBtnContent;
                btnClose.Content = _closeBtnContent;
                btnStop.FontSize = 14;
                EnableInputControl(true);
            }

            StrategyStateChanged?.Invoke(state);
        }

        /// <summary>
        /// 启用/禁用输入控件
        /// </summary>
        /// <param name="isEnable"></param>
        private void EnableInputControl(bool isEnable)
        {
            //顶部切换
            btnRun.IsEnabled = isEnable;
            btnHistoryTest.IsEnabled = isEnable;
            //其他控件
            txtLongPoint.IsEnabled = isEnable;
            txtShortPoint.IsEnabled = isEnable;
            txtVolume.IsEnabled = isEnable;
            txtMaxPosition.IsEnabled = isEnable;
            ckbKeepRun.IsEnabled = isEnable;
            // When "keep running" is checked the run-times box stays disabled even after the
            // strategy stops.
            if (ckbKeepRun.IsChecked == false)
                txtRunTimes.IsEnabled = isEnable;
            cmbStopType.IsEnabled = isEnable;
            rdoBuy.IsEnabled = isEnable;
            rdoSell.IsEnabled = isEnable;
            txtOpenPrice.IsEnabled = isEnable;
            //止损控件
            txtStopLossUnit.ConfirmWhenTextChanged = !isEnable;
            txtStopProfitUnit.ConfirmWhenTextChanged = !isEnable;
            txtStopLossAmount.ConfirmWhenTextChanged = !isEnable;
            txtStopProfitAmount.ConfirmWhenTextChanged = !isEnable;
            txtStopLossPrice.ConfirmWhenTextChanged = !isEnable;
            txtStopProfitPrice.ConfirmWhenTextChanged = !isEnable;
        }

        /// <summary>
        /// 更新盈利信息
        /// </summary>
        private void UpdateProfitInfo(StrategyProfitInfo profitInfo)
        {
            tbProfitUnit.Text = Math.Round(profitInfo.CloseProfitUnit + profitInfo.PositionProfitUnit, 2).ToString();
            tbProfitAmount.Text = Math.Round(profitInfo.CloseProfit + profitInfo.PositionProfit, 2).ToString();
            tbCloseProfit.Text = Math.Round(profitInfo.CloseProfit, 2).ToString();
            tbCloseProfitUnit.Text = Math.Round(profitInfo.CloseProfitUnit, 2).ToString();
        }

        private void ckbKeepRun_Checked(object sender, RoutedEventArgs e)
        {
            // The previous count is kept in Tag so unchecking can restore it; an empty restored
            // value falls back to 1.
            txtRunTimes.Tag = txtRunTimes.Text;
            txtRunTimes.Text = "";
            txtRunTimes.WaterMark = "持续循环";
            txtRunTimes.IsEnabled = false;
        }

        /// <summary>
        /// Tag is only set by ckbKeepRun_Checked, so unchecking before any check re-enables the box
        /// and keeps its current text.
        /// </summary>
        private void ckbKeepRun_Unchecked(object sender, RoutedEventArgs e)
        {
            txtRunTimes.IsEnabled = true;
            if (txtRunTimes.Tag == null)
                return;

            txtRunTimes.Text = txtRunTimes.Tag.ToString();
            if (string.IsNullOrWhiteSpace(txtRunTimes.Text))
                txtRunTimes.Text = "1";
            txtRunTimes.WaterMark = "";
        }

        /// <summary>
        /// 错误结束
        /// </summary>
        private void Strategy_OnStrategyStoped(StopStrategyMode mode, string message)
        {
            Dispatcher.InvokeAsync(() =>
            {
                RefreshUI(StrategyState.Stop);

                if (mode == StopStrategyMode.ExceptionStop)
                {
                    DialogWindowShow.OnlyLeftButtonShow(message, owner: this.GetOwnerWindow());
                }
                else if (mode == StopStrategyMode.TradeError || mode == StopStrategyMode.RuntimeError)
                {
                    // The position is looked up before the dialog so the "close all" question and
                    // the ClearPosition call only appear when something is actually held.
                    var position = _strategy.PositionInfos.FirstOrDefault(x => x.Position > 0);
                    // The auto-close setting is read now and passed to the window, which receives
                    // the first position with a quantity above zero, or null.
                    bool autoClose = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.GridStrategyAutoClosePosition);

                    if (mode == StopStrategyMode.RuntimeError)
                    {
                        var tag = position != null ? "，是否要全部平仓？" : "";
                        message = string.Format($"{_strategy.Symbol}交易异常，网格策略已结束(原因：{message}){tag}");
                    }

                    var wnd = new StrategyStopedWindow(message, mode.GetDescription(), _strategy.RunningInfo, position, autoClose);
                    var result = wnd.ShowDialog();
                    // ClearPosition runs only when the user confirms and a position was found;
                    // cancelling keeps the position.
                    if (result == true && position != null)
                    {
                        _strategy.ClearPosition();
                    }
                }
            });
        }

        private void Strategy_OnStrategyClosed(StopStrategyMode stopMode)
        {
            // Handlers are detached before the UI work is queued so a late profit or stop callback
            // from this strategy instance cannot touch the page after it has closed.
            StrategyClosed();
            Dispatcher.InvokeAsync(() =>
            {
                RefreshUI(StrategyState.Stop);

                // Stop-loss, price-stop and stop-profit closes show the reason, and a manual stop
                // shows a plain notice. Any other mode, such as the countdown's ActivateStop,
                // closes with no window.
                if (stopMode == StopStrategyMode.StopLoss || stopMode == StopStrategyMode.PriceStop || stopMode == StopStrategyMode.StopProfit)
                {
                    var msg = string.Format($"{_strategy.Symbol}" + stopMode.GetDescription() + "，网格策略已结束");
                    new StrategyStopedWindow(msg, stopMode.GetDescription(), _strategy.RunningInfo, null, false).ShowDialog();
                }

                if (stopMode == StopStrategyMode.ManualStop)
                {
                    new StrategyStopedWindow($"{_strategy.Symbol}网格策略已结束", stopMode.GetDescription(), _strategy.RunningInfo, null, false).ShowDialog();
                }
            });
        }

        /// <summary>
        /// 策略盈利变化
        /// </summary>
        private void Strategy_OnProfitChanged(StrategyProfitInfo profitInfo)
        {
            // The snapshot is stored at once on the calling thread, so btnRun_Click shows the
            // latest figures even before the queued display update has run.
            _lastRunProfit = profitInfo;
            Dispatcher.InvokeAsync(() =>
            {
                UpdateProfitInfo(profitInfo);
            });
        }

        /// <summary>
        /// Blocked outside trading hours. The optional confirmation has a do-not-ask-again choice,
        /// which turns off the one shared setting, so the close button stops asking too. Stop with
        /// false keeps all positions.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            if (WhenIsNoTrading()) return;

            var needConfirm = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.GridStrategyStopNeedConfirm);
            if (needConfirm)
            {
                var result = DialogWindowShow.NoTipShow($"确定结束网格策略并保留所有持仓吗？", out var noHintNextTime, "结束网格策略", "结束并保留持仓", "取消", owner: this.GetOwnerWindow());
                if (result != StandardDialogResult.Yes)
                    return;

                if (noHintNextTime)
                    AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.GridStrategyStopNeedConfirm, false);
            }

            _strategy.Stop(StopStrategyMode.ManualStop, false);
            CbasCenter.SendCbas(264, FKeyInput.Logical, FMouseInput.None, "自定义", "策略", "网格策略", "结束并保留仓位");
        }

        /// <summary>
        /// Same flow as btnStop_Click, but Stop with true closes positions. The confirmation names
        /// the close order type taken from the trade settings.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (WhenIsNoTrading()) return;

            var needConfirm = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.GridStrategyStopNeedConfirm);
            if (needConfirm)
            {
                var orderType = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.GridStrategyCloseOrderType).GetStrategyOrderType();
                var result = DialogWindowShow.NoTipShow($"确定结束网格策略并全部以{orderType.GetDescription()}平仓？", out var noHintNextTime, "结束网格策略", "结束并平仓", "取消", owner: this.GetOwnerWindow());
                if (result != StandardDialogResult.Yes)
                    return;

                if (noHintNextTime)
                    AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.GridStrategyStopNeedConfirm, false);
            }

            _strategy.Stop(StopStrategyMode.ManualStop, true);
            CbasCenter.SendCbas(265, FKeyInput.Logical, FMouseInput.None, "自定义", "策略", "网格策略", "结束并平仓");
        }

        /// <summary>
        /// 说明页
        /// </summary>
        private void txtInstruction_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WebWindow win = AppManager.GetInstance().GetOpenedWin<WebWindow>();
            if (win == null)
            {
                CbasCenter.SendCbas(259, FKeyInput.Logical, FMouseInput.None, "自定义", "策略", "网格策略", "使用说明");
                win = new WebWindow("网格策略使用说明", UrlType.GridStrategy, 520, 730) { Owner = this.GetOwnerWindow() };
                win.Show();
            }
            else
                win.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// 非交易时间不做响应
        /// </summary>
        /// <returns></returns>
        private bool WhenIsNoTrading()
        {
            // The flag changes only through clock ticks during a run, so before the first run
            // these buttons are never blocked.
            if (_isNoTrading)
            {
                MessageTipWindowShow.GlobalTipShow("请开市后再进行操作", "GeometryGroup.Warning");
                return true;
            }
            return false;
        }

        /// <summary>
        /// 策略结束
        /// </summary>
        private void StrategyClosed()
        {
            _strategy.OnProfitChanged -= Strategy_OnProfitChanged;
            _strategy.OnStrategyStoped -= Strategy_OnStrategyStoped;
            _strategy.OnStrategyClosed -= Strategy_OnStrategyClosed;
            DateTimeService.DataTimeChange -= DateTimeService_DataTimeChange;
        }

        /// <summary>
        /// Only the agreement subscription from the constructor is released here; the host must
        /// call Dispose for it to happen.
        /// </summary>
        public void Dispose()
        {
            DistributedEventBus.Instance.Unsubscribe<GridTradeRiskAgreementEvent>(SignedSucceed);
        }

        /// <summary>
        /// 发送CBAS
        /// </summary>
        /// <param name="config"></param>
        private void SendCbas(GridStrategyConfig config)
        {
            var cbasList = new List<string> { "自定义", "策略", "网格策略", "运行" };
            if (config.RunTimes == 0)
                cbasList.Add("持续循环");
            CbasCenter.SendCbas(256, FKeyInput.Logical, FMouseInput.None, cbasList.ToArray());

            // The stop-settings report is sent only when at least one stop value is non-zero.
            if (config.StopConfig.StopLossValue != 0 || config.StopConfig.StopProfitValue != 0)
            {
                var cbasList1 = new List<string> { "自定义", "策略", "网格策略", "止盈止损", config.StopConfig.StopType.GetDescription() };
                CbasCenter.SendCbas(257, FKeyInput.Logical, FMouseInput.None, cbasList1.ToArray());
            }

            var orderType = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.GridStrategyCloseOrderType).GetStrategyOrderType();
            var cbasList2 = new List<string> { "自定义", "策略", "网格策略", "设置", orderType.GetDescription() };
            CbasCenter.SendCbas(258, FKeyInput.Logical, FMouseInput.None, cbasList2.ToArray());
        }

        /// <summary>
        /// Switches to live mode: the account picker and start button are shown, the time range and
        /// test button hidden, and the live profit snapshot redisplayed.
        /// </summary>
        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            _accountControl.Visibility = Visibility.Visible;
            controlTimespan.Visibility = Visibility.Collapsed;

            //控制显示
            btnStart.Visibility = Visibility.Visible;
            btnStartTest.Visibility = Visibility.Collapsed;

            //显示最后一次实时盈亏信息
            UpdateProfitInfo(_lastRunProfit);
        }

        /// <summary>
        /// Switches to history-test mode: the time range replaces the account picker, the last test
        /// figures are shown, and the test range is checked for staleness.
        /// </summary>
        private void btnHistoryTest_Click(object sender, RoutedEventArgs e)
        {
            controlTimespan.Visibility = Visibility.Visible;
            _accountControl.Visibility = Visibility.Collapsed;

            //控制显示
            btnStart.Visibility = Visibility.Collapsed;
            btnStartTest.Visibility = Visibility.Visible;
            UpdateProfitInfo(_lastTestProfit);

            InitTimeSpanControl();
        }

        /// <summary>
        /// 初始化 历史行情 时间控件
        ///     每次打开界面时 时间根据最后一次测试的时间 跟 系统时间比较 不是一天则清空日期设置
        /// </summary>
        private void InitTimeSpanControl()
        {
            if (!_isInited)
            {
                RefreshTestTime();
                _isInited = true;
            }

            // The time range is reset once per calendar day. Only month and day are compared, so
            // the same date in another year counts as today.
            if (_lastTestTime.Month == DateTime.Now.Month && _lastTestTime.Day == DateTime.Now.Day)
                return;

            // The stored date records when a test range was last set. A blank value or a date
            // other than today marks _lastTestTime as today and shows a tip on the start picker,
            // so the tip appears at most once per day on this page.
            var lastTestTime = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.GridStrategyLastTestDate);
            if (string.IsNullOrWhiteSpace(lastTestTime))
            {
                _lastTestTime = DateTime.Now;
                TimeSpanPopup("请设置测试时间", timePickerStart);
                return;
            }

            if (!DateTime.TryParse(lastTestTime, out var time))
            {
                // An unparsable stored date is replaced with today and the pickers are left as
                // they are.
                AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Common.GridStrategyLastTestDate, DateTime.Now.ToShortDateString());
                return;
            }

            if (time.Month != DateTime.Now.Month || time.Day != DateTime.Now.Day)
            {
                _lastTestTime = DateTime.Now;
                TimeSpanPopup("请设置测试时间", timePickerStart);
                return;
            }
        }

        /// <summary>
        /// Shows a tip popup above the target that stays open until the timed close. Each call
        /// creates its own popup, so overlapping tips each close on their own timer.
        /// </summary>
        private void TimeSpanPopup(string text, UIElement target)
        {

            var popupTip = new Popup() { StaysOpen = true, AllowsTransparency = true, Placement = PlacementMode.Top };

            popupTip.PlacementTarget = target;

            var textBlock = new TextBlock() { Text = text };

            popupTip.Child = PopUpTipslHelper.GetTipPopupChild(textBlock, 124, 20);
            popupTip.IsOpen = true;

            // The tip closes itself after 5 seconds through the dispatcher, because the popup
            // belongs to the UI thread.
            Task.Run(() =>
            {
                Thread.Sleep(5000);
                this.Dispatcher.InvokeAsync(() =>
                {
                    popupTip.IsOpen = false;
                    popupTip = null;
                });
            });
        }

        /// <summary>
        /// Both awaits use ConfigureAwait(false), so the rest runs off the UI thread, which is why
        /// the pickers are set through the dispatcher. For example, with a 15:00 close at 10:30:15
        /// the end becomes 10:30:15; at 22:00 it stays 15:00.
        /// </summary>
        private async Task RefreshTestTime()
        {
            var startTime = await GetOpenTime().ConfigureAwait(false);
            var endTime = await GetCloseTime().ConfigureAwait(false);

            // A test can never end in the future: before today's close the end is clamped to the
            // current time of day.
            if (DateTime.Now.TimeOfDay < endTime)
                endTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

            await this.Dispatcher.InvokeAsync(() =>
            {
                timePickerStart.TimeSpan = startTime;
                timePickerEnd.TimeSpan = endTime;
            });
        }

        private async Task<TimeSpan> GetCloseTime()
        {
            // Only the time of day of the close date is used; the picker holds a TimeSpan, not a
            // date.
            var closeTime = await TradeTimeServer.GetCloseTime(Code).ConfigureAwait(false);
            var endTime = closeTime.TimeOfDay;
            // MaxValue/MinValue mean the trading-time service returned nothing; the fallbacks are
            // 15:15 for the end and 21:00 for the start.
            if (endTime == DateTime.MaxValue.TimeOfDay)
            {
                endTime = new TimeSpan(15, 15, 0);
            }
            return endTime;
        }

        private async Task<TimeSpan> GetOpenTime()
        {
            var openTime = await TradeTimeServer.GetOpenTime(Code).ConfigureAwait(false);
            var startTime = openTime.TimeOfDay;
            if (startTime == DateTime.MinValue.TimeOfDay)
            {
                startTime = new TimeSpan(21, 0, 0);
            }
            return startTime;
        }

        /// <summary>
        /// Returns code -1 with a message on failure, or code 0 with the mapped start and end
        /// dates. The date mapping runs before the refusal during the 20:00 hour and before the
        /// order check.
        /// </summary>
        private async Task<ResultInfo<Tuple<DateTime, DateTime>>> CheckTimeSpan(TimeSpan start, TimeSpan end)
        {
            // TimeSpan.ToString gives "hh:mm:ss", which DateTime.Parse turns into today at that
            // time; GetNatureDate then maps it onto the trading day's calendar date.
            var startDate = DateTime.Parse(start.ToString());
            var endDate = DateTime.Parse(end.ToString());
            var startTime = await TradeDate.GetNatureDate(startDate);
            var endTime = await TradeDate.GetNatureDate(endDate);

            // Any test request made during the 20:00 hour is refused, whatever range is chosen.
            if (DateTime.Now.Hour == 20) //20点结算时不支持
            {
                return new ResultInfo<Tuple<DateTime, DateTime>>(-1, "20:00~21:00为行情初始化，不支持测试");
            }
            // Equal start and end are rejected too, since a test needs a range of positive length.
            if (startTime >= endTime)
            {
                return new ResultInfo<Tuple<DateTime, DateTime>>(-1, "开始时间不能大于结束时间");
            }
            return new ResultInfo<Tuple<DateTime, DateTime>>(0, "ok", new(startTime, endTime));
        }

        /// <summary>
        /// Maps both picked times onto trading-day dates and compares them with the current trading
        /// day's open and close. A start outside that window is reset to the open, and an end after
        /// the close is reset to the close, each with a tip.
        /// </summary>
        private async Task ValidTimeSpan()
        {
            var pickedStart = timePickerStart.TimeSpan;
            var pickedEnd = timePickerEnd.TimeSpan;
            var openTime = await TradeTimeServer.GetOpenTime(Code).ConfigureAwait(false);
            var closeTime = await TradeTimeServer.GetCloseTime(Code).ConfigureAwait(false);
            var startTime = await TradeDate.GetNatureDate(DateTime.Parse(pickedStart.ToString()));
            var endTime = await TradeDate.GetNatureDate(DateTime.Parse(pickedEnd.ToString()));

            // The date fetches above ran off the UI thread; the picker changes and popups must
            // happen on the dispatcher.
            this.Dispatcher.InvokeAsync(() =>
            {
                // Hours are unpadded and minutes are padded, so an open of 9:05 and a close of
                // 15:00 read "9:05-15:00".
                var content = $"仅支持当前交易日内({openTime.Hour}:{openTime.Minute.ToString().PadLeft(2, '0')}-{closeTime.Hour}:{closeTime.Minute.ToString().PadLeft(2, '0')})测试";
                if (startTime < openTime || startTime > closeTime)
                {
                    timePickerStart.TimeSpan = openTime.TimeOfDay;
                    TimeSpanPopup(content, timePickerStart);
                }

                if (endTime > closeTime)
                {
                    timePickerEnd.TimeSpan = closeTime.TimeOfDay;
                    TimeSpanPopup(content, timePickerEnd);
                }

                if (endTime < openTime)
                {
                    // An end before the open is replaced by the close time, or by the current time
                    // if the close has not yet been reached.
                    endTime = DateTime.Now > closeTime ? closeTime : DateTime.Now;
                    timePickerEnd.TimeSpan = endTime.TimeOfDay;
                    TimeSpanPopup(content, timePickerEnd);
                }
            });
        }

        private void TimePicker_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus moving into one of the picker's own numeric fields is not a real exit, so
            // validation waits until focus leaves the picker.
            if (e.NewFocus is NumbiricTextBox)
                return;

            ValidTimeSpan();
        }

        /// <summary>
        /// Back-test flow: CheckConfig without the margin check, then the range check, then
        /// StartHistoryTest. The test is started without waiting, so the CBAS report is sent right
        /// away, whatever the test finds.
        /// </summary>
        private async void btnStartTest_Click(object sender, RoutedEventArgs e)
        {
            //检查配置
            var config = await CheckConfig(false);
            if (config == null)
            {
                return;
            }

            //验证时间
            var timeData = await CheckTimeSpan(timePickerStart.TimeSpan, timePickerEnd.TimeSpan);
            if (timeData.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(timeData.ErrorMsg, TipIconKeys.Fail);
                return;
            }

            //开始历史行情测试
            StartHistoryTest(timeData.Data.Item1, timeData.Data.Item2, config);

            //发送CBAS
            var cbasList = new List<string> { "自定义", "策略", "网格策略", "历史行情测试", "运行" };
            CbasCenter.SendCbas(272, FKeyInput.Logical, FMouseInput.None, cbasList.ToArray());
        }

        /// <summary>
        /// 开始历史行情测试
        /// </summary>
        /// <param name="start">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <param name="config"></param>
        private async Task StartHistoryTest(DateTime start, DateTime end, GridStrategyConfig config)
        {
            // Inputs are locked for the whole back-test and unlocked either on the no-data path or
            // in Test_OnStrategyClosed.
            btnStartTest.IsEnabled = false;
            EnableInputControl(false);
            // History quotes for the chosen range are requested for the current code. A null or
            // empty result aborts before any test object is created.
            var history = new HistoryQuote(start, end);
            var data = await history.RequestHistoryData(Code);
            if (data == null || data.Count == 0) //没有数据
            {
                MessageTipWindowShow.GlobalTipShow(config.Symbol + "该时段没有行情数据", "GeometryGroup.Warning");
                btnStartTest.IsEnabled = true;
                EnableInputControl(true);
                return;
            }

            UpdateProfitInfo(new StrategyProfitInfo());
            _test = new GridStrategyTest();
            // The first selected account, or null when none is selected, because the test trades
            // against history rather than the account.
            _test.Account = _accountControl.GetSelectedAccounts().FirstOrDefault();
            _test.OnStrategyClosed += Test_OnStrategyClosed;
            // The handler is attached before Start, so a close raised during Start still reaches
            // the page.
            var success = _test.Start(config, data); //启动回测
            if (!success) //启动回测失败 直接停止
            {
                // A failed start is sent through the normal close handler so the UI is unlocked
                // and the failure is reported the same way.
                Test_OnStrategyClosed(StopStrategyMode.RuntimeError, "回测启动失败");
            }
        }

        /// <summary>
        /// Builds the end-of-test window from the mode. RuntimeError appends the message, stop
        /// modes prefix their reason, and ActivateStop is titled as a completed test. The inputs
        /// are unlocked only after the window is dismissed.
        /// </summary>
        private void Test_OnStrategyClosed(StopStrategyMode mode, string message)
        {
            Dispatcher.InvokeAsync(() =>
            {
                RefreshUI(StrategyState.Stop);
                // RefreshUI(Stop) shows the live start button, so it is hidden again because the
                // page is still in test mode.
                btnStart.Visibility = Visibility.Collapsed;

                string content = _code + "网格策略已结束";
                string title = mode.GetDescription();
                if (mode == StopStrategyMode.RuntimeError)
                {
                    content = string.Format(content + "，" + message);
                }

                if (mode == StopStrategyMode.StopLoss || mode == StopStrategyMode.PriceStop || mode == StopStrategyMode.StopProfit)
                {
                    content = string.Format(mode.GetDescription() + "，" + content);
                }

                // ActivateStop in a back-test means the data ran out, so it is shown as a
                // completed test.
                if (mode == StopStrategyMode.ActivateStop)
                {
                    title = "回测完成";
                }

                // Results are kept in _lastTestProfit so that returning to the test tab shows them
                // again.
                if (_test.RunningInfo != null)
                {
                    //更新盈亏信息
                    UpdateProfitInfo(_test.RunningInfo.ProfitInfo);
                    _lastTestProfit = _test.RunningInfo.ProfitInfo;
                }

                StrategyStopedWindow wnd = new(content, title, _test.RunningInfo, null, false);

                // The trade-detail entry is offered for every mode except RuntimeError.
                if (mode != StopStrategyMode.RuntimeError)
                    wnd.ShowQryTradeEntry();

                wnd.ShowTradeInfo += Window_ShowTradeInfo;
                wnd.ShowDialog();

                btnStartTest.IsEnabled = true;
                EnableInputControl(true);
                if (_test != null)
                {
                    _test.OnStrategyClosed -= Test_OnStrategyClosed;
                }
            });
        }

        /// <summary>
        /// Opens the trade list of the latest back-test over the owner window.
        /// </summary>
        private void Window_ShowTradeInfo()
        {
            Dispatcher.InvokeAsync(() =>
            {
                var tradeData = new StrategyTradeWindow(StrategyType.GridStrategy, _test.Config.Symbol) { Owner = this.GetOwnerWindow() };
                tradeData.LoadData(_test.TradeInfos);
                tradeData.ShowDialogWithMatte();
            });
        }

        #region 布局调整

        private void GridStrategyPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width changes can switch layouts, so height-only changes are ignored.
            if (!e.WidthChanged)
                return;
            SizeChange(e.NewSize);
        }

        private void SizeChange(Size size)
        {
            // Under 520 px wide, the narrow two-column layout is used; otherwise the wide layout
            // with fixed 128 px columns. _currentLayout stops a rebuild when the layout is already
            // correct.
            if (size.Width < 520)
            {
                if (_currentLayout == 1) return;
                _currentLayout = 1;

                Layout1();
            }
            else
            {
                if (_currentLayout == 2) return;
                _currentLayout = 2;

                Layout2();
            }
        }

        /// <summary>
        /// Narrow layout: two equal star columns, label and input pairs stacked in 26 px rows, and
        /// 6 px spacer rows between groups.
        /// </summary>
        private void Layout1()
        {
            // The value passed to LayoutChanged tells the host which height this layout needs.
            LayoutChanged?.Invoke(666);

            // All row and column definitions are cleared and rebuilt, and every child is
            // re-placed, so each layout method must position every control itself.
            gridParam.ColumnDefinitions.RemoveRange(0, gridParam.ColumnDefinitions.Count);
            gridParam.RowDefinitions.RemoveRange(0, gridParam.RowDefinitions.Count);
            gridStop.ColumnDefinitions.RemoveRange(0, gridStop.ColumnDefinitions.Count);
            gridStop.RowDefinitions.RemoveRange(0, gridStop.RowDefinitions.Count);
            gridButton.ColumnDefinitions.RemoveRange(0, gridButton.ColumnDefinitions.Count);
            gridProfit.ColumnDefinitions.RemoveRange(0, gridProfit.ColumnDefinitions.Count);
            gridProfit.RowDefinitions.RemoveRange(0, gridProfit.RowDefinitions.Count);

            gridParam.AddColumn(new GridLength(50, GridUnitType.Star));
            gridParam.AddColumn(new GridLength(50, GridUnitType.Star));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(6, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(6, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.SetChildColumnRow(tbLongPoint, 0, 0);
            gridParam.SetChildColumnRow(txtLongPoint, 0, 1);
            gridParam.SetChildColumnRow(tbShortPoint, 1, 0);
            gridParam.SetChildColumnRow(txtShortPoint, 1, 1);
            gridParam.SetChildColumnRow(tbVolume, 0, 3);
            gridParam.SetChildColumnRow(txtVolume, 0, 4);
            gridParam.SetChildColumnRow(tbMaxPosition, 1, 3);
            gridParam.SetChildColumnRow(txtMaxPosition, 1, 4);
            gridParam.SetChildColumnRow(tbRunTimes, 0, 6);
            // The help icon shares the label's cell and overlays it.
            gridParam.SetChildColumnRow(gridRunTimesAsk, 0, 6);
            gridParam.SetChildColumnRow(txtRunTimes, 0, 7);
            gridParam.SetChildColumnRow(ckbKeepRun, 1, 7);

            gridStop.AddColumn(new GridLength(50, GridUnitType.Star));
            gridStop.AddColumn(new GridLength(50, GridUnitType.Star));
            gridStop.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridStop.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridStop.AddRow(new GridLength(6, GridUnitType.Pixel));
            gridStop.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridStop.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridStop.SetChildColumnRow(tbStopType, 0, 0);
            gridStop.SetChildColumnRow(gridStopOrderAsk, 0, 0);
            gridStop.SetChildColumnRow(cmbStopType, 0, 1);
            // All three stop panels share one cell; cmbStopType_SelectionChanged keeps only one of
            // them visible.
            gridStop.SetChildColumnRow(gridStopByUnit, 0, 3);
            gridStop.SetChildColumnRowSpan(gridStopByUnit, 2, 2);
            gridStop.SetChildColumnRow(gridStopByAmount, 0, 3);
            gridStop.SetChildColumnRowSpan(gridStopByAmount, 2, 2);
            gridStop.SetChildColumnRow(gridStopByPrice, 0, 3);
            gridStop.SetChildColumnRowSpan(gridStopByPrice, 2, 2);

            gridButton.AddColumn(new GridLength(50, GridUnitType.Star));
            gridButton.AddColumn(new GridLength(50, GridUnitType.Star));

            gridProfit.AddColumn(new GridLength(50, GridUnitType.Star));
            gridProfit.AddColumn(new GridLength(50, GridUnitType.Star));
            gridProfit.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridProfit.AddRow(new GridLength(26, GridUnitType.Pixel));
            // Each profit name and its value share a cell and overlay each other.
            gridProfit.SetChildColumnRow(tbProfitAmountName, 0, 0);
            gridProfit.SetChildColumnRow(tbProfitAmount, 0, 0);
            gridProfit.SetChildColumnRow(tbProfitUnitName, 1, 0);
            gridProfit.SetChildColumnRow(tbProfitUnit, 1, 0);
            gridProfit.SetChildColumnRow(tbCloseProfitName, 0, 1);
            gridProfit.SetChildColumnRow(tbCloseProfit, 0, 1);
            gridProfit.SetChildColumnRow(tbCloseProfitUnitName, 1, 1);
            gridProfit.SetChildColumnRow(tbCloseProfitUnit, 1, 1);
        }

        /// <summary>
        /// Wide layout: fixed 128 px columns, so the four parameters fit on one row, the stop
        /// panels sit beside the type box, and the profit figures take a single row.
        /// </summary>
        private void Layout2()
        {
            LayoutChanged?.Invoke(526);

            gridParam.ColumnDefinitions.RemoveRange(0, gridParam.ColumnDefinitions.Count);
            gridParam.RowDefinitions.RemoveRange(0, gridParam.RowDefinitions.Count);
            gridStop.ColumnDefinitions.RemoveRange(0, gridStop.ColumnDefinitions.Count);
            gridStop.RowDefinitions.RemoveRange(0, gridStop.RowDefinitions.Count);
            gridButton.ColumnDefinitions.RemoveRange(0, gridButton.ColumnDefinitions.Count);
            gridProfit.ColumnDefinitions.RemoveRange(0, gridProfit.ColumnDefinitions.Count);
            gridProfit.RowDefinitions.RemoveRange(0, gridProfit.RowDefinitions.Count);

            gridParam.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridParam.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridParam.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridParam.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(6, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridParam.SetChildColumnRow(tbLongPoint, 0, 0);
            gridParam.SetChildColumnRow(txtLongPoint, 0, 1);
            gridParam.SetChildColumnRow(tbShortPoint, 1, 0);
            gridParam.SetChildColumnRow(txtShortPoint, 1, 1);
            gridParam.SetChildColumnRow(tbVolume, 2, 0);
            gridParam.SetChildColumnRow(txtVolume, 2, 1);
            gridParam.SetChildColumnRow(tbMaxPosition, 3, 0);
            gridParam.SetChildColumnRow(txtMaxPosition, 3, 1);
            gridParam.SetChildColumnRow(tbRunTimes, 0, 3);
            gridParam.SetChildColumnRow(gridRunTimesAsk, 0, 3);
            gridParam.SetChildColumnRow(txtRunTimes, 0, 4);
            gridParam.SetChildColumnRow(ckbKeepRun, 1, 4);

            gridStop.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridStop.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridStop.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridStop.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridStop.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridStop.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridStop.SetChildColumnRow(tbStopType, 0, 0);
            gridStop.SetChildColumnRow(gridStopOrderAsk, 0, 0);
            gridStop.SetChildColumnRow(cmbStopType, 0, 1);
            gridStop.SetChildColumnRow(gridStopByUnit, 1, 0);
            gridStop.SetChildColumnRowSpan(gridStopByUnit, 2, 2);
            gridStop.SetChildColumnRow(gridStopByAmount, 1, 0);
            gridStop.SetChildColumnRowSpan(gridStopByAmount, 2, 2);
            gridStop.SetChildColumnRow(gridStopByPrice, 1, 0);
            gridStop.SetChildColumnRowSpan(gridStopByPrice, 2, 2);

            gridButton.AddColumn(new GridLength(256, GridUnitType.Pixel));
            gridButton.AddColumn(new GridLength(256, GridUnitType.Pixel));

            gridProfit.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridProfit.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridProfit.AddColumn(new GridLength(128, GridUnitType.Pixel));
            gridProfit.AddColumn(new GridLength(120, GridUnitType.Pixel));
            gridProfit.AddRow(new GridLength(26, GridUnitType.Pixel));
            gridProfit.SetChildColumnRow(tbProfitAmountName, 0, 0);
            gridProfit.SetChildColumnRow(tbProfitAmount, 0, 0);
            gridProfit.SetChildColumnRow(tbProfitUnitName, 1, 0);
            gridProfit.SetChildColumnRow(tbProfitUnit, 1, 0);
            gridProfit.SetChildColumnRow(tbCloseProfitName, 2, 0);
            gridProfit.SetChildColumnRow(tbCloseProfit, 2, 0);
            gridProfit.SetChildColumnRow(tbCloseProfitUnitName, 3, 0);
            gridProfit.SetChildColumnRow(tbCloseProfitUnit, 3, 0);
        }

        #endregion
    }
}
