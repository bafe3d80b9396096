/*
 * Integer quantity box for lots: it keeps its value between MinValue and MaxValue, steps by
 * StepValue on the up/down buttons, and offers a NumberSelectTip pick list in a popup below
 * itself. Typed text is limited to digits and a leading minus. The TextChanged handler, wired
 * unless a constructor turns it off, reverts out-of-range input, raises ValueChanged and refreshes
 * the up/down enable state. A pick ending in '%' becomes a share of the maximum lots, taken from
 * MaxLots or an async callback.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk.Business;
using Privotec.CompositeControl;
using Privotec.DrawLineTool.UIControl;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;
using Privotec.Sdk;

namespace Flight.Product.Controls
{
    public class FlightNumberTextBoxSpin : FlightTextBoxWithUpDown
    {
        /// <summary>
        /// Base for percentage picks when no max-lots callback was given.
        /// </summary>
        public int MaxLots;
        /// <summary>
        /// 仓位等级改变事件
        /// </summary>
        public event Action<int> ValueChanged;
        #region 依赖属性
        /// <summary>
        /// 数值最值依赖属性（包含集合类)
        /// </summary>
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public int StepValue
        {
            get { return (int)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }
        /// <summary>
        /// Runs when MaxValue or MinValue actually changes, refreshing the range tooltip and the
        /// up/down enable state; setting an equal value does not call it.
        /// </summary>
        private static void OnMaxMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FlightNumberTextBoxSpin control = d as FlightNumberTextBoxSpin;
            control.ToolTip = $"设置范围:{control.MinValue}-{control.MaxValue}";
            // 增加最值判断控制按钮是否被使能
            control.UpdateUpOrDownIsEnable();
        }

        /// <summary>
        /// 显示弹窗依赖属性
        /// </summary>
        public bool IsShowPopup
        {
            get { return (bool)GetValue(IsShowPopupProperty); }
            set { SetValue(IsShowPopupProperty, value); }
        }

        public bool OnlyShowNumPopup
        {
            get { return (bool)GetValue(OnlyShowNumPopupProperty); }
            set 
            { 
                SetValue(OnlyShowNumPopupProperty, value);
                // numberSelect follows only when this setter is used. A binding or a direct
                // SetValue on OnlyShowNumPopupProperty bypasses the CLR wrapper and leaves the
                // pick list unchanged.
                numberSelect.OnlyShowNumPopup = value;
            }
        }

        /// <summary>
        /// Forwarded to the pick list as well; starts as Code_F.BadValue.
        /// </summary>
        public Code_F CurrentCode
        {
            get { return _code; }
            set
            {
                _code = value;
                numberSelect.CurrentCode = value;
            }
        }

        /// <summary>
        /// 是否可为空
        /// </summary>
        public bool Nullable
        {
            get { return (bool)GetValue(NullableProperty); }
            set { SetValue(NullableProperty, value); }
        }
        /// <summary>
        /// Defaults are a range of 1 to 999999, a step of 1, the popup shown and empty text
        /// allowed.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(FlightNumberTextBoxSpin), new PropertyMetadata(999999, OnMaxMinValueChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(FlightNumberTextBoxSpin), new PropertyMetadata(1, OnMaxMinValueChanged));

        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(int), typeof(FlightNumberTextBoxSpin), new PropertyMetadata(1));

        public static readonly DependencyProperty IsShowPopupProperty =
            DependencyProperty.Register("IsShowPopup", typeof(bool), typeof(FlightNumberTextBoxSpin), new PropertyMetadata(true));

        public static readonly DependencyProperty OnlyShowNumPopupProperty =
            DependencyProperty.Register("OnlyShowNumPopup", typeof(bool), typeof(FlightNumberTextBoxSpin), new PropertyMetadata(false));

        public static readonly DependencyProperty NullableProperty =
            DependencyProperty.Register("Nullable", typeof(bool), typeof(FlightNumberTextBoxSpin), new PropertyMetadata(true));
        #endregion
        /// <summary>
        /// Last accepted value, restored when new text falls outside the range; it becomes 0 after
        /// empty text.
        /// </summary>
        private int _lastValue = 0;

        private int _oldSelectionStart = 0;

        /// <summary>
        /// The window subscribed to on Loaded, kept so that Unloaded detaches from that same
        /// window.
        /// </summary>
        private Window _ownerWindow;

        Code_F _code = Code_F.BadValue;

        private Popup layoutPopup = new Popup() { AllowsTransparency = true, StaysOpen = true };

        private NumberSelectTip numberSelect = new NumberSelectTip();
        #region 构造方法
        /// <summary>
        /// Uses the default range of 1 to 999999. The tooltip and button states are set here
        /// because no range property changes to trigger OnMaxMinValueChanged.
        /// </summary>
        public FlightNumberTextBoxSpin(){
            var myTextBoxStyle = Application.Current.Resources["TextBoxStyleWithUpDown"] as Style;
            Resources.Add(typeof(TextBox), myTextBoxStyle);
            SetResourceReference(FrameworkElement.StyleProperty, typeof(TextBox));
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this, false);
            VerticalContentAlignment = VerticalAlignment.Center;
            BindEvents();

            ToolTip = $"设置范围:{MinValue}-{MaxValue}";
            UpdateUpOrDownIsEnable();
        }

        /// <summary>
        /// Range of 0 to 999999. The callback, when given, supplies the maximum lots for percentage
        /// picks instead of MaxLots.
        /// </summary>
        public FlightNumberTextBoxSpin(Func<Task<int>> GetMaxLotsCallBack = null) : this(999999, 0, true)
        {
            _getMaxLotsCallBack = GetMaxLotsCallBack;
        }

        Func<Task<int>> _getMaxLotsCallBack;
        /// <summary>
        /// Setting MaxValue and MinValue here runs OnMaxMinValueChanged only for a value that
        /// differs from its default. With needTextChangedEvent false, typing gets no range
        /// correction and raises no ValueChanged.
        /// </summary>
        public FlightNumberTextBoxSpin(int max, int min, bool needTextChangedEvent = true)
        {
            var myTextBoxStyle = Application.Current.Resources["TextBoxStyleWithUpDown"] as Style;
            Resources.Add(typeof(TextBox), myTextBoxStyle);
            MaxValue = max;
            MinValue = min;
            SetResourceReference(FrameworkElement.StyleProperty, typeof(TextBox));
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this, false);
            VerticalContentAlignment = VerticalAlignment.Center;
            BindEvents(needTextChangedEvent);
        }

        /// <summary>
        /// The stock-option windows' form: the range, and whether the up/down buttons show.
        /// </summary>
        public FlightNumberTextBoxSpin(int maxValue, int minValue, bool isSpinButtonDisplayed, bool needTextChangedEvent = true) : this(maxValue, minValue, needTextChangedEvent)
        {
            IsShowUpDown = isSpinButtonDisplayed;
        }

        /// <summary>
        /// The stock-option windows' form: whether a click opens the pick list.
        /// </summary>
        public FlightNumberTextBoxSpin(bool usePopup) : this()
        {
            IsShowPopup = usePopup;
        }
        #endregion
        private void BindEvents(bool needTextChangedEvent = true)
        {
            Loaded += FlightNumberTextBoxSpin_Loaded;
            Unloaded += FlightNumberTextBoxSpin_UnLoaded;
            layoutPopup.Opened += OnLayoutOpened;
            numberSelect.NumberChanged += NumberSelectedChanged;
            PreviewKeyDownAction += NumPreviewKeyDownHandler;
            SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("手数"), false);
            LostFocus += (sender, e) => ClosePopup();
            PreviewMouseUp += OnTextBoxPreviewMouseUp;
            // Each text composition must be all digits or an allowed leading minus; anything else,
            // such as '.' or letters, is dropped.
            PreviewTextInput += (sender, e) =>
            {
                _oldSelectionStart = SelectionStart;
                if (!isNumberic(e.Text) && !CheckNegative(e.Text))
                {
                    e.Handled = true;
                }
            };
            if (needTextChangedEvent)
                TextChanged += OnTextBoxTextChanged;
            UpDownClick += (sender, e) =>
            {
                InOrDecreaseValue(e);
            };
            numberSelect.MouseLeave += (sender, e) =>
            {
                ClosePopup();
            };
        }

        #region 自定义快捷键
        /// <summary>
        /// 自定义快捷键
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        public void NumPreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
        {
            // Keys already handled by an earlier handler are skipped; any key other than the
            // hotkey and Space passes unfiltered.
            if (e.Handled)
            {
                return;
            }
            if (hotkeyEnum == HotkeyEnum.TradeMainWindowVisible)
            {
                // On a non-embedded Pad product the trade-window hotkey toggles the trade main
                // window, and hiding it also closes the popup.
                if (!AppManager.GetInstance().Embed && ApiController.Instance.ProductType == API.ProductType.Pad)
                {
                    HotKeyManager.SendAction(hotkeyEnum);
                    e.Handled = true;
                    if (AppManager.GetInstance().TradeMainWindow.IsVisible)
                    {
                        AppManager.GetInstance().TradeMainWindow.Visibility = Visibility.Hidden;
                        layoutPopup.IsOpen = false;
                    }
                    else
                    {
                        AppManager.GetInstance().TradeMainWindow.Visibility = Visibility.Visible;
                    }
                }
            }
            else if(e.Key == Key.Space)
            {
                e.Handled = true;
            }

        }
        #endregion

        #region 弹窗
        private void OnLayoutOpened(object sender, EventArgs e)
        {
            // Centres the list under the box: a 160-wide list under a 100-wide box gets an offset
            // of -30. With IsShowPopup off, the popup closes as soon as it opens.
            layoutPopup.HorizontalOffset = -((numberSelect.ActualWidth - ActualWidth) / 2);
            if (!IsShowPopup)
            {
                layoutPopup.IsOpen = false;
            }
        }

        private void FlightNumberTextBoxSpin_Loaded(object sender, RoutedEventArgs e)
        {
            // The popup's content and placement are set on Loaded rather than in a constructor.
            layoutPopup.Child = numberSelect;
            layoutPopup.PlacementTarget = this;
            layoutPopup.Placement = PlacementMode.Bottom;
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                this._ownerWindow = window;
                window.PreviewMouseDown += OnHostWindowPreviewMouseDown;
                window.Deactivated += OnHostWindowDeactivated;
            }
        }

        private void FlightNumberTextBoxSpin_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (this._ownerWindow != null)
            {
                this._ownerWindow.PreviewMouseDown -= OnHostWindowPreviewMouseDown;
                this._ownerWindow.Deactivated -= OnHostWindowDeactivated;
            }
        }

        /// <summary>
        /// async void: with a callback, the text is set only after the awaited count arrives.
        /// Percentage picks take that share of the maximum, truncated, so 7 lots at "50%" gives 3.
        /// An unparsable entry counts as 0. The resulting text still passes through the range
        /// correction in OnTextBoxTextChanged.
        /// </summary>
        private async void NumberSelectedChanged(string number)
        {
            int num = 0;
            if (number.EndsWith("%"))
            {
                number = number.Replace("%", "");
                double.TryParse(number, out double ratio);
                int tmpMaxLot = MaxLots;
                if (_getMaxLotsCallBack != null)
                {
                    tmpMaxLot = await _getMaxLotsCallBack();
                }
                num = (int)(tmpMaxLot * ratio / 100);
            }
            else
            {
                int.TryParse(number, out int temp);
                num = temp;
            }
            Text = num.ToString();
            ClosePopup();

        }

        private void OnHostWindowPreviewMouseDown(object sender, System.Windows.RoutedEventArgs args)
        {
            ClosePopup();
        }

        private void OnHostWindowDeactivated(object sender, EventArgs e)
        {
            ClosePopup();
        }

        private void OnTextBoxPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            layoutPopup.IsOpen = true;
        }
        #endregion

        /// <summary>
        /// 输入框文本值改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // An out-of-range number is replaced by the last accepted value (MinValue when that
            // value is itself out of range), caret to the end.
            // With Nullable off, empty or bad text becomes MinValue. Empty text with Nullable on
            // sets the last value to 0.
            if (int.TryParse(Text, out int num))
            {
                if (num > MaxValue || num < MinValue)
                {
                    // For example, with a range of 1 to 100 and a last value of 20, typing 250
                    // shows 20.
                    num = (_lastValue > MaxValue || _lastValue < MinValue) ? MinValue : _lastValue;
                    // Assigning Text re-enters this handler with the corrected value, which raises
                    // ValueChanged and sets _lastValue; the outer call then raises ValueChanged
                    // again with the same number.
                    Text = num.ToString();
                    SelectionStart = this.Text.Length;
                }
                ValueChanged?.Invoke(num);
            }
            else if (!Nullable)
            {
                num = MinValue;
                Text = MinValue.ToString();
                SelectAll();
                ValueChanged?.Invoke(num);
            }
            // Runs on every change; for non-numeric text the buttons keep their previous states.
            UpdateUpOrDownIsEnable();
            _lastValue = num;
        }

        /// <summary>
        /// 关闭popup
        /// </summary>
        private void ClosePopup()
        {
            if (layoutPopup.IsOpen)
            {
                // The popup stays open while the mouse is over the box, so clicks inside the box
                // do not close it.
                if (IsMouseOver)
                    return;
                layoutPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// 直接关闭popup
        /// </summary>
        private void ClosePopupDirectly()
        {
            if (layoutPopup.IsOpen)
            {
                layoutPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// 是否数字
        /// </summary>
        /// <returns></returns>
        private bool isNumberic(string _str)
        {
            // Empty input is rejected, and every character must pass Char.IsDigit, so a
            // multi-character composition such as "12" passes as a whole.
            if (string.IsNullOrEmpty(_str))
                return false;

            for (int i = 0; i < _str.Length; i++)
            {
                if (!Char.IsDigit(_str[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 上下箭头按下事件
        /// </summary>
        /// <param name="isAdd"></param>
        private void InOrDecreaseValue(bool isAdd = true)
        {
            // With empty text, up gives MinValue + StepValue, or just StepValue when MinValue is
            // negative, e.g. MinValue 1 with step 1 gives 2; down leaves the box empty.
            if (string.IsNullOrEmpty(Text))
            {
                if (isAdd)
                {
                    Text = MinValue < 0 ? StepValue.ToString() : (MinValue + StepValue).ToString();
                }
                return;
            }
            // Non-integer text is left unchanged.
            if (int.TryParse(Text, out int value))
            {
                if (isAdd)
                {
                    // A step that would pass MaxValue lands on it: with max 100 and step 5, the
                    // value 98 goes up to 100.
                    if (value + StepValue > MaxValue)
                    {
                        value = MaxValue - StepValue;
                    }
                    Text = (value + StepValue).ToString();
                }
                else
                {
                    // A step that would pass MinValue lands on it: with min 1 and step 5, the
                    // value 3 goes down to 1.
                    if (value - StepValue < MinValue)
                    {
                        value = MinValue + StepValue;
                    }
                    Text = (value - StepValue).ToString();
                }
                SelectAll();
            }
        }

        /// <summary>
        /// 负号验证
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private bool CheckNegative(string newValue)
        {
            // A minus is accepted only when MinValue is negative and the caret is at the start,
            // and any existing minus must lie inside a selection covering the whole text.
            if (MinValue >= 0 || newValue != "-" || SelectionStart > 0)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Text) && Text.Contains("-") && SelectionLength != Text.Length)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新数字框向上或者向下是否可以点击
        /// </summary>
        public void UpdateUpOrDownIsEnable()
        {
            // Non-integer text leaves the buttons as they were.
            if (!int.TryParse(Text, out int num))
            {
                return;
            }
            IsEnableDown = true;
            IsEnableUp = true;
            // Only exact equality disables a button. When MinValue equals MaxValue only the down
            // button is disabled, and values outside the range leave both buttons enabled.
            if (num == MinValue)
            {
                IsEnableDown = false;
            }
            else if (num == MaxValue)
            {
                IsEnableUp = false;
            }
        }
    }
}
