namespace PrivotecControl
{
    /// <summary>
    /// Keys of the font resources in the theme dictionaries (InstallStyles.xaml).
    /// </summary>
    public static class FontKeys
    {
        /// <summary>
        /// Font size a step below normal.
        /// </summary>
        public static string Smaller { get; } = "FontSize.Smaller";

        /// <summary>
        /// Font size a step above normal.
        /// </summary>
        public static string Bigger { get; } = "FontSize.Bigger";

        /// <summary>
        /// Font family of the caption buttons.
        /// </summary>
        public static string SystemButton { get; } = "FontFamily.SystemButton";
    }
}
