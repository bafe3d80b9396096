/*
 * Checks how HotKeyRegister turns a key with modifiers into text and back, and how it looks that
 * text up in HotKeyManager's static global list. The test replaces the list and restores it in
 * finally.
 */
using System.Windows.Input;
using Flight.Base;
using Privotec.Sdk;
using Xunit;

namespace Tests.Sdk
{
    [Collection("Sdk")]
    public class HotKeyTests
    {
        [Fact]
        public void AKeyWithItsModifiersIsFoundAsTheHotkeyTheUserSetAndTheBossKeyTextReadsBack()
        {
            var saved = HotKeyManager.HotKeyGlobalValueList.ToList();
            try
            {
                HotKeyManager.HotKeyGlobalValueList.Clear();
                HotKeyManager.HotKeyGlobalValueList.Add(new GlobalHotKeyModel { GlobalHotkeyEnum = HotkeyEnum.PkPositionVisible, GlobalHotKeyValue = "Ctrl+L", GlobalEnable = true });
                // A disabled entry: Ctrl+W is not found although its text matches, so FindHotKey
                // passes over entries whose GlobalEnable is false.
                HotKeyManager.HotKeyGlobalValueList.Add(new GlobalHotKeyModel { GlobalHotkeyEnum = HotkeyEnum.FullScreenDisplay, GlobalHotKeyValue = "Ctrl+W", GlobalEnable = false });

                Assert.Equal("Ctrl+L", HotKeyRegister.GetKeyText(ModifierKeys.Control, Key.L));
                Assert.Equal(HotkeyEnum.PkPositionVisible, HotKeyRegister.FindHotKey(HotKeyRegister.GetKeyText(ModifierKeys.Control, Key.L)));
                Assert.Null(HotKeyRegister.FindHotKey(HotKeyRegister.GetKeyText(ModifierKeys.Control, Key.W)));
                // Shift is written before Alt whatever the flag order, and NumPad5 reads as plain
                // 5.
                Assert.Equal("Shift+Alt+5", HotKeyRegister.GetKeyText(ModifierKeys.Alt | ModifierKeys.Shift, Key.NumPad5));

                Assert.True(HotKeyRegister.TryParseKeyText("Alt+Z", out var modifiers, out var key));
                Assert.Equal(ModifierKeys.Alt, modifiers);
                Assert.Equal(Key.Z, key);
                Assert.False(HotKeyRegister.TryParseKeyText("无", out _, out _));
                // Texts that name no keyboard key fail to parse instead of throwing.
                Assert.False(HotKeyRegister.TryParseKeyText("Ctrl+鼠标滚轮", out _, out _));
            }
            finally
            {
                HotKeyManager.HotKeyGlobalValueList.Clear();
                HotKeyManager.HotKeyGlobalValueList.AddRange(saved);
            }
        }
    }
}
