/*
 * Edits the shortcut key of one OtherTradeBoardKey entry and keeps that entry in
 * KeyBoardTradeManager.KeyBoardOrderKeys.OtherTradeBoardKeys. The constructor shows the entry's
 * key and description, then Init wires the key box and registers the entry in the list if it is
 * absent, saving the config. Edits are committed when the key box loses focus. Deleting removes
 * the entry, saves, and leaves removal of the row to DeleteKeyInputControl.
 */
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// OthersKeyControl.xaml 的交互逻辑
    /// </summary>
    public partial class OthersKeyControl : BaseKeyControl
    {
        OtherTradeBoardKey _otherTradeBoardKey = new OtherTradeBoardKey();
        public OthersKeyControl(OtherTradeBoardKey otherTradeBoardKey)
        {
            _keyBoardOrderEnum = KeyBoardOrder.SpecifiedQuantity;
            InitializeComponent();
            // With null, the default new entry is kept, both text boxes stay empty, and
            // UpdateConfig still adds that entry to the list.
            if (otherTradeBoardKey != null)
            {
                _otherTradeBoardKey = otherTradeBoardKey;
                txtKey.Text = _otherTradeBoardKey.Key;
                txtName.Text = _otherTradeBoardKey.KeyBoardOrderEnum.GetDescription();
            }
            Init();
            SetParentKeyboardConfig(_otherTradeBoardKey);
        }

        private void Init()
        {
            // The input method is turned off, so key presses reach the box as plain keys.
            InputMethod.SetIsInputMethodEnabled(txtKey, false);
            txtKey.KeyBoardInputTextBox.PreviewKeyDown += TxtKey_PreviewKeyDown;
            txtKey.KeyBoardInputTextBox.LostKeyboardFocus += TxtKey_LostKeyboardFocus;
            txtKey.KeyBoardInputTextBox.TipMessage = "键值冲突,请重新设置";
            txtKey.SetMarkContent("请输入键值");
            UpdateConfig();
        }

        private void TxtKey_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // An unchanged key returns without saving. A key that IsKeyRepeat reports as
            // conflicting is cleared and stored as empty.
            if (textBox.Text.Equals(_otherTradeBoardKey.Key)) return;
            if (IsKeyRepeat(textBox.Text))
            {
                textBox.Text = string.Empty;
            }
            _otherTradeBoardKey.Key = textBox.Text;
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
        }


        private void UpdateConfig()
        {
            // The Contains check stops an entry already loaded from the config from being added
            // twice.
            if (!KeyBoardTradeManager.KeyBoardOrderKeys.OtherTradeBoardKeys.Contains(_otherTradeBoardKey))
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.OtherTradeBoardKeys.Add(_otherTradeBoardKey);
                KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            }
        }

        private void iconDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (KeyBoardTradeManager.KeyBoardOrderKeys.OtherTradeBoardKeys.Contains(_otherTradeBoardKey))
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.OtherTradeBoardKeys.Remove(_otherTradeBoardKey);
            }
            // Saves even when the entry was not in the list.
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            DeleteKeyInputControl();
        }
    }
}
