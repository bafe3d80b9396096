namespace Privotec.UI
{
    /// <summary>
    /// Keys of the font resources in the theme dictionaries (Themes/Brushes.xaml).
    /// </summary>
    public static class FontKeys
    {
        public static string Smallest { get; } = "FontSize.Smallest";

        public static string Smaller { get; } = "FontSize.Smaller";

        public static string Small { get; } = "FontSize.Small";

        public static string Normal { get; } = "FontSize.Normal";

        public static string Big { get; } = "FontSize.Big";

        public static string Bigger { get; } = "FontSize.Bigger";

        public static string Biggest { get; } = "FontSize.Biggest";

        /// <summary>
        /// Named by its size rather than by rank like the keys above. Each string must match its
        /// dictionary key exactly.
        /// </summary>
        public static string FontSize28 { get; } = "FontSize.28";

        public static string Family { get; } = "FontFamily.Default";
    }
}
