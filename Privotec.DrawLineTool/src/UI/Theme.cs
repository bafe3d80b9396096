/*
 * Static entry point for the theme system. It hands out the singleton brush, pen and font sources,
 * looks up resources only on the thread that first used Theme, and relays theme changes.
 * RaiseThemeColorChanged makes SourceBrush and SourceSolidColorBrush find their dictionary again,
 * so it must be called after the new theme dictionary is merged into
 * Application.Current.Resources.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Linq;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 主题
    /// </summary>
    public class Theme
    {
        public delegate void ThemeColorChangedEventHandler(object sender, EventArgs e);
        internal static event ThemeColorChangedEventHandler NewThemeColorChanged;

        internal static ResourceDictionary FindResourceDictionary(string SourceKey, ResourceDictionary rd)
        {
            // Picks the first merged dictionary whose Contains reports the key and, if that one
            // has merged dictionaries of its own, repeats the search inside them. A dictionary
            // with merged children is never returned itself, so the key must sit in a leaf
            // dictionary.
            var target = rd.MergedDictionaries.FirstOrDefault(dict => dict.Contains(SourceKey));
            if (target != null && target.MergedDictionaries.Count > 0) { // 删除多层资源文件夹，导致的问题是：同key下层资源替换顶层
                target = FindResourceDictionary(SourceKey, target);
            }

            // Returns null when no merged dictionary reports the key; the entries of rd itself are
            // never checked.
            return target;
        }

        /// <summary>
        /// 抛出主题色改变的事件
        /// </summary>
        public static void RaiseThemeColorChanged()
        {
            NewThemeColorChanged?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// 获得画刷对象
        /// </summary>
        public static SourceBrush Brushes => SourceBrush.Current;

        /// <summary>
        /// 获得SolidColorBrush对象
        /// </summary>
        public static SourceSolidColorBrush SolidColorBrushes => SourceSolidColorBrush.Current;

        /// <summary>
        /// 获得画笔对象
        /// </summary>
        public static SourcePen Pens => SourcePen.Current;

        /// <summary>
        /// 获得字体对象
        /// </summary>
        public static SourceFont Fonts => SourceFont.Current;

        /// <summary>
        /// 默认字体类别
        /// </summary>
        public static FontFamily DefaultFontFamily => ResourceAs<FontFamily>(FontKeys.Family);

        internal static ActualType ResourceAs<ActualType>(string resource_key) where ActualType : class
        {
            VerifyAccess();
            // TryFindResource searches the whole application and gives null for a missing key. For
            // strings, null is turned into an empty string; for other types, null is returned as
            // is.
            var val = Application.Current.TryFindResource(resource_key) as ActualType;
            if (val == null && typeof(ActualType) == typeof(string)) {

                return string.Empty as ActualType;
            }

            return val;
        }

        internal static ActualType ResourceAsBaseType<ActualType>(string resource_key) where ActualType : struct
        {
            VerifyAccess();
            // This is an unboxing cast: a missing key throws NullReferenceException, and a value
            // stored as another type, such as an int where a double is requested, throws
            // InvalidCastException.
            return (ActualType)(Application.Current.TryFindResource(resource_key));
        }
        #region For detect whether operating in the Dispatcher
        private static void VerifyAccess()
        {
            // owner is set by the static initializer, so whichever thread first touches Theme
            // becomes the only thread allowed here.
            if (Thread.CurrentThread != owner) {
                throw new InvalidOperationException("FindResource can be accessed only from the thread that owns it.");
            }
        }

        // 当创建Themes对象时，调用线程即为Dispatcherthread。UI线程创建的这个对象
        private static Thread owner = Thread.CurrentThread;
        #endregion

        /// <summary>
        /// 根据Windows颜色的longID获得各分量值
        /// </summary>
        /// <param name="color"></param>
        /// <param name="a"></param>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public static void ToArgb(long color, ref int a, ref int r, ref int g, ref int b)
        {
            // Non-negative values carry 0xRRGGBB in the low 24 bits with full alpha. Negative
            // values carry alpha in the last three decimal digits of the absolute value:
            // -16711680128 gives a = 128 and 16711680 = 0xFF0000, so r = 255, g = 0, b = 0.
            a = 255;
            if (color < 0) {
                color = Math.Abs(color);
                a = (int)(color - color / 1000 * 1000);
                color /= 1000;
            }

            r = (int)((color >> 16) & 0xff);
            g = (int)((color >> 8) & 0xff);
            b = (int)((color >> 0) & 0xff);
        }
    }
}
