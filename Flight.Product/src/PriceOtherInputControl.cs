/*
 * Lets the user set a stop-profit or stop-loss trigger price as a price spread, a percentage of
 * margin or a money amount instead of a price. Three radio buttons pick the mode, and each mode
 * has a lazily built panel holding one spin box. A change in that box is floored to whole price
 * ticks by ConvertToPoint, turned into a price from OpenPrice and OpenOrderSide by
 * StopLossAndProfit, and raised through TriggerPriceChanged. SetValue writes a spread and amount
 * back into all three boxes, and ShowStyle chooses between a fixed profit/loss label and the
 * profit/loss selector. OpenPrice, OpenOrderSide, Volume and CurrentMargin are read on every
 * conversion, so they need to be set before values are entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Flight.Base;
using Flight.Product.CustomControls;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

namespace Flight.Product;

/// <summary>
/// 止盈止损价 其他输入（价差、比例、金额）
/// </summary>
public class PriceOtherInputControl : StackPanel
{
    /// <summary>
    /// The mode panels are built once by their Get...Panel methods and swapped in and out of
    /// _plMain, so only one is shown at a time.
    /// </summary>
    private StackPanel _spreadPanel;
    private StackPanel _proportionPanel;
    private StackPanel _amountPanel;
    /// <summary>
    /// Holds whichever mode panel the checked radio button put there.
    /// </summary>
    private StackPanel _plMain;
    /// <summary>
    /// These boxes are created inside the panel builders, so they exist only after InitControl has
    /// run.
    /// </summary>
    private FlightDoubleOnlyTextBoxSpin _tbSpread;
    private FlightDoubleOnlyTextBoxSpin _tbProportion;
    private FlightDoubleOnlyTextBoxSpin _tbAmount;
    private TextBlock _tbSpreadStep;
    private TextBlock _tbProportionStep;
    private TextBlock _tbAmountStep;
    /// <summary>
    /// Hosts either the profit/loss selector or the fixed _tbStopLossProfit label. Which one it
    /// holds also decides whether last values are remembered.
    /// </summary>
    private Border _borderStopLossProfit;
    private StopLossProfitSelectControl _stopLossProfitSelectControl;
    private TextBlock _tbStopLossProfit;
    private RadioButton _rdSpread;
    private RadioButton _rdProportion;
    private RadioButton _rdAmount;
    /// <summary>
    /// Texts last computed by SetValue: absolute values rounded to each box's digit count.
    /// </summary>
    public string _spread;
    public string _proportion;
    public string _amount;
    /// <summary>
    /// Prefix for the mode label, set only where ShowStyle shows the fixed label. It is null until
    /// then, and string concatenation treats null as empty.
    /// </summary>
    public string _profitOrLossText;
    /// <summary>
    /// Each flag is set only while the matching Send method runs. A SetValue call made during that
    /// send, for example from a TriggerPriceChanged handler, therefore leaves the box being edited
    /// alone.
    /// </summary>
    private bool _amountValueChanging = false;
    private bool _proportionValueChanging = false;
    private bool _spreadValueChanging = false;
    private double _openPrice;

    /// <summary>
    /// 当前保证金
    /// </summary>
    public double CurrentMargin { get; set; }

    /// <summary>
    /// 当前账户
    /// </summary>
    public BrokerAccount Account { get; set; }

    /// <summary>
    /// Base price that tick offsets are added to or subtracted from in StopLossAndProfit and, for
    /// Price input, in ConvertToPoint.
    /// </summary>
    public double OpenPrice
    {
        get => _openPrice;
        set => _openPrice = value;
    }

    public StopType _stopType;
    private Code_F _currentCode;
    private TextBlock _tbProportionTips;
    private TextBlock _tbAmountTips;
    private int _volume;

    public List<PositionInfo> PositionInfos = null;

    public StopType StopType
    {
        get => _stopType;
        // MarginPart hides the spread mode and, if spread was checked, moves the check to
        // proportion, whose Checked handler then swaps the panel. Other values only show the
        // spread button again; they do not re-check it.
        set
        {
            _stopType = value;
            if (value == StopType.MarginPart)
            {
                if (_rdSpread != null)
                {
                    _rdSpread.Visibility = Visibility.Collapsed;
                    if (_rdSpread.IsChecked.Value)
                    {
                        _rdProportion.IsChecked = true;
                    }
                }
            }
            else
            {
                if (_rdSpread != null)
                {
                    _rdSpread.Visibility = Visibility.Visible;
                }
            }
        }
    }

    public Code_F CurrentCode
    {
        get => _currentCode;
        // Assigning the same instance does nothing. An OnlyAmount product loses the proportion
        // mode and is switched to amount; after that, all three boxes get the new code's variety
        // code.
        set
        {
            if (_currentCode == value) return;
            _currentCode = value;
            if (_currentCode.ProductClass is ProductClass.OnlyAmount)
            {
                _rdProportion.Visibility = Visibility.Collapsed;
                _rdAmount.IsChecked = true;
            }
            else
            {
                _rdProportion.Visibility = Visibility.Visible;
            }

            _tbSpread.VarietyCode = _currentCode.GetVarietyCode();
            _tbProportion.VarietyCode = _currentCode.GetVarietyCode();
            _tbAmount.VarietyCode = _currentCode.GetVarietyCode();
        }
    }

    /// <summary>
    /// Builds the inputs for the given contract; the spread mode starts checked and the rounding
    /// tips stay hidden until SetConditionStyle shows them.
    /// </summary>
    public PriceOtherInputControl(Code_F code)
    {
        // The field is set directly, so the CurrentCode setter's OnlyAmount handling and
        // VarietyCode assignment do not run for the first code.
        _currentCode = code;
        _tbStopLossProfit = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        _tbSpreadStep = new TextBlock { Margin = new Thickness(0, 4, 0, 0) };
        _tbProportionStep = new TextBlock { Margin = new Thickness(0, 4, 0, 0) };
        _tbAmountStep = new TextBlock { Margin = new Thickness(0, 4, 0, 0) };
        _tbProportionTips = new TextBlock { Text = "按保证金比例换算为跳点，不足一跳的部分舍去", Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        _tbAmountTips = new TextBlock { Text = "按金额换算为跳点，不足一跳的部分舍去", Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        _stopLossProfitSelectControl = new StopLossProfitSelectControl();
        // The selector starts as the border's child, so last values can be stored until ShowStyle
        // swaps in the fixed label.
        _borderStopLossProfit = new Border { Margin = new Thickness(12, 12, 0, 0), Child = _stopLossProfitSelectControl };
        // InitControl styles and places the objects created above, so it has to run after them.
        InitControl();
    }

    public RidioType RidioType
    {
        get
        {
            // Spread wins, then amount. Proportion is the fallback, including when no button is
            // checked.
            if (_rdSpread.IsChecked.Value) return RidioType.Spread;
            if (_rdAmount.IsChecked.Value) return RidioType.Amount;
            return RidioType.Proportion;
        }
    }

    public int Volume
    {
        get => _volume;
        set
        {
            if (_volume == value) return;
            _volume = value;
        }
    }

    /// <summary>
    /// Arguments are: whether the input was cleared, the tick count, the computed trigger price and
    /// the price offset. The cleared case sends zeros.
    /// </summary>
    public event Action<bool, long, double, double> TriggerPriceChanged;
    /// <summary>
    /// Reports this control plus short text labels for mode switches, box focus and profit/loss
    /// selection.
    /// </summary>
    public event Action<PriceOtherInputControl, string> SendCbasString;

    public OrderSide OpenOrderSide { get; set; }

    /// <summary>
    /// When set, the next ShowStyle that shows the selector re-selects profit or loss even when
    /// isChange is false, then clears this flag.
    /// </summary>
    public bool IsSetStopLossButton { get; set; }

    /// <summary>
    /// Last value per input mode and per profit/loss button, used to restore a box when the
    /// selector flips.
    /// </summary>
    private Dictionary<RidioType, Dictionary<StopLossButtonType, double>> keyValuePairs = new();

    /// <summary>
    /// 获取上次值
    /// </summary>
    private double? GetLastValue(RidioType ridioType, StopLossButtonType stopLossButtonType)
    {
        // Values are only kept while the selector is shown, that is, where the user can switch
        // between profit and loss.
        if (_borderStopLossProfit.Child == _stopLossProfitSelectControl)
        {
            if (keyValuePairs.Keys.Contains(ridioType))
            {
                var keyValues = keyValuePairs[ridioType];
                if (keyValues.Keys.Contains(stopLossButtonType))
                {
                    return keyValues[stopLossButtonType];
                }
            }
        }

        // Null tells StopLossChanged to fall back to a one-tick offset.
        return null;
    }

    /// <summary>
    /// 设置上次值
    /// </summary>
    private void SetLastValue(RidioType ridioType, StopLossButtonType stopLossButtonType, double value)
    {
        // Same guard as GetLastValue, so writes made while the fixed label is shown are dropped.
        // Existing entries are overwritten, so only the latest value per mode and direction is
        // kept.
        if (_borderStopLossProfit.Child == _stopLossProfitSelectControl)
        {
            if (keyValuePairs.Keys.Contains(ridioType))
            {
                var keyValues = keyValuePairs[ridioType];
                if (keyValues.Keys.Contains(stopLossButtonType))
                {
                    keyValues[stopLossButtonType] = value;
                }
                else
                {
                    keyValues.Add(stopLossButtonType, value);
                }
            }
            else
            {
                var value2 = new Dictionary<StopLossButtonType, double>();
                value2.Add(stopLossButtonType, value);
                keyValuePairs.Add(ridioType, value2);
            }
        }
    }

    /// <summary>
    /// 仅显示金额逻辑
    /// </summary>
    public void OnlyShowAmount()
    {
        // Checking amount runs RdAmount_Checked, which swaps in the amount panel and recomputes
        // the price from its text.
        _rdProportion.Visibility = Visibility.Collapsed;
        _rdSpread.Visibility = Visibility.Collapsed;
        _rdAmount.Visibility = Visibility.Visible;
        _rdAmount.IsChecked = true;
    }

    /// <summary>
    /// 显示金额和比例逻辑
    /// </summary>
    public void ShowAmountAndProportion()
    {
        _rdSpread.Visibility = Visibility.Collapsed;
        // Proportion stays hidden for OnlyAmount products, matching the CurrentCode setter.
        if (CurrentCode.ProductClass is ProductClass.OnlyAmount)
        {
            _rdProportion.Visibility = Visibility.Collapsed;
        }
        else
        {
            _rdProportion.Visibility = Visibility.Visible;
        }

        _rdAmount.Visibility = Visibility.Visible;
        // When spread was checked, amount is checked for an OnlyAmount code and proportion
        // otherwise; any other checked mode is left as it is.
        if (_rdSpread != null)
        {
            if (_rdSpread.IsChecked.Value && CurrentCode.ProductClass is ProductClass.OnlyAmount)
            {
                _rdAmount.IsChecked = true;
            }
            else if (_rdSpread.IsChecked.Value)
            {
                _rdProportion.IsChecked = true;
            }
        }
    }

    /// <summary>
    /// 设置样式，一键止盈止损样式
    /// </summary>
    public void SetConditionStyle(StopOrderType stopOrderType)
    {
        // Both tips are shown whatever stopOrderType is. Only OneKey also removes spread and
        // forces the amount mode.
        _tbProportionTips.Visibility = Visibility.Visible;
        _tbAmountTips.Visibility = Visibility.Visible;
        if (stopOrderType == StopOrderType.OneKey)
        {
            _rdSpread.Visibility = Visibility.Collapsed;
            _rdAmount.IsChecked = true;
        }

        // Same OnlyAmount rule as the CurrentCode setter, reapplied so proportion visibility
        // matches the current code after this call.
        if (_currentCode.ProductClass is ProductClass.OnlyAmount)
        {
            _rdProportion.Visibility = Visibility.Collapsed;
        }
        else
        {
            _rdProportion.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// 设置是否警告状态
    /// </summary>
    public void SetIsWarn(bool isWarn, string warningText)
    {
        // All three boxes are set together, and the spread box's flag is what decides whether
        // anything needs updating.
        if (_tbSpread.IsWarning != isWarn)
        {
            _tbSpread.WarningText = _tbProportion.WarningText = _tbAmount.WarningText = warningText;
            _tbSpread.IsWarning = _tbProportion.IsWarning = _tbAmount.IsWarning = isWarn;
        }
    }

    private void InitControl()
    {
        // This must exist before _rdSpread is checked below, because the Checked handler clears
        // and fills it.
        _plMain = new StackPanel();

        TextBlock pText = new TextBlock
        {
            Text = "按其他方式输入：",
            Margin = new Thickness(12, 12, 0, 0)
        };

        TextBlockExtension.SetFontSizeKey(_tbStopLossProfit, FontKeys.Small);
        TextBlockExtension.SetFontSizeKey(_tbSpreadStep, FontKeys.Smaller);
        TextBlockExtension.SetFontSizeKey(_tbProportionStep, FontKeys.Smaller);
        TextBlockExtension.SetFontSizeKey(_tbAmountStep, FontKeys.Smaller);
        TextBlockExtension.SetForegroundKey(_tbStopLossProfit, BrushKeys.C2);
        TextBlockExtension.SetForegroundKey(_tbSpreadStep, BrushKeys.C2);
        TextBlockExtension.SetForegroundKey(_tbProportionStep, BrushKeys.C2);
        TextBlockExtension.SetForegroundKey(_tbAmountStep, BrushKeys.C2);
        TextBlockExtension.SetForegroundKey(pText, BrushKeys.C1);
        TextBlockExtension.SetFontSizeKey(pText, FontKeys.Small);

        TextBlockExtension.SetForegroundKey(_tbProportionTips, BrushKeys.Gold6);
        TextBlockExtension.SetForegroundKey(_tbAmountTips, BrushKeys.Gold6);

        StackPanel rdPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 12, 0, 0) };
        _rdSpread = new RadioButton { Content = "按价差", Margin = new Thickness(12, 0, 0, 0) };
        _rdProportion = new RadioButton { Content = "按比例", Margin = new Thickness(12, 0, 0, 0) };
        _rdAmount = new RadioButton { Content = "按金额", Margin = new Thickness(12, 0, 0, 0) };
        _rdSpread.Checked += RdSpread_Checked;
        // Checking spread after its handler is attached runs RdSpread_Checked during construction.
        // That handler builds the spread panel, which creates _tbSpread, and puts it in _plMain.
        // It also reads _rdProportion, which is why both other buttons are created first.
        _rdSpread.IsChecked = true;
        ContentControlExtension.SetForegroundKey(_rdSpread, BrushKeys.C2);
        _rdProportion.Checked += RdProportion_Checked;
        ContentControlExtension.SetForegroundKey(_rdProportion, BrushKeys.C2);
        _rdAmount.Checked += RdAmount_Checked;
        ContentControlExtension.SetForegroundKey(_rdAmount, BrushKeys.C2);
        rdPanel.Children.Add(_rdSpread);
        rdPanel.Children.Add(_rdProportion);
        rdPanel.Children.Add(_rdAmount);

        Children.Add(pText);
        Children.Add(rdPanel);
        Children.Add(_borderStopLossProfit);

        PanelExtension.SetBackgroundKey(this, BrushKeys.F2);

        // Amount and proportion panels are built here so their boxes exist before the handlers
        // below are attached. GetProportionPanel also uses _tbSpread, which the spread check above
        // created. The spread call only returns the cached panel.
        GetAmountPanel();
        GetProportionPanel();
        GetSpreadPanel();

        _stopLossProfitSelectControl.StopLossChanged += StopLossChanged;

        // ValueChanged is wired after the initial spread check, so that first send went through
        // SendSpread directly rather than through this event.
        _tbSpread.ValueChanged += Spread_ValueChanged;
        _tbProportion.ValueChanged += Proportion_ValueChanged;
        _tbAmount.ValueChanged += Amount_ValueChanged;
        // Clearing any box reports an empty trigger price.
        _tbSpread.IsNullChanged += IsNullChanged;
        _tbProportion.IsNullChanged += IsNullChanged;
        _tbAmount.IsNullChanged += IsNullChanged;

        Children.Add(_plMain);
    }

    private void IsNullChanged()
    {
        // true marks the cleared state; point, price and offset are all zero.
        TriggerPriceChanged(true, 0, 0, 0);
    }

    private void Amount_ValueChanged(double price)
    {
        SendAmount();
    }

    /// <summary>
    /// The amount is for the whole order, so it is divided by Volume to get the amount per lot
    /// before conversion. Example: 300 with Volume 2 gives 150 per lot; ConvertToPoint with trade
    /// coefficient 10 and price step 1 then yields 15 ticks.
    /// </summary>
    private void SendAmount()
    {
        // Text that is not a number, such as an empty box, sends nothing and stores nothing.
        if (double.TryParse(_tbAmount.Text, out double d))
        {
            // The flag is raised around StopLossAndProfit so that SetValue, if reached during it,
            // leaves this box as typed.
            _amountValueChanging = true;
            var point = ConvertToPoint(Convert.ToDouble(_tbAmount.Text) / Volume, StopInputType.Expected);
            StopLossAndProfit(point);
            // Stored under the selector's current direction so StopLossChanged can restore it.
            SetLastValue(RidioType.Amount, _stopLossProfitSelectControl.StopLossType, d);
            _amountValueChanging = false;
        }
    }

    private void Proportion_ValueChanged(double expectedRate)
    {
        SendProportion();
    }

    private void SendProportion()
    {
        if (double.TryParse(_tbProportion.Text, out double d))
        {
            _proportionValueChanging = true;
            // The proportion is a percent of CurrentMargin; ConvertToPoint's ExpectedRate case
            // does the tick math.
            var point = ConvertToPoint(Convert.ToDouble(d), StopInputType.ExpectedRate);
            StopLossAndProfit(point);
            SetLastValue(RidioType.Proportion, _stopLossProfitSelectControl.StopLossType, d);
            _proportionValueChanging = false;
        }
    }

    private void Spread_ValueChanged(double priceDiff)
    {
        SendSpread();
    }

    private void SendSpread()
    {
        if (double.TryParse(_tbSpread.Text, out double d))
        {
            _spreadValueChanging = true;
            // The spread is a raw price difference, floored to whole price steps.
            var point = ConvertToPoint(Convert.ToDouble(_tbSpread.Text), StopInputType.PriceDiff);
            StopLossAndProfit(point);
            SetLastValue(RidioType.Spread, _stopLossProfitSelectControl.StopLossType, d);
            _spreadValueChanging = false;
        }
    }

    /// <summary>
    /// Runs when the user flips between profit and loss. It restores the value last used for the
    /// current mode and the new direction. If there is none, it places the trigger one tick from
    /// OpenPrice without touching the box texts.
    /// </summary>
    private void StopLossChanged(StopLossButtonType stopLossButtonType)
    {
        var lastValue = GetLastValue(RidioType, stopLossButtonType);
        if (lastValue == null)
        {
            StopLossAndProfit(1);
        }
        else
        {
            if (RidioType == RidioType.Spread)
            {
                // When the box already shows the stored value, the handler is called directly so
                // the price is still recomputed for the new direction. Otherwise the stored value
                // is written into the box.
                if (_tbSpread.Text == lastValue.ToString())
                    Spread_ValueChanged((double)lastValue);
                else
                    _tbSpread.Text = lastValue.ToString();
            }
            else if (RidioType == RidioType.Proportion)
            {
                if (_tbProportion.Text == lastValue.ToString())
                    Proportion_ValueChanged((double)lastValue);
                else
                    _tbProportion.Text = lastValue.ToString();
            }
            else
            {
                if (_tbAmount.Text == lastValue.ToString())
                    Amount_ValueChanged((double)lastValue);
                else
                    _tbAmount.Text = lastValue.ToString();
            }
        }

        // Reports the chosen direction after the price update.
        SendCbasString?.Invoke(this, stopLossButtonType == StopLossButtonType.Profit ? "盈利" : "亏损");
    }

    #region RoutedEvent

    /// <summary>
    /// Highlights the chosen button and swaps the amount panel into _plMain. It then resends the
    /// box's current text so the trigger price follows the new mode, and refreshes the label.
    /// </summary>
    private void RdAmount_Checked(object sender, RoutedEventArgs e)
    {
        ContentControlExtension.SetForegroundKey(_rdSpread, BrushKeys.C2);
        ContentControlExtension.SetForegroundKey(_rdProportion, BrushKeys.C2);
        ContentControlExtension.SetForegroundKey(_rdAmount, BrushKeys.C1);
        _plMain.Children.Clear();
        _plMain.Children.Add(GetAmountPanel());
        SendAmount();
        // The label is the profit/loss prefix followed by the mode name from
        // GetStopLossProfitText.
        _tbStopLossProfit.Text = string.Format(_profitOrLossText + "{0}", GetStopLossProfitText());
        SendCbasString?.Invoke(this, "按金额");
    }

    /// <summary>
    /// Same steps as RdAmount_Checked, for the proportion mode.
    /// </summary>
    private void RdProportion_Checked(object sender, RoutedEventArgs e)
    {
        ContentControlExtension.SetForegroundKey(_rdSpread, BrushKeys.C2);
        ContentControlExtension.SetForegroundKey(_rdProportion, BrushKeys.C1);
        ContentControlExtension.SetForegroundKey(_rdAmount, BrushKeys.C2);
        _plMain.Children.Clear();
        _plMain.Children.Add(GetProportionPanel());
        SendProportion();
        _tbStopLossProfit.Text = string.Format(_profitOrLossText + "{0}", GetStopLossProfitText());
        SendCbasString?.Invoke(this, "按比例");
    }

    /// <summary>
    /// Same steps, for the spread mode. This handler also runs once during InitControl.
    /// </summary>
    private void RdSpread_Checked(object sender, RoutedEventArgs e)
    {
        ContentControlExtension.SetForegroundKey(_rdSpread, BrushKeys.C1);
        ContentControlExtension.SetForegroundKey(_rdProportion, BrushKeys.C2);
        ContentControlExtension.SetForegroundKey(_rdAmount, BrushKeys.C2);
        _plMain.Children.Clear();
        _plMain.Children.Add(GetSpreadPanel());
        SendSpread();
        _tbStopLossProfit.Text = string.Format(_profitOrLossText + "{0}", GetStopLossProfitText());
        SendCbasString?.Invoke(this, "按价差");
    }
    #endregion

    private StackPanel GetProportionPanel()
    {
        // Built once and cached; later calls only return the panel.
        if (_proportionPanel == null)
        {
            _proportionPanel = new StackPanel { Margin = new Thickness(12, 6, 0, 12) };
            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal };
            // The box is given ExpectedRateGetOffsetCallBack, so it can query the percentage worth
            // one tick for the current Volume and margin.
            _tbProportion = new FlightDoubleOnlyTextBoxSpin(CurrentCode.InstrumentId, -999999999999.999, 999999999999.999, ExpectedRateGetOffsetCallBack) { Margin = new Thickness(0, 0, 0, 0), Width = 205, Height = 24, IsDefalutZero = true, SupportNegative = false };

            _tbProportion.GotFocus += TextBox_GotFocus;
            _tbProportion.WaterMark = "请输入";
            TextBoxExtension.SetBackgroundKey(_tbProportion, BrushKeys.F2);
            _tbSpread.SetBinding(FlightTextBoxWithUpDown.IsWarningProperty, new Binding("PriceOtherInputIsWarning") { Source = this, Mode = BindingMode.TwoWay });
            TextBlock tbPercent = new TextBlock { Text = "%", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 0, 0) };

            sp.Children.Add(_tbProportion);
            sp.Children.Add(tbPercent);
            _proportionPanel.Children.Add(sp);
            _proportionPanel.Children.Add(_tbProportionStep);
            _proportionPanel.Children.Add(_tbProportionTips);
        }

        return _proportionPanel;

    }

    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        // Reports which mode's box got focus, for example the spread label followed by the input
        // suffix.
        SendCbasString?.Invoke(this, "按" + GetStopLossProfitText() + "_输入");
    }

    private StackPanel GetSpreadPanel()
    {
        if (_spreadPanel == null)
        {
            _spreadPanel = new StackPanel { Margin = new Thickness(12, 6, 0, 12) };
            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal };
            // Unlike the amount and proportion boxes, the spread box gets no offset callback.
            _tbSpread = new FlightDoubleOnlyTextBoxSpin(CurrentCode.InstrumentId, -999999999999.999, 999999999999.999, null) { Margin = new Thickness(0, 0, 0, 0), Width = 205, Height = 24, IsDefalutZero = true, SupportNegative = false };

            _tbSpread.GotFocus += TextBox_GotFocus;
            _tbSpread.WaterMark = "请输入";
            TextBoxExtension.SetBackgroundKey(_tbSpread, BrushKeys.F2);

            sp.Children.Add(_tbSpread);
            _spreadPanel.Children.Add(sp);
            _spreadPanel.Children.Add(_tbSpreadStep);
        }

        return _spreadPanel;
    }

    private StackPanel GetAmountPanel()
    {
        if (_amountPanel == null)
        {
            _amountPanel = new StackPanel { Margin = new Thickness(12, 6, 0, 12) };
            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal };
            // The box is given ExpectedGetOffsetCallback, which returns the amount worth one tick
            // for the whole Volume.
            _tbAmount = new FlightDoubleOnlyTextBoxSpin(CurrentCode.InstrumentId, -999999999999.999, 999999999999.999, ExpectedGetOffsetCallback) { Margin = new Thickness(0, 0, 0, 0), Width = 205, Height = 24, IsDefalutZero = true, SupportNegative = false };

            _tbAmount.GotFocus += TextBox_GotFocus;
            _tbAmount.WaterMark = "请输入";
            TextBoxExtension.SetBackgroundKey(_tbAmount, BrushKeys.F2);
            TextBlock tbPercent = new TextBlock { Text = "元", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 0, 0) };

            sp.Children.Add(_tbAmount);
            sp.Children.Add(tbPercent);
            _amountPanel.Children.Add(sp);
            _amountPanel.Children.Add(_tbAmountStep);
            _amountPanel.Children.Add(_tbAmountTips);
        }

        return _amountPanel;
    }

    private double ExpectedGetOffsetCallback()
    {
        return GetExpectedGetOffset();
    }

    /// <summary>
    /// Amount of one tick for the whole order: price step × trade coefficient × Volume. Example:
    /// step 1, coefficient 10, Volume 2 gives 20. Unknown varieties fall back to 0.01.
    /// </summary>
    private double GetExpectedGetOffset()
    {
        double expectedOffset = 0.01;
        var variety = CurrentCode.GetVarietyCode();
        if (!VarietyManager.VarietyInfos.TryGetValue(variety, out var varietyinfo)) return expectedOffset;
        expectedOffset = varietyinfo.PriceStep * VarietyManager.GetTradeCoefficient(CurrentCode) * Volume;
        return expectedOffset;
    }

    private double ExpectedRateGetOffsetCallBack()
    {
        return GetExpectedRateGetOffset();
    }

    /// <summary>
    /// The same one-tick amount expressed as a percentage of CurrentMargin, never below 0.01 and
    /// rounded to two decimals. Example: 20 against a margin of 10000 gives 0.2; 0.5 against 10000
    /// gives 0.005, which is raised to 0.01.
    /// </summary>
    private double GetExpectedRateGetOffset()
    {
        double expectedRateOffset = 0.01;
        var variety = CurrentCode.GetVarietyCode();
        if (!VarietyManager.VarietyInfos.TryGetValue(variety, out var varietyinfo)) return expectedRateOffset;
        var expectedOffset = varietyinfo.PriceStep * VarietyManager.GetTradeCoefficient(CurrentCode) * Volume;
        expectedRateOffset = Math.Max(expectedRateOffset, expectedOffset / CurrentMargin * 100);
        expectedRateOffset = Math.Round(expectedRateOffset, 2);
        return expectedRateOffset;
    }

    /// <summary>
    /// One price step, or 0 for an unknown variety. It is used only for the spread hint text.
    /// </summary>
    private double GetSpreadOffset()
    {
        var variety = CurrentCode.GetVarietyCode();
        return VarietyManager.VarietyInfos.ContainsKey(variety) ? VarietyManager.VarietyInfos[variety].PriceStep : 0;
    }

    public void SetValue(decimal spread, double amount, bool isProfit, bool posIsProfit, StopType stopType)
    {
        // Writes an externally supplied spread and amount into the boxes. Signs are dropped and
        // values are rounded to each box's digit count. Proportion is derived as amount /
        // CurrentMargin × 100; for example, amount -240 with margin 10000 gives 2.4.
        var spreadOffset = GetSpreadOffset();
        var expectedRateOffset = GetExpectedRateGetOffset();
        var expectedOffset = GetExpectedGetOffset();

        // Handlers are detached so that any ValueChanged raised by the text writes below is not
        // handled as user input and starts no new conversion. They are reattached at the end.
        _tbSpread.ValueChanged -= Spread_ValueChanged;
        _tbProportion.ValueChanged -= Proportion_ValueChanged;
        _tbAmount.ValueChanged -= Amount_ValueChanged;

        _spread = Math.Abs(Math.Round(spread, _tbSpread.GetMaxDigitalNumer())).ToString();
        _amount = Math.Abs(Math.Round(amount, _tbAmount.GetMaxDigitalNumer())).ToString();
        _proportion = Math.Abs(Math.Round(amount / CurrentMargin * 100, _tbProportion.GetMaxDigitalNumer())).ToString();

        // During a Send, the box that started it is left as typed and only the other two are
        // updated. Otherwise, only boxes without keyboard focus are overwritten.
        if (_amountValueChanging)
        {
            _tbSpread.Text = _spread;
            _tbProportion.Text = _proportion;
        }
        else if (_proportionValueChanging)
        {
            _tbSpread.Text = _spread;
            _tbAmount.Text = _amount;
        }
        else if (_spreadValueChanging)
        {
            _tbAmount.Text = _amount;
            _tbProportion.Text = _proportion;
        }
        else
        {
            if (!_tbAmount.IsKeyboardFocused)
            {
                _tbAmount.Text = _amount;
            }

            if (!_tbProportion.IsKeyboardFocused)
            {
                _tbProportion.Text = _proportion;
            }

            if (!_tbSpread.IsKeyboardFocused)
            {
                _tbSpread.Text = _spread;
            }
        }

        // Hint texts show one tick in each mode's unit.
        _tbSpreadStep.Text = "最小变动价差为" + spreadOffset;
        _tbProportionStep.Text = "最小变动比例为" + expectedRateOffset + "%";
        _tbAmountStep.Text = "最小变动金额为" + expectedOffset + "元";

        // A zero spread passes isChange false, so the selector keeps its current direction unless
        // IsSetStopLossButton asks for a reset.
        ShowStyle(isProfit, posIsProfit, stopType, spread != 0 ? true : false);

        // These run after ShowStyle, so whether anything is stored depends on the style it just
        // chose. The values go under the direction it may just have set.
        SetLastValue(RidioType.Proportion, _stopLossProfitSelectControl.StopLossType, Convert.ToDouble(_proportion));
        SetLastValue(RidioType.Spread, _stopLossProfitSelectControl.StopLossType, Convert.ToDouble(_spread));
        SetLastValue(RidioType.Amount, _stopLossProfitSelectControl.StopLossType, Convert.ToDouble(_amount));

        _tbSpread.ValueChanged += Spread_ValueChanged;
        _tbProportion.ValueChanged += Proportion_ValueChanged;
        _tbAmount.ValueChanged += Amount_ValueChanged;
    }

    public void SetNullValue(bool isProfit, bool posIsProfit, StopType stopType)
    {
        // Clears all three boxes but keeps the last values. isChange true lets ShowStyle reselect
        // the direction.
        _tbProportion.Text = _tbSpread.Text = _tbAmount.Text = string.Empty;
        ShowStyle(isProfit, posIsProfit, stopType, true);
    }

    private string GetStopLossProfitText()
    {
        if (_rdSpread.IsChecked.Value) return "价差";
        if (_rdProportion.IsChecked.Value) return "比例";
        return "金额";
    }

    private void ShowStyle(bool isProfit, bool posIsProfit, StopType stopType, bool isChange = true)
    {
        // Profit side with WholePart or an unlisted type, and loss side with MarginPart, show a
        // fixed label and force the direction. Profit side with MarginPart and loss side with
        // WholePart show the selector. On the loss side, any other stop type changes nothing.
        if (posIsProfit == true)
        {
            if (stopType == StopType.WholePart)
            {
                _borderStopLossProfit.Child = _tbStopLossProfit;
                _stopLossProfitSelectControl.StopLossType = StopLossButtonType.Profit;
                _profitOrLossText = "盈利";
                _tbStopLossProfit.Text = string.Format(_profitOrLossText + "{0}", GetStopLossProfitText());

                _stopLossProfitSelectControl.StopType = StopType.WholePart;
            }
            else if (stopType == StopType.MarginPart)
            {
                _borderStopLossProfit.Child = _stopLossProfitSelectControl;
                // The selector's direction is reset from isProfit only when the value changed or a
                // reset was requested, so a direction the user picked is kept across repeated
                // updates.
                if (isChange || IsSetStopLossButton)
                {
                    _stopLossProfitSelectControl.StopLossType = isProfit ? StopLossButtonType.Profit : StopLossButtonType.Loss;
                    IsSetStopLossButton = false;
                }
                _stopLossProfitSelectControl.StopType = StopType.MarginPart;
            }
            else
            {
                _borderStopLossProfit.Child = _tbStopLossProfit;
                _stopLossProfitSelectControl.StopLossType = StopLossButtonType.Profit;
                _profitOrLossText = "盈利";
                _tbStopLossProfit.Text = string.Format(_profitOrLossText + "{0}", GetStopLossProfitText());
            }
        }
        else
        {
            if (stopType == StopType.WholePart)
            {
                _borderStopLossProfit.Child = _stopLossProfitSelectControl;
                if (isChange || IsSetStopLossButton)
                {
                    _stopLossProfitSelectControl.StopLossType = isProfit ? StopLossButtonType.Profit : StopLossButtonType.Loss;
                    IsSetStopLossButton = false;
                }
                _stopLossProfitSelectControl.StopType = StopType.WholePart;
            }
            else if (stopType == StopType.MarginPart)
            {
                _borderStopLossProfit.Child = _tbStopLossProfit;
                _stopLossProfitSelectControl.StopLossType = StopLossButtonType.Loss;
                _stopLossProfitSelectControl.StopType = StopType.MarginPart;
                _profitOrLossText = "亏损";
                _tbStopLossProfit.Text = string.Format(_profitOrLossText + "{0}", GetStopLossProfitText());
            }
        }
    }

    /// <summary>
    /// 换算 返回跳点数
    /// </summary>
    private long ConvertToPoint(double value, StopInputType inputType, bool isLoss = true)
    {
        // Unknown varieties give 0 ticks, and partial ticks are floored in every case.
        long point = 0;
        var variety = CurrentCode.GetVarietyCode();
        if (!VarietyManager.VarietyInfos.ContainsKey(variety)) return point;
        var varietyInfo = VarietyManager.VarietyInfos[variety];
        switch (inputType)
        {
            case StopInputType.PriceDiff:
                // Example: spread 7 with price step 2 gives floor(3.5) = 3 ticks.
                point = (long)Math.Floor(value / varietyInfo.PriceStep);
                break;
            case StopInputType.Price:
                // For a buy take-profit or a sell stop-loss, the distance is value − OpenPrice;
                // otherwise it is OpenPrice − value. A price on the wrong side clamps to 0 ticks.
                // Example: buy, isLoss true, open 100, value 95, step 1 gives 5 ticks.
                point = (long)Math.Floor(Math.Max(OpenOrderSide == OrderSide.Buy && !isLoss || OpenOrderSide == OrderSide.Sell & isLoss ? value - OpenPrice : OpenPrice - value, 0) / varietyInfo.PriceStep);
                break;
            case StopInputType.Expected:
                // value is an amount per lot. Dividing by the trade coefficient gives a price
                // distance, then dividing by the step gives ticks. Example: 150 with coefficient
                // 10 and step 1 gives 15.
                point = (long)Math.Floor(value / VarietyManager.GetTradeCoefficient(CurrentCode) / varietyInfo.PriceStep);
                break;
            case StopInputType.ExpectedRate:
                // value is a percent of the margin per lot. Example: 5% of 10000 / Volume 2 = 250;
                // divided by coefficient 10 = 25; divided by step 2 = 12.5, floored to 12.
                point = (long)Math.Floor(value / 100 * (CurrentMargin / Volume) / VarietyManager.GetTradeCoefficient(CurrentCode) / varietyInfo.PriceStep);
                break;
            default:
                break;
        }

        return point;
    }

    private void StopLossAndProfit(long point)
    {
        // Turns a tick count into a trigger price. Profit moves away from OpenPrice in the
        // position's favour (up for a buy, down for a sell), and loss moves the other way.
        // Example: buy, loss, open 3500, step 1, 12 ticks gives 3488 with offset 12. For an
        // unknown variety, nothing is raised.
        var variety = CurrentCode.GetVarietyCode();
        if (!VarietyManager.VarietyInfos.ContainsKey(variety)) return;
        var offset = VarietyManager.VarietyInfos[variety].PriceStep * point;
        double price = 0;
        if (_stopLossProfitSelectControl.StopLossType == StopLossButtonType.Profit)
        {
            price = OpenOrderSide == OrderSide.Buy ? OpenPrice + offset : OpenPrice - offset;
        }
        else
        {
            price = OpenOrderSide == OrderSide.Buy ? OpenPrice - offset : OpenPrice + offset;
        }

        // false marks a real value. offset is the price distance, not the tick count.
        TriggerPriceChanged(false, point, price, offset);
    }
}
