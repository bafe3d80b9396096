/*
 * Static helpers for a cached system DPI scale, minutes elapsed in a 9:30–11:30 plus 13:00–15:00
 * trading day, and digit-only string checks and extraction.
 */
using System;
using System.Drawing;

namespace Privotec.DrawLineTool.Util
{
    class OS
    {
        private static double DpiScale;
        /// <summary>
        /// 获取屏幕dpi比例
        /// </summary>
        /// <returns></returns>
        public static double get_dpi_scale()
        {
            // A scale of 0 means it has not been computed yet. It is measured once from the
            // desktop graphics and reused, so 144 DPI gives 1.5.
            if (DpiScale == 0)
            {
                using (var graph = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    DpiScale = (double)graph.DpiX / 96;
                }
            }
            return DpiScale;
        }

        /// <summary>
        /// 获取当前时间距离开盘的分钟数
        /// </summary>
        /// <returns></returns>
        public static double get_minutes()
        {
            double m_minutes = 0;
            var now = DateTime.Now;
            DateTime start = new DateTime(now.Year, now.Month, now.Day, 9, 30, 0);
            DateTime mid_start = new DateTime(now.Year, now.Month, now.Day, 11, 30, 1);
            DateTime mid_end = new DateTime(now.Year, now.Month, now.Day, 13, 0, 1);
            DateTime end = new DateTime(now.Year, now.Month, now.Day, 15, 0, 0);

            // Before 9:30 and from 15:00 on, the result is the full-day count of 241. During the
            // midday break it is 121. For example, 10:00 gives 30+1=31 and 14:00 gives 60+121=181.
            m_minutes = (now - start).TotalMinutes;
            if (m_minutes < 0)
            {
                m_minutes = 4 * 60 + 1;
            }
            else if (now >= start && now < mid_start)
            {
                m_minutes = (now - start).TotalMinutes + 1;
            }
            else if (now > mid_start && now < mid_end)
            {
                m_minutes = 2 * 60 + 1;
            }
            else if (now > mid_end && now < end)
            {
                m_minutes = (now - mid_end).TotalMinutes + 2 * 60 + 1;
            }
            else if (now >= end)
            {
                m_minutes = (4 * 60 + 1);
            }
            return m_minutes;
        }

        /// <summary>
        /// 字符串是否为数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNumberic(string str)
        {
            // Only characters that char.IsDigit accepts count, so a sign or a decimal point makes
            // this false. Null or empty also returns false.
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            foreach (var c in str)
            {
                if (!Char.IsDigit(c))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 获取字符串中的数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetTexWithNumber(string str)
        {
            // Keeps the digits in their original order and drops everything else, so "a1b2" gives
            // "12". A string with no digits gives an empty result.
            string result = string.Empty;
            foreach (var chr in str)
            {
                if (Char.IsDigit(chr))
                {
                    result += chr.ToString();
                }
            }
            return result;
        }

    }
}
