namespace Privotec.UI
{
    /// <summary>
    /// The keys of the theme settings (ThemeManager).
    /// </summary>
    public static class ThemeConfigKeys
    {
        /// <summary>ThemeDark (default) or ThemeLight.</summary>
        public const string ThemeName = "ThemeName";
    }
}
