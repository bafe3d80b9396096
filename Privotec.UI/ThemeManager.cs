using System.Collections.Generic;

namespace Privotec.UI
{
    /// <summary>
    /// The user's theme settings (users/Theme.ini).
    /// </summary>
    public class ThemeManager : UserSettingsFile
    {
        private ThemeManager() : base("Theme", new Dictionary<string, string> { { ThemeConfigKeys.ThemeName, ResourcesManager.DefaultThemeName } })
        {
        }

        public static ThemeManager Current { get; } = new ThemeManager();

        /// <summary>
        /// The brushes of a theme name: ThemeLight's, the default (dark) ones for any other name.
        /// </summary>
        public static string BrushesFile(string themeName)
        {
            return themeName == "ThemeLight" ? "Themes/Brushes.ThemeLight.xaml" : "Themes/Brushes.xaml";
        }
    }
}
