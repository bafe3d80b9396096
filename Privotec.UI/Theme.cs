using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.UI
{
    /// <summary>
    /// The platform theme: resources of the running application, looked up by key.
    /// </summary>
    public class Theme
    {
        public delegate void ThemeColorChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised after the theme's colours change (RaiseThemeColorChanged).
        /// </summary>
        public static event ThemeColorChangedEventHandler NewThemeColorChanged;

        /// <summary>
        /// Brushes by their key in BrushKeys.
        /// </summary>
        public static SourceBrush Brushes => SourceBrush.Current;

        public static SourceSolidColorBrush SolidColorBrushes => SourceSolidColorBrush.Current;

        public static SourcePen Pens => SourcePen.Current;

        /// <summary>
        /// Font sizes by their key in FontKeys.
        /// </summary>
        public static ThemeFonts Fonts { get; } = new ThemeFonts();

        /// <summary>
        /// The theme's font family (FontKeys.Family); the system's when there is none.
        /// </summary>
        public static FontFamily DefaultFontFamily => Application.Current?.TryFindResource(FontKeys.Family) as FontFamily ?? SystemFonts.MessageFontFamily;

        public static ThemeResource<double> Doubles { get; } = new ThemeResource<double>();

        /// <summary>
        /// Icon geometries by their "GeometryGroup.*" key.
        /// </summary>
        public static ThemeResource<Geometry> Geometries { get; } = new ThemeResource<Geometry>();

        /// <summary>
        /// Remakes the brushes made at another opacity, then tells the listeners.
        /// </summary>
        public static void RaiseThemeColorChanged()
        {
            SourceSolidColorBrush.Current.Refresh();
            NewThemeColorChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// A copy of the colour scheme of the theme <paramref name="themeName"/>, to modify and apply
        /// with ResourcesManager.ApplyColorScheme.
        /// </summary>
        public static ColorScheme CloneColorScheme(string themeName)
        {
            return new ColorScheme(themeName, ResourcesManager.Current.LoadTheme(themeName));
        }

        /// <summary>
        /// A new cell style based on the theme's data grid cell style, for a caller to add setters to.
        /// </summary>
        public static Style MakeCellStyleCopy()
        {
            return new Style(typeof(DataGridCell), ResourcesManager.Current.TradeResources["cellLogin"] as Style);
        }
    }
}
