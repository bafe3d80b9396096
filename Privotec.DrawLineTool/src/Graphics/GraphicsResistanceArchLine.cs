/*
 * Draws full circles round the first point, one for each checked line config. Each circle's radius
 * is the distance between the two points times its Scale, and a dotted line joins the two points.
 * A config's own brush key, when set, replaces the line brush for its circle. Hit testing accepts
 * a point close to any checked circle or to the joining line.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 阻力弧线: arcs round the first point at ratios of the distance to the second.
    /// </summary>
    public class GraphicsResistanceArchLine : GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = (int)ToolType.ResistanceArchLine;

        public override string Name { get; } = "阻力弧线";

        public GraphicsResistanceArchLine() : this(new Point(), new Point()) { }

        public GraphicsResistanceArchLine(Point first, Point second) : base(first, second)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine);
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LinePropertyConfigs, new Model.ResistanceArchLine());
        }

        /// <summary>
        /// A reset takes the configs of a freshly initialised model. The constructor instead uses
        /// the saved default properties.
        /// </summary>
        public override void ResetDefaultValue()
        {
            var model = new Model.ResistanceArchLine();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Example: first (100, 100) and second (130, 140) give a radius of 50, so a config
            // with Scale 0.5 draws a circle of radius 25.
            var radius = (_secondPoint - _firstPoint).Length;
            foreach (var item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                {
                    continue;
                }

                var r = radius * item.Scale;
                var brush = string.IsNullOrEmpty(item.Brushkey) ? _lineBrush : UI.Theme.Brushes[item.Brushkey];
                drawingContext.DrawEllipse(null, UI.Theme.Pens.CreateFrozenPen(brush, LineThickness, Util.DrawlineUtil.GetDashStyle(DashLineType)), _firstPoint, r, r);
                // Shareable becomes true once any circle's bounding square crosses the plot area.
                // It is never set back to false here.
                if (Util.DrawlineUtil.IsRectCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), new Rect(_firstPoint.X - r, _firstPoint.Y - r, 2 * r, 2 * r)))
                {
                    Shareable = true;
                }
            }

            DrawTwoPointLine(drawingContext, _dottedPen, _firstPoint, _secondPoint);
            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var radius = (_secondPoint - _firstPoint).Length;
            var distance = (point - _firstPoint).Length;
            foreach (var item in LineConfigs)
            {
                // Example: with a radius of 50 and Scale 1, a point 60 px from the first point is
                // hit only if LineHitTestWidth is at least 20.
                if (item != null && item.IsChecked && System.Math.Abs(distance - radius * item.Scale) <= LineHitTestWidth / 2)
                {
                    return true;
                }
            }

            return IsContainsPoint(point, _firstPoint, _secondPoint);
        }
    }
}
