/*
 * Declares Win32 entry points through P/Invoke. Kernel32 writes a value to an ini file. User32
 * reads a window's screen rectangle, moves and sizes a window, and places the mouse cursor. Each
 * call returns false when it fails.
 */
using System;
using System.Runtime.InteropServices;

namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// The Windows calls the drawing tool makes: writing ini values, placing a window, moving the
    /// mouse cursor.
    /// </summary>
    internal static class WinApi
    {
        /// <summary>
        /// Sequential layout matches the native RECT that GetWindowRect fills in screen
        /// coordinates: left, top, right, bottom.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// SetLastError keeps the Win32 error code for Marshal.GetLastWin32Error after a false
        /// result.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool WritePrivateProfileString(string section, string key, string value, string filePath);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int uFlags);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetCursorPos(int x, int y);
    }
}
