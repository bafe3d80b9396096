/*
 * Draws a ray from two points: either the whole line through them clipped to the plot area, or
 * only the part from the first point onward in the second point's X direction. Draw and Contains
 * use the same hide test, clipping and direction choice, so what is hit matches what is painted.
 * Default colour, opacity, thickness, dash style and extension all come from the HalfLine entry of
 * the default line properties.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    public class GraphicsHalfLine : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.HalfLine;

        public override string Name { get; } = "射线";

        public GraphicsHalfLine() : this(new Point(), new Point()) { }

        public GraphicsHalfLine(Point start, Point end) : base(start, end)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.DashLineType;

            // IsExtendLine chooses between the full clipped line and the one-sided ray, in both
            // Draw and Contains.
            this.IsExtendLine = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsExtendLine;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // A ray that is not extended and lies outside the area is neither drawn nor
            // hit-tested.
            if (!IsExtendLine && HalfGraphicsIsOutArea(this._firstPoint, this._secondPoint))
            {
                return;
            }

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            var x1 = this._firstPoint;
            var x2 = this._secondPoint;
            // startPoint and endPoint begin as copies of the two points and are overwritten with
            // the clipped ends. When the second point lies left of the first, the ray ends at
            // startPoint; otherwise, equal X included, it ends at endPoint.
            var startPoint = x1;
            var endPoint = x2;
            // The start and end points become where the infinite line through both points meets
            // the plot area edges.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, x1, x2, ref startPoint, ref endPoint);

            //开启延长线
            if (IsExtendLine)
            {
                //画线
                this.DrawTwoPointLine(drawingContext, this._linePen, startPoint, endPoint);
            }
            else if (this._secondPoint.X < this._firstPoint.X)
            {
                //画线
                this.DrawTwoPointLine(drawingContext, this._linePen, this._firstPoint, startPoint);
            }
            else
            {
                //画线
                this.DrawTwoPointLine(drawingContext, this._linePen, this._firstPoint, endPoint);
            }

            //半直线判断日志
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, startPoint, endPoint))
            {
                // Sharing is judged on the full clipped line from startPoint to endPoint, even
                // when only the ray half is drawn.
                this.Shareable = true;
            }

            if (SettingKeyPoints)
            {
                // Handle labels sit slightly left of and below each point.
                this.DrawKeyPointIndex(drawingContext, 1, new Point(this._firstPoint.X - 5, this._firstPoint.Y + 6), this._lineBrush);
                this.DrawKeyPointIndex(drawingContext, 2, new Point(this._secondPoint.X - 5, this._secondPoint.Y + 6), this._lineBrush);
            }


            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first point at (0,0) is taken as not yet placed and never hits.
            if (this._firstPoint.X == 0 && this._firstPoint.Y == 0) return false;
            if (!IsExtendLine && HalfGraphicsIsOutArea(this._firstPoint, this._secondPoint))
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            var x1 = this._firstPoint;
            var x2 = this._secondPoint;
            var startPoint = x1;
            var endPoint = x2;

            // Uses the same clipping and direction choice as Draw, so the hit area matches what is
            // painted.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, x1, x2, ref startPoint, ref endPoint);

            if (IsExtendLine)
            {
                // Contains writes the chosen ends into the shared _lineGeometry field, so
                // afterwards that field holds the last hit-tested segment.
                this._lineGeometry.StartPoint = startPoint;
                this._lineGeometry.EndPoint = endPoint;
            }
            else if (this._secondPoint.X < this._firstPoint.X)
            {
                this._lineGeometry.StartPoint = this._firstPoint;
                this._lineGeometry.EndPoint = startPoint;
            }
            else
            {
                this._lineGeometry.StartPoint = this._firstPoint;
                this._lineGeometry.EndPoint = endPoint;
            }


            // The hit width comes from _hitTestPen, not from the visible line pen.
            return this._lineGeometry.StrokeContains(_hitTestPen, point);

        }
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle moves go through the same base helper that GraphicsLine uses.
            base.EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
