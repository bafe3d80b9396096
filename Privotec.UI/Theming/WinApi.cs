/*
 * Declares P/Invoke signatures for user32, kernel32 and wininet, with the RECT and MONITORINFO
 * structures they exchange, and holds no logic of its own. MonitorFromWindow and GetMonitorInfo
 * are used together to read a monitor's bounds. MONITOR_DEFAULTTONEAREST makes a window that lies
 * on no screen map to the closest monitor.
 */
using System;
using System.Runtime.InteropServices;

namespace Privotec.UI.Theming
{
    /// <summary>
    /// The Win32 calls the windows make: windows and monitors (user32), the process (kernel32), and
    /// writing the ini files of the chart groups (kernel32), and the web session's cookies (wininet).
    /// </summary>
    public static class WinApi
    {
        public const uint MONITOR_DEFAULTTONEAREST = 2;

        /// <summary>Sets a cookie for a URL in the system's internet settings (wininet).</summary>
        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Edges are in screen pixels, and width is right minus left.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Sequential layout matches the native struct. rcMonitor is the whole monitor, and rcWork
        /// leaves out the taskbar.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            /// <summary>
            /// This must be set to Marshal.SizeOf(typeof(MONITORINFO)) before GetMonitorInfo is
            /// called, or the call fails.
            /// </summary>
            public uint cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);

        /// <summary>
        /// Writes key=val into a section of an ini file. A null key removes the whole section, and
        /// a null val removes the key.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
    }
}
