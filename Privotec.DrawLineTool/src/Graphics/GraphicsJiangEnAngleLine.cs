/*
 * Draws a fan of rays from the first point, one for each shown level, plus a dotted line to the
 * second point. The levels come from the stored defaults, or from a fresh model when those are
 * empty. Contains recomputes the rays instead of relying on the last Draw.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 江恩角度线: the Gann fan, rays from the first point at multiples of the slope to the second.
    /// </summary>
    public class GraphicsJiangEnAngleLine : GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = (int)ToolType.JiangEnAngleLine;

        public override string Name { get; } = "江恩角度线";

        public GraphicsJiangEnAngleLine() : this(new Point(), new Point()) { }

        public GraphicsJiangEnAngleLine(Point first, Point second) : base(first, second)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine);
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LinePropertyConfigs, new Model.JiangEnAngleLine());
        }

        public override void ResetDefaultValue()
        {
            var model = new Model.JiangEnAngleLine();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Nothing is drawn when the first point is past a plot edge and the second point is no
            // nearer to that edge.
            if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }

            // With first (100,200), second (150,100) and scale 2, the ray passes through (150,0).
            DrawFanLines(drawingContext);
            DrawTwoPointLine(drawingContext, _dottedPen, _firstPoint, _secondPoint);
            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return IsContainsPoint(point, _firstPoint, _secondPoint) || IsFanContains(point);
        }
    }
}
