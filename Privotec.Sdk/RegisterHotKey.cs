/*
 * Registers the user's boss key as a system-wide hotkey on a window handle and routes its
 * WM_HOTKEY message to BossKey.Current. RegisterBossKey parses the enabled boss key, drops any
 * earlier registration, registers the new one and hooks the window's messages; UnRegisterBossKey
 * undoes both. _bossKeyWindow is nonzero only while a registration is live.
 */
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;
using Flight.Base;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// System-wide hotkeys registered on a window handle (user32 RegisterHotKey, Windows only):
    /// the boss key, so it works while the client is hidden or in the background.
    /// </summary>
    public class RegisterHotKey
    {
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// The id passed to RegisterHotKey comes back as WM_HOTKEY's wParam.
        /// </summary>
        private const int BossKeyId = 0x5A01;

        public static RegisterHotKey Current { get; } = new RegisterHotKey();

        private IntPtr _bossKeyWindow;

        /// <summary>
        /// Registers the user's boss key (default Alt+Z) on the window; a WM_HOTKEY for it presses BossKey.Current.
        /// </summary>
        public bool RegisterBossKey(IntPtr hwnd)
        {
            var text = HotKeyManager.HotKeyGlobalValueList.FirstOrDefault(o => o.GlobalHotkeyEnum == HotkeyEnum.BossKey && o.GlobalEnable)?.GlobalHotKeyValue;
            // On a parse failure this returns before touching the current registration, which
            // stays as it was.
            if (!HotKeyRegister.TryParseKeyText(text, out var modifiers, out var key))
            {
                return false;
            }
            // Frees the previous window's id and hook, so at most one registration and one hook
            // exist.
            UnRegisterBossKey();
            if (!RegisterHotKeyNative(hwnd, BossKeyId, (uint)modifiers, (uint)KeyInterop.VirtualKeyFromKey(key)))
            {
                // SetLastError = true on the import lets GetLastWin32Error report the reason.
                LogHelper.Quote.LogError($"boss key {text} not registered: {Marshal.GetLastWin32Error()}");
                return false;
            }
            _bossKeyWindow = hwnd;
            // The hook is added only after registration succeeds.
            HwndSource.FromHwnd(hwnd)?.AddHook(WndProc);
            return true;
        }

        public void UnRegisterBossKey()
        {
            if (_bossKeyWindow != IntPtr.Zero)
            {
                UnregisterHotKeyNative(_bossKeyWindow, BossKeyId);
                HwndSource.FromHwnd(_bossKeyWindow)?.RemoveHook(WndProc);
                _bossKeyWindow = IntPtr.Zero;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only this id presses the boss key; other messages pass on with handled left
            // unchanged.
            if (msg == WM_HOTKEY && wParam.ToInt32() == BossKeyId)
            {
                BossKey.Current.Press();
                handled = true;
            }
            return IntPtr.Zero;
        }

        [DllImport("user32.dll", EntryPoint = "RegisterHotKey", SetLastError = true)]
        private static extern bool RegisterHotKeyNative(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", EntryPoint = "UnregisterHotKey", SetLastError = true)]
        private static extern bool UnregisterHotKeyNative(IntPtr hWnd, int id);
    }
}
