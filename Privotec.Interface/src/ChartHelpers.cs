using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Privotec.UI;

namespace Privotec.Interface
{
    /// <summary>
    /// Chart drawing helpers: text measured with the theme font, and coordinates snapped to the pixel
    /// grid so one-pixel lines draw sharp.
    /// </summary>
    public static class ChartHelpers
    {
        /// <summary>
        /// Moves a whole coordinate to the middle of its pixel.
        /// </summary>
        public static readonly double corrector = 0.5;

        public static readonly double TitleBarHeight = 20;

        public static FormattedText GetFormattedText(string text, Brush brush, double size)
        {
            var typeface = new Typeface(Theme.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, size, brush);
        }

        /// <summary>
        /// A vertical or horizontal segment gets whole coordinates, and for an odd (or fractional)
        /// width its shared coordinate moves to the middle of the pixel; a sloped segment is kept.
        /// </summary>
        public static Point[] FixStraightLinePoints(Point p1, Point p2, double width)
        {
            var vertical = p1.X == p2.X;
            var horizontal = p1.Y == p2.Y;
            if (!vertical && !horizontal)
            {
                return new[] { p1, p2 };
            }
            p1 = new Point((int)p1.X, (int)p1.Y);
            p2 = new Point((int)p2.X, (int)p2.Y);
            if (width % 2 != 0)
            {
                if (vertical)
                {
                    p1.X = fix_delta_value(p1.X);
                    p2.X = fix_delta_value(p2.X);
                }
                else
                {
                    p1.Y = fix_delta_value(p1.Y);
                    p2.Y = fix_delta_value(p2.Y);
                }
            }
            return new[] { p1, p2 };
        }

        /// <summary>
        /// The middle of the pixel <paramref name="native"/> falls in (truncated toward zero).
        /// </summary>
        public static double fix_delta_value(double native)
        {
            return (int)native + corrector;
        }

        /// <summary>
        /// The same snap for an x coordinate.
        /// </summary>
        public static double fix_delta_x_value(double native)
        {
            return (int)native + corrector;
        }
    }
}
