/*
 * Draws a fan of rays from the first point through DrawFanLines, plus a dotted line to the second
 * point and the key-point index marks. Hit testing accepts the joining line or the fan. The
 * constructor takes the saved default properties, while ResetDefaultValue uses a freshly
 * initialised model.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 速度阻力线: rays from the first point through fractions of the move to the second.
    /// </summary>
    public class GraphicsSpeedResistance : GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = (int)ToolType.SpeedResistance;

        public override string Name { get; } = "速度阻力线";

        public GraphicsSpeedResistance() : this(new Point(), new Point()) { }

        public GraphicsSpeedResistance(Point first, Point second) : base(first, second)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance);
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LinePropertyConfigs, new Model.SpeedResistance());
        }

        public override void ResetDefaultValue()
        {
            var model = new Model.SpeedResistance();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // When HalfGraphicsIsOutArea is true, nothing is drawn, including base.Draw.
            if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }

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
