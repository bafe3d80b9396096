/*
 * A price entry box that accepts numbers typed by key, steps them with up/down buttons, and offers
 * a PriceSelectTip popup for picking an order-type price. The text may also hold a non-numeric
 * order-type description. While the box has focus, that text is stashed in RealString and replaced
 * by a live price held in ConvertPrice, and it is restored on lost focus unless the user edited
 * the price. The popup opens on mouse up and closes on lost focus, on clicks in the host window,
 * when that window deactivates, or when the mouse leaves the tip. The host-window handlers are
 * attached on Loaded and detached on Unloaded. _priceSelect is set only by the product and
 * order-type constructors or SetOrderTypes, and the members that use it expect one of these to
 * have run first.
 */
using Flight.Base;
using Flight.Product.Controls;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace Flight.Product
{
    internal class PriceDiffTextBox: FlightTextBoxWithUpDown, IDisposable
    {
        /// <summary>
        /// 报单类型列表
        /// </summary>
        public List<OrderType> OrderTypes { get; private set; }

        /// <summary>
        /// When false, mouse up no longer opens the popup, but all the closing paths still run.
        /// </summary>
        public bool EnablePopup { get; set; } = true;

        /// <summary>
        /// 是否支持负数
        /// </summary>
        private bool _supportNegative;
        /// <summary>
        /// 是否支持负数
        /// </summary>
        public bool SupportNegative

        {
            get => _supportNegative;

            // Turning negative support off removes every '-' from the current text, so "-12"
            // becomes "12".
            set
            {
                if (_supportNegative == value) return;
                _supportNegative = value;
                if (!_supportNegative && CheckIfContains(Text, "-"))
                {
                    Text = Text.Replace("-", "");
                }
            }
        }
        /// <summary>
        /// 价格帮助工具
        /// </summary>
        private PriceSelectTip _priceSelect;
        /// <summary>
        /// 价格选择弹出框
        /// </summary>
        private Popup layoutPopup = new Popup() { AllowsTransparency = true, StaysOpen = true };

        /// <summary>
        /// Window whose handlers were added on Loaded
        /// </summary>
        private Window _hostWindow;

        /// <summary>
        /// The step added or removed by the up/down buttons, and also the grid that off-grid prices
        /// are rounded onto.
        /// </summary>
        public double Offset { get; set; } = 1;

        /// <summary>
        /// Returns a live price for an order type and side, or NaN when none is known. When null,
        /// no lookup happens and GotFocus shows "--".
        /// </summary>
        public Func<OrderType, OrderSide, double> GetOrderTypePrice;

        /// <summary>
        /// Holds the non-numeric text, such as an order-type description, that the box showed
        /// before focus swapped in a live price. It is cleared as soon as the user types something
        /// else.
        /// </summary>
        public string RealString = string.Empty;

        /// <summary>
        /// 手动选择后，此值会在lostFocus事件前处理（也会在其之后）
        /// </summary>
        private string ConvertPrice = string.Empty;

        /// <summary>
        /// The style from the application resources is registered as this control's implicit
        /// TextBox style and then applied by reference. The input method is turned off, so text
        /// arrives only through the key and text-input filters below.
        /// </summary>
        public PriceDiffTextBox() : base()
        {
            Style textBoxStyle = System.Windows.Application.Current.Resources["TextBoxStyleWithUpDown"] as Style;
            this.Resources.Add(typeof(TextBox), textBoxStyle);
            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(TextBox));

            InputMethod.SetIsInputMethodEnabled(this, false);

            this.IsUndoEnabled = false;
            this.MaxLength = 15;

            this.Loaded += DoubleTextBoxSpin_Loaded;
            BindEvents();
        }


        public PriceDiffTextBox(List<OrderType> orderTypes) : this()
        {
            SetOrderTypes(orderTypes);
        }

        public PriceDiffTextBox(ProductClass product, bool isLinkWithProductClass = true) : this()
        {
            _priceSelect = new PriceSelectTip(product, isLinkWithProductClass);
            InitPriceSelect();
        }

        /// <summary>
        /// Builds a new tip from the list, and InitPriceSelect then wires the popup and handlers to
        /// that new instance.
        /// </summary>
        public void SetOrderTypes(List<OrderType> orderTypes)
        {
            _priceSelect = new PriceSelectTip(orderTypes);
            this.OrderTypes = orderTypes;
            InitPriceSelect();
        }



        private void BindEvents()
        {
            this.GotFocus += OnTextBoxGotFocus;
            this.LostFocus += OnTextBoxLostFocus;
            // Each mouse up opens the popup. ClosePricePopup's mouse-over check keeps the window's
            // mouse-down handler from closing it on the same click.
            this.PreviewMouseUp += (sender, e) =>
            {
                if (!EnablePopup)
                {
                    return;
                }
                //直接打开的时候, 下拉框打开时是关闭状态
                layoutPopup.IsOpen = true;
            };
            this.PreviewTextInput += OnTextBoxPreviewTextInput;
            this.TextChanged += OnTextBoxTextChanged;

            this.Unloaded += DoubleTextBoxSpin_UnLoaded;

            // The bool argument selects the direction: true steps up, false steps down.
            this.UpDownClick += (sender, e) =>
            {
                ModifyTextPirce(e);
            };

            this.PreviewKeyDownAction += DoublePreviewKeyDownHandler;
            layoutPopup.Opened += Layout_popup_Opened;
        }

        /// <summary>
        /// Space is always swallowed. Keys that isNumber rejects are marked handled. An accepted
        /// key first clears text that is neither a number nor "-", so typing over an order-type
        /// description starts from empty.
        /// </summary>
        public void DoublePreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }

            var textBox = sender as TextBox;

            if (isNumber(e))
            {
                if (!double.TryParse(textBox.Text, out double max) && textBox.Text != "-")
                {
                    textBox.Text = "";
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The window is stored so that Unloaded unsubscribes from the same instance without
        /// looking it up again.
        /// </summary>
        private void DoubleTextBoxSpin_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                _hostWindow = window;
                window.PreviewMouseDown += OnHostWindowPreviewMouseDown;
                window.Deactivated += OnHostWindowDeactivated;
            }
        }

        private void DoubleTextBoxSpin_UnLoaded(object sender, RoutedEventArgs e)
        {
            var window = _hostWindow;
            _hostWindow = null;
            if (window != null)
            {
                window.PreviewMouseDown -= OnHostWindowPreviewMouseDown;
                window.Deactivated -= OnHostWindowDeactivated;
            }
        }

        /// <summary>
        /// Runs only when the text is not a number. RealString is set only if it is still empty, so
        /// a description stashed earlier is not overwritten by a "--" left from a previous focus.
        /// ConvertPrice is assigned before Text, so the TextChanged handler sees a match and keeps
        /// both values. For example, a LAST price of 3521.5 shows as "3521.5", and NaN or a null
        /// delegate shows as "--".
        /// </summary>
        private async void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {

            if (!double.TryParse(this.Text, out double result))
            {
                if (string.IsNullOrEmpty(RealString))
                {
                    RealString = this.Text.ToString();
                }

                double price = GetOrderTypePrice == null ? double.NaN : GetOrderTypePrice(OrderType.LAST, OrderSide.Buy);
                ConvertPrice = double.IsNaN(price) ? "--" : price.ToString();
                this.Text = ConvertPrice;
                this.SelectAll();
            }

        }

        /// <summary>
        /// If the user left the swapped-in price untouched, the original description comes back and
        /// ConvertPrice is reset. Any edit has already cleared ConvertPrice through TextChanged, so
        /// the edit is kept.
        /// </summary>
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ClosePricePopup();

            if (!string.IsNullOrEmpty(ConvertPrice) && this.Text == ConvertPrice)
            {
                this.Text = RealString;
                ConvertPrice = string.Empty;
            }

        }

        /// <summary>
        /// A '.' is rejected when one is already present or when the box is empty, so text cannot
        /// start with a dot. A '-' must pass CheckNegative. Other characters are left to the key
        /// filter.
        /// </summary>
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Equals("."))
            {
                if (CheckIfContains(Text, ".") || string.IsNullOrEmpty(Text))
                {
                    e.Handled = true;
                }
            }
            else if (e.Text.Equals("-"))
            {
                if (!this.CheckNegative(e.Text))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Any text other than the two tracked values counts as a user edit, so both are forgotten
        /// and LostFocus will not restore anything.
        /// </summary>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Text != RealString && this.Text != ConvertPrice)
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
        /// Centres the tip under the box. With a tip 200 wide and a box 120 wide, the offset is
        /// -(200-120)/2 = -40.
        /// </summary>
        private void Layout_popup_Opened(object sender, EventArgs e)
        {
            layoutPopup.HorizontalOffset = -(_priceSelect.ActualWidth - this.ActualWidth) / 2;
        }

        /// <summary>
        /// Text is set before RealString, so TextChanged may clear the old pair. RealString then
        /// equals the choice, so LostFocus keeps it.
        /// </summary>
        private void PriceSelectedChanged(string price)
        {
            this.Text = price;
            this.RealString = price;
            ClosePricePopup();
        }



        /// <summary>
        /// 更新报单类型列表
        /// </summary>
        public void UpdateOrderTypeList(List<OrderType> orderTypes)
        {
            _priceSelect.UpdateOrderPrcie(orderTypes);
            OrderTypes = orderTypes;
        }

        /// <summary>
        /// 设置输入框的报单类型
        /// </summary>
        /// <param name="orderType"></param>
        public void SetOrderTypePrice(OrderType orderType)
        {
            Text = orderType.GetEnumDescription();
        }

        /// <summary>
        /// 根据产品类型修改价格选择工具对应的报单类型
        /// </summary>
        /// <param name="product"></param>
        public void UpdatePriceSelectTipOrderType(ProductClass product)
        {
            _priceSelect.UpdateOrderTypeByProductClass(product);
        }


        /// <summary>
        /// The popup is placed below the box. Leaving the tip closes it, subject to the mouse-over
        /// check in ClosePricePopup.
        /// </summary>
        private void InitPriceSelect()
        {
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
        /// 检查字符串是否包含某个字符
        /// </summary>
        /// <param name="source"></param>
        /// <param name="containedChar"></param>
        /// <returns></returns>
        private bool CheckIfContains(string source, string containedChar)
        {
            if (string.IsNullOrEmpty(source))
            {
                return false;
            }
            else if (source.Contains(containedChar))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查输入键
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool isNumber(System.Windows.Input.KeyEventArgs e)
        {
            //数字键盘输入能通过小键盘输入
            //上方数字 34~43, 数字所对应ksy表中是50~59
            //小键盘数字 74~83 小键盘数字所对应ksy表中是90~99
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) ||
                (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.OemPeriod || e.Key == Key.Decimal))
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                {
                    e.Handled = false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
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

        /// <summary>
        /// 加减按钮点击后, 修改文本框的价格
        /// </summary>
        /// <param name="isAdd"></param>
        private async void ModifyTextPirce(bool isAdd)
        {
            if (string.IsNullOrEmpty(this.Text))
            {
                return;
            }

            var isParsed = double.TryParse(this.Text, out double price);

            if (!isParsed && GetOrderTypePrice != null)
            {
                price = GetOrderTypePrice(OrderType.None, OrderSide.Buy);
            }

            if (double.IsNaN(price))
            {
                return;
            }

            var offset = this.Offset;
            //判断是否是波动价格整数倍
            decimal totalCount = 0m;
            if ((decimal)price % (decimal)offset != 0)
            {
                totalCount = (decimal)(isAdd ? Math.Ceiling(price / offset) : Math.Floor(price / offset)) * (decimal)Math.Abs(offset);
            }
            else
            {
                offset = offset * (isAdd ? 1 : -1);
                totalCount = ((price + offset) < 0 && !SupportNegative ? 0 : (decimal)price + (decimal)offset);
            }
            this.Text = totalCount.ToString();
            this.SelectAll();
        }

        /// <summary>
        /// 关闭价格弹出框
        /// </summary>
        private void ClosePricePopup()
        {
            if (layoutPopup.IsOpen)
            {
                if (this.IsMouseOver)
                {
                    return;
                }
                //直接关闭
                layoutPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes the popup without the mouse-over check.
        /// </summary>
        private void ClosePricePopupDirectly()
        {
            if (layoutPopup.IsOpen)
            {
                //直接关闭
                layoutPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// 是否是输入的负号
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private bool CheckNegative(string newValue)
        {
            if (!SupportNegative || newValue != "-" || this.SelectionStart > 0)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(this.Text) && this.Text.Contains("-") && this.SelectionLength != this.Text.Length)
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

        /// <summary>
        /// Releases the price tip whatever the disposing flag is.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _priceSelect?.Release();
        }
    }
}
