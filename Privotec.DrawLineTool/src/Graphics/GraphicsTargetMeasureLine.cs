/*
 * Draws horizontal target levels from the prices of the two points, plus a dotted line joining
 * them and the key-point index marks. The constructor takes the saved default properties, while
 * ResetDefaultValue uses a freshly initialised model. Hit testing accepts the joining line or a
 * level line.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 目标位测量线: targets projected on from the second point by ratios of the move from the first.
    /// </summary>
    public class GraphicsTargetMeasureLine : GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = (int)ToolType.TargetMeasureLine;

        public override string Name { get; } = "目标位测量线";

        public GraphicsTargetMeasureLine() : this(new Point(), new Point()) { }

        public GraphicsTargetMeasureLine(Point first, Point second) : base(first, second)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine);
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LinePropertyConfigs, new Model.TargetMeasureLine());
        }

        public override void ResetDefaultValue()
        {
            var model = new Model.TargetMeasureLine();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var first = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            var second = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            // The second point's price is the base and second minus first is the span. Example:
            // prices 100 and 110 pass a base of 110 and a span of 10, and a fall from 110 to 100
            // passes a span of −10. Shareable is set only when this call returns true.
            if (DrawHorizontalLevels(drawingContext, second, second - first))
            {
                Shareable = true;
            }

            DrawTwoPointLine(drawingContext, _dottedPen, _firstPoint, _secondPoint);
            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return IsContainsPoint(point, _firstPoint, _secondPoint) || IsMultiHorizonLineContains(point, false);
        }
    }
}
