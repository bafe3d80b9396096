using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Flight.Base;
using Privotec.Interface;

namespace Privotec.Sdk
{
    /// <summary>
    /// The key handlers every HotKeyWindow and PrivotecPopUp raise (the application hooks them at
    /// start). A key is handed to the window (IHotKeyboardGlobal) as the user's global hotkey it is
    /// (HotKeyManager), else as the hotkey its default key names (HotKeys.Of); while keyboard order is on, a key bound to a
    /// keyboard-order action runs it in the open keyboard order control (KeyBoardTradeManager).
    /// </summary>
    public static class HotKeyRegister
    {
        public static void PrivotecWindowPreviewKeyDownEvent(object sender, KeyEventArgs e)
        {
            Dispatch(sender as IHotKeyboardGlobal, e, true);
        }

        public static void PrivotecWindowKeyDownEvent(object sender, KeyEventArgs e)
        {
            Dispatch(sender as IHotKeyboardGlobal, e, false);
        }

        public static void PrivotecPopUpPreviewKeyDownEvent(object sender, KeyEventArgs e)
        {
            Dispatch(PopupWindow(sender), e, true);
        }

        public static void PrivotecPopupKeyDownEvent(object sender, KeyEventArgs e)
        {
            Dispatch(PopupWindow(sender), e, false);
        }

        /// <summary>
        /// The hotkey the user set to this key text ("Ctrl+L", "F5", ...), or null.
        /// </summary>
        public static HotkeyEnum? FindHotKey(string keyText)
        {
            if (string.IsNullOrEmpty(keyText))
            {
                return null;
            }
            return HotKeyManager.HotKeyGlobalValueList.FirstOrDefault(o => o.GlobalEnable && string.Equals(o.GlobalHotKeyValue, keyText, StringComparison.OrdinalIgnoreCase))?.GlobalHotkeyEnum;
        }

        /// <summary>
        /// The text of a key as hotkeys are written: modifiers first ("Ctrl+", "Shift+", "Alt+"),
        /// then the key (letters and F-keys by name, main-row and numpad digits as the digit).
        /// </summary>
        public static string GetKeyText(ModifierKeys modifiers, Key key)
        {
            var text = string.Empty;
            if (modifiers.HasFlag(ModifierKeys.Control))
            {
                text += "Ctrl+";
            }
            if (modifiers.HasFlag(ModifierKeys.Shift))
            {
                text += "Shift+";
            }
            if (modifiers.HasFlag(ModifierKeys.Alt))
            {
                text += "Alt+";
            }
            return text + KeyName(key);
        }

        /// <summary>
        /// Reads a hotkey text back into its modifiers and key; false for texts that name no key
        /// ("无", mouse wheel, empty).
        /// </summary>
        public static bool TryParseKeyText(string text, out ModifierKeys modifiers, out Key key)
        {
            modifiers = ModifierKeys.None;
            key = Key.None;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            var parts = text.Split('+');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                switch (parts[i].Trim().ToLowerInvariant())
                {
                    case "ctrl": modifiers |= ModifierKeys.Control; break;
                    case "shift": modifiers |= ModifierKeys.Shift; break;
                    case "alt": modifiers |= ModifierKeys.Alt; break;
                    default: return false;
                }
            }
            var last = parts[parts.Length - 1].Trim();
            if (last.Length == 1 && char.IsDigit(last[0]))
            {
                last = "D" + last;
            }
            return Enum.TryParse(last, true, out key) && key != Key.None;
        }

        private static string KeyName(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
            {
                return (key - Key.D0).ToString();
            }
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                return (key - Key.NumPad0).ToString();
            }
            return key.ToString();
        }

        private static void Dispatch(IHotKeyboardGlobal target, KeyEventArgs e, bool preview)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var hotkey = FindHotKey(GetKeyText(Keyboard.Modifiers, key)) ?? HotKeys.Of(e);
            if (target != null)
            {
                var action = preview ? target.PreviewKeyDownAction : target.KeyDownAction;
                action?.Invoke(hotkey, target, e);
            }
            if (!preview && !e.Handled && Keyboard.Modifiers == ModifierKeys.None && KeyBoardTradeManager.IsOpenKeyBoradOrder && KeyBoardTradeManager.KeyBoardOrderUserControl != null)
            {
                var config = KeyBoardTradeManager.KeyBoardOrderKeys.FindByKey(KeyName(key));
                if (config != null)
                {
                    KeyBoardTradeManager.KeyBoardOrderUserControl.ExecuteKeyBoardOrder(config, e);
                }
            }
        }

        private static IHotKeyboardGlobal PopupWindow(object sender)
        {
            if (sender is Popup popup)
            {
                var anchor = popup.PlacementTarget ?? popup.Child;
                return anchor == null ? null : Window.GetWindow(anchor) as IHotKeyboardGlobal;
            }
            return sender as IHotKeyboardGlobal;
        }
    }
}
