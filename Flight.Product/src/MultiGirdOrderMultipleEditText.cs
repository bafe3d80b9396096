/*
 * Provides the grid editor for an account's order multiple, a number from 0 to 999 with at most
 * one decimal place. PreviewTextInput filters each keystroke against the text it would produce,
 * and TextChanged resets any other non-empty, non-decimal text to "0". On losing keyboard focus,
 * the value is saved to MultiGirdNumInputTextBrokerAccount through the trade account service.
 * After a successful save it is reformatted into OrderMultiple and Text. Focus and mouse handling
 * leave the whole value selected when the box is entered.
 */
using Flight.API;
using Flight.Base;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 委托倍数输入框
    /// </summary>
    public class MultiGirdOrderMultipleEditText : TextBox
    {
        #region
        public static readonly DependencyProperty OrderMultipleProperty =
            DependencyProperty.Register("OrderMultiple", typeof(string), typeof(MultiGirdOrderMultipleEditText), new PropertyMetadata(null));
        /// <summary>
        /// 记录下时的值
        /// </summary>
        public string OrderMultiple
        {
            get { return (string)GetValue(OrderMultipleProperty); }
            set { SetValue(OrderMultipleProperty, value); }
        }



        /// <summary>
        /// 指定账户
        /// </summary>
        public static readonly DependencyProperty MultiGirdNumInputTextBrokerAccountProperty = DependencyProperty.Register("MultiGirdNumInputTextBrokerAccount", typeof(BrokerAccount), typeof(MultiGirdOrderMultipleEditText), new PropertyMetadata(null));

        /// <summary>
        /// 指定账户
        /// </summary>
        public BrokerAccount MultiGirdNumInputTextBrokerAccount
        {
            get { return (BrokerAccount)GetValue(MultiGirdNumInputTextBrokerAccountProperty); }
            set { SetValue(MultiGirdNumInputTextBrokerAccountProperty, value); }
        }
        #endregion
        /// <summary>
        /// Five characters is enough for the widest accepted value, such as "999.9".
        /// </summary>
        public MultiGirdOrderMultipleEditText()
        {
            Style trans_style = ResourcesManager.Current.TradeResources["MultiGirdNumInputTextStyle"] as Style;
            Resources.Add(typeof(TextBox), trans_style);
            this.SetResourceReference(StyleProperty, typeof(TextBox));

            PreviewTextInput += MultiGirdNumInputText_PreviewTextInput;
            TextChanged += MultiGirdNumInputText_TextChanged;
            LostKeyboardFocus += MultiGirdOrderMultipleEditText_LostFocus;
            GotKeyboardFocus += MultiGirdOrderMultipleEditText_GotFocus;
            Loaded += MultiGirdOrderMultipleEditText_Loaded;
            MaxLength = 5;
            SetSelectionAllOnGotFocus(this);
        }


        /// <summary>
        /// Takes focus as soon as the editor is loaded while visible, so typing can start at once.
        /// </summary>
        private void MultiGirdOrderMultipleEditText_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selecting on keyboard focus pairs with the mouse hook below, so both keyboard and mouse
        /// entry start with the whole value selected.
        /// </summary>
        private void MultiGirdOrderMultipleEditText_GotFocus(object sender, RoutedEventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// Non-empty text that does not parse as a decimal is replaced with "0". Empty text is left
        /// empty here and is turned into 0 when focus is lost.
        /// </summary>
        private void MultiGirdNumInputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (!decimal.TryParse(textBox.Text, out decimal res))
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    textBox.Text = "0";

                }
            }
        }


        /// <summary>
        /// 鼠标操作防止鼠标第一次按下下不作全选复制操作
        /// </summary>
        /// <param name="textbox"></param>
        private void SetSelectionAllOnGotFocus(TextBox textbox)
        {
            // While unfocused, a mouse-down only focuses the box and is swallowed, so the
            // SelectAll is not undone by caret placement. The hook is removed while focused and
            // attached again on focus loss.
            MouseButtonEventHandler OnPreviewMouseDown = (sender, e) =>
            {
                textbox.Focus();
                e.Handled = true;
            };
            RoutedEventHandler OnLostFocus = (sender, e) =>
            {
                textbox.PreviewMouseDown += OnPreviewMouseDown;
            };

            RoutedEventHandler OnGotFocus = (sender, e) =>
            {
                textbox.SelectAll();
                textbox.PreviewMouseDown -= OnPreviewMouseDown;
            };
            textbox.PreviewMouseDown += OnPreviewMouseDown;
            textbox.LostFocus += OnLostFocus;
            textbox.GotFocus += OnGotFocus;


        }
        /// <summary>
        /// 失去焦点的时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MultiGirdOrderMultipleEditText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Example: "2.5" saves 2.5 and shows "2.5"; "3" saves 3 and shows "3.0"; "0.0" saves 0
            // and shows "0". Empty text fails to parse and saves 0, then shows "0" because
            // TryParse leaves the out value at zero. If the service reports an error,
            // OrderMultiple and Text are left unchanged.
            var res = decimal.TryParse(Text, out decimal user_order_multiple);
            if (res)
            {
                if (!AppService.GetService<ITradeAccountService>().SetAccountUserOrderMultiple(MultiGirdNumInputTextBrokerAccount, user_order_multiple).IsError)
                {
                    OrderMultiple = user_order_multiple == Decimal.Zero ? "0" : user_order_multiple.ToString("f1");
                    Text = OrderMultiple;
                }
            }
            else
            {
                if (!AppService.GetService<ITradeAccountService>().SetAccountUserOrderMultiple(MultiGirdNumInputTextBrokerAccount, 0m).IsError)
                {
                    OrderMultiple = user_order_multiple == Decimal.Zero ? "0" : user_order_multiple.ToString("f1");
                    Text = OrderMultiple;
                }
            }
        }


        /// <summary>
        /// preiview 输入事件;只能输入 0-999之间的数值
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.TextCompositionEventArgs" /> instance containing the event data.</param>
        private void MultiGirdNumInputText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            // Checks the text as it would look after inserting the typed characters at the caret.
            // Any selection is removed first, so replacing a selection is checked against the
            // resulting string.
            var data = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
            if (!double.TryParse(data, out var result))
            {
                e.Handled = true;
                return;
            }

            // At most one character may follow the first '.', so "12.3" passes and "12.34" is
            // refused.
            if (data.Split('.').Length > 1 && data.Split('.')[1].Length > 1)
            {
                e.Handled = true;
                return;
            }

            // The parsed value must lie within 0 to 999 inclusive, so "1000" and negative values
            // such as "-1" are refused.
            if (result < 0 || result > 999)
            {
                e.Handled = true;
                return;
            }
        }
    }
}
