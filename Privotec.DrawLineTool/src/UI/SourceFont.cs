/*
 * Provides font sizes, weight and family from the application's resources and measures text with
 * them. The indexer and most properties read resources through Theme, so they must run on Theme's
 * owner thread. The setters write into the merged dictionary that holds a matching key, and
 * SetFontSize then raises FontSizeChanged on Theme.Fonts, which is SourceFont.Current. The fixed
 * 11 to 17 properties are the sizes SetFontSize produces for a base of 14, and LengthFix, IsBigger
 * and IsBiggest compare the live Normal size against them.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{

    /// <summary>
    /// 获得字体大小
    /// </summary>
    public class SourceFont
    {
        internal event FontSizeChangedEventHandler FontSizeChanged;

        internal static SourceFont Current { get; set; } = new SourceFont();

        private Typeface tf;
        private SourceFont()
        {
            // Creating Current runs this constructor, which reads the family resource via Theme,
            // so first use must happen on Theme's owner thread. MakeFormattedText overrides family
            // and weight on each text, so tf mainly supplies style and stretch.
            tf = new Typeface(DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        }

        /// <summary>
        /// 获得字体大小
        /// </summary>
        /// <param name="fontkey"></param>
        /// <returns></returns>
        public double this[string fontkey] => Theme.ResourceAsBaseType<double>(fontkey);

        /// <summary>
        /// 设置粗细 目前只有这个地方在用 也就Normal和Bold
        /// </summary>
        /// <param name="WightValue"></param>
        public void SetFontWeight(FontWeight WightValue)
        {
            var d = Theme.FindResourceDictionary(FontKeys.FontWeight, Application.Current.Resources);
            // FindResourceDictionary returns null when no merged dictionary reports the key, and
            // this write then throws NullReferenceException.
            d[FontKeys.FontWeight] = WightValue;
        }

        /// <summary>
        /// 设置默认尺寸
        /// </summary>
        /// <param name="n"></param>
        public void SetFontSize(double n)
        {
            // All seven sizes go into the dictionary that holds Smaller, spaced one unit apart: n
            // = 14 gives 11, 12, 13, 14, 15, 16, 17. The values are stored as double, which
            // ResourceAsBaseType<double> needs when it unboxes them.
            var d = Theme.FindResourceDictionary(FontKeys.Smaller, Application.Current.Resources);
            d[FontKeys.Smallest] = n - 3;
            d[FontKeys.Smaller] = n - 2;
            d[FontKeys.Small] = n - 1;
            d[FontKeys.Normal] = n;
            d[FontKeys.Big] = n + 1;
            d[FontKeys.Bigger] = n + 2;
            d[FontKeys.Biggest] = n + 3;

            // Listeners are notified only after all seven keys are written, so a handler that
            // reads any size sees the new set.
            Theme.Fonts.RaiseFontsizeChanged(n);
        }

        /// <summary>
        /// 设置默认字体
        /// </summary>
        /// <param name="family"></param>
        public void SetFontFamily(FontFamily family)
        {
            // The family is stored in the dictionary located by the FontWeight key, so both keys
            // are expected to live in the same dictionary. No event is raised here.
            var d = Theme.FindResourceDictionary(FontKeys.FontWeight, Application.Current.Resources);
            d[FontKeys.Family] = family;
        }

        /// <summary>
        /// 字体变化
        /// </summary>
        /// <param name="size"></param>
        internal void RaiseFontsizeChanged(double size)
        {
            FontSizeChanged?.Invoke(size);
        }

        /// <summary>
        /// 字体对象
        /// </summary>
        /// <param name="text"></param>
        /// <param name="brush"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public FormattedText MakeFormattedText(string text, System.Windows.Media.Brush brush, double size)
        {
            var ft = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, size, brush);
            // Weight and family are read from resources on every call, so text built after
            // SetFontWeight or SetFontFamily picks up the new values.
            ft.SetFontWeight(Theme.Fonts.FontWeight);
            ft.SetFontFamily(Theme.Fonts.DefaultFontFamily); //使用默认字体趣取解决掉字体不一样导致的显示不一样
            return ft;
        }

        /// <summary>
        /// 获取指定字体高度，如果找不到则按正常高度
        /// </summary>
        /// <param name="fontkey"></param>
        /// <returns></returns>
        public double GetTextHeight(string fontkey)
        {
            // The height of one full-height CJK glyph serves as the line height. The size comes
            // from Theme.Fonts[fontkey], whose unboxing cast throws when the key is missing.
            var ft = MakeFormattedText("国", System.Windows.Media.Brushes.White, Theme.Fonts[fontkey]);
            double chardHeight = ft.Height;
            return chardHeight;
        }

        /// <summary>
        /// 获取字体高度，如果找不到则按正常高度
        /// </summary>
        /// <param name="fontsize"></param>
        /// <returns></returns>
        public double GetTextHeight(double fontsize)
        {
            var ft = MakeFormattedText("国", System.Windows.Media.Brushes.White, fontsize);
            double chardHeight = ft.Height;
            return chardHeight;
        }

        /// <summary>
        /// 计算调正x2、y2参数
        /// </summary>
        public double LengthFix
        {
            get
            {
                var value = this[FontKeys.Normal];
                // Compares the live Normal size exactly as a double: 16 (14 + 2) gives 1.1, 18 (14
                // + 4) gives 1.2, and 14 or any other size gives 1.
                if (value == Normal + 2) {

                    return 1.1;
                } else if (value == Normal + 4) {

                    return 1.2;
                }

                return 1; // 大中小就不调整了
            }
        }

        /// <summary>
        /// 最小
        /// </summary>
        public double Smallest => 11d;

        /// <summary>
        /// 较小
        /// </summary>
        public double Smaller => 12d;

        /// <summary>
        /// 小
        /// </summary>
        public double Small => 13d;

        /// <summary>
        /// 正常
        /// </summary>
        public double Normal => 14d;

        /// <summary>
        /// 大
        /// </summary>
        public double Big => 15d;

        /// <summary>
        /// 较大
        /// </summary>
        public double Bigger => 16d;

        /// <summary>
        /// 最大
        /// </summary>
        public double Biggest => 17d;

        /// <summary>
        /// Unlike the fixed sizes above, these two are read from resources on each access.
        /// </summary>
        public double FontSize28 => this[FontKeys.FontSize28];

        public double FontSize36 => this[FontKeys.FontSize36];


        /// <summary>
        /// 粗细
        /// </summary>
        public FontWeight FontWeight => Theme.ResourceAsBaseType<FontWeight>(FontKeys.FontWeight);

        /// <summary>
        /// 默认字体类别
        /// </summary>
        public FontFamily DefaultFontFamily => Theme.ResourceAs<FontFamily>(FontKeys.Family);

        /// <summary>
        /// 是否等于大
        /// </summary>
        public bool IsBigger => Theme.Fonts[FontKeys.Normal] == Normal + 2;

        /// <summary>
        /// 是否等于最大
        /// </summary>
        public bool IsBiggest => Theme.Fonts[FontKeys.Normal] == Normal + 4;
    }
}
