/*
 * Builds a table from each HotkeyEnum member's default key text to that member once, when the type
 * is first used. Of then spells each press in the same form, modifiers then key, and looks that
 * text up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Flight.Base;

namespace Privotec.Sdk
{
    /// <summary>
    /// Finds the hotkey a key press stands for: the HotkeyEnum member whose default key
    /// (HotKeyDescriptor) reads like the press, e.g. "Ctrl+Shift+A", "F9", "空格". A press that is no
    /// hotkey gives a value outside the enum, which equals no member.
    /// </summary>
    public static class HotKeys
    {
        public const HotkeyEnum None = (HotkeyEnum)(-1);

        /// <summary>
        /// Members with no descriptor or an empty default key are left out; when several share one
        /// key text, the first declared member wins.
        /// </summary>
        private static readonly Dictionary<string, HotkeyEnum> byDefaultKey = typeof(HotkeyEnum)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (key: f.GetCustomAttribute<HotKeyDescriptorAttribute>()?.DefaultKey, value: (HotkeyEnum)f.GetValue(null)))
            .Where(p => !string.IsNullOrEmpty(p.key))
            .GroupBy(p => p.key)
            .ToDictionary(g => g.Key, g => g.First().value);

        public static HotkeyEnum Of(KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey; without this,
            // Alt+F would read as "System".
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var text = KeyText(key);
            var modifiers = Keyboard.Modifiers;
            // Prefixes go on innermost first, so Ctrl+Shift+A builds "A", then "Shift+A", then
            // "Ctrl+Shift+A".
            if (modifiers.HasFlag(ModifierKeys.Shift)) text = "Shift+" + text;
            if (modifiers.HasFlag(ModifierKeys.Alt)) text = "Alt+" + text;
            if (modifiers.HasFlag(ModifierKeys.Control)) text = "Ctrl+" + text;
            return byDefaultKey.TryGetValue(text, out var hotkey) ? hotkey : None;
        }

        private static string KeyText(Key key)
        {
            switch (key)
            {
                case Key.Space: return "空格";
                case Key.Up: return "↑";
                case Key.Down: return "↓";
                case Key.Left: return "←";
                case Key.Right: return "→";
                case Key.Escape: return "Esc";
                case Key.PageUp: return "PageUp";
                case Key.PageDown: return "PageDown";
                case Key.OemMinus: return "-";
                case Key.OemPlus: return "=";
                case Key.Oem3: return "`";
            }
            // Main-row digits become "0" to "9", not "D0"; numpad keys fall through as names such
            // as "NumPad1".
            if (key >= Key.D0 && key <= Key.D9) return (key - Key.D0).ToString();
            return key.ToString();
        }
    }
}
