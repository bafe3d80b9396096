/*
 * Draws a two-line channel. The first line is the infinite line through the first two points,
 * clipped to the plot area, and the second runs through the third point with the first line's
 * slope. Draw and Contains rebuild both lines from the three points on every call, so moving any
 * point reshapes the channel. Either line crossing the plot area makes the drawing shareable.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    public class GraphicsParallelLine : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.ParallelLine;

        public override string Name => "平行线";

        /// <summary>
        /// A third point of (-1,-1) means the parallel line is not placed yet, and Draw only draws
        /// the first line.
        /// </summary>
        public GraphicsParallelLine() : this(new Point(), new Point(), new Point(-1, -1)) { }

        public GraphicsParallelLine(Point point1, Point point2, Point point3) : base(point1, point2, point3)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.DashLineType;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var startPoint = this._firstPoint;
            var endPoint = this._secondPoint;

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            // startPoint and endPoint are replaced by the points where the line through the first
            // two points meets the plot edges.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, this._firstPoint, this._secondPoint, ref startPoint, ref endPoint);
            this.DrawTwoPointLine(drawingContext, _linePen, startPoint, endPoint);

            //日志需记录
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, startPoint, endPoint))
            {
                this.Shareable = true;
            }

            // 如果第三个点不为-1，则画另一条线
            if (this._thirdPoint.X != -1 && this._thirdPoint.Y != -1)
            {
                // The third point counts as placed only when neither coordinate is -1, so the
                // default (-1,-1) leaves only the first line drawn.
                var startPoint1 = this._firstPoint;
                // The slope is taken as an absolute value, so its sign is dropped before
                // GetSeglineByOnePointAndK. Example: (0,100) and (50,0) give |100 / -50| = 2.
                // Equal X values make this double division infinite, or NaN when the two points
                // coincide.
                var x1 = this._secondPoint;

                //直线的斜率
                var slope = System.Math.Abs((startPoint1.Y - x1.Y) / (startPoint1.X - x1.X));

                // The second line goes through the third point with that slope, clipped to the
                // plot area.
                DrawlineUtil.GetSeglineByOnePointAndK(plotArea, slope, this._thirdPoint, ref startPoint1, ref x1);
                this.DrawTwoPointLine(drawingContext, _linePen, startPoint1, x1);

                if (DrawlineUtil.IsLineCrossPlotArea(plotArea, startPoint1, x1))
                {
                    this.Shareable = true;
                }
            }

            // Key point labels for all three handles are drawn after both lines.
            this.DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            if (this._firstPoint.X == 0 && this._firstPoint.Y == 0) return false;

            var x1 = this._firstPoint;
            var x2 = this._secondPoint;
            var startPoint = x1;
            var endPoint = x2;

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            DrawlineUtil.GetSeglineByTwoPoints(plotArea, this._firstPoint, this._secondPoint, ref startPoint, ref endPoint);

            // The first line is tested before the second, so a point on both lines returns here.
            if (IsContainsPoint(point, startPoint, endPoint))
            {
                return true;
            }

            var firstStart = this._firstPoint;
            var firstEnd = this._secondPoint;
            //直线的斜率(不关心方向)
            var lineK = System.Math.Abs((firstStart.Y - firstEnd.Y) / (firstStart.X - firstEnd.X));

            // Hit-testing the second line runs even while the third point is still at (-1,-1).
            DrawlineUtil.GetSeglineByOnePointAndK(plotArea, lineK, this._thirdPoint, ref firstStart, ref firstEnd);

            // _lineGeometry is left holding the second line's ends, while the result itself comes
            // from IsContainsPoint.
            this._lineGeometry.StartPoint = firstStart;
            this._lineGeometry.EndPoint = firstEnd;

            return IsContainsPoint(point, firstStart, firstEnd);
        }
    }
}
