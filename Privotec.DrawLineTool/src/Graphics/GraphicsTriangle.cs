/*
 * Builds one path geometry from the three points and uses it for both drawing and hit testing, so
 * the shape drawn and the shape that is hit stay the same. While IsPlaced is false for the third
 * point, the figure is a single open segment from the first point to the second. Once the third
 * point is placed, the figure closes into a triangle. Drawing is skipped when the geometry's
 * bounds miss the plot area.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A triangle on the three points, filled with the background; before the third point is
    /// placed, its first side.
    /// </summary>
    public class GraphicsTriangle : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.Triangle;

        public override string Name { get; } = "三角形";

        public GraphicsTriangle() : this(new Point(), new Point(), new Point(-1, -1)) { }

        public GraphicsTriangle(Point first, Point second, Point third) : base(first, second, third)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine);
        }

        private Geometry GetGeometry()
        {
            // IsClosed follows whether the third point is placed, because closing a two-point
            // figure would only retrace the same side. IsFilled is set in both cases, but a
            // two-point figure encloses no area.
            var figure = new PathFigure { StartPoint = _firstPoint, IsClosed = IsPlaced(_thirdPoint), IsFilled = true };
            figure.Segments.Add(new LineSegment(_secondPoint, true));
            if (IsPlaced(_thirdPoint))
            {
                figure.Segments.Add(new LineSegment(_thirdPoint, true));
            }

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var geometry = GetGeometry();
            // When the bounds miss the plot area, nothing is drawn, including the key point marks
            // and the base drawing, and Shareable is left unchanged.
            if (!DrawlineUtil.IsRectCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), geometry.Bounds))
            {
                return;
            }

            Shareable = true;
            // A null brush when the background is hidden leaves only the outline.
            drawingContext.DrawGeometry(BackgroundVisible ? _backgroundBrush : null, _linePen, geometry);
            DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var geometry = GetGeometry();
            // The outline is hit through the hit-test pen. The inside counts only when the
            // background is shown and the figure is closed, so an unfilled triangle is picked only
            // on its edges.
            return geometry.StrokeContains(_hitTestPen, point) || (BackgroundVisible && IsPlaced(_thirdPoint) && geometry.FillContains(point));
        }
    }
}
