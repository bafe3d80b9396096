/*
 * Draws vertical lines at Fibonacci multiples of the horizontal distance from the first point to
 * the second. The lines start from the first point and run in that distance's direction until the
 * plot area's edge. Draw and Contains walk the same sequence. Draw labels each line with its
 * multiple when text marks are on. Contains first asks the period-line base's own hit test, then
 * tests each line.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// Fibonacci periods: from the first point, vertical lines after 1, 2, 3, 5, 8, 13, ... times
    /// the period between the two points, up to the plot area's edge.
    /// </summary>
    public class GraphicsFibPeriodLine : PeriodLineBase
    {
        public override int ID { get; } = (int)ToolType.FibPeriodLine;

        public override string Name { get; } = "斐波那契周期线";

        public GraphicsFibPeriodLine() : this(new Point(), new Point()) { }

        public GraphicsFibPeriodLine(Point start, Point end) : base(start, end)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Nothing is drawn when the base's preparation reports failure.
            if (!PrepareDrawSuccessed(drawingContext))
            {
                return;
            }

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            var period = _secondPoint.X - _firstPoint.X;
            // A distance under one pixel is skipped; with a distance of zero, neither stop test in
            // the loop could ever fire.
            if (System.Math.Abs(period) >= 1)
            {
                long previous = 1, current = 1;
                while (true)
                {
                    // With the first point at X 100, a period of 10 and the right edge at 200, the
                    // multiples 1, 2, 3, 5 and 8 give lines at 110, 120, 130, 150 and 180. The
                    // multiple 13 gives 230, which stops the loop.
                    var x = _firstPoint.X + period * current;
                    // The loop stops once a line is past the edge in the direction of travel,
                    // since later multiples lie farther out. A line still short of the opposite
                    // edge is only skipped by the next test, and the walk goes on.
                    if (x < plotArea.Left && period < 0 || x > plotArea.Right && period > 0)
                    {
                        break;
                    }

                    if (x >= plotArea.Left && x <= plotArea.Right)
                    {
                        Shareable = true;
                        DrawTwoPointLine(drawingContext, _linePen, new Point(x, plotArea.Top), new Point(x, plotArea.Bottom));
                        if (IsShowTextMark == true)
                        {
                            var text = DrawLineChartHelpers.GetFormattedText(current.ToString(), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                            drawingContext.DrawText(text, new Point(x + 2, plotArea.Top));
                        }
                    }

                    var next = previous + current;
                    previous = current;
                    current = next;
                }
            }

            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            if (IsPeriodLineContainsPoint(point))
            {
                return true;
            }

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            var period = _secondPoint.X - _firstPoint.X;
            if (System.Math.Abs(period) < 1)
            {
                return false;
            }

            long previous = 1, current = 1;
            while (true)
            {
                var x = _firstPoint.X + period * current;
                if (x < plotArea.Left && period < 0 || x > plotArea.Right && period > 0)
                {
                    return false;
                }

                if (IsContainsPoint(point, new Point(x, plotArea.Top), new Point(x, plotArea.Bottom)))
                {
                    return true;
                }

                var next = previous + current;
                previous = current;
                current = next;
            }
        }
    }
}
