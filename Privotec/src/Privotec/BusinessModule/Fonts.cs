using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Privotec.UI;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The theme's font sizes as numbers, and text measured in the theme's font.
    /// </summary>
    public static class Fonts
    {
        /// <summary>The theme's small font size (FontKeys.Small).</summary>
        public static double Small => Theme.Fonts[FontKeys.Small];

        /// <summary>The text laid out in the theme's font at <paramref name="size"/>, for measuring or drawing.</summary>
        public static FormattedText MakeFormattedText(string text, Brush brush, double size)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(Theme.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), size, brush, 1.0);
        }
    }
}
