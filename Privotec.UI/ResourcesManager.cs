using System;
using System.Globalization;
using System.Windows;

namespace Privotec.UI
{
    /// <summary>
    /// Loads the theme dictionaries of Privotec.UI (Themes/*.xaml) and applies them, with the
    /// language's base font size and weight, to an application's resources.
    /// </summary>
    public class ResourcesManager
    {
        public const string DefaultThemeName = "ThemeDark";

        private ResourceDictionary applied;

        private string languageId;

        public static ResourcesManager Current { get; } = new ResourcesManager();

        public ResourceSkeleton Skeleton { get; private set; }

        /// <summary>
        /// The styles of the trade windows (Themes/Trade.xaml).
        /// </summary>
        public ResourceDictionary TradeResources { get; private set; } = new ResourceDictionary();

        public string ThemeName { get; private set; } = DefaultThemeName;

        /// <summary>
        /// Loads the dictionaries; Apply needs it first.
        /// </summary>
        public void Init()
        {
            Skeleton = new ResourceSkeleton();
            Skeleton.ResourceDictionary.MergedDictionaries.Add(LoadTheme(ThemeName));
            TradeResources = Load("Themes/Trade.xaml");
        }

        /// <summary>
        /// The theme's dictionary: its brushes and fonts, with the icon geometries merged in first
        /// and the interface strings of the applied language after them.
        /// </summary>
        public ResourceDictionary LoadTheme(string themeName)
        {
            var theme = Load(ThemeManager.BrushesFile(themeName));
            theme.MergedDictionaries.Insert(0, Load("Themes/Icons.xaml"));
            theme.MergedDictionaries.Add(Load(LanguageManager.StringsFile(languageId)));
            return theme;
        }

        /// <summary>
        /// Puts the theme <paramref name="theme"/> with the strings of <paramref name="languageId"/> into
        /// <paramref name="target"/> with the font sizes scaled to <paramref name="baseFontSize"/> (the
        /// Normal size; empty keeps the defaults) and the default font weight <paramref name="fontWeight"/>.
        /// </summary>
        public void Apply(ResourceDictionary target, string theme, string languageId, string baseFontSize, string fontWeight)
        {
            if (Skeleton == null)
            {
                throw new InvalidOperationException("ResourcesManager.Init must run before Apply.");
            }
            ThemeName = string.IsNullOrEmpty(theme) ? DefaultThemeName : theme;
            this.languageId = languageId;
            var dictionary = Skeleton.ResourceDictionary;
            dictionary.MergedDictionaries[0] = LoadTheme(ThemeName);
            if (double.TryParse(baseFontSize, NumberStyles.Float, CultureInfo.InvariantCulture, out var normal) && normal > 0)
            {
                var sizes = dictionary.MergedDictionaries[0];
                var scale = normal / (double)sizes[FontKeys.Normal];
                foreach (var key in new[] { FontKeys.Smallest, FontKeys.Smaller, FontKeys.Small, FontKeys.Normal, FontKeys.Big, FontKeys.Bigger, FontKeys.Biggest })
                {
                    sizes[key] = Math.Round((double)sizes[key] * scale);
                }
            }
            if (!string.IsNullOrEmpty(fontWeight))
            {
                dictionary["FontWeight.Default"] = new FontWeightConverter().ConvertFromInvariantString(fontWeight);
            }
            Replace(target, dictionary);
        }

        /// <summary>
        /// Applies a modified colour scheme (Theme.CloneColorScheme) over the applied theme.
        /// </summary>
        public void ApplyColorScheme(ResourceDictionary target, ColorScheme colorScheme)
        {
            ThemeName = colorScheme.ThemeName;
            Skeleton.ResourceDictionary.MergedDictionaries.Clear();
            Skeleton.ResourceDictionary.MergedDictionaries.Add(colorScheme.Resources);
            Replace(target, Skeleton.ResourceDictionary);
        }

        /// <summary>
        /// Takes the applied theme out of the running application's resources.
        /// </summary>
        public void ClearResource()
        {
            if (applied != null)
            {
                Application.Current?.Resources.MergedDictionaries.Remove(applied);
                applied = null;
            }
        }

        private void Replace(ResourceDictionary target, ResourceDictionary dictionary)
        {
            if (applied != null)
            {
                target.MergedDictionaries.Remove(applied);
            }
            target.MergedDictionaries.Remove(dictionary);
            target.MergedDictionaries.Add(dictionary);
            applied = dictionary;
        }

        private static ResourceDictionary Load(string path)
        {
            return new ResourceDictionary { Source = new Uri("pack://application:,,,/Privotec.UI;component/" + path, UriKind.Absolute) };
        }
    }
}
