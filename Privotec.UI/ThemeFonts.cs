namespace Privotec.UI
{
    /// <summary>
    /// The theme's font sizes: by their key in FontKeys, and the named ones.
    /// </summary>
    public class ThemeFonts : ThemeResource<double>
    {
        public double FontSize28 => this[FontKeys.FontSize28];
    }
}
