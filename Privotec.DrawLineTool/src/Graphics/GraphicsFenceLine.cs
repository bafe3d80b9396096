/*
 * Draws vertical lines across the plot area at the X of each placed point and joins the points in
 * order with dotted segments. PlacedCount sets how many points Draw and Contains walk: two until
 * the third point, which starts at (-1,-1), is placed, then three.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A fence: vertical lines across the plot area at each of the three points, joined by the
    /// segments between the points.
    /// </summary>
    public class GraphicsFenceLine : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.FenceLine;

        public override string Name { get; } = "栅栏线";

        public GraphicsFenceLine() : this(new Point(), new Point(), new Point(-1, -1)) { }

        public GraphicsFenceLine(Point first, Point second, Point third) : base(first, second, third)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine);
        }

        private int PlacedCount => IsPlaced(_thirdPoint) ? 3 : 2;

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            for (int i = 1; i <= PlacedCount; i++)
            {
                var p = GetPoint(i);
                // A point outside the plot area's X range gets no vertical line, but its dotted
                // join is still drawn. The drawing becomes shareable only when at least one
                // vertical line is inside.
                if (p.X >= plotArea.Left && p.X <= plotArea.Right)
                {
                    Shareable = true;
                    DrawTwoPointLine(drawingContext, _linePen, new Point(p.X, plotArea.Top), new Point(p.X, plotArea.Bottom));
                }

                if (i > 1)
                {
                    // Joins start from the second point, so two points give one join and three
                    // give two.
                    DrawTwoPointLine(drawingContext, _dottedPen, GetPoint(i - 1), p);
                }
            }

            DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            for (int i = 1; i <= PlacedCount; i++)
            {
                var p = GetPoint(i);
                // Only the vertical lines are hit-tested here; the dotted joins are not.
                if (IsContainsPoint(point, new Point(p.X, plotArea.Top), new Point(p.X, plotArea.Bottom)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
