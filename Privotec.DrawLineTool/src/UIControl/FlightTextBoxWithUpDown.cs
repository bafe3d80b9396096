/*
 * A WPF text box for number entry that never changes its own value when stepped. Wheel turns while
 * it has keyboard focus, the Up and Down keys and the template's two repeat buttons all end in
 * InvokeUpOrDown, which raises UpDownClick with true for up or false for down, and only when that
 * direction is enabled. Subscribers apply the step. Each text change runs the validation rule, if
 * one is set and EnableValidateRule is on, and the result sets IsWarning and WarningText.
 * WarningText shows in a tip popup whose content OnApplyTemplate builds in code, and leaving the
 * box trims leading zeros.
 */
using Privotec.DrawLineTool.Model;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privotec.DrawLineTool.UI;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Privotec.DrawLineTool.UIControl
{
    public class FlightTextBoxWithUpDown : TextBox
    {
        public static readonly DependencyProperty IsWarningProperty = DependencyProperty.Register("IsWarning", typeof(bool), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(false));

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(new CornerRadius(0)));

        public static readonly DependencyProperty IsShowUpDownProperty = DependencyProperty.Register("IsShowUpDown", typeof(bool), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(true));

        public static readonly DependencyProperty IsEnableUpProperty = DependencyProperty.Register("IsEnableUp", typeof(bool), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(true));

        public static readonly DependencyProperty IsEnableDownProperty = DependencyProperty.Register("IsEnableDown", typeof(bool), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(true));

        public static readonly DependencyProperty WaterMarkProperty = DependencyProperty.Register("WaterMark", typeof(string), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so Space presses are swallowed in PreviewKeyDownHandler unless this is
        /// turned off.
        /// </summary>
        public static readonly DependencyProperty IsIgnoreSpaceProperty = DependencyProperty.Register("IsIgnoreSpace", typeof(bool), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(true));

        public static readonly DependencyProperty EnableValidateRuleProperty = DependencyProperty.Register("EnableValidateRule", typeof(bool), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(true));

        /// <summary>
        /// 判断本次输入是否合理.
        /// </summary>
        public bool IsWarning
        {
            get => (bool)GetValue(IsWarningProperty);
            set => SetValue(IsWarningProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// 是否显示上下浮动箭头.
        /// </summary>
        public bool IsShowUpDown
        {
            get => (bool)GetValue(IsShowUpDownProperty);
            set => SetValue(IsShowUpDownProperty, value);
        }

        /// <summary>
        /// 上箭头是否是启用状态.
        /// </summary>
        public bool IsEnableUp
        {
            get => (bool)GetValue(IsEnableUpProperty);
            set => SetValue(IsEnableUpProperty, value);
        }

        /// <summary>
        /// 下箭头是否是启用状态.
        /// </summary>
        public bool IsEnableDown
        {
            get => (bool)GetValue(IsEnableDownProperty);
            set => SetValue(IsEnableDownProperty, value);
        }

        /// <summary>
        /// 警告框文字.
        /// </summary>
        public string WarningText
        {
            get => _warningText;
            // The tip TextBlock exists only after OnApplyTemplate, so before that the value is
            // only kept in the field and OnApplyTemplate copies it in.
            set
            {
                _warningText = value;
                if (tbTip != null)
                {
                    tbTip.Text = value;
                }
            }
        }

        public string WaterMark
        {
            get => (string)GetValue(WaterMarkProperty);
            set => SetValue(WaterMarkProperty, value);
        }

        public bool IsIgnoreSpace
        {
            get => (bool)GetValue(IsIgnoreSpaceProperty);
            set => SetValue(IsIgnoreSpaceProperty, value);
        }

        /// <summary>
        /// Off, the validation rule is not run (a grid's cell template sets it on its boxes).
        /// </summary>
        public bool EnableValidateRule
        {
            get => (bool)GetValue(EnableValidateRuleProperty);
            set => SetValue(EnableValidateRuleProperty, value);
        }

        /// <summary>
        /// Null until OnApplyTemplate finds PART_Popup; without that part it stays null and a
        /// failed rule only sets IsWarning.
        /// </summary>
        private TextBlock tbTip;

        private string _warningText;
        /// <summary>
        /// Null means no validation, and InvokeValidateRule then does nothing.
        /// </summary>
        private Func<string, ResultInfo> ValidateRule;
        /// <summary>
        /// Raised with true for a step up and false for a step down; the box itself never changes
        /// Text in response.
        /// </summary>
        public event Action<FlightTextBoxWithUpDown, bool> UpDownClick;

        /// <summary>
        /// Called first on each key press, with the hotkey the press stands for.
        /// </summary>
        public Action<Flight.Base.HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

        public FlightTextBoxWithUpDown()
        {
            // Wheel steps apply only when the event comes from this box and it holds keyboard
            // focus, so over an unfocused box the parent can still scroll. A Delta above zero
            // steps up; zero or below steps down. Once accepted, the event is marked handled even
            // if that direction is disabled.
            MouseWheel += (sender, e) =>
            {
                if ((e.Source is FlightTextBoxWithUpDown) == false)
                {
                    return;
                }
                if (IsKeyboardFocused == false)
                {
                    return;
                }
                if (e.Delta > 0)
                {
                    InvokeUpOrDown(true);
                }
                else
                {
                    InvokeUpOrDown(false);
                }
                e.Handled = true;
            };
            PreviewKeyDown += PreviewKeyDownHandler;
            // Preview handlers run before the text box handles the press itself, so the select-all
            // is queued on the dispatcher to run after that handling. Empty text or a full
            // selection needs nothing.
            PreviewMouseDown += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(Text) && SelectionLength != Text.Length)
                {
                    Dispatcher.InvokeAsync(() => SelectAll());
                }
            };
            // Covers focus from Tab and from the Focus() calls made by the arrow buttons.
            GotKeyboardFocus += (sender, e) =>
            {
                SelectAll();
            };
            LostKeyboardFocus += FlightTextBoxWithUpDown_LostKeyboardFocus;
            // Runs on every edit, including Text set in code, such as by ClearHeadZero.
            TextChanged += (sender, e) =>
            {
                InvokeValidateRule();
            };
        }

        /// <summary>
        /// Leading zeros are trimmed only on leaving the box, so typing in progress is not
        /// rewritten. Named so a derived box can unhook it.
        /// </summary>
        protected void FlightTextBoxWithUpDown_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ClearHeadZero();
        }

        /// <summary>
        /// The hotkey callback runs first and can stop all further handling by setting e.Handled.
        /// After that, Space is swallowed when IsIgnoreSpace is on. Up and Down become steps and
        /// are marked handled, so the text box never moves the caret for them. Every other key
        /// reaches the text box as usual.
        /// </summary>
        public void PreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            PreviewKeyDownAction?.Invoke(Privotec.Sdk.HotKeys.Of(e), this, e);
            if (e.Handled)
            {
                return;
            }
            if (e.Key == Key.Space && IsIgnoreSpace)
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                InvokeUpOrDown(true);
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down)
            {
                InvokeUpOrDown(false);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs each time the template is applied. It replaces PART_Popup's content with the tip
        /// from GetTipPopupChild, seeded with the current WarningText, and hooks Click on the
        /// RepeatButtons named borderUp and borderDown. Parts missing from the template are
        /// skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Popup") is System.Windows.Controls.Primitives.Popup popup)
            {
                tbTip = new TextBlock { Text = WarningText };
                var child = GetTipPopupChild(tbTip);
                popup.Child = child;
            }

            var borderUp = GetTemplateChild("borderUp") as System.Windows.Controls.Primitives.RepeatButton;
            var borderDown = GetTemplateChild("borderDown") as System.Windows.Controls.Primitives.RepeatButton;
            if (borderUp != null)
            {
                borderUp.Click += OnUpBtnMouseDown;
            }

            if (borderDown != null)
            {
                borderDown.Click += OnDownBtnMouseDown;
            }
        }

        /// <summary>
        /// A RepeatButton keeps raising Click while held, so each repeat is one step. Focus() then
        /// moves keyboard focus into the box, which the wheel handler needs and which selects all
        /// the text.
        /// </summary>
        private void OnUpBtnMouseDown(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            InvokeUpOrDown(true);
            Focus();
        }

        /// <summary>
        /// Same as OnUpBtnMouseDown, for a step down.
        /// </summary>
        private void OnDownBtnMouseDown(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            InvokeUpOrDown(false);
            Focus();
        }

        #region Private Method

        /// <summary>
        /// A request in a disabled direction is dropped without raising anything; the two checks
        /// exclude each other, so at most one event fires per call.
        /// </summary>
        private void InvokeUpOrDown(bool isUp = true)
        {
            if (isUp && IsEnableUp)
            {
                UpDownClick?.Invoke(this, true);
            }
            if (!isUp && IsEnableDown)
            {
                UpDownClick?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Any '.' picks the decimal path; otherwise the text is treated as a whole number. A comma
        /// decimal such as "0,5" takes the whole-number path and, failing to parse as a long, is
        /// left alone.
        /// </summary>
        private void ClearHeadZero()
        {
            if (Text.Contains("."))
            {
                ClearDoubleHeadZero();
            }
            else
            {
                ClearNumberHeadZero();
            }
        }

        private void ClearNumberHeadZero()
        {
            // Only text of two or more characters that starts with '0' and parses as a long is
            // rewritten: "0042" becomes "42" and "00" becomes "0". A lone "0", "-05", text with
            // letters and values too large for a long stay as typed.
            if (Text.Length > 1 && Text.StartsWith("0") && long.TryParse(Text, out var num))
            {
                Text = num.ToString();
            }
        }

        private void ClearDoubleHeadZero()
        {
            int pointIdx = Text.IndexOf('.');
            if (pointIdx < 0 || pointIdx > Text.Length)
            {
                return;
            }
            // zeroIdx points just after the first '0'. With no '0' at all, IndexOf gives -1, so
            // zeroIdx is 0 and the first character is checked instead. The text is kept when that
            // '0' is the last character, as in "5.0", or is followed by '.', as in "0.5" or
            // "10.25".
            int zeroIdx = Text.IndexOf('0') + 1;
            if (zeroIdx < 0 || zeroIdx >= Text.Length)
            {
                return;
            }
            var zeroStr = Text.Substring(zeroIdx, 1);
            if (zeroStr == ".")
            {
                return;
            }
            // Otherwise the text is reparsed, so "00.5" becomes "0.5"; ToString also drops
            // trailing fraction zeros and uses the invariant culture.
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
            {
                Text = val.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        /// <summary>
        /// With invokeNow true this goes through the one-argument form, which stores the rule and
        /// checks the current text at once. With false it only stores the rule, so the first check
        /// waits for the next TextChanged or InvokeValidateRule call.
        /// </summary>
        protected void SetValidateRule(Func<string, ResultInfo> funcRule, bool invokeNow)
        {
            if (invokeNow) { SetValidateRule(funcRule); } else { ValidateRule = funcRule; }
        }

        /// <summary>
        /// Takes a rule in Flight.Base's result form, as the trade windows write theirs; it runs at
        /// once, as the other one-argument form does.
        /// </summary>
        public void SetValidateRule(Func<string, Flight.Base.ResultInfo> funcRule)
        {
            SetValidateRule(funcRule, true);
        }

        /// <summary>
        /// Takes a rule in Flight.Base's result form. immediately (toTriggerEventOnly in the
        /// stock-option windows) checks the current text at once; otherwise the rule first runs on
        /// the next edit.
        /// </summary>
        public void SetValidateRule(Func<string, Flight.Base.ResultInfo> funcRule, bool immediately = false, bool toTriggerEventOnly = false)
        {
            // A null rule is stored as null, which turns validation off. Otherwise the rule is
            // wrapped so each result is copied into the ResultInfo type that ValidateRule holds; a
            // null result becomes error number 0 with no message.
            SetValidateRule(funcRule == null ? (Func<string, ResultInfo>)null : text =>
            {
                var result = funcRule(text);
                return new ResultInfo(result?.ErrorNo ?? 0, result?.ErrorMsg);
            }, immediately || toTriggerEventOnly);
        }

        public void SetValidateRule(Func<string, ResultInfo> funcRule)
        {
            ValidateRule = funcRule;
            InvokeValidateRule();
        }

        /// <summary>
        /// When there is no rule or EnableValidateRule is off, this returns and leaves IsWarning
        /// and WarningText as they were. An error result shows its message; any other result clears
        /// both.
        /// </summary>
        public void InvokeValidateRule()
        {
            if (ValidateRule == null || !EnableValidateRule)
            {
                return;
            }
            var resultInfo = ValidateRule(Text);
            if (resultInfo.IsError)
            {
                IsWarning = true;
                WarningText = resultInfo.ErrorMsg;
            }
            else
            {
                IsWarning = false;
                WarningText = null;
            }
        }

        /// <summary>
        /// Builds the tip: a rounded border holding the TextBlock, at most 124 wide so long
        /// messages wrap, over a small triangle that points down. Returns null for a null
        /// TextBlock, though OnApplyTemplate always passes a new one.
        /// </summary>
        private UIElement GetTipPopupChild(TextBlock tbTip)
        {
            if (tbTip == null) return null;
            tbTip.TextWrapping = TextWrapping.Wrap;
            tbTip.HorizontalAlignment = HorizontalAlignment.Center;
            tbTip.VerticalAlignment = VerticalAlignment.Center;
            tbTip.SetForegroundKey(BrushKeys.C1);

            var grid = new Grid()
            {
                MaxWidth = 124,
            };
            // The 10-unit bottom margin leaves room under the bubble for the triangle.
            var border = new Border()
            {
                CornerRadius = new CornerRadius(3),
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(8, 6, 8, 6)
            };
            border.SetBackgroundKey(BrushKeys.F3);
            border.Child = tbTip;

            var downTrap = new PathGeometry();
            // Points (6,8), (0,0) and (12,0) form a triangle 12 wide and 8 tall with its tip at
            // the bottom. A filled figure is closed for the fill, so the open path still fills the
            // whole triangle.
            var trapDefineFigure = new PathFigure()
            {
                StartPoint = new Point(6, 8)
            };
            trapDefineFigure.Segments.Add(new LineSegment()
            {
                Point = new Point(0, 0)
            });
            trapDefineFigure.Segments.Add(new LineSegment()
            {
                Point = new Point(12, 0)
            });
            downTrap.Figures.Add(trapDefineFigure);
            Path trapShape = new Path()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            // Set as a resource reference, so the fill updates if the F3 resource is replaced.
            trapShape.SetResourceReference(Path.FillProperty, BrushKeys.F3);
            trapShape.Data = downTrap;
            // The bottom margin of 4 puts the triangle 4 to 12 units above the grid's bottom,
            // while the border ends 10 units up. The triangle's top 2 units sit under the border
            // and 6 units stick out below it, 20 units in from the left.
            trapShape.Margin = new Thickness(20, 0, 0, 4);

            // The triangle is added first, so the border draws over the 2-unit overlap.
            grid.Children.Add(trapShape);
            grid.Children.Add(border);
            return grid;
        }
    }
}
