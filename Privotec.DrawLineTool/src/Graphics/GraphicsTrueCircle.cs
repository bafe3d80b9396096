/*
 * Draws a circle centred on the first point, with the distance to the second point as its radius,
 * recomputed from the points on every use. Drawing is skipped when the circle's bounding square
 * misses the plot area. Hit testing is done arithmetically on the distance from the centre rather
 * than on a geometry.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A circle round the first point through the second.
    /// </summary>
    public class GraphicsTrueCircle : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.TrueCircle;

        public override string Name { get; } = "圆形";

        public GraphicsTrueCircle() : this(new Point(), new Point()) { }

        public GraphicsTrueCircle(Point center, Point onCircle) : base(center, onCircle)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle);
        }

        /// <summary>
        /// Example: first point (0, 0) and second point (3, 4) give a radius of 5.
        /// </summary>
        private double Radius => (_secondPoint - _firstPoint).Length;

        public override void Draw(DrawingContext drawingContext)
        {
            var r = Radius;
            // Bounding square of side 2r around the centre; a radius of 5 at (10, 10) gives
            // Rect(5, 5, 10, 10).
            if (!DrawlineUtil.IsRectCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), new Rect(_firstPoint.X - r, _firstPoint.Y - r, 2 * r, 2 * r)))
            {
                return;
            }

            Shareable = true;
            drawingContext.DrawEllipse(BackgroundVisible ? _backgroundBrush : null, _linePen, _firstPoint, r, r);
            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var distance = (point - _firstPoint).Length;
            // With the background shown, any point inside the circle or within half the hit-test
            // width outside it is a hit. Otherwise only a ring of that half width on either side
            // of the circumference counts. Example: radius 5 and width 4 hit up to distance 7 when
            // filled, and from 3 to 7 when not.
            return BackgroundVisible ? distance <= Radius + LineHitTestWidth / 2 : System.Math.Abs(distance - Radius) <= LineHitTestWidth / 2;
        }
    }
}
