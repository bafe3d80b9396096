using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Privotec.UI
{
    /// <summary>
    /// Theme solid colour brushes by key, and brushes made from them at another opacity; a made
    /// brush is stored in the application resources under its own key, so it can be referenced
    /// like the theme's own.
    /// </summary>
    public class SourceSolidColorBrush
    {
        private readonly Dictionary<string, double> opacityKeys = new Dictionary<string, double>();
        private readonly Dictionary<Color, SolidColorBrush> frozenBrushes = new Dictionary<Color, SolidColorBrush>();

        internal static SourceSolidColorBrush Current { get; } = new SourceSolidColorBrush();

        /// <summary>
        /// An empty key gives Transparent; an unknown key gives null.
        /// </summary>
        public SolidColorBrush this[string brushkey]
        {
            get
            {
                if (string.IsNullOrEmpty(brushkey))
                {
                    return System.Windows.Media.Brushes.Transparent;
                }
                return Application.Current?.TryFindResource(brushkey) as SolidColorBrush;
            }
        }

        /// <summary>
        /// The key of the brush <paramref name="brushkey"/> at <paramref name="opacity"/>; the base key
        /// itself when it does not resolve.
        /// </summary>
        public string MakeOpacityBrushKey(string brushkey, double opacity)
        {
            var brush = MakeOpacityBrush(brushkey, opacity);
            return brush == null ? brushkey : OpacityKey(brushkey, opacity);
        }

        /// <summary>
        /// The brush <paramref name="brushkey"/> at <paramref name="opacity"/>; null when the base key
        /// does not resolve.
        /// </summary>
        public SolidColorBrush MakeOpacityBrush(string brushkey, double opacity)
        {
            var source = this[brushkey];
            if (source == null)
            {
                return null;
            }
            var brush = new SolidColorBrush(source.Color) { Opacity = source.Opacity * opacity };
            brush.Freeze();
            Application.Current.Resources[OpacityKey(brushkey, opacity)] = brush;
            opacityKeys[brushkey] = opacity;
            return brush;
        }

        /// <summary>
        /// A frozen brush of <paramref name="color"/>; one instance per colour, shared by the callers.
        /// </summary>
        public SolidColorBrush CreateFrozenSolidColorBrush(Color color)
        {
            if (!frozenBrushes.TryGetValue(color, out var brush))
            {
                brush = new SolidColorBrush(color);
                brush.Freeze();
                frozenBrushes[color] = brush;
            }
            return brush;
        }

        /// <summary>
        /// Brushes made at another opacity are made again from their base after the theme changes.
        /// </summary>
        internal void Refresh()
        {
            foreach (var pair in new Dictionary<string, double>(opacityKeys))
            {
                MakeOpacityBrush(pair.Key, pair.Value);
            }
        }

        private static string OpacityKey(string brushkey, double opacity)
        {
            return "OpacityBrush." + brushkey + "." + opacity.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
