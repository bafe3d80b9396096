using System.Windows;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// Base of the period lines: vertical lines across the plot area starting at the first point,
    /// the second point setting the period.
    /// </summary>
    public abstract class PeriodLineBase : GraphicsCommon
    {
        protected PeriodLineBase(Point start, Point end) : base(start, end) { }

        /// <summary>
        /// Draws the starting vertical line and the dotted link between the two points; false when
        /// both points are past the same side of the plot area, so nothing is drawn.
        /// </summary>
        protected bool PrepareDrawSuccessed(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if ((_firstPoint.X > plotArea.Right && _secondPoint.X >= _firstPoint.X)
                || (_firstPoint.X < plotArea.Left && _secondPoint.X <= _firstPoint.X))
            {
                return false;
            }

            if (_firstPoint.X >= plotArea.Left && _firstPoint.X <= plotArea.Right)
            {
                DrawTwoPointLine(drawingContext, _linePen, new Point(_firstPoint.X, plotArea.Top), new Point(_firstPoint.X, plotArea.Bottom));
                Shareable = true;
            }

            DrawTwoPointLine(drawingContext, _dottedPen, _firstPoint, _secondPoint);
            return true;
        }

        /// <summary>Whether the point is on the starting vertical line or the link.</summary>
        protected bool IsPeriodLineContainsPoint(Point point)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            return IsContainsPoint(point, new Point(_firstPoint.X, plotArea.Top), new Point(_firstPoint.X, plotArea.Bottom))
                || IsContainsPoint(point, _firstPoint, _secondPoint);
        }
    }
}
