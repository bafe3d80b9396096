/*
 * Draws a channel of two parallel lines, each stretched across the plot area. GetLine builds a
 * line through a given point with the direction from the first point to the second. Draw and
 * Contains both call it for the first point and, once it is placed, for the third. The drawing
 * becomes shareable when either line crosses the plot area.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A channel: the line through the first two points and its parallel through the third, both
    /// across the plot area.
    /// </summary>
    public class GraphicsChannelLine : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.ChannelLine;

        public override string Name { get; } = "通道线";

        /// <summary>
        /// The third point starts at (-1,-1), which IsPlaced reads as not yet clicked, so only the
        /// first line shows until that point is set.
        /// </summary>
        public GraphicsChannelLine() : this(new Point(), new Point(), new Point(-1, -1)) { }

        public GraphicsChannelLine(Point first, Point second, Point third) : base(first, second, third)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine);
        }

        private void GetLine(Point through, out Point left, out Point right)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Shifting the point by the first-to-second offset gives a second point on the
            // parallel: first (0,100), second (50,80) and third (0,150) give (50,130).
            var other = through + (_secondPoint - _firstPoint);
            left = through;
            right = other;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, through, other, ref left, ref right);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            GetLine(_firstPoint, out var l1, out var r1);
            DrawTwoPointLine(drawingContext, _linePen, l1, r1);
            // ORing with the current value keeps Shareable true once either line has set it.
            Shareable = DrawlineUtil.IsLineCrossPlotArea(plotArea, l1, r1) || Shareable;
            if (IsPlaced(_thirdPoint))
            {
                GetLine(_thirdPoint, out var l2, out var r2);
                DrawTwoPointLine(drawingContext, _linePen, l2, r2);
                Shareable = DrawlineUtil.IsLineCrossPlotArea(plotArea, l2, r2) || Shareable;
            }

            DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            GetLine(_firstPoint, out var l1, out var r1);
            if (IsContainsPoint(point, l1, r1))
            {
                return true;
            }

            if (!IsPlaced(_thirdPoint))
            {
                return false;
            }

            GetLine(_thirdPoint, out var l2, out var r2);
            return IsContainsPoint(point, l2, r2);
        }
    }
}
