/*
 * A key row bound to one multiple entry of the shared keyboard order keys. The constructor uses
 * the given entry, or a fresh one for null. If the shared list lacks that entry, it adds it and
 * saves, then fills both boxes. Leaving either box writes its value into that same entry and saves
 * the whole config. The delete icon takes the entry out of the list, saves, and removes the row.
 */
using Privotec.Interface;
using Privotec.Sdk;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// One "adjust multiple" key row of the keyboard order settings: the multiple the key applies
    /// to the lot box, and the key. Like HandPlusOrReduceControl, edits are saved at once.
    /// </summary>
    public partial class PlusOrReduceMultipleControl : BaseKeyControl
    {
        private PlusOrReduceMultiple _plusOrReduceMultiple = new PlusOrReduceMultiple();

        public PlusOrReduceMultipleControl(PlusOrReduceMultiple plusOrReduceMultiple)
        {
            _keyBoardOrderEnum = KeyBoardOrder.PlusOrReduceMultiple;
            InitializeComponent();
            if (plusOrReduceMultiple != null)
            {
                _plusOrReduceMultiple = plusOrReduceMultiple;
            }
            txtMultiple.Text = _plusOrReduceMultiple.Multiple.ToString();
            txtKey.Text = _plusOrReduceMultiple.Key;
            // Input method off, so the key box gets raw keystrokes rather than composed text.
            InputMethod.SetIsInputMethodEnabled(this.txtKey, false);
            txtKey.KeyBoardInputTextBox.PreviewKeyDown += TxtKey_PreviewKeyDown;
            txtKey.KeyBoardInputTextBox.LostKeyboardFocus += TxtKey_LostKeyboardFocus;
            txtKey.KeyBoardInputTextBox.TipMessage = "键值冲突,请重新设置";
            this.txtKey.SetMarkContent("请输入键值");
            txtMultiple.LostKeyboardFocus += TxtMultiple_LostKeyboardFocus;
            // An entry already in the list is not added again. A new one is stored and saved at
            // once, even if the row is never edited.
            if (!KeyBoardTradeManager.KeyBoardOrderKeys.PlusOrReduceMultiples.Contains(_plusOrReduceMultiple))
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.PlusOrReduceMultiples.Add(_plusOrReduceMultiple);
                KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            }
            SetParentKeyboardConfig(_plusOrReduceMultiple);
            this.Loaded += (s, e) => Keyboard.Focus(txtKey.KeyBoardInputTextBox);
        }

        private void TxtMultiple_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Text that does not parse as a number is ignored: nothing is stored or saved.
            if (double.TryParse(txtMultiple.Text, out double multiple))
            {
                _plusOrReduceMultiple.Multiple = multiple;
                KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            }
        }

        private void TxtKey_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            // An unchanged key is neither checked for a clash nor saved again.
            if (textbox.Text.Equals(_plusOrReduceMultiple.Key))
            {
                return;
            }
            // A clash clears the box, and the empty key is then stored and saved, so the row ends
            // with no key rather than a duplicate.
            if (IsKeyRepeat(textbox.Text))
            {
                textbox.Text = string.Empty;
            }
            _plusOrReduceMultiple.Key = textbox.Text;
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
        }

        private void iconDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The entry leaves the shared list and the config is saved before the row itself is
            // removed.
            KeyBoardTradeManager.KeyBoardOrderKeys.PlusOrReduceMultiples.Remove(_plusOrReduceMultiple);
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            DeleteKeyInputControl();
        }
    }
}
