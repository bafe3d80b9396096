namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 字体标识符
    /// </summary>
    public static class FontKeys
    {
        /// <summary>
        /// 字体标识符 最小
        /// </summary>
        public static string Smallest { get; } = "FontSize.Smallest";

        /// <summary>
        /// 字体标识符 较小
        /// </summary>
        public static string Smaller { get; } = "FontSize.Smaller"; // 是App.xaml中写死的+-2个像素而不是1.15的变化

        /// <summary>
        /// 字体标识符 小
        /// </summary>
        public static string Small { get; } = "FontSize.Small"; // 和正常的差1个像素额前路线段拉线的偏移量

        /// <summary>
        /// 字体标识符 正常
        /// </summary>
        public static string Normal { get; } = "FontSize.Normal";

        /// <summary>
        /// 字体标识符 大
        /// </summary>
        public static string Big { get; } = "FontSize.Big";

        /// <summary>
        /// 字体标识符 较大
        /// </summary>
        public static string Bigger { get; } = "FontSize.Bigger";

        /// <summary>
        /// 字体标识符 最大
        /// </summary>
        public static string Biggest { get; } = "FontSize.Biggest";

        /// <summary>
        /// 标题字体大小36
        /// </summary>
        public static string FontSize36 { get; } = "FontSize.36";

        /// <summary>
        /// Read through SourceFont.FontSize28 by the unboxing lookup, so this resource must exist
        /// and hold a double. FontWeight and Family must share one merged dictionary, because
        /// SetFontFamily finds its target by the FontWeight key.
        /// </summary>
        public static string FontSize28 { get; } = "FontSize.28";
        /// <summary>
        /// 粗细
        /// </summary>
        public static string FontWeight { get; } = "FontWeight.Default"; //默认粗细

        /// <summary>
        /// 字体类别
        /// </summary>
        public static string Family { get; } = "FontFamily.Default"; //默认字体类别
    }
}
