/*
 * A numeric text box with spin buttons. It filters typed characters so that only digits, a decimal
 * point and a leading minus get through. When focus leaves, it pads the value to a fixed number of
 * decimals, and each spin click moves the value up or down by a step. The decimal limit is
 * MaxDecimalNumber when that is 0 or more. Otherwise it is the decimal count of the step from
 * GetOffset, which falls back to 0.01 when PriceStep is not positive. The constructor applies the
 * shared style, turns off the IME and undo, and attaches the input, focus and spin handlers.
 */
using Privotec.DrawLineTool.Util;
using Flight.Base;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// Control to input in the number range of Double.
    /// </summary>
    public class DoubleOnlyTextBoxSpin : FlightTextBoxWithUpDown
    {
        /// <summary>
        /// Registered with a default of 0.01. Any value of 0 or below makes GetOffset use 0.01.
        /// </summary>
        public double PriceStep
        {
            get { return (double)GetValue(PriceStepProperty); }
            set { SetValue(PriceStepProperty, value); }
        }

        /// <summary>
        /// Registered with a default of -1, which makes the decimal limit follow the decimal count
        /// of the step.
        /// </summary>
        public int MaxDecimalNumber
        {
            get { return (int)GetValue(MaxDecimalNumberProperty); }
            set { SetValue(MaxDecimalNumberProperty, value); }
        }

        /// <summary>
        /// This is a plain CLR property rather than a dependency property, so it cannot be the
        /// target of a WPF binding.
        /// </summary>
        public bool SupportNegative { get; set; } = true;    // 是否支持负数，默认支持

        public DoubleOnlyTextBoxSpin()
        {
            // The style is registered under the TextBox type key in this control's own resources
            // and then referenced through that key.
            Style style = Application.Current.Resources["DoubleOnlyUpDownTextBoxStyle"] as Style;
            Resources.Add(typeof(TextBox), style);
            this.SetResourceReference(Control.StyleProperty, typeof(TextBox));
            MaxLength = 15;
            //isInputMethodEnabled是关闭ime的功能，如果不启用ime的话，输入字母的时候不会被截获，此时可以在实际逻辑里进行截获处理
            //isInputMethodEnabled也会影响输入回车（换行）等类似操作，需要自行实现
            InputMethod.SetIsInputMethodEnabled(this, false);
            IsUndoEnabled = false;
            BindEvents();
        }
        private void BindEvents()
        {
            // Removing each handler before adding it keeps every handler attached once, even if
            // BindEvents runs again.
            this.LostFocus -= OnTextBoxLostFocus;
            this.PreviewTextInput -= OnTextBoxPreviewTextInput;
            this.UpDownClick -= FlightDoubleOnlyTextBoxSpin_UpDownClick;

            this.LostFocus += OnTextBoxLostFocus;
            this.PreviewTextInput += OnTextBoxPreviewTextInput;
            this.UpDownClick += FlightDoubleOnlyTextBoxSpin_UpDownClick;
        }

        private int _oldSelectionStart;
        void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // && binds tighter than ||. Input is rejected when IsNumberic fails, or when the text
            // is "-" and CheckNegative refuses it.
            if (!IsNumberic(e.Text) || e.Text.Equals("-") && !CheckNegative(e.Text))
            {
                e.Handled = true;
            }
            else
            {
                // A second decimal point, or a point typed into an empty box, is swallowed here
                // before the decimal-limit check runs.
                if (e.Text.Equals("."))
                {
                    // 有小数点或第一个字符输入小数点，不响应该输入事件
                    if (Text.Contains(".") || string.IsNullOrEmpty(Text))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                _oldSelectionStart = this.SelectionStart;

                string result = Text;
                int rIndex = result.IndexOf('.');
                // This is true when the caret sits after the existing point. For example, Text
                // "12.5" gives rIndex 2, and a caret at 3 makes it true.
                bool atDecimal = rIndex != -1 && SelectionStart > rIndex;

                // 原先的数字部分的值有x位小数
                int originDecimalNum = Text.ToDouble(0).GetDecimalNumber();
                // For example, with MaxDecimalNumber 2 and Text "1.25", if the decimal count
                // reports 2, typing after the point is blocked.
                int maxDigitalNum = GetMaxDigitalNumer();
                // 有X位小数的情况下，如果光标当前位置在小数点之后，不响应这个输入事件
                if (originDecimalNum >= maxDigitalNum && (atDecimal || e.Text == "."))
                {
                    // A selection at least as long as the typed text is replaced by it, so the
                    // input is allowed even at the decimal limit.
                    if (SelectionLength < e.Text.Length)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            double val;
            // 若最大小数个数为2，转换 0.1 为 0.10
            if (Double.TryParse(Text, out val))
            {
                // Text that does not parse is left untouched. A value with more decimals than the
                // limit is also kept as typed, because it is only padded and never rounded.
                int maxDigitalNumer = GetMaxDigitalNumer();
                if (val.GetDecimalNumber() < maxDigitalNumer)
                {
                    Text = val.ToString(string.Format("f{0}", maxDigitalNumer));
                }
            }
        }

        /// <summary>
        /// Returns the decimal limit used both for typing and for padding on lost focus.
        /// </summary>
        private int GetMaxDigitalNumer()
        {
            if (MaxDecimalNumber >= 0)
            {
                return MaxDecimalNumber;
            }
            else
            {
                return GetOffset().GetDecimalNumber();
            }
        }

        /// <summary>
        /// The bool from the spin base is passed on as isAdd, so true steps up and false steps
        /// down.
        /// </summary>
        private void FlightDoubleOnlyTextBoxSpin_UpDownClick(FlightTextBoxWithUpDown sender, bool e)
        {
            this.ModifyTextPrice(e);
        }

        /// <summary>
        /// Is string numberic.
        /// </summary>
        /// <param name="_str"></param>
        /// <returns></returns>
        public bool IsNumberic(string _str)
        {
            // Only the character set is checked here, so "1.2.3" or "1-" pass. The count and
            // position of '.' and '-' are enforced by the caller.
            if (string.IsNullOrEmpty(_str))
            {
                return false;
            }

            // 0-9 decimal '.' minus are valid.
            foreach (var c in _str)
            {
                if (!char.IsDigit(c) && c != '.' && !(c == '-' && SupportNegative))
                {
                    return false;
                }
            }

            return true;
        }

        private void ModifyTextPrice(bool isAdd)
        {
            double val;
            // Text that ValidAsDouble rejects leaves the value unchanged when a spin button is
            // clicked.
            if (!Text.ValidAsDouble(out val))
            {
                return;
            }
            double step = GetOffset();
            double res = 0.0;
            // x.y1/0.01=z.y2  : z.y1=x.y2 : z.y2>y1. z.intPart=x.intPart ? 少加0.(0.intpart)+0.01  : +0.(0.intpart) 若x<0 相反
            // (x.y1)-mod((x.y1)(0.01))=res;res/0.01*0.01=z.y3;删除精度超出0.01：整数部分加意义不大
            if (((decimal)val) % ((decimal)step) != 0.0m)
            {
                // The value is off the step grid, so it snaps to the next grid point in the click
                // direction instead of adding the step. For example, 1.234 with step 0.01 gives
                // Ceiling(123.4)=124, which is 1.24 going up, and Floor gives 1.23 going down. The
                // decimal cast in the test avoids double remainders such as 0.3 % 0.1 that are not
                // zero.
                res = (isAdd ? Math.Ceiling(val / step) : Math.Floor(val / step)) * Math.Abs(step);
            }
            else
            {
                // The value is on the grid, so the step is added or subtracted. For example, 1.23
                // stepping down gives 1.22, and a result below 0 becomes 0 when negatives are
                // disabled.
                step *= (isAdd ? 1 : -1);
                res = val + step;
                if (res < 0 && SupportNegative == false)
                {
                    res = 0;
                }
            }
            // The output format uses the decimals of the step, not MaxDecimalNumber. For example,
            // a step of 0.5 formats with "f1".
            int digit = step.GetDecimalNumber();
            Text = res.ToString(string.Format("f{0}", digit));
            // Selecting everything lets the next keystroke replace the whole value. A full
            // selection also passes the decimal-limit check in the text-input handler.
            SelectAll();
        }

        /// <summary>
        /// Get offset to set current value after multiply
        /// if PriceStep has not been set, use step 0.01 
        /// </summary>
        /// <returns></returns>
        private double GetOffset()
        {
            // default step = 0.01 
            double offset = 0.01;
            // A PriceStep of zero or below is ignored, so every step calculation has a positive
            // offset.
            if (PriceStep > 0)
            {
                offset = PriceStep;
            }
            return offset;
        }

        /// <summary>
        /// If supports Negative.Whether the input string can be transfer to negative.
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private bool CheckNegative(string newValue)
        {
            // A minus is accepted only when negatives are supported, the input is exactly "-", and
            // the caret is at position 0.
            if (!SupportNegative || newValue != "-" || SelectionStart > 0)
            {
                return false;
            }

            //有负号的情况下，如果负号没有被选中，则不能继续输入负号
            if (!string.IsNullOrEmpty(Text) && Text.Contains("-") && SelectionLength != Text.Length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The registration default of 0.01 matches the fallback in GetOffset.
        /// </summary>
        public static readonly DependencyProperty PriceStepProperty =
            DependencyProperty.Register("PriceStep", typeof(double), typeof(DoubleOnlyTextBoxSpin), new PropertyMetadata(0.01));

        public static readonly DependencyProperty MaxDecimalNumberProperty =
            DependencyProperty.Register("MaxDecimalNumber", typeof(int), typeof(DoubleOnlyTextBoxSpin), new PropertyMetadata(-1));
    }
}
