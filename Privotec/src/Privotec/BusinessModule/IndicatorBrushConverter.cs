using System.Windows;
using System.Windows.Media;
using Privotec.UI;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The pen of an indicator line from its colour setting: a theme brush key, else a colour
    /// text ("#RRGGBB" or a colour name), else the theme's main text colour.
    /// </summary>
    public static class IndicatorBrushConverter
    {
        public static Pen GetPenFromBrushKey(string colorIndex, double lineWidth)
        {
            Brush brush = null;
            if (!string.IsNullOrEmpty(colorIndex))
            {
                brush = Application.Current?.TryFindResource(colorIndex) as Brush;
                if (brush == null)
                {
                    try
                    {
                        brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorIndex));
                    }
                    catch (System.FormatException)
                    {
                    }
                }
            }
            brush ??= Application.Current?.TryFindResource(BrushKeys.C1) as Brush ?? Brushes.White;
            var pen = new Pen(brush, lineWidth);
            pen.Freeze();
            return pen;
        }
    }
}
