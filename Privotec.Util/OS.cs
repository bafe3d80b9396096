using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Privotec.Util
{
    /// <summary>
    /// Facts about the desktop the program runs on.
    /// </summary>
    public static class OS
    {
        private static double _dpiScale;

        /// <summary>
        /// 屏幕dpi比例: 96 DPI is 1.0, 144 DPI is 1.5. Measured once; 1.0 where the screen cannot
        /// be asked.
        /// </summary>
        public static double dpi_scale
        {
            get
            {
                if (_dpiScale == 0)
                {
                    try
                    {
                        using (Graphics graph = Graphics.FromHwnd(IntPtr.Zero))
                        {
                            _dpiScale = (double)graph.DpiX / 96;
                        }
                    }
                    catch (Exception)
                    {
                        _dpiScale = 1.0;
                    }
                }
                return _dpiScale;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        /// <summary>
        /// 距离用户最后一次键盘鼠标操作的毫秒数; 0 where the system does not tell.
        /// </summary>
        public static long GetLastInputTime()
        {
            try
            {
                var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
                if (!GetLastInputInfo(ref info))
                {
                    return 0;
                }
                // Both counts wrap at 2^32 ms; unsigned subtraction keeps the gap right across it.
                return unchecked((uint)Environment.TickCount - info.dwTime);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
