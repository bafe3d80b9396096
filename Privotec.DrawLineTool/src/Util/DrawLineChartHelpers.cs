/*
 * Holds layout sizes for chart areas, one shared typeface for drawing text, and helpers that snap
 * horizontal and vertical line endpoints to the pixel grid. FixStraightLinePoints first truncates
 * every coordinate, then adds half a unit across the line when the stroke width is odd.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.UI;

namespace Privotec.DrawLineTool.Util
{
    public class DrawLineChartHelpers
    {
        /// <summary>
        /// fix_delta_value adds this offset, so an odd-width stroke is centred on a half coordinate
        /// and covers whole pixels instead of blurring over two.
        /// </summary>
        public static readonly double corrector = 0.5;

        public static readonly double NoneAxisWidth = 5;

        public static readonly double LeftAxisWidth = 58;

        public static readonly double RightAxisWidth = 58;

        public static readonly double TitleBarHeight = 20;

        public static readonly double XAxisHeight = 20;

        public static readonly double XAxisHideBottomMargin = 8;

        public static readonly double IndexTopInterval = 2;


        /// <summary>
        /// Built once from Theme.DefaultFontFamily and reused by every GetFormattedText call.
        /// </summary>
        public static readonly Typeface tf = new Typeface(Theme.DefaultFontFamily,
                        FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        public static FormattedText GetFormattedText(string text, Brush brush, double size)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture,
                                  FlowDirection.LeftToRight, tf, size, brush);
        }

        /// <summary>
        /// Example: with width 1, the points (10.7, 3.2) and (10.7, 50.9) form a vertical line,
        /// truncate to (10, 3) and (10, 50), and X becomes 10.5. With width 2, X stays 10. Diagonal
        /// points come back untouched, and two equal points count as vertical.
        /// </summary>
        public static Point[] FixStraightLinePoints(Point p1, Point p2, double width)
        {
            bool isVertical = p1.X == p2.X;
            bool isHorizontal = p1.Y == p2.Y;
            // Any width with a non-zero remainder mod 2 counts, so 1.5 does too.
            bool needfix = (width % 2) != 0;
            if (!isVertical && !isHorizontal)
                return new Point[] { p1, p2 };
            p1.X = fix_position_value(p1.X);
            p1.Y = fix_position_value(p1.Y);
            p2.X = fix_position_value(p2.X);
            p2.Y = fix_position_value(p2.Y);
            if (isVertical)
            {
                if (needfix)
                {
                    p1.X = fix_delta_value(p1.X);
                    p2.X = fix_delta_value(p2.X);
                }
            }
            else if (isHorizontal)
            {
                if (needfix)
                {
                    p1.Y = fix_delta_value(p1.Y);
                    p2.Y = fix_delta_value(p2.Y);
                }
            }
            return new Point[] { p1, p2 };
        }

        public static double fix_position_value(double native)
        {
            // The cast truncates toward zero, so -2.7 becomes -2, not -3.
            return (int)native;
        }

        public static double fix_delta_value(double native)
        {
            return (int)native + corrector;
        }

    }
}
