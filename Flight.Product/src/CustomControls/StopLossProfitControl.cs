/*
 * Builds and runs a WPF panel for a stop-loss and take-profit plan attached to an order. For each
 * side it keeps five inputs that all describe one tick count: tick count, price distance, trigger
 * price, money amount and percent of margin. It also holds a trailing distance and a
 * validity-period menu. When one input changes, its handler turns the value into ticks with
 * ConvertToPoint, and UpdateStopLossInput or UpdateStopProfitInput rewrites the other inputs from
 * that count, skipping the edited box. On focus loss the edited box is rewritten too, so it snaps
 * to a whole tick. The host sets CurrentCode, OpenPrice, OpenOrderSide and Volume, and reads the
 * result back through GetStopArguments and TryGetDynamicTrackUnit.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Privotec.CompositeControl;
using Privotec.CompositeControl.Trade;
using Privotec.UI;
using Privotec.UI.Controls;
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;

using System.Windows.Controls.Primitives;
using Privotec.Sdk;
using Privotec.Util;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// 委托单止损止盈组件
    /// </summary>
    public class StopLossProfitControl
    {
        #region 字段
        /// <summary>
        /// Reentrancy guard shared by every handler. It is true only while an Update method writes
        /// box texts, so the ValueChanged events those writes raise make the handlers and the
        /// Update methods return at once instead of recomputing from half-written values.
        /// </summary>
        private bool _isInChanging;
        /// <summary>
        /// The constructor overwrites this with its argument; the initializer only supplies a value
        /// before the constructor body runs.
        /// </summary>
        private Code_F _currentCode = UserManager.Current.MainCode;
        private double _openPrice;
        private int _volume = 1;
        /// <summary>
        /// Margin from the most recent GetMargin call. ExpectedRateGetOffsetCallBack is synchronous
        /// and reads it from here. It stays 0 until the first margin query finishes.
        /// </summary>
        private double _currentMargin;

        /// <summary>
        /// Public so the host can place these controls in its own layout; this class only creates,
        /// wires and fills them.
        /// </summary>
        public CheckBox CheckLoss;
        public CheckBox CheckProfit;
        public CheckBox CheckDynamicTrack;
        /// <summary>
        /// Tick-count boxes. The tick count is the common unit that every other box on the same
        /// side is converted to and from.
        /// </summary>
        public FlightNumberTextBoxSpin NumberStopLossPoint;
        public FlightNumberTextBoxSpin NumberStopProfitPoint;
        public FlightDoubleOnlyTextBoxSpin DoubleStopLossPriceDiff;
        public FlightDoubleOnlyTextBoxSpin DoubleStopProfitPriceDiff;
        public FlightDoubleOnlyTextBoxSpin DoubleStopLossPrice;
        public FlightDoubleOnlyTextBoxSpin DoubleStopProfitPrice;
        /// <summary>
        /// Money amount for one unit of Volume: price distance times the trade coefficient. Only
        /// the rate boxes take Volume into account.
        /// </summary>
        public FlightDoubleOnlyTextBoxSpin DoubleStopLossExpected;
        public FlightDoubleOnlyTextBoxSpin DoubleStopProfitExpected;
        /// <summary>
        /// Percent of margin for the whole Volume. These boxes are created without an instrument
        /// id, and their spin step comes from ExpectedRateGetOffsetCallBack.
        /// </summary>
        public FlightDoubleOnlyTextBoxSpin DoubleStopLossExpectedRate;
        public FlightDoubleOnlyTextBoxSpin DoubleStopProfitExpectedRate;
        /// <summary>
        /// Trailing distance as a price. It is enabled only while the stop-loss and trailing check
        /// boxes are both checked; see SetStopLossIsEnable.
        /// </summary>
        public FlightDoubleOnlyTextBoxSpin DoubleTrackUnit;
        /// <summary>
        /// Row holding the clock icon, the label and the validity button, exposed for the host
        /// layout.
        /// </summary>
        public DockPanel DpValid;
        /// <summary>
        /// Shows the saved StopValidCount for the current product class. Clicking it opens
        /// validMenu, and each menu item writes a new value back.
        /// </summary>
        private Button customBtnValid;
        private ContextMenu validMenu;
        /// <summary>
        /// Hint popup used by ShowAdjustedTip when a box was snapped to a tick multiple.
        /// </summary>
        private TipBox _tipBox;
        #endregion

        #region 属性
        /// <summary>
        /// 账户信息
        /// </summary>
        public BrokerAccount Account { get; set; }

        /// <summary>
        /// 当前合约
        /// </summary>
        public Code_F CurrentCode
        {
            get { return _currentCode; }
            set
            {
                // Returning early on an unchanged code keeps a repeated assignment from reloading
                // the default tick counts over the user's inputs.
                if (_currentCode == value)
                    return;
                _currentCode = value;
                // Points the price-based boxes at the new variety. The tick boxes and the two rate
                // boxes have no variety code.
                DoubleStopLossPriceDiff.VarietyCode = _currentCode.GetVarietyCode();
                DoubleStopLossPrice.VarietyCode = _currentCode.GetVarietyCode();

                DoubleStopProfitPriceDiff.VarietyCode = _currentCode.GetVarietyCode();
                DoubleStopProfitPrice.VarietyCode = _currentCode.GetVarietyCode();

                DoubleStopLossExpected.VarietyCode = _currentCode.GetVarietyCode();
                DoubleStopProfitExpected.VarietyCode = _currentCode.GetVarietyCode();

                DoubleTrackUnit.VarietyCode = _currentCode.GetVarietyCode();
                // Reloads the default tick counts for the new code and recomputes every derived
                // box. The validity button text is not refreshed here; UpdateValid does that.
                UpdateStopInputValue();
            }
        }

        /// <summary>
        /// 开仓价
        /// </summary>
        public double OpenPrice
        {
            get
            {
                return _openPrice;
            }
            set
            {
                // There is no equality check, so assigning always refreshes. Trigger prices depend
                // on the open price, and the rate depends on it through the margin query.
                _openPrice = value;
                UpdateStopInputWhenOpenPriceChanged();
            }
        }

        /// <summary>
        /// 开仓侧
        /// </summary>
        public OrderSide OpenOrderSide { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Volume
        {
            get { return _volume; }
            set
            {
                if (_volume == value)
                    return;
                // The value is only stored. The derived boxes are not recomputed here, so a new
                // volume shows in the rate boxes only after the next update triggered by an input
                // or by OpenPrice.
                _volume = value;
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// The order is required. InitControl creates the boxes that BindEvents wires and InitData
        /// fills. The code is assigned to the field rather than to CurrentCode because the setter
        /// writes to boxes that do not exist yet.
        /// </summary>
        public StopLossProfitControl(Code_F code, BrokerAccount account)
        {
            Account = account;
            _currentCode = code;
            InitControl();
            BindEvents();
            InitData();
        }
        #endregion

        #region UI
        private void InitControl()
        {
            CheckLoss = GetCheckBoxWithStyle();
            CheckLoss.HorizontalAlignment = HorizontalAlignment.Left;
            CheckLoss.Content = "止损";
            // Both sides start checked here. BindEvents unchecks them after attaching its
            // handlers, so the Unchecked handlers run and disable the inputs.
            CheckLoss.IsChecked = true;

            CheckProfit = GetCheckBoxWithStyle();
            CheckProfit.Content = "止盈";
            CheckProfit.IsChecked = true;

            CheckDynamicTrack = GetCheckBoxWithStyle();
            CheckDynamicTrack.Content = "动态追踪，回撤价差";
            CheckDynamicTrack.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            CheckDynamicTrack.HorizontalAlignment = HorizontalAlignment.Left;

            NumberStopLossPoint = GetFlightNumberTextBoxSpinWithStyle();
            NumberStopProfitPoint = GetFlightNumberTextBoxSpinWithStyle();

            // The price, distance, amount and trailing boxes get the instrument id. The two amount
            // boxes also get a callback that supplies their spin step.
            DoubleStopLossPriceDiff = GetDoubleOnlyTextBoxSpinWithStyle(CurrentCode.InstrumentId);
            DoubleStopProfitPriceDiff = GetDoubleOnlyTextBoxSpinWithStyle(CurrentCode.InstrumentId);
            DoubleStopLossPrice = GetDoubleOnlyTextBoxSpinWithStyle(CurrentCode.InstrumentId);
            DoubleStopProfitPrice = GetDoubleOnlyTextBoxSpinWithStyle(CurrentCode.InstrumentId);
            DoubleStopLossExpected = GetDoubleOnlyTextBoxSpinWithStyle(CurrentCode.InstrumentId, ExpectedGetOffsetCallback);
            DoubleStopProfitExpected = GetDoubleOnlyTextBoxSpinWithStyle(CurrentCode.InstrumentId, ExpectedGetOffsetCallback);
            // The rate boxes get no instrument id, so their step comes only from
            // ExpectedRateGetOffsetCallBack.
            DoubleStopLossExpectedRate = GetDoubleOnlyTextBoxSpinWithStyle(null, ExpectedRateGetOffsetCallBack);
            DoubleStopProfitExpectedRate = GetDoubleOnlyTextBoxSpinWithStyle(null, ExpectedRateGetOffsetCallBack);

            DoubleTrackUnit = GetDoubleOnlyTextBoxSpinWithStyle(CurrentCode.InstrumentId);
            // Stays disabled until SetStopLossIsEnable sees both the stop-loss and trailing check
            // boxes checked.
            DoubleTrackUnit.IsEnabled = false;

            //有效期提示
            var clockIcon = new PrivotecIconConst("DrawingGroup.Clock")
            {
                Width = 14,
                Margin = new Thickness(0, 0, 7, 0)
            };

            var label = new TextBlock()
            {
                Text = "止盈止损有效期：",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };

            // The button text is the saved validity setting for this code's product class. The
            // menu built in InitValidContextMenu changes and saves it.
            var content = ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopValidCount,
                _currentCode.ProductClass);
            customBtnValid = new Button()
            {
                Content = content,
                IsTabStop = false
            };

            var style = Application.Current.Resources["CustomComboBox"] as Style;
            // Registers the CustomComboBox resource as the implicit Button style in the button's
            // own resources, so this button takes that look.
            customBtnValid.Resources.Add(typeof(Button), style);

            DpValid = new DockPanel()
            {
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Center
            };

            DpValid.AddChildFLight(clockIcon, Dock.Left);
            DpValid.AddChildFLight(label, Dock.Left);
            DpValid.AddChildFLight(customBtnValid, Dock.Left);
            DpValid.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);

            var tb = new TextBlock();
            var popup = tb.GetTipPopupChild(124, 20);

            // A single hint popup with TimerInterval 3000, shared by every box through
            // ShowAdjustedTip.
            _tipBox = new TipBox(null, popup,tb)
            {
                TimerInterval = 3000
            };
        }

        /// <summary>
        /// Shared check-box look: vertically centered, smaller font, and skipped by the Tab key.
        /// </summary>
        private CheckBox GetCheckBoxWithStyle()
        {
            var cbLoss = new CheckBox();
            cbLoss.VerticalAlignment = VerticalAlignment.Center;
            cbLoss.VerticalContentAlignment = VerticalAlignment.Center;
            cbLoss.IsTabStop = false; cbLoss.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);

            return cbLoss;
        }

        private FlightNumberTextBoxSpin GetFlightNumberTextBoxSpinWithStyle()
        {
            // Tick boxes start at "1", the same text ClearData restores.
            var tb = new FlightNumberTextBoxSpin
            {
                IsShowPopup = false,
                MinWidth = 70,
                Height = 24,
                VerticalAlignment = VerticalAlignment.Center,
                Text = "1"
            };
            tb.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);
            return tb;
        }

        private FlightDoubleOnlyTextBoxSpin GetDoubleOnlyTextBoxSpinWithStyle(string instrumentId = null, Func<double> callback = null)
        {
            // SupportNegative is false because every distance, amount and rate is entered as a
            // magnitude. The direction comes from OpenOrderSide in the Update methods and in
            // ConvertToPoint.
            var textBox = new FlightDoubleOnlyTextBoxSpin(instrumentId,
                callBackGetOffset: callback)
            {
                MinWidth = 70,
                Height = 24,
                SupportNegative = false
            };
            textBox.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);
            return textBox;
        }
        #endregion

        #region 事件绑定
        /// <summary>
        /// Wires the check boxes, the five inputs per side, the validation rules and the validity
        /// button. It must run after InitControl, because every control it touches is created
        /// there.
        /// </summary>
        private void BindEvents()
        {
            CheckLoss.Checked += OnLossChecked;
            CheckLoss.Unchecked += OnLossUnChecked;
            CheckProfit.Checked += OnProfitChecked;
            CheckProfit.Unchecked += OnProfitUnChecked;

            CheckDynamicTrack.Checked += OnCbDynamicTrackChecked;
            CheckDynamicTrack.Unchecked += OnCbDynamicTrackUnChecked;
            // A valid change to the trailing distance is converted to ticks and pushed into the
            // stop-loss boxes.
            DoubleTrackUnit.ValueChanged += OnDynamicTrackChanged;

            //暂时屏蔽止盈止损，动态追踪
            CheckLoss.IsChecked = false;
            // The handlers are attached above, so these assignments raise Unchecked and disable
            // the loss and profit inputs. The trailing box is already unchecked, so assigning
            // false to it raises no event.
            CheckProfit.IsChecked = false;
            CheckDynamicTrack.IsChecked = false;

            //止盈止损组件
            NumberStopLossPoint.ValueChanged += OnLossPointChanged;
            // Each value box converts its value to ticks and passes itself as excluded, so the
            // user's typing in that box is not overwritten while editing.
            DoubleStopLossPriceDiff.ValueChanged += OnLossPriceDiffChanged;
            DoubleStopLossPrice.ValueChanged += OnLossPriceChanged;
            DoubleStopLossExpected.ValueChanged += OnLossExpectedChanged;
            DoubleStopLossExpectedRate.ValueChanged += OnLossExpectedRateChanged;

            // On focus loss the whole side is rewritten from the tick count, including the box
            // that lost focus, so it snaps to a tick multiple.
            DoubleStopLossPriceDiff.LostFocus += OnLossLostFocus;
            DoubleStopLossPrice.LostFocus += OnLossLostFocus;
            DoubleStopLossExpected.LostFocus += OnLossLostFocus;
            DoubleStopLossExpectedRate.LostFocus += OnLossLostFocus;

            NumberStopProfitPoint.ValueChanged += OnProfitPointChanged;
            DoubleStopProfitPriceDiff.ValueChanged += OnProfitPriceDiffChanged;
            DoubleStopProfitPrice.ValueChanged += OnProfitPriceChanged;
            DoubleStopProfitExpected.ValueChanged += OnProfitExpectedChanged;
            DoubleStopProfitExpectedRate.ValueChanged += OnProfitExpectedRateChanged;
            DoubleStopProfitPriceDiff.LostFocus += OnProfitLostFocus;
            DoubleStopProfitPrice.LostFocus += OnProfitLostFocus;
            DoubleStopProfitExpected.LostFocus += OnProfitLostFocus;
            DoubleStopProfitExpectedRate.LostFocus += OnProfitLostFocus;

            // Tick boxes use a non-nullable integer rule. Distance, amount and rate boxes reject
            // empty and zero values. Price boxes check the trigger's side of the open price.
            NumberStopLossPoint.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("跳点"));
            NumberStopProfitPoint.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("跳点"));
            DoubleStopLossPriceDiff.SetValidateRule(GetValidateRule("价差"));
            DoubleStopProfitPriceDiff.SetValidateRule(GetValidateRule("价差"));
            DoubleStopLossPrice.SetValidateRule(GetPriceValidateRule(true));
            DoubleStopProfitPrice.SetValidateRule(GetPriceValidateRule(false));
            DoubleStopLossExpected.SetValidateRule(GetValidateRule("盈亏￥"));
            DoubleStopProfitExpected.SetValidateRule(GetValidateRule("盈亏￥"));
            DoubleStopLossExpectedRate.SetValidateRule(GetValidateRule("盈亏%"));
            DoubleStopProfitExpectedRate.SetValidateRule(GetValidateRule("盈亏%"));
            // The lambda reads CurrentCode at validation time, so the rule follows later code
            // changes.
            DoubleTrackUnit.SetValidateRule(TextBoxContentValidateHelper.GetPriceDiffValidateRule("回撤价差", () => CurrentCode));

            customBtnValid.Click += OnValidBtnClick;
        }
        #endregion

        #region 方法
        /// <summary>
        /// Runs last in the constructor, after the boxes exist and the handlers are attached.
        /// </summary>
        private void InitData()
        {
            UpdateStopInputValue();
            InitValidContextMenu();
        }

        /// <summary>
        /// Rereads the validity setting for the current product class. Call it after the code or
        /// the stored setting changes, since the CurrentCode setter does not.
        /// </summary>
        public void UpdateValid()
        {
            var content = ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopValidCount,
                _currentCode.ProductClass);
            customBtnValid.Content = content;
        }

        public void UpdateStopInputValue()
        {
            try
            {
                // Fetches the default loss and profit tick counts for this account and code.
                StopLossOpenOperate.GetAutoStopSwitch(Account, CurrentCode, out int pointCount, out int pointCount2);

                // A zero default becomes 1, so each side starts with a one-tick distance.
                pointCount = pointCount == 0 ? 1 : pointCount; pointCount2 = pointCount2 == 0 ? 1 : pointCount2;
                NumberStopLossPoint.Text = pointCount.ToString();
                NumberStopProfitPoint.Text = pointCount2.ToString();

                // The tick boxes were just set, so each is passed as excluded and only the derived
                // boxes are rewritten.
                UpdateStopLossInput(pointCount, NumberStopLossPoint);
                // The trailing distance defaults to the loss tick count expressed as a price.
                // Example: step 0.5 and 4 ticks give 2.
                UpdateStopProfitInput(pointCount2, NumberStopProfitPoint); if (VarietyManager.VarietyInfos.TryGetValue(CurrentCode.GetVarietyCode(), out var varietyInfo))
                {
                    DoubleTrackUnit.Text = (varietyInfo.PriceStep * pointCount).ToString();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a bad default does not stop the
                // constructor or the CurrentCode setter.
                APMLogger.AddTradeExceptionAndLocal(ex,
                    $"{nameof(StopLossProfitControl)}.InitStopInputValue",
                    ex.ToString());
            }
        }
        #endregion

        #region UI事件
        /// <summary>
        /// Both loss handlers call the same method, which reads the current check states itself
        /// rather than using the event.
        /// </summary>
        private void OnLossChecked(object sender, RoutedEventArgs e)
        {
            SetStopLossIsEnable();
        }

        private void OnLossUnChecked(object sender, RoutedEventArgs e)
        {
            SetStopLossIsEnable();
        }

        /// <summary>
        /// Profit inputs are enabled or disabled to match the new check state; the trailing option
        /// does not affect them.
        /// </summary>
        private void OnProfitChecked(object sender, RoutedEventArgs e)
        {
            SetStopProfitIsEnable(true);
        }

        private void OnProfitUnChecked(object sender, RoutedEventArgs e)
        {
            SetStopProfitIsEnable(false);
        }

        private void OnCbDynamicTrackChecked(object sender, RoutedEventArgs e)
        {
            // The enable step must come first. TryGetDynamicTrackUnit, reached through
            // OnDynamicTrackChanged, requires DoubleTrackUnit.IsEnabled, which SetStopLossIsEnable
            // has just turned on.
            SetStopLossIsEnable();
            if (double.TryParse(DoubleTrackUnit.Text, out var trackPriceUnit))
            {
                OnDynamicTrackChanged(trackPriceUnit);
            }
        }

        private void OnCbDynamicTrackUnChecked(object sender, RoutedEventArgs e)
        {
            SetStopLossIsEnable();
        }

        /// <summary>
        /// Does nothing unless stop loss and trailing are both on and the box text is a valid
        /// price-step multiple. Otherwise the stop-loss side follows the trailing distance, with no
        /// box excluded.
        /// </summary>
        private void OnDynamicTrackChanged(double trackPrice)
        {
            if (!TryGetDynamicTrackUnit(out _))
            {
                return;
            }
            var varietyCode = CurrentCode.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return;
            }
            var varietyInfo = VarietyManager.VarietyInfos[varietyCode];
            // The trailing distance is rounded to whole ticks. Example: 0.6 with step 0.2 gives
            // 3 ticks.
            var trackPoint = (int)Math.Round(trackPrice / varietyInfo.PriceStep);
            UpdateStopLossInput(trackPoint);
        }

        /// <summary>
        /// Opens the validity menu directly below the button.
        /// </summary>
        private void OnValidBtnClick(object sender, RoutedEventArgs e)
        {
            validMenu.PlacementTarget = customBtnValid;
            validMenu.Placement = PlacementMode.Bottom;
            validMenu.IsOpen = true;
        }

        /// <summary>
        /// The tick count needs no conversion, so it goes straight to the update with the tick box
        /// excluded.
        /// </summary>
        private void OnLossPointChanged(int point)
        {
            if (_isInChanging)
                return;
            UpdateStopLossInput(point, NumberStopLossPoint);
        }

        /// <summary>
        /// This is async void because it is an event handler. The await on ConvertToPoint is needed
        /// only for the rate case, which queries margin.
        /// </summary>
        private async void OnLossPriceDiffChanged(double priceDiff)
        {
            if (_isInChanging)
                return;
            var transferredPoint = await ConvertToPoint(priceDiff, StopInputType.PriceDiff);
            UpdateStopLossInput(transferredPoint, DoubleStopLossPriceDiff);
        }

        /// <summary>
        /// ConvertToPoint's default isLoss of true selects the stop-loss direction for the trigger
        /// price.
        /// </summary>
        private async void OnLossPriceChanged(double price)
        {
            if (_isInChanging)
                return;
            var transferredPoint = await ConvertToPoint(price, StopInputType.Price);
            UpdateStopLossInput(transferredPoint, DoubleStopLossPrice);
        }

        private async void OnLossExpectedChanged(double expected)
        {
            if (_isInChanging)
                return;
            var transferredPoint = await ConvertToPoint(expected, StopInputType.Expected);
            UpdateStopLossInput(transferredPoint, DoubleStopLossExpected);
        }

        private async void OnLossExpectedRateChanged(double expectedRate)
        {
            if (_isInChanging)
                return;
            var transferredPoint = await ConvertToPoint(expectedRate, StopInputType.ExpectedRate);
            UpdateStopLossInput(transferredPoint, DoubleStopLossExpectedRate);
        }

        /// <summary>
        /// Snaps the box that lost focus to the tick grid and shows a hint when its number changed.
        /// </summary>
        private void OnLossLostFocus(object sender, RoutedEventArgs e)
        {
            // Handles only events whose Source is the box itself, not ones raised by other
            // elements and routed here.
            if (sender != e.Source)
                return;
            // The tick count is read from the tick box, which the edited box's ValueChanged
            // handler has already updated.
            if (!int.TryParse(NumberStopLossPoint.Text, out int point))
            {
                return;
            }
            if (!(sender is FlightTextBoxWithUpDown textBox))
                return;
            //格式化后再判断warning
            if (textBox.IsWarning)
            {
                return;
            }

            // Example: with step 0.5, a price distance typed as 1.2 gives round(2.4) = 2 ticks.
            // The rewrite shows 1.0, the numbers differ, and the hint appears.
            var txtBefore = textBox.Text;
            UpdateStopLossInput(point);
            var txtAfter = textBox.Text;
            ShowAdjustedTip(txtBefore, txtAfter, textBox);
        }

        /// <summary>
        /// The tick count goes straight to the update with the tick box excluded.
        /// </summary>
        private void OnProfitPointChanged(int point)
        {
            if (_isInChanging)
                return;
            UpdateStopProfitInput(point, NumberStopProfitPoint);
        }

        private async void OnProfitPriceDiffChanged(double priceDiff)
        {
            if (_isInChanging)
                return;
            var transferredPoint = await ConvertToPoint(priceDiff, StopInputType.PriceDiff);
            UpdateStopProfitInput(transferredPoint, DoubleStopProfitPriceDiff);
        }

        private async void OnProfitPriceChanged(double price)
        {
            if (_isInChanging)
                return;
            // false selects the take-profit direction for the trigger price in ConvertToPoint.
            var transferredPoint = await ConvertToPoint(price, StopInputType.Price, false);
            UpdateStopProfitInput(transferredPoint, DoubleStopProfitPrice);
        }

        private async void OnProfitExpectedChanged(double expected)
        {
            if (_isInChanging)
                return;
            var transferredPoint = await ConvertToPoint(expected, StopInputType.Expected);
            UpdateStopProfitInput(transferredPoint, DoubleStopProfitExpected);
        }

        private async void OnProfitExpectedRateChanged(double expectedRate)
        {
            if (_isInChanging)
                return;
            var transferredPoint = await ConvertToPoint(expectedRate, StopInputType.ExpectedRate);
            UpdateStopProfitInput(transferredPoint, DoubleStopProfitExpectedRate);
        }

        /// <summary>
        /// Same as OnLossLostFocus but for the profit boxes and UpdateStopProfitInput.
        /// </summary>
        private void OnProfitLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender != e.Source)
                return;
            if (!int.TryParse(NumberStopProfitPoint.Text, out int point))
            {
                return;
            }
            if (!(sender is FlightTextBoxWithUpDown textBox))
                return;
            //格式化后再判断warning
            if (textBox.IsWarning)
            {
                return;
            }
            var txtBefore = textBox.Text;
            UpdateStopProfitInput(point);
            var txtAfter = textBox.Text;
            ShowAdjustedTip(txtBefore, txtAfter, textBox);
        }
        #endregion

        #region 有效期菜单
        /// <summary>
        /// Builds one menu item per entry from CondiOrderData.GetValidDaysItems. The button's Click
        /// handler opens this menu.
        /// </summary>
        private void InitValidContextMenu()
        {
            var items = CondiOrderData.GetValidDaysItems();
            validMenu = new ContextMenu();
            foreach (var item in items)
            {
                var menuItem = new MenuItem()
                {
                    Header = item,
                };
                validMenu.Items.Add(menuItem);
                menuItem.Click += (s1, e1) =>
                {
                    // The clicked header becomes the button content. It is saved for the product
                    // class of the code that is current at click time.
                    var txtBarItem = ((s1 as MenuItem).Header);
                    customBtnValid.Content = txtBarItem;
                    ConfigAccessor.SetTradeSettingProperty(s => s.StopValidCount, txtBarItem.ToString(),
                        CurrentCode.ProductClass);
                };
            }
        }
        #endregion

        #region 数据逻辑

        /// <summary>
        /// 改变开仓价格时主动刷新止盈止损计划显示
        /// </summary>
        private void UpdateStopInputWhenOpenPriceChanged()
        {
            // Tick count, price distance and amount do not depend on the open price, so they are
            // excluded; only trigger price and rate are recomputed. A side whose tick text does
            // not parse is skipped.
            if (int.TryParse(NumberStopLossPoint.Text, out int point))
            {
                UpdateStopLossInput(point, NumberStopLossPoint, DoubleStopLossPriceDiff, DoubleStopLossExpected);
            }

            if (int.TryParse(NumberStopProfitPoint.Text, out int point2))
            {
                UpdateStopProfitInput(point2, NumberStopProfitPoint, DoubleStopProfitPriceDiff, DoubleStopProfitExpected);
            }
        }

        /// <summary>
        /// 当止损跳点，价差，触发价，预期盈亏任何一项发生变化时，都需要更新其他输入框
        /// </summary>
        /// <param name="point"></param>
        /// <param name="exceptElements">被排除更新的输入框</param>
        /// <returns></returns>
        private async Task UpdateStopLossInput(long point, params object[] exceptElements)
        {
            // Returns without touching any box while another update is writing, or when the
            // variety is unknown.
            if (_isInChanging)
                return;
            var varietyCode = CurrentCode.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                return;
            var varietyInfo = VarietyManager.VarietyInfos[varietyCode];
            // Example for a buy at 100 with step 0.2 and 3 ticks: the distance is 0.6 and the loss
            // trigger is 99.4. The trigger sits below the open price for buys and above it for
            // sells.
            var priceDiff = varietyInfo.PriceStep * point;
            var price = OpenOrderSide == OrderSide.Buy ? OpenPrice - priceDiff : OpenPrice + priceDiff;
            // The amount is for one unit of Volume; only the rate below multiplies by Volume.
            var expected = priceDiff *
                           VarietyManager.GetTradeCoefficient(CurrentCode);
            // The margin query is awaited before _isInChanging is set, so the flag covers only the
            // text writes below.
            var margin = await GetMargin();
            // The rate is a percent of margin with the % sign stripped so the box can parse it.
            // ConvertToPoint divides it by 100 on the way back.
            var expectedRate = (expected * Volume).Divide(margin).FormatPercent("0.00").Replace("%", "");
            // Decimal digits of the price step, used in the "f" format so the distance and trigger
            // price show at the step's precision.
            var decimalNum = varietyInfo.PriceStep.GetDecimalNumber();
            _isInChanging = true;
            if (!exceptElements.Contains(NumberStopLossPoint))
            {
                NumberStopLossPoint.Text = point.ToString();
            }
            if (!exceptElements.Contains(DoubleStopLossPriceDiff))
            {
                DoubleStopLossPriceDiff.Text = priceDiff.ToString($"f{decimalNum}");
            }

            // The trigger price box is also skipped while focused, so text being typed there is
            // not replaced. The rate box below follows the same rule.
            if (!exceptElements.Contains(DoubleStopLossPrice) && !DoubleStopLossPrice.IsFocused)
            {
                DoubleStopLossPrice.Text = price.ToString($"f{decimalNum}");
            }

            if (!exceptElements.Contains(DoubleStopLossExpected))
            {
                DoubleStopLossExpected.Text = expected.ToString();
            }

            if (!exceptElements.Contains(DoubleStopLossExpectedRate) && !DoubleStopLossExpectedRate.IsFocused)
            {
                DoubleStopLossExpectedRate.Text = expectedRate.ToString();
            }

            _isInChanging = false;
        }

        /// <summary>
        /// 当止盈跳点，价差，触发价，预期盈亏任何一项发生变化时，都需要更新其他输入框
        /// </summary>
        /// <param name="point"></param>
        /// <param name="exceptElements">被排除更新的输入框</param>
        /// <returns></returns>
        private async Task UpdateStopProfitInput(long point, params object[] exceptElements)
        {
            // Mirrors UpdateStopLossInput for take profit: the same distance, amount and rate,
            // with the trigger on the opposite side of the open price.
            if (_isInChanging)
                return;
            var varietyCode = CurrentCode.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                return;
            var varietyInfo = VarietyManager.VarietyInfos[varietyCode];
            var priceDiff = varietyInfo.PriceStep * point;
            // Example for a buy at 100 with step 0.2 and 3 ticks: the profit trigger is 100.6,
            // above the open price for buys and below it for sells.
            var price = OpenOrderSide == OrderSide.Buy ? OpenPrice + priceDiff : OpenPrice - priceDiff;
            var expected = priceDiff * VarietyManager.GetTradeCoefficient(CurrentCode);
            var margin = await GetMargin();
            var expectedRate = (expected * Volume).Divide(margin).FormatPercent("0.00").Replace("%", "");
            var decimalNum = varietyInfo.PriceStep.GetDecimalNumber();
            _isInChanging = true;
            if (!exceptElements.Contains(NumberStopProfitPoint))
            {
                NumberStopProfitPoint.Text = point.ToString();
            }

            if (!exceptElements.Contains(DoubleStopProfitPriceDiff))
            {
                DoubleStopProfitPriceDiff.Text = priceDiff.ToString($"f{decimalNum}");
            }

            if (!exceptElements.Contains(DoubleStopProfitPrice) && !DoubleStopProfitPrice.IsFocused)
            {
                DoubleStopProfitPrice.Text = price.ToString($"f{decimalNum}");
            }

            if (!exceptElements.Contains(DoubleStopProfitExpected))
            {
                DoubleStopProfitExpected.Text = expected.ToString();
            }

            if (!exceptElements.Contains(DoubleStopProfitExpectedRate) && !DoubleStopProfitExpectedRate.IsFocused)
            {
                DoubleStopProfitExpectedRate.Text = expectedRate.ToString();
            }

            _isInChanging = false;
        }

        /// <summary>
        /// Shows the hint only when the text changed to a different number. A formatting-only
        /// change such as 1.20 to 1.2, or an unparsable text on either side, stays silent.
        /// </summary>
        private void ShowAdjustedTip(string textBefore, string textAfter, FlightTextBoxWithUpDown sender)
        {
            if (textBefore == textAfter)
            {
                return;
            }

            if (!double.TryParse(textBefore, out var dTextBefore))
            {
                return;
            }

            if (!double.TryParse(textAfter, out var dTextAfter))
            {
                return;
            }

            if (dTextBefore == dTextAfter)
            {
                return;
            }

            // Picks the label naming which kind of value was snapped. Tick boxes match none of the
            // pairs and keep the empty label.
            var type = "";
            if (sender == DoubleStopLossPriceDiff || sender == DoubleStopProfitPriceDiff)
            {
                type = "价差";
            }

            // This is a separate if rather than else if, but the sender matches at most one pair,
            // so the chosen label is the same.
            if (sender == DoubleStopLossPrice || sender == DoubleStopProfitPrice)
            {
                type = "价格";
            }
            else if (sender == DoubleStopLossExpected || sender == DoubleStopProfitExpected)
            {
                type = "盈亏￥";
            }
            else if (sender == DoubleStopLossExpectedRate || sender == DoubleStopProfitExpectedRate)
            {
                type = "盈亏%";
            }
            _tipBox.ShowTip(sender, PlacementMode.Top, "已调整为符合最小变动价位的" + type);
        }

        /// <summary>
        /// Inverse of the Update methods: turns one box's value into a tick count using Math.Round,
        /// which rounds midpoints to even. An unknown variety gives 0.
        /// </summary>
        private async Task<long> ConvertToPoint(double value, StopInputType inputType, bool isLoss = true)
        {
            long transferredPoint = default;
            var varietyCode = CurrentCode.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                return transferredPoint;
            var varietyInfo = VarietyManager.VarietyInfos[varietyCode];
            switch (inputType)
            {
                case StopInputType.PriceDiff:
                    // Distance divided by step. Example: 0.6 with step 0.2 gives 3 ticks.
                    transferredPoint = (long)Math.Round((value / varietyInfo.PriceStep));
                    break;
                case StopInputType.Price:
                    var priceDiff = default(double);
                    //买开止盈或卖开止损时，触发价应高于开仓价
                    if ((OpenOrderSide == OrderSide.Buy && !isLoss) ||
                        OpenOrderSide == OrderSide.Sell && isLoss)
                    {
                        // Profit on a buy or loss on a sell sits above the open price, so the
                        // distance is the trigger minus the open price.
                        priceDiff = value - OpenPrice;
                    }
                    else
                    {
                        priceDiff = OpenPrice - value;
                    }

                    // A trigger on the wrong side of the open price gives a negative distance,
                    // which is clamped to 0 ticks. Example: a buy at 100 with loss trigger 99.4
                    // and step 0.2 gives 0.6, which is 3 ticks.
                    transferredPoint = (long)Math.Round((Math.Max(priceDiff, 0) / varietyInfo.PriceStep));
                    break;
                case StopInputType.Expected:
                    // Amount divided by coefficient, then by step. Example: 6 with coefficient 10
                    // and step 0.2 gives 3 ticks.
                    transferredPoint = (long)Math.Round(value / VarietyManager.GetTradeCoefficient(CurrentCode) / varietyInfo.PriceStep);
                    break;
                case StopInputType.ExpectedRate:
                    var margin = await GetMargin();
                    // Converts the percent to money for one unit of Volume, then to ticks.
                    // Example: 1% of margin 1200 with Volume 2 is 6; divided by coefficient 10 and
                    // step 0.2 that gives 3 ticks.
                    transferredPoint = (long)Math.Round(value / 100 * margin.Divide(Volume) / VarietyManager.GetTradeCoefficient(CurrentCode) / varietyInfo.PriceStep);
                    break;
                default:
                    break;
            }
            return transferredPoint;
        }

        /// <summary>
        /// Loss inputs are editable only with stop loss on and trailing off, because trailing
        /// drives them through OnDynamicTrackChanged. The trailing check box is usable only with
        /// stop loss on, and the trailing box only when both are checked.
        /// </summary>
        private void SetStopLossIsEnable()
        {
            if (CheckLoss.IsChecked.Value && !CheckDynamicTrack.IsChecked.Value)
            {
                NumberStopLossPoint.IsEnabled = true;
                DoubleStopLossPriceDiff.IsEnabled = true;
                DoubleStopLossPrice.IsEnabled = true;
                DoubleStopLossExpected.IsEnabled = true;
                DoubleStopLossExpectedRate.IsEnabled = true;
            }
            else
            {
                NumberStopLossPoint.IsEnabled = false;
                DoubleStopLossPriceDiff.IsEnabled = false;
                DoubleStopLossPrice.IsEnabled = false;
                DoubleStopLossExpected.IsEnabled = false;
                DoubleStopLossExpectedRate.IsEnabled = false;
            }

            if (CheckLoss.IsChecked.Value)
            {
                CheckDynamicTrack.IsEnabled = true;
            }
            else
            {
                CheckDynamicTrack.IsEnabled = false;
            }

            if (CheckLoss.IsChecked.Value && CheckDynamicTrack.IsChecked.Value)
            {
                DoubleTrackUnit.IsEnabled = true;
            }
            else
            {
                DoubleTrackUnit.IsEnabled = false;
            }
        }

        /// <summary>
        /// Profit inputs follow only the profit check box; trailing never affects them.
        /// </summary>
        private void SetStopProfitIsEnable(bool isEnable)
        {
            NumberStopProfitPoint.IsEnabled = isEnable;
            DoubleStopProfitPriceDiff.IsEnabled = isEnable;
            DoubleStopProfitPrice.IsEnabled = isEnable;
            DoubleStopProfitExpected.IsEnabled = isEnable;
            DoubleStopProfitExpectedRate.IsEnabled = isEnable;
        }

        /// <summary>
        /// 获取止盈止损参数
        /// </summary>
        /// <param name="lossPoint">止损跳点（0为止损不生效）</param>
        /// <param name="trackPriceUnit">动态追踪价差（0为动态追踪不生效）</param>
        /// <param name="profitPoint">止盈跳点（0为止盈不生效）</param>
        /// <param name="stopOrderType"></param>
        /// <returns>是否止盈止损生效</returns>
        internal bool GetStopArguments(out int lossPoint, out double trackPriceUnit, out int profitPoint,
            out StopOrderType stopOrderType)
        {
            // Every output is reset first, so each early return reports no stop at all.
            lossPoint = 0;
            trackPriceUnit = 0;
            profitPoint = 0;
            stopOrderType = StopOrderType.None;

            // If either check box is collapsed, nothing is reported, even when the other side is
            // checked.
            if (CheckLoss.Visibility == Visibility.Collapsed || CheckProfit.Visibility == Visibility.Collapsed)
                return false;

            if (!CheckLoss.IsChecked.Value && !CheckProfit.IsChecked.Value)
            {
                return false;
            }
            // At least one side is checked by this point, so stopOrderType is never None when the
            // method returns true.
            var hasLoss = GetStopLossArguments(out lossPoint, out trackPriceUnit);
            var hasProfit = GetStopProfitArguments(out profitPoint);
            if (hasLoss && hasProfit)
            {
                stopOrderType = StopOrderType.Both;
            }
            else if (hasLoss)
            {
                stopOrderType = StopOrderType.Loss;
            }
            else if (hasProfit)
            {
                stopOrderType = StopOrderType.Profit;
            }

            return true;
        }

        /// <summary>
        /// Returns true whenever stop loss is checked. If the tick text does not parse, lossPoint
        /// is 0, which the caller's contract treats as no stop loss. The trailing distance is read
        /// only when IsDynamicTrackEnable holds.
        /// </summary>
        private bool GetStopLossArguments(out int lossPoint, out double trackPriceUnit)
        {
            trackPriceUnit = 0;

            lossPoint = 0;
            if (!CheckLoss.IsChecked.Value)
            {
                return false;
            }

            //验证都交给层层外部，这里尽量简化方法
            int.TryParse(NumberStopLossPoint.Text, out lossPoint);
            if (IsDynamicTrackEnable())
            {
                TryGetDynamicTrackUnit(out trackPriceUnit);
            }
            return true;
        }

        /// <summary>
        /// Returns true whenever take profit is checked. If the tick text does not parse,
        /// profitPoint is 0.
        /// </summary>
        private bool GetStopProfitArguments(out int profitPoint)
        {
            profitPoint = 0;
            if (!CheckProfit.IsChecked.Value)
            {
                return false;
            }
            //验证都交给层层外部，这里尽量简化方法
            int.TryParse(NumberStopProfitPoint.Text, out profitPoint);
            return true;
        }
        #endregion

        #region 验证规则

        /// <summary>
        /// Shared rule for the distance, amount and rate boxes. Empty text asks for the named
        /// value, and non-numbers and 0 are rejected. The rule itself checks neither sign nor tick
        /// alignment.
        /// </summary>
        private Func<string, ResultInfo> GetValidateRule(string name)
        {
            ResultInfo ValidatePoint(string text)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    if (!double.TryParse(text, out double v))
                    {
                        return new ResultInfo((int)ERROR_CODE.E_INVALID_PARAM, "请输入合理内容");
                    }

                    if (v == 0)
                    {
                        return new ResultInfo((int)ERROR_CODE.E_INVALID_PARAM, name + "不可为0");
                    }

                    return new ResultInfo((int)ERROR_CODE.E_SUCCESS, "ok");
                }
                else
                {
                    return new ResultInfo((int)ERROR_CODE.E_INVALID_PARAM, "请输入" + name);
                }
            }

            return ValidatePoint;
        }

        /// <summary>
        /// Reads OpenOrderSide and OpenPrice at validation time, and rejects a trigger equal to the
        /// open price on either side. Example for a buy at 100: a loss trigger of 99.4 passes and
        /// 100 fails.
        /// </summary>
        private Func<string, ResultInfo> GetPriceValidateRule(bool isLoss)
        {
            ResultInfo ValidatePrice(string text)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return new ResultInfo((int)ERROR_CODE.E_INVALID_PARAM, "请输入价格");
                }
                if (!double.TryParse(text, out var price))
                    return new ResultInfo((int)ERROR_CODE.E_INVALID_PARAM, $"请输入正确的价格");
                //买开止损触发价要小于开仓价格，止盈触发价要大于开仓价格
                //卖开止损触发价要大于开仓价格，止盈触发价要小于开仓价格
                if (isLoss)
                {
                    if (OpenOrderSide == OrderSide.Buy ? price >= OpenPrice : price <= OpenPrice)
                    {
                        return new ResultInfo((int)ERROR_CODE.E_INVALID_PARAM, "止损触发价不合理");
                    }
                }
                else
                {
                    if (OpenOrderSide == OrderSide.Buy ? price <= OpenPrice : price >= OpenPrice)
                    {
                        return new ResultInfo((int)ERROR_CODE.E_INVALID_PARAM, "止盈触发价不合理");
                    }
                }
                return new ResultInfo((int)ERROR_CODE.E_SUCCESS, "ok");
            }

            return ValidatePrice;
        }
        #endregion

        #region 获取价差计算用系数

        /// <summary>
        /// Queries margin for the current instrument, open price and volume, and takes the larger
        /// of the long and short values so the rate does not depend on side. The result is also
        /// cached in _currentMargin for the rate spin step.
        /// </summary>
        private async Task<double> GetMargin()
        {
            var margin = await TradeCallerExtension.GetMargin(Account, CurrentCode.InstrumentId,
                OpenPrice, Volume);
            var resultMargin = Math.Max(margin.MarginLong, margin.MarginShort);
            _currentMargin = resultMargin;
            return resultMargin;
        }

        /// <summary>
        /// X元的偏移值 回调
        /// </summary>
        /// <returns></returns>
        private double ExpectedGetOffsetCallback()
        {
            // Spin step of the amount boxes: the money value of one tick for one unit. Example:
            // step 0.2 times coefficient 10 gives 2. Falls back to 0.01 when the variety is
            // unknown.
            double offset = 0.01;
            var varietyCode = CurrentCode.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.TryGetValue(varietyCode, out var varietyInfo))
            {
                return offset;
            }

            offset = varietyInfo.PriceStep * VarietyManager.GetTradeCoefficient(CurrentCode);
            return offset;
        }

        /// <summary>
        /// X*100%的偏移值 回调
        /// </summary>
        /// <returns></returns>
        private double ExpectedRateGetOffsetCallBack()
        {
            // Spin step of the rate boxes: one tick's money value for the whole Volume as a
            // percent of the cached margin, floored at 0.01 and rounded to 2 decimals. Example:
            // 0.2 × 10 × 2 = 4 against margin 1200 gives 0.33.
            double offset = 0.01;
            var varietyCode = CurrentCode.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.TryGetValue(varietyCode, out var varietyInfo))
            {
                return offset;
            }
            var priceDiff = varietyInfo.PriceStep * VarietyManager.GetTradeCoefficient(CurrentCode) * Volume;
            offset = Math.Max(offset, priceDiff.Divide(_currentMargin) * 100);
            offset = Math.Round(offset, 2);
            return offset;
        }
        #endregion

        #region 缩略模式
        /// <summary>
        /// Joins each side's five boxes into one column. The tick box rounds the top corners, the
        /// rate box the bottom corners, and the middle boxes stay square.
        /// </summary>
        public void ChangeStyleToVertival()
        {
            CheckDynamicTrack.Margin = new Thickness(0, 0, 0, 6);
            CheckDynamicTrack.VerticalAlignment = VerticalAlignment.Bottom;
            CheckProfit.HorizontalAlignment = HorizontalAlignment.Right;

            NumberStopLossPoint.CornerRadius = new CornerRadius(2, 2, 0, 0);
            NumberStopProfitPoint.CornerRadius = new CornerRadius(2, 2, 0, 0);
            DoubleStopLossPriceDiff.CornerRadius = new CornerRadius(0);
            DoubleStopProfitPriceDiff.CornerRadius = new CornerRadius(0);
            DoubleStopLossPrice.CornerRadius = new CornerRadius(0);
            DoubleStopProfitPrice.CornerRadius = new CornerRadius(0);
            DoubleStopLossExpected.CornerRadius = new CornerRadius(0);
            DoubleStopProfitExpected.CornerRadius = new CornerRadius(0);
            DoubleStopLossExpectedRate.CornerRadius = new CornerRadius(0, 0, 2, 2);
            DoubleStopProfitExpectedRate.CornerRadius = new CornerRadius(0, 0, 2, 2);
        }

        /// <summary>
        /// Restores the 2-pixel rounded corners on every box and moves the trailing check box back
        /// beside its input.
        /// </summary>
        public void ChangeStyleToHorizontal()
        {
            CheckDynamicTrack.Margin = new Thickness(0, 0, 6, 0);
            CheckDynamicTrack.VerticalAlignment = VerticalAlignment.Center;
            CheckProfit.HorizontalAlignment = HorizontalAlignment.Left;

            NumberStopLossPoint.CornerRadius = new CornerRadius(2);
            NumberStopProfitPoint.CornerRadius = new CornerRadius(2);
            DoubleStopLossPriceDiff.CornerRadius = new CornerRadius(2);
            DoubleStopProfitPriceDiff.CornerRadius = new CornerRadius(2);
            DoubleStopLossPrice.CornerRadius = new CornerRadius(2);
            DoubleStopProfitPrice.CornerRadius = new CornerRadius(2);
            DoubleStopLossExpected.CornerRadius = new CornerRadius(2);
            DoubleStopProfitExpected.CornerRadius = new CornerRadius(2);
            DoubleStopLossExpectedRate.CornerRadius = new CornerRadius(2);
            DoubleStopProfitExpectedRate.CornerRadius = new CornerRadius(2);
        }
        #endregion

        #region 动态追踪外部包装
        /// <summary>
        /// Succeeds only when trailing is enabled, the text parses, and the value matches the price
        /// step. If the text parses but fails the step check, false is returned while
        /// trackPriceUnit keeps the parsed number rather than 0.
        /// </summary>
        public bool TryGetDynamicTrackUnit(out double trackPriceUnit)
        {
            trackPriceUnit = 0;
            if (!IsDynamicTrackEnable())
                return false;
            if (!double.TryParse(DoubleTrackUnit.Text, out trackPriceUnit))
                return false;
            if (!TradeHelper.IsMatchPriceStep(CurrentCode, trackPriceUnit))
                return false;
            return true;
        }

        /// <summary>
        /// Needs both check boxes checked and the trailing box enabled. SetStopLossIsEnable keeps
        /// that last flag in step with the first two.
        /// </summary>
        public bool IsDynamicTrackEnable()
        {
            if (!CheckLoss.IsChecked.Value || !CheckDynamicTrack.IsChecked.Value ||
                !DoubleTrackUnit.IsEnabled)
                return false;
            return true;
        }

        #endregion

        /// <summary>
        /// Unchecking raises Unchecked for any box that was checked, which disables its inputs.
        /// Only the check boxes and the two tick boxes are reset here.
        /// </summary>
        public void ClearData()
        {
            CheckLoss.IsChecked = false;
            CheckProfit.IsChecked = false;
            CheckDynamicTrack.IsChecked = false;
            NumberStopLossPoint.Text = "1";
            NumberStopProfitPoint.Text = "1";
           
        }
    }
}
