/*
 * Provides the grid editor for an account's order share count, a whole number from 0 to 999.
 * PreviewTextInput checks the text each keystroke would produce. TextChanged forces anything that
 * is not an integer, including empty text, to "0". When focus leaves, the integer is saved through
 * the trade account service for MultiGirdIntegerInputTextBrokerAccount, and OrderShare is updated
 * only when the save reports no error. Focus and mouse handling select the whole value when the
 * box is entered.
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
    /// 委托手数输入框
    /// </summary>
    public class MultiGirdOrderSharEditText : TextBox
    {
        #region
        /// <summary>
        /// The default metadata value is 0 for an int property.
        /// </summary>
        public static readonly DependencyProperty OrderShareProperty = DependencyProperty.Register("OrderShare", typeof(int), typeof(MultiGirdOrderSharEditText), new PropertyMetadata(0));
        /// <summary>
        /// OrderShare
        /// </summary>
        public int OrderShare
        {
            get { return (int)GetValue(OrderShareProperty); }
            set { SetValue(OrderShareProperty, value); }
        }

        /// <summary>
        /// 指定账户
        /// </summary>
        public static readonly DependencyProperty MultiGirdIntegerInputTextBrokerAccountProperty = DependencyProperty.Register("MultiGirdIntegerInputTextBrokerAccount", typeof(BrokerAccount), typeof(MultiGirdOrderSharEditText), new PropertyMetadata(null));

        /// <summary>
        /// 指定账户
        /// </summary>
        public BrokerAccount MultiGirdIntegerInputTextBrokerAccount
        {
            get { return (BrokerAccount)GetValue(MultiGirdIntegerInputTextBrokerAccountProperty); }
            set { SetValue(MultiGirdIntegerInputTextBrokerAccountProperty, value); }
        }
        #endregion
        public MultiGirdOrderSharEditText()
        {
            Style trans_style = ResourcesManager.Current.TradeResources["MultiGirdIntegerInputTextStyle"] as Style;
            Resources.Add(typeof(TextBox), trans_style);
            this.SetResourceReference(StyleProperty, typeof(TextBox));

            PreviewTextInput += MultiGirdNumInputText_PreviewTextInput;
            TextChanged += MultiGirdNumInputText_TextChanged;
            LostFocus += MultiGirdOrderSharEditText_LostFocus;
            GotFocus += MultiGirdOrderSharEditText_GotFocus;
            Loaded += MultiGirdOrderSharEditText_Loaded;
            // Five characters is more than the three digits the input check lets through.
            MaxLength = 5;

            SetSelectionAllOnGotFocus(this);
        }


        /// <summary>
        /// Takes focus as soon as the editor is loaded while visible, so typing can start at once.
        /// </summary>
        private void MultiGirdOrderSharEditText_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                Focus();
                e.Handled = true;
            }
        }

        private void MultiGirdOrderSharEditText_GotFocus(object sender, RoutedEventArgs e)
        {
            SelectAll();
        }


        /// <summary>
        /// 鼠标操作防止鼠标第一次按下下不作全选复制操作
        /// </summary>
        /// <param name="textbox"></param>
        private void SetSelectionAllOnGotFocus(TextBox textbox)
        {
            // While unfocused, a mouse-down only focuses the box and is swallowed, keeping the
            // SelectAll from focus. The hook is removed while focused and attached again on focus
            // loss.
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
        /// Example: clearing the box turns it into "0" at once, and "00" or "000" collapse to "0".
        /// Setting Text here raises TextChanged again, which then finds a valid "0".
        /// </summary>
        private void MultiGirdNumInputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (!int.TryParse(textBox.Text, out int res))
            {
                textBox.Text = "0";
                return;
            }

            if (res == 0)
            {
                textBox.Text = "0";
            }
        }

        /// <summary>
        /// 失去焦点的时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MultiGirdOrderSharEditText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Text is left as shown. Only OrderShare is written, and only after a save with no
            // error. Text that does not parse as an integer saves nothing.
            var res = int.TryParse(Text, out int user_order_Share);
            if (res)
            {
                if (!AppService.GetService<ITradeAccountService>().SetAccountUserOrderShare(MultiGirdIntegerInputTextBrokerAccount, user_order_Share).IsError)
                {
                    OrderShare = user_order_Share;
                }
            }
        }
        /// <summary>
        /// preiview 输入事件 只能输入 0-999之间的数值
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

            // Checks the text as it would look after the typed characters replace any selection at
            // the caret.
            var data = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
            if (!double.TryParse(data, out var result))
            {
                e.Handled = true;
                return;
            }

            // Any '.' in the resulting text is refused, so only whole numbers get through.
            if (data.Contains("."))
            {
                e.Handled = true;
                return;
            }

            // The parsed value must lie within 0 to 999 inclusive, so "1000" and negative values
            // are refused.
            if (result < 0 || result > 999)
            {
                e.Handled = true;
                return;
            }
        }
    }
}
