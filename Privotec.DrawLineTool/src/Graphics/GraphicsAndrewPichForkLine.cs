/*
 * Draw and Contains build the same rays from the three points and the checked level configs
 * through GetRay, so a click hits exactly what was drawn. While the third point is not placed,
 * both methods handle only the segment from the first to the second point. The constructor applies
 * the saved defaults and level configs. ResetDefaultValue rebuilds the levels from a freshly
 * initialized model.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// Andrews' pitchfork: the median line from the first point through the middle of the second
    /// and third, with parallels through the second and third points and at each shown level's
    /// ratio of that distance, all running on to the plot area's edge.
    /// </summary>
    public class GraphicsAndrewPichForkLine : GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = (int)ToolType.AndrewPichforkLine;

        public override string Name { get; } = "安德鲁音叉线";

        /// <summary>
        /// With no arguments, the first two points start at the origin and the third starts at (-1,
        /// -1).
        /// </summary>
        public GraphicsAndrewPichForkLine() : this(new Point(), new Point(), new Point(-1, -1)) { }

        public GraphicsAndrewPichForkLine(Point first, Point second, Point third) : base(first, second, third)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine);
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LinePropertyConfigs, new AndrewPichforkLine());
        }

        public override void ResetDefaultValue()
        {
            var model = new AndrewPichforkLine();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs);
        }

        /// <summary>
        /// The midpoint is recomputed on each use, so moving a handle takes effect at once; for
        /// example, points (100, 50) and (140, 90) give (120, 70).
        /// </summary>
        private Point Middle => new Point((_secondPoint.X + _thirdPoint.X) / 2, (_secondPoint.Y + _thirdPoint.Y) / 2);

        /// <summary>The ray parallel to the median through the point, clipped to the plot area.</summary>
        private void GetRay(Point through, out Point start, out Point end)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Every ray shares the median's direction, from the first point to the midpoint, which
            // makes all of them parallel.
            var direction = Middle - _firstPoint;
            var far = through + direction;
            var left = through;
            var right = far;
            // The helper starts from the pair through and far, then adjusts left and right to the
            // plot-area clip of that line.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, through, far, ref left, ref right);
            start = through;
            // The ray keeps the given point as its start and takes the clipped end on the side the
            // median points to: right when its X step is zero or more, else left.
            end = direction.X >= 0 ? right : left;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (!IsPlaced(_thirdPoint))
            {
                // While the third point is missing, only the first leg is drawn.
                DrawTwoPointLine(drawingContext, _linePen, _firstPoint, _secondPoint);
                base.Draw(drawingContext);
                return;
            }

            GetRay(_firstPoint, out var medianStart, out var medianEnd);
            DrawTwoPointLine(drawingContext, _linePen, medianStart, medianEnd);
            DrawTwoPointLine(drawingContext, _linePen, _secondPoint, _thirdPoint);
            // The vector from the midpoint to the second point; scaling it by a level's Scale
            // places that level's pair of parallels. For example, Scale 1 puts them through the
            // second and third points, and 0.5 puts them halfway there.
            var half = _secondPoint - Middle;
            foreach (var item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                {
                    continue;
                }

                // Each level is drawn in its own brush when it names a brush key, otherwise in the
                // tool's line brush, using the tool's thickness and dash style.
                var pen = UI.Theme.Pens.CreateFrozenPen(string.IsNullOrEmpty(item.Brushkey) ? _lineBrush : UI.Theme.Brushes[item.Brushkey], LineThickness, DrawlineUtil.GetDashStyle(DashLineType));
                GetRay(Middle + half * item.Scale, out var s1, out var e1);
                GetRay(Middle - half * item.Scale, out var s2, out var e2);
                // Only the ray on the second point's side is stored back in the level's points.
                item.FirstPoint = s1;
                item.SecondPoint = e1;
                drawingContext.DrawLine(pen, s1, e1);
                drawingContext.DrawLine(pen, s2, e2);
            }

            // The OR keeps Shareable true once it is set, even when the median no longer crosses
            // the plot area.
            Shareable = DrawlineUtil.IsLineCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), medianStart, medianEnd) || Shareable;
            DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            if (!IsPlaced(_thirdPoint))
            {
                return IsContainsPoint(point, _firstPoint, _secondPoint);
            }

            GetRay(_firstPoint, out var medianStart, out var medianEnd);
            if (IsContainsPoint(point, medianStart, medianEnd) || IsContainsPoint(point, _secondPoint, _thirdPoint))
            {
                return true;
            }

            // This repeats Draw's level rays, so unchecked or null levels are never hit.
            var half = _secondPoint - Middle;
            foreach (var item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                {
                    continue;
                }

                GetRay(Middle + half * item.Scale, out var s1, out var e1);
                GetRay(Middle - half * item.Scale, out var s2, out var e2);
                if (IsContainsPoint(point, s1, e1) || IsContainsPoint(point, s2, e2))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
