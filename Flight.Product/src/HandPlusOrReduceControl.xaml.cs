/*
 * Shows one saved "hand plus or reduce" key binding and writes each edit back into the shared
 * KeyBoardTradeManager.KeyBoardOrderKeys.HandPlusOrReduces list, calling
 * SaveKeyBoardOrderKeysConfig after each change. The constructor fills the combo box, hands box
 * and key box from the given entry before Init attaches handlers, so loading values does not
 * trigger saves. Init then registers the entry in the shared list. After that, changing the combo
 * selection, or leaving the hands or key box, updates the same object and saves. The delete icon
 * removes it from the list.
 */
using Privotec.Interface;
using Privotec.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// HandPlusOrReduceControl.xaml 的交互逻辑
    /// </summary>
    public partial class HandPlusOrReduceControl : BaseKeyControl
    {
        /// <summary>
        /// Stays this fresh instance when the constructor receives null, so UpdateConfig adds a new
        /// entry to the shared list.
        /// </summary>
        private HandPlusOrReduce _handPlusOrReduce = new HandPlusOrReduce();
        public HandPlusOrReduceControl(HandPlusOrReduce handPlusOrReduce)
        {
            _keyBoardOrderEnum = KeyBoardOrder.HandPlusOrReduce;
            InitializeComponent();

            // Passes 999999 as the maximum and 1 as the minimum hand count.
            baselinePositionCtl.SetMaxAndMin(999999, 1);
            if (handPlusOrReduce != null)
            {
                _handPlusOrReduce = handPlusOrReduce;
                // The combo box works with integer values, which
                // CbHandPlusOrReduce_SelectionChanged parses back into the enum.
                cbHandPlusOrReduce.SelectedValue = Convert.ToInt32(handPlusOrReduce.HandPlusOrReduceEnum);
                baselinePositionCtl.Text = handPlusOrReduce.Hands.ToString();
                txtKey.Text = _handPlusOrReduce.Key;
            }
            Init();
            SetParentKeyboardConfig(_handPlusOrReduce);
            this.Loaded += HandPlusOrReduceControl_Loaded;

        }
        private void HandPlusOrReduceControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtKey.KeyBoardInputTextBox);
        }
        private void Init()
        {
            // Turns off the input method so keystrokes reach the key box as plain keys rather than
            // composed text.
            InputMethod.SetIsInputMethodEnabled(this.txtKey, false);
            // Subscribed only after the constructor has set the initial selection, so loading an
            // entry does not parse or save.
            cbHandPlusOrReduce.SelectionChanged += CbHandPlusOrReduce_SelectionChanged;
            txtKey.KeyBoardInputTextBox.PreviewKeyDown += TxtKey_PreviewKeyDown;
            txtKey.KeyBoardInputTextBox.LostKeyboardFocus += TxtKey_LostKeyboardFocus;
            txtKey.KeyBoardInputTextBox.TipMessage = "键值冲突,请重新设置";
            this.txtKey.SetMarkContent("请输入键值");
            baselinePositionCtl.TextBox.LostKeyboardFocus += TextBox_LostKeyboardFocus; ;

            // Adds the entry to the shared list only if it is not already there; an entry passed
            // in from that list is left as is.
            UpdateConfig();
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            // Empty or non-numeric text leaves Hands unchanged and saves nothing.
            if (int.TryParse(textbox.Text, out int hands))
            {
                _handPlusOrReduce.Hands = hands;
                KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            }
        }

        private void TxtKey_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            // An unchanged key returns early, skipping the repeat check and the save.
            if (textbox.Text.Equals(_handPlusOrReduce.Key))
            {
                return;
            }
            // When IsKeyRepeat reports the text, the box is cleared and an empty Key is stored and
            // saved.
            if (IsKeyRepeat(textbox.Text))
            {
                textbox.Text = string.Empty;
            }
            _handPlusOrReduce.Key = textbox.Text;
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
        }
        private void UpdateConfig()
        {
            if (!KeyBoardTradeManager.KeyBoardOrderKeys.HandPlusOrReduces.Contains(_handPlusOrReduce))
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.HandPlusOrReduces.Add(_handPlusOrReduce);
                KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            }

        }
        private void CbHandPlusOrReduce_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combox = sender as ComboBox;
            // SelectedValue is an int, and Enum.Parse accepts its numeric string; for example, a
            // value of 1 becomes "1" and then the enum member whose value is 1.
            _handPlusOrReduce.HandPlusOrReduceEnum = (HandPlusOrReduceType)Enum.Parse(typeof(HandPlusOrReduceType), combox.SelectedValue.ToString());
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();

        }
        private void iconDelete_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (KeyBoardTradeManager.KeyBoardOrderKeys.HandPlusOrReduces.Contains(_handPlusOrReduce))
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.HandPlusOrReduces.Remove(_handPlusOrReduce);
            }
            // Saves even when the entry was not in the list, then removes this control through the
            // base class.
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            DeleteKeyInputControl();
        }
    }
}
