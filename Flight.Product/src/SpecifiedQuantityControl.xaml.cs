/*
 * Edits one specified-lots key entry. The constructor adopts the passed entry, or a fresh one when
 * null, and fills the lots box and key box from it. It adds the entry to the shared keyboard order
 * key list and saves when the entry is not already there, then hooks focus-loss handlers. Each
 * handler writes its field back into that shared entry and saves the whole key config at once. The
 * delete icon removes the entry and saves.
 */
using Privotec.Interface;
using Privotec.Sdk;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// One "specified lots" key row of the keyboard order settings: the lots the key puts in the
    /// lot box, and the key. Like HandPlusOrReduceControl, edits are saved at once.
    /// </summary>
    public partial class SpecifiedQuantityControl : BaseKeyControl
    {
        private SpecifiedQuantity _specifiedQuantity = new SpecifiedQuantity();

        public SpecifiedQuantityControl(SpecifiedQuantity specifiedQuantity)
        {
            _keyBoardOrderEnum = KeyBoardOrder.SpecifiedQuantity;
            InitializeComponent();
            // The lots box accepts 1 to 999999.
            handsCtl.SetMaxAndMin(999999, 1);
            if (specifiedQuantity != null)
            {
                _specifiedQuantity = specifiedQuantity;
            }
            handsCtl.Text = _specifiedQuantity.Hands.ToString();
            txtKey.Text = _specifiedQuantity.Key;
            InputMethod.SetIsInputMethodEnabled(this.txtKey, false);
            txtKey.KeyBoardInputTextBox.PreviewKeyDown += TxtKey_PreviewKeyDown;
            txtKey.KeyBoardInputTextBox.LostKeyboardFocus += TxtKey_LostKeyboardFocus;
            txtKey.KeyBoardInputTextBox.TipMessage = "键值冲突,请重新设置";
            this.txtKey.SetMarkContent("请输入键值");
            handsCtl.TextBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;
            // The Contains check keeps a reopened entry from being added twice. A new entry is
            // added and saved at once, so it persists even if never edited.
            if (!KeyBoardTradeManager.KeyBoardOrderKeys.SpecifiedQuantitys.Contains(_specifiedQuantity))
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.SpecifiedQuantitys.Add(_specifiedQuantity);
                KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            }
            SetParentKeyboardConfig(_specifiedQuantity);
            this.Loaded += (s, e) => Keyboard.Focus(txtKey.KeyBoardInputTextBox);
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Non-numeric text leaves the stored lots unchanged and skips the save.
            if (int.TryParse((sender as TextBox).Text, out int hands))
            {
                _specifiedQuantity.Hands = hands;
                KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            }
        }

        private void TxtKey_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            // An unchanged key needs no conflict check and no save.
            if (textbox.Text.Equals(_specifiedQuantity.Key))
            {
                return;
            }
            // A key that IsKeyRepeat reports as taken is cleared, so the entry is saved with an
            // empty key rather than the conflicting one.
            if (IsKeyRepeat(textbox.Text))
            {
                textbox.Text = string.Empty;
            }
            _specifiedQuantity.Key = textbox.Text;
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
        }

        private void iconDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            KeyBoardTradeManager.KeyBoardOrderKeys.SpecifiedQuantitys.Remove(_specifiedQuantity);
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            DeleteKeyInputControl();
        }
    }
}
