/*
 * Price entry box for orders: it filters keystrokes to a decimal number, steps the price by the
 * instrument's tick on the up/down buttons, and shows a PriceSelectTip pick list in a popup below
 * itself. On focus, non-numeric text is saved in RealString and replaced by a live limit buy quote
 * held in ConvertPrice. Leaving without an edit puts RealString back, while any other edit clears
 * both fields in the TextChanged handler. The tick from GetOffset, taken from CurrentCode or from
 * the user's main code when CurrentCode is bad, drives both stepping and decimal padding.
 */
using Flight.API;
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Flight.TradeCenter;
using Privotec.CompositeControl;
using Privotec.DrawLineTool.UIControl;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Jalsavan.Sdk;
using Privotec.Sdk;

namespace Flight.Product.Controls
{
    /// <summary>
    /// 双精度输入框控件
    /// </summary>
    public class FlightDoubleTextBoxSpin : FlightTextBoxWithUpDown, IDisposable
    {
        public Code_F CurrentCode { get => _currentCode; set { if (_currentCode == value) return; _currentCode = value; } }
        public List<OrderType> OrderTypes { get; private set; }
        /// <summary>
        /// Order type and side used to fetch a base quote when an up/down click finds non-numeric
        /// text; the focus handler uses a fixed LMT buy quote instead.
        /// </summary>
        public OrderType BasePriceOrderType { get; set; }
        public OrderSide BasePriceOrderSide { get; set; } = OrderSide.Buy;
        /// <summary>
        /// When false, a mouse click still opens the popup, but Layout_popup_Opened closes it at
        /// once.
        /// </summary>
        public bool EnablePopup { get; set; } = true;
        /// <summary>
        /// StaysOpen is true, so the popup is closed explicitly: on focus loss, on clicks in the
        /// host window, on window deactivation, or when the mouse leaves the list.
        /// </summary>
        private Popup layoutPopup = new Popup() { AllowsTransparency = true, StaysOpen = true };
        private bool _supportNegative;
        /// <summary>
        /// Turning negatives off strips every '-' from the current text, e.g. "-12.5" becomes
        /// "12.5"; turning them on leaves the text unchanged.
        /// </summary>
        public bool SupportNegative { get => _supportNegative; set { if (_supportNegative == value) return; _supportNegative = value; if (!_supportNegative && CheckIfContains(Text, "-")) { Text = Text.Replace("-", ""); } } }
        /// <summary>
        /// Text to restore when focus leaves without an edit: either the non-numeric text found on
        /// focus or the price last picked from the list.
        /// </summary>
        public string RealString = string.Empty;
        /// <summary>
        /// Quote put into the box on focus; LostFocus compares the text with it to tell whether the
        /// user edited.
        /// </summary>
        private string ConvertPrice = string.Empty;
        /// <summary>
        /// Starts as BadValue, so until it is set every quote, tick and validation lookup uses
        /// UserManager.Current.MainCode.
        /// </summary>
        private Code_F _currentCode = Code_F.BadValue;
        private PriceSelectTip _priceSelect;

        /// <summary>
        /// Every constructor reaches this one, which wires all events but creates no
        /// PriceSelectTip; the popup gets a child only through SetOrderTypes or the product
        /// constructor.
        /// </summary>
        public FlightDoubleTextBoxSpin()
        {
            // Puts the shared up/down TextBox style into local resources under the TextBox type
            // key and binds Style to it by resource reference.
            var myTextBoxStyle = Application.Current.Resources["TextBoxStyleWithUpDown"] as Style;
            Resources.Add(typeof(TextBox), myTextBoxStyle);
            SetResourceReference(FrameworkElement.StyleProperty, typeof(TextBox));
            // Input methods are off, so only direct keystrokes, which the key handlers filter,
            // produce text.
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this, false);
            IsUndoEnabled = false;
            MaxLength = 15;
            Loaded += DoubleTextBoxSpin_Loaded;
            BindEvents();
        }

        public FlightDoubleTextBoxSpin(List<OrderType> orderTypes, List<int> tipLayoutList = null) : this()
        {
            SetOrderTypes(orderTypes, tipLayoutList);
        }

        public FlightDoubleTextBoxSpin(ProductClass product, List<OrderType> orderTypes, List<int> tipLayoutList = null) : this()
        {
            SetOrderTypes(orderTypes, tipLayoutList);
        }

        public FlightDoubleTextBoxSpin(ProductClass product, bool isLinkWithProductClass = true) : this()
        {
            // Builds the pick list from the product instead of from an order-type list; OrderTypes
            // stays null on this path.
            _priceSelect = new PriceSelectTip(product, isLinkWithProductClass);
            InitPriceSelect();
        }

        /// <summary>
        /// Each call creates a new PriceSelectTip for these order types and rewires the popup and
        /// the pick handlers to it.
        /// </summary>
        public void SetOrderTypes(List<OrderType> orderTypes, List<int> tipLayoutList = null)
        {
            _priceSelect = new PriceSelectTip(orderTypes, tipLayoutList);
            OrderTypes = orderTypes;
            InitPriceSelect();
        }

        private void BindEvents()
        {
            GotFocus += OnTextBoxGotFocus;
            LostFocus += OnTextBoxLostFocus;
            // Any mouse release in the box opens the popup; Layout_popup_Opened then decides
            // whether it stays open.
            PreviewMouseUp += (sender, e) =>
            {
                layoutPopup.IsOpen = true;
            };
            PreviewTextInput += OnTextBoxPreviewTextInput;
            TextChanged += OnTextBoxTextChanged;
            Unloaded += DoubleTextBoxSpin_UnLoaded;
            // The event argument is the direction: true steps up, false steps down.
            UpDownClick += (sender, e) =>
            {
                ModifyTextPirce(e);
            };
            PreviewKeyDownAction += DoublePreviewKeyDownHandler;
            layoutPopup.Opened += Layout_popup_Opened;
            // The code is read through a lambda, so each validation uses whichever code is current
            // at that moment.
            SetValidateRule(TextBoxContentValidateHelper.GetPriceValidateRule(() => CurrentCode.IsBad ? UserManager.Current.MainCode : CurrentCode), false);
        }

        /// <summary>
        /// Runs on key down, before text input. It toggles the trade main window for its hotkey on
        /// a non-embedded Pad product, swallows Space, and lets through only the keys isNumber
        /// accepts; every other key is marked handled.
        /// </summary>
        public void DoublePreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            if (hotkeyEnum == HotkeyEnum.TradeMainWindowVisible)
            {
                if (!AppManager.GetInstance().Embed && ApiController.Instance.ProductType == API.ProductType.Pad)
                {
                    e.Handled = true;
                    HotKeyManager.SendAction(hotkeyEnum);
                    // Hiding the trade window also closes the popup; showing the window leaves the
                    // popup as it is.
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
            else if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            else
            {
                TextBox textbox = sender as TextBox;
                // A permitted key over non-numeric text, e.g. the "--" shown when no quote exists,
                // first clears the box so that the typed character starts a new number. A lone "-"
                // is kept so that a digit can follow it.
                if (isNumber(e))
                {
                    if (!double.TryParse(textbox.Text, out double val))
                        if (textbox.Text != "-")
                            textbox.Text = "";
                }
                else
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void DoubleTextBoxSpin_Loaded(object sender, RoutedEventArgs e)
        {
            // Clicks anywhere in the host window and its deactivation close the popup; Unloaded
            // removes these handlers again.
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.PreviewMouseDown += OnHostWindowPreviewMouseDown;
                window.Deactivated += OnHostWindowDeactivated;
            }
        }

        private void DoubleTextBoxSpin_UnLoaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.PreviewMouseDown -= OnHostWindowPreviewMouseDown;
                window.Deactivated -= OnHostWindowDeactivated;
            }
        }

        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // Only non-numeric text, such as an order-type name or empty text, is swapped for a
            // live quote; a number already in the box is left alone.
            if (!double.TryParse(Text, out var val))
            {
                if (QuoteManager.Instance == null)
                {
                    return;
                }
                else
                {
                    // An existing RealString is kept, so the text to restore survives repeated
                    // focus changes.
                    if (string.IsNullOrEmpty(RealString))
                    {
                        RealString = Text;
                    }
                    OrderType orderType = OrderType.LMT;
                    var code = CurrentCode.IsBad ? UserManager.Current.MainCode.InstrumentId : CurrentCode.InstrumentId;
                    QuoteManager.Instance.GetOrderQuote(code, orderType, OrderSide.Buy, out var price);
                    // ConvertPrice is set before Text, so OnTextBoxTextChanged sees the new text
                    // equal to it and does not clear RealString.
                    ConvertPrice = double.IsNaN(price) ? "--" : price.ToString();
                    Text = ConvertPrice;
                    SelectAll();
                }
            }
            return;

        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ClosePricePopup();
            // Text still equal to the quote means the user did not edit, so the original text
            // comes back. Setting Text while RealString is unchanged keeps OnTextBoxTextChanged
            // from clearing it; ConvertPrice is cleared only afterwards.
            if (!string.IsNullOrEmpty(ConvertPrice) && Text == ConvertPrice)
            {
                Text = RealString;
                ConvertPrice = string.Empty;
            }
            // A number with fewer decimals than the tick is padded to the tick's count, e.g. with
            // a count of 2 the text 3.5 becomes 3.50; longer numbers are left as typed.
            if (double.TryParse(Text, out var val))
            {
                var interval = GetOffset().GetDecimalNumber();
                if (val.GetDecimalNumber() < interval)
                {
                    Text = val.ToString($"f{interval}");
                }
            }
        }

        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A point is refused when the text already has one or is empty, so the number can
            // never start with '.'.
            if (e.Text.Equals("."))
            {
                if (CheckIfContains(this.Text, ".") || string.IsNullOrEmpty(this.Text))
                {
                    e.Handled = true;
                    return;
                }
            }
            // 负号验证
            else if (e.Text.Equals("-"))
            {
                if (!CheckNegative(e.Text))
                    e.Handled = true;
            }
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text other than the saved original or the shown quote counts as a user edit and
            // ends the restore cycle by clearing both fields.
            if ((Text != RealString) && ((Text != ConvertPrice)))
            {
                RealString = string.Empty;
                ConvertPrice = string.Empty;
            }
        }

        private void OnHostWindowPreviewMouseDown(object sender, RoutedEventArgs args)
        {
            ClosePricePopup();
        }

        private void OnHostWindowDeactivated(object sender, EventArgs e)
        {
            ClosePricePopup();
        }

        /// <summary>
        /// 弹出窗口打开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Layout_popup_Opened(object sender, EventArgs e)
        {
            TextBox textbox = this;
            // Centres the popup under the box: a 200-wide list under a 120-wide box gets an offset
            // of -40.
            layoutPopup.HorizontalOffset = -(_priceSelect.ActualWidth - textbox.ActualWidth) / 2;
            if (!EnablePopup)
            {
                ClosePricePopupDirectly();
            }
        }

        private void PriceSelectedChanged(string price)
        {
            // Text is set before RealString. The TextChanged this raises clears both fields, and
            // RealString is then set to the picked price, so a later focus treats it as the value
            // to restore.
            Text = price;
            RealString = price;
            ClosePricePopup();
        }

        public void UpdateOrderTypeList(List<OrderType> orderTypes)
        {
            _priceSelect.UpdateOrderPrcie(orderTypes);
            OrderTypes = orderTypes;
        }

        public void SetOrderTypePrice(OrderType orderType)
        {
            // Shows the order type's description instead of a number. On focus this text is
            // swapped for a quote and restored afterwards, and up/down clicks on it step from a
            // quote for BasePriceOrderType.
            Text = orderType.GetEnumDescription();
        }

        public void UpdatePriceSelectTipOrderType(ProductClass product)
        {
            _priceSelect.UpdateOrderTypeByProductClass(product);
        }

        public void InitPriceSelect()
        {
            // Places the current pick list below this box. Moving the mouse out of the list closes
            // the popup, and a pick writes its price into the box.
            layoutPopup.Child = _priceSelect;
            layoutPopup.PlacementTarget = this;
            layoutPopup.Placement = PlacementMode.Bottom;
            _priceSelect.MouseLeave += (sender, e) =>
            {
                ClosePricePopup();
            };
            _priceSelect.PriceChanged += PriceSelectedChanged;
        }

        /// <summary>
        /// 判断数据里面是否含有指定字符
        /// </summary>
        /// <param name="source">传入的数据</param>
        /// <param name="containedChar">指定的字符</param>
        /// <returns></returns>
        private bool CheckIfContains(string source, string containedChar)
        {
            // Null or empty text never counts as containing the character.
            if (string.IsNullOrEmpty(source))
                return false;
            if (source.Contains(containedChar))
                return true;

            return false;
        }

        /// <summary>
        /// 判断按键是否为数字
        /// </summary>
        /// <returns>成功返回true，失败放回false</returns>
        private bool isNumber(KeyEventArgs e)
        {
            // Digits, Delete, Backspace, the left and right arrows and the decimal-point keys are
            // accepted only without modifiers. With a modifier the method returns false, which the
            // caller treats as a rejected key.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                    e.Handled = false;
                else
                    return true;
            }
            else
            {
                // Minus keys are accepted only while SupportNegative is on; every other key is
                // marked handled here.
                if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
                {
                    if (SupportNegative)
                    {
                        return true;
                    }
                }
                e.Handled = true;
            }
            return false;
        }

        private void ModifyTextPirce(bool isAdd)
        {
            // Empty text is not stepped at all.
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            double basePrice = 0;
            Code_F code = CurrentCode.IsBad ? UserManager.Current.MainCode : CurrentCode;
            // Non-numeric text, e.g. an order-type name, is stepped from the quote for
            // BasePriceOrderType and BasePriceOrderSide.
            if (!double.TryParse(Text, out basePrice))
            {
                QuoteManager.Instance.GetOrderQuote(code.InstrumentId, BasePriceOrderType, BasePriceOrderSide, out basePrice);
            }
            // A missing quote arrives as NaN. Returning here also keeps NaN away from the decimal
            // cast below, which throws for it.
            if (double.IsNaN(basePrice))
            {
                return;
            }
            var offset = GetOffset();
            double val = 0;
            // The remainder is taken in decimal so that a price such as 10.3 with a 0.1 tick
            // counts as on-tick despite binary rounding. An off-tick price snaps to the next tick
            // in the click's direction: with a 0.5 tick, 10.3 becomes 10.5 going up or 10.0 going
            // down.
            if ((decimal)basePrice % (decimal)offset != 0)
            {
                val = ((isAdd ? Math.Ceiling(basePrice / offset) : Math.Floor(basePrice / offset)) * Math.Abs(offset));
            }
            else
            {
                // An on-tick price moves by one tick. With negatives off, a result below zero
                // becomes 0, e.g. 0 minus a 0.5 tick gives 0 rather than -0.5.
                offset *= isAdd ? 1 : -1;
                val = (basePrice + offset) < 0 && !SupportNegative ? 0 : (basePrice + offset);
            }
            var interval = offset.GetDecimalNumber();
            Text = val.ToString($"f{interval}");
            SelectAll();
        }

        /// <summary>
        /// 关闭popup
        /// </summary>
        private void ClosePricePopup()
        {
            // The popup stays open while the mouse is over the box, so a click inside the box does
            // not close it.
            if (layoutPopup.IsOpen)
            {
                if (IsMouseOver)
                    return;
                layoutPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// 直接关闭popup
        /// </summary>
        private void ClosePricePopupDirectly()
        {
            // Closes the popup wherever the mouse is; used when EnablePopup is off.
            if (layoutPopup.IsOpen)
            {
                layoutPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// 获取价格跳动
        /// </summary>
        /// <returns></returns>
        private double GetOffset()
        {
            // The step stays 1 when the variety has no entry and the code is not a stock-option
            // subject, or when that subject reports zero decimals.
            double offset = 1;
            Code_F code = CurrentCode.IsBad ? UserManager.Current.MainCode : CurrentCode;
            var varietyCode = code.GetVarietyCode();
            if (VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                offset = VarietyManager.VarietyInfos[varietyCode].PriceStep;
            }
            else if (code.IsStockOptionSubject())
            {
                var decimalNum = QuerySupport.ConvertSymbolToSecurity(code.InstrumentId).GetCodeDecimal();
                if (decimalNum != 0)
                {
                    // For example, 3 decimals give a step of 0.001.
                    offset = 1.0 / Math.Pow(10, decimalNum);
                }
            }
            return offset;
        }

        /// <summary>
        /// 负号验证
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private bool CheckNegative(string newValue)
        {
            // A minus is allowed only with SupportNegative on and the caret at the start. If the
            // text already has a minus, the whole text must be selected so that typing replaces
            // it.
            if (!SupportNegative || newValue != "-" || SelectionStart > 0)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Text) && Text.Contains("-") && SelectionLength != Text.Length)
            {
                return false;
            }
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }
        protected virtual void Dispose(bool disposing)
        {
            // Releases the pick list when one was created; the parameterless constructor leaves it
            // null.
            if (_priceSelect != null)
            {
                _priceSelect.Release();
            }
        }
    }
}
