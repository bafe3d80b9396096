/*
 * Draws a vertical line at the first anchor's x, spanning the full plot height, and hit-tests the
 * same segment. Only the x of the single anchor decides the position. The anchor's y is used only
 * to place the key point label.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 垂直线
    /// </summary>
    public class GraphicsVerticalLine : GraphicsCommon
    {
        public override int ID { get; } = 55;

        public override string Name { get; } = "垂直线";

        /// <summary>
        /// Takes a single anchor and loads the style from the shared VerticalLine defaults.
        /// </summary>
        public GraphicsVerticalLine(Point start) : base(start)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.DashLineType;
        }

        public GraphicsVerticalLine() : this(new Point())
        {
        }

        /// <summary>
        /// 实际画直线
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // A line whose x lies outside the plot area's horizontal span is not drawn and not
            // marked shareable.
            if (_firstPoint.X > ChartFunction.PlotAreaData().GetPlotArea().Right|| _firstPoint.X < ChartFunction.PlotAreaData().GetPlotArea().Left)
            {
                return;
            }
            // The line always runs from the plot area's top edge to its bottom edge, whatever the
            // anchor's y is.
            Point left = new Point(_firstPoint.X, ChartFunction.PlotAreaData().GetPlotArea().Top);
            Point right = new Point(_firstPoint.X, ChartFunction.PlotAreaData().GetPlotArea().Bottom);

            DrawTwoPointLine(drawingContext, _linePen, left, right);
            if (this.SettingKeyPoints)
            {
                // The key point label is placed 15 px left of the anchor and 6 px below it.
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 15, _firstPoint.Y + 6), _lineBrush);
            }
            Shareable = true;
            base.Draw(drawingContext);
        } // Draw()
        /// <summary>
        /// 判断图形是否包含指定的测试点point
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // An anchor at the origin counts as not placed yet, so nothing is hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            // Matches Draw: a line outside the plot's horizontal span cannot be hit.
            if (_firstPoint.X > ChartFunction.PlotAreaData().GetPlotArea().Right||_firstPoint.X < ChartFunction.PlotAreaData().GetPlotArea().Left)
            {
                return false;
            }
            return IsContainsPoint(point, new Point(_firstPoint.X, ChartFunction.PlotAreaData().GetPlotArea().Top), new Point(_firstPoint.X, ChartFunction.PlotAreaData().GetPlotArea().Bottom));
        }
    }
}
