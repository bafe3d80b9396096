using Jalsavan.Sdk;
using Privotec.DrawLineTool.UIControl;
using Flight.Base;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// Price/number input over FlightTextBoxWithUpDown: accepts digits, one '.' and (when allowed) a
    /// leading '-', steps by the variety's price tick (or a caller's offset), keeps the value inside
    /// [min, max] and reports each parsed value through ValueChanged.
    /// </summary>
    public class FlightDoubleOnlyTextBoxSpin : FlightTextBoxWithUpDown
    {
        public static readonly DependencyProperty VarietyCodeProperty =
            DependencyProperty.Register("VarietyCode", typeof(string), typeof(FlightDoubleOnlyTextBoxSpin), new PropertyMetadata(null));

        public static readonly DependencyProperty PriceStepProperty =
            DependencyProperty.Register("PriceStep", typeof(double), typeof(FlightDoubleOnlyTextBoxSpin), new PropertyMetadata(0.0));

        public string VarietyCode
        {
            get => (string)GetValue(VarietyCodeProperty);
            set => SetValue(VarietyCodeProperty, value);
        }

        /// <summary>A step above zero overrides the variety's tick.</summary>
        public double PriceStep
        {
            get => (double)GetValue(PriceStepProperty);
            set => SetValue(PriceStepProperty, value);
        }

        public bool SupportNegative { get; set; } = true;

        /// <summary>Empty text counts as 0 on leaving the box.</summary>
        public bool IsDefalutZero { get; set; }

        public event Action<double> ValueChanged;

        /// <summary>Raised when the text turns empty or stops being empty.</summary>
        public event Action IsNullChanged;

        protected virtual bool IsNeedTextChangedEvent { get; set; } = true;

        private double _minValue = -9.99999999999999E+11;
        private double _maxValue = 9.99999999999999E+11;
        private readonly Func<double> _callBackGetOffset;
        private bool _wasNull = true;

        public FlightDoubleOnlyTextBoxSpin()
        {
            if (Application.Current?.Resources["DoubleOnlyUpDownTextBoxStyle"] is Style style)
            {
                Resources.Add(typeof(TextBox), style);
                SetResourceReference(StyleProperty, typeof(TextBox));
            }
            MaxLength = 15;
            InputMethod.SetIsInputMethodEnabled(this, false);
            IsUndoEnabled = false;
            PreviewTextInput += OnTextBoxPreviewTextInput;
            LostFocus += OnTextBoxLostFocus;
            TextChanged += OnTextBoxTextChanged;
            UpDownClick += (sender, isAdd) => ModifyTextPrice(isAdd);
        }

        public FlightDoubleOnlyTextBoxSpin(string instrumentId, double lowValue = -9.99999999999999E+11, double highValue = 9.99999999999999E+11, Func<double> callBackGetOffset = null) : this()
        {
            if (!string.IsNullOrEmpty(instrumentId))
            {
                VarietyCode = new Code_F(instrumentId).GetVarietyCode();
            }
            SetMinAndMaxValue(lowValue, highValue);
            _callBackGetOffset = callBackGetOffset;
        }

        public void SetMinAndMaxValue(double min, double max)
        {
            _minValue = min;
            _maxValue = max;
        }

        /// <summary>
        /// Takes a rule in Flight.Base's result form; invokeNow checks the current text at once,
        /// otherwise the rule first runs on the next edit.
        /// </summary>
        public void SetValidateRule(Func<string, Flight.Base.ResultInfo> rule, bool invokeNow)
        {
            SetValidateRule(rule == null ? (Func<string, Privotec.DrawLineTool.Model.ResultInfo>)null : text =>
            {
                var result = rule(text);
                return new Privotec.DrawLineTool.Model.ResultInfo(result?.ErrorNo ?? 0, result?.ErrorMsg);
            }, invokeNow);
        }

        /// <summary>The step: the caller's offset, then PriceStep, then the variety's tick, else 0.01.</summary>
        public virtual double GetOffset()
        {
            if (_callBackGetOffset != null)
            {
                double offset = _callBackGetOffset();
                if (offset > 0) return offset;
            }
            if (PriceStep > 0) return PriceStep;
            if (!string.IsNullOrEmpty(VarietyCode) && VarietyManager.VarietyInfos.TryGetValue(VarietyCode, out var info) && info.PriceStep > 0)
            {
                return info.PriceStep;
            }
            return 0.01;
        }

        /// <summary>Decimal places the box keeps: those of the step.</summary>
        public int GetMaxDigitalNumer()
        {
            return GetOffset().GetDecimalNumber();
        }

        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (var c in e.Text)
            {
                bool minus = c == '-' && SupportNegative && SelectionStart == 0 && (!Text.Contains("-") || SelectionLength == Text.Length);
                bool dot = c == '.' && !string.IsNullOrEmpty(Text) && !Text.Contains(".");
                if (!char.IsDigit(c) && !minus && !dot)
                {
                    e.Handled = true;
                    return;
                }
            }
            int dotIndex = Text.IndexOf('.');
            if (dotIndex >= 0 && SelectionStart > dotIndex && SelectionLength == 0
                && Text.Length - dotIndex - 1 >= GetMaxDigitalNumer())
            {
                e.Handled = true;
            }
        }

        protected void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            bool isNull = string.IsNullOrEmpty(Text);
            if (isNull != _wasNull)
            {
                _wasNull = isNull;
                IsNullChanged?.Invoke();
            }
            if (!IsNeedTextChangedEvent)
            {
                return;
            }
            if (double.TryParse(Text, out var value))
            {
                ValueChanged?.Invoke(value);
            }
        }

        /// <summary>Clamps to [min, max] and pads to the step's places on leaving the box.</summary>
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Text))
            {
                if (IsDefalutZero) Text = 0.ToString(string.Format("f{0}", GetMaxDigitalNumer()));
                return;
            }
            if (!double.TryParse(Text, out var value))
            {
                return;
            }
            value = Math.Min(_maxValue, Math.Max(_minValue, value));
            if (!SupportNegative && value < 0) value = 0;
            Text = value.ToString(string.Format("f{0}", Math.Max(GetMaxDigitalNumer(), value.GetDecimalNumber())));
        }

        /// <summary>An off-grid value snaps to the step in the click's direction; an on-grid one moves one step.</summary>
        private void ModifyTextPrice(bool isAdd)
        {
            double step = GetOffset();
            double.TryParse(Text, out var value);
            double result = ((decimal)value) % ((decimal)step) != 0m
                ? (isAdd ? Math.Ceiling(value / step) : Math.Floor(value / step)) * step
                : value + (isAdd ? step : -step);
            result = Math.Min(_maxValue, Math.Max(_minValue, result));
            if (!SupportNegative && result < 0) result = 0;
            Text = result.ToString(string.Format("f{0}", step.GetDecimalNumber()));
            SelectAll();
        }
    }
}
