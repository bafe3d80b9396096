/*
 * Draws an infinite straight line through two anchors, clipped to the plot area, and hit-tests
 * against the same clipped segment. Both Draw and Contains pass the anchors to
 * DrawlineUtil.GetSeglineByTwoPoints, so clicks on the extended parts beyond the anchors also
 * count. Handle moves are delegated to the base class's shift-aware move.
 */
using Privotec.DrawLineTool.Util;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 直线
    /// </summary>
    public class GraphicsStraightLine : GraphicsCommon
    {
        /// <summary>
        /// The constructors load the line style from the shared StraightLine defaults.
        /// </summary>
        public override int ID { get; } = (int)ToolType.StraightLine;
        public override string Name { get; } = "直线";
        public GraphicsStraightLine() : this(new Point(), new Point())
        {
        }

        public GraphicsStraightLine(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.DashLineType;
        }

        #region Graphics 成员

        /// <summary>
        /// 实际画直线
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            Point tmpFirstPoint = _firstPoint;
            Point tmpSecondPoint = _secondPoint;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // The clipped end points replace the anchors for drawing. The anchors themselves stay
            // unchanged.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref tmpFirstPoint, ref tmpSecondPoint);
            // Only a line that actually crosses the plot area is marked shareable.
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, tmpFirstPoint, tmpSecondPoint))
            {
                Shareable = true;
            }

            DrawTwoPointLine(drawingContext, _linePen, tmpFirstPoint, tmpSecondPoint);
            if (this.SettingKeyPoints)
            {
                // Key point labels stay at the original anchors, not at the clipped ends.
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            }

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 判断图形是否包含指定的测试点point
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // An anchor at the origin is treated as a line that has not been placed yet.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            Point left = _firstPoint;
            Point right = _secondPoint;

            Point leftPoint = left;
            Point rightPoint = right;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Hit testing uses the same clipped segment as Draw, so the visible extension beyond
            // the anchors can be clicked.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, left, right, ref leftPoint, ref rightPoint);
            return IsContainsPoint(point, leftPoint, rightPoint);
        }

        #endregion

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Uses the base handle move that supports the Shift key.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
