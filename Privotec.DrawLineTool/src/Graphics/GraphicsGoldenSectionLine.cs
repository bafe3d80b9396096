/*
 * Draws golden-section levels. Both points' Y values are converted to prices, and each shown level
 * sits at the first price plus its scale times the price move. A dotted line joins the two points.
 * Levels come from the stored defaults, or from a fresh model when those are empty.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 黄金分割线: levels at the ratios of the move from the first point's price to the second's.
    /// </summary>
    public class GraphicsGoldenSectionLine : GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = (int)ToolType.GoldenSectionLine;

        public override string Name { get; } = "黄金分割线";

        public GraphicsGoldenSectionLine() : this(new Point(), new Point()) { }

        public GraphicsGoldenSectionLine(Point first, Point second) : base(first, second)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine);
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LinePropertyConfigs, new Model.GoldenSectionLine());
        }

        public override void ResetDefaultValue()
        {
            var model = new Model.GoldenSectionLine();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var first = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            var second = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            // With prices 100 and 120, a level of scale 0.618 sits at 100 + 20 × 0.618 = 112.36.
            if (DrawHorizontalLevels(drawingContext, first, second - first))
            {
                Shareable = true;
            }

            DrawTwoPointLine(drawingContext, _dottedPen, _firstPoint, _secondPoint);
            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // The level hit test reads the positions that the last Draw stored in each level, so
            // it follows what was last drawn.
            return IsContainsPoint(point, _firstPoint, _secondPoint) || IsMultiHorizonLineContains(point, false);
        }
    }
}
