using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// Base of the drawings defined by one to four points (_firstPoint, _secondPoint, _thirdPoint,
    /// _fourthPoint). Each point is a handle, numbered from 1, and KeyPoints mirrors them.
    /// </summary>
    public abstract class GraphicsCommon : GraphicsBase
    {
        protected Point _firstPoint;
        protected Point _secondPoint;
        protected Point _thirdPoint;
        protected Point _fourthPoint;

        /// <summary>
        /// How many of the points the drawing uses.
        /// </summary>
        protected int _pointCount;

        protected GraphicsCommon(Point start)
        {
            _pointCount = 1;
            _firstPoint = start;
            ReloadKeyPointsList();
        }

        protected GraphicsCommon(Point start, Point end)
        {
            _pointCount = 2;
            _firstPoint = start;
            _secondPoint = end;
            ReloadKeyPointsList();
        }

        protected GraphicsCommon(Point p1, Point p2, Point p3)
        {
            _pointCount = 3;
            _firstPoint = p1;
            _secondPoint = p2;
            _thirdPoint = p3;
            ReloadKeyPointsList();
        }

        protected GraphicsCommon(Point p1, Point p2, Point p3, Point p4)
        {
            _pointCount = 4;
            _firstPoint = p1;
            _secondPoint = p2;
            _thirdPoint = p3;
            _fourthPoint = p4;
            ReloadKeyPointsList();
        }

        public override int HandleCount => _pointCount;

        /// <summary>Whether the point was placed: (-1,-1) marks one still to be clicked.</summary>
        protected static bool IsPlaced(Point point)
        {
            return !(point.X == -1 && point.Y == -1);
        }

        protected Point GetPoint(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1: return _firstPoint;
                case 2: return _secondPoint;
                case 3: return _thirdPoint;
                default: return _fourthPoint;
            }
        }

        protected void SetPoint(int handleNumber, Point point)
        {
            switch (handleNumber)
            {
                case 1: _firstPoint = point; break;
                case 2: _secondPoint = point; break;
                case 3: _thirdPoint = point; break;
                case 4: _fourthPoint = point; break;
            }
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            AnchorPoint.Point = GetPoint(handleNumber);
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return handleNumber > 0 ? Cursors.SizeNWSE : HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (handleNumber < 1 || handleNumber > _pointCount)
            {
                return;
            }

            SetPoint(handleNumber, FixMousePoint(point, true));
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            var pointsX = new List<double>();
            for (int i = 1; i <= _pointCount; i++)
            {
                pointsX.Add(GetPoint(i).X);
            }

            if (!CanMove(pointsX, deltaX, true))
            {
                return;
            }

            for (int i = 1; i <= _pointCount; i++)
            {
                var p = GetPoint(i);
                SetPoint(i, new Point(p.X + deltaX, p.Y + deltaY));
            }

            ReloadKeyPointsList();
        }

        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            for (int i = 1; i <= _pointCount; i++)
            {
                KeyPoints.Add(GetPoint(i));
            }
        }

        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count < _pointCount)
            {
                return false;
            }

            for (int i = 1; i <= _pointCount; i++)
            {
                SetPoint(i, KeyPoints[i - 1]);
            }

            return true;
        }
            /// <summary>
        /// The segment between the first two points as drawn: clipped to the plot area and
        /// stretched to its edge on each side whose extension is on (both sides for IsExtendLine).
        /// </summary>
        protected void GetSegmentEnds(out Point start, out Point end)
        {
            start = _firstPoint;
            end = _secondPoint;
            if (!IsExtendLine && !IsExtendLeftLine && !IsExtendRightLine)
            {
                return;
            }

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            var left = _firstPoint;
            var right = _secondPoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref left, ref right);
            var firstIsLeft = _firstPoint.X < _secondPoint.X || (_firstPoint.X == _secondPoint.X && _firstPoint.Y <= _secondPoint.Y);
            bool extendLeft = IsExtendLine || IsExtendLeftLine;
            bool extendRight = IsExtendLine || IsExtendRightLine;
            if (firstIsLeft)
            {
                if (extendLeft) start = left;
                if (extendRight) end = right;
            }
            else
            {
                if (extendLeft) end = left;
                if (extendRight) start = right;
            }
        }

        /// <summary>
        /// Draws the line between the first two points with its extensions; it becomes shareable
        /// once it crosses the plot area.
        /// </summary>
        protected void DrawLineSegment(DrawingContext drawingContext)
        {
            GetSegmentEnds(out var start, out var end);
            if (!DrawlineUtil.IsLineCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), start, end))
            {
                return;
            }

            Shareable = true;
            DrawTwoPointLine(drawingContext, _linePen, start, end);
        }

        /// <summary>
        /// Whether the point is on the drawn segment, extensions included.
        /// </summary>
        protected bool IsLineSegementContain(Point point)
        {
            if (_firstPoint.X == 0 && _firstPoint.Y == 0 && _secondPoint.X == 0 && _secondPoint.Y == 0)
            {
                return false;
            }

            GetSegmentEnds(out var start, out var end);
            return IsContainsPoint(point, start, end);
        }

        /// <summary>
        /// The "#n" numbers and price marks of every point, each placed away from its neighbour.
        /// </summary>
        protected void DrawKeyPointIndexMark(DrawingContext drawingContext)
        {
            if (!SettingKeyPoints && IsShowTextMark != true)
            {
                return;
            }

            var digit = ChartFunction.GetDigit();
            for (int i = 1; i <= _pointCount; i++)
            {
                var other = GetPoint(i == 1 ? 2 : i - 1);
                DrawTextMark(drawingContext, i, _lineBrush, digit, GetPoint(i), other);
            }
        }

        /// <summary>Numbers the three points while their positions are being set.</summary>
        protected void DrawThreeKeyPointIndex(DrawingContext drawingContext)
        {
            if (!SettingKeyPoints)
            {
                return;
            }

            DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
            DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 5, _thirdPoint.Y + 6), _lineBrush);
        }

        /// <summary>
        /// Moves a handle; with Shift held the moved point keeps the other point's price, so the
        /// line stays horizontal.
        /// </summary>
        protected void EnableShiftMoveHandleTo(Point point, int handleNumber)
        {
            if (_pointCount > 1 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                point.Y = GetPoint(handleNumber == 1 ? 2 : 1).Y;
            }

            if (handleNumber < 1 || handleNumber > _pointCount)
            {
                return;
            }

            SetPoint(handleNumber, FixMousePoint(point, true));
            ReloadKeyPointsList();
        }

        /// <summary>
        /// A ray from start through end lies wholly outside the plot area when start is past an
        /// edge and end is no nearer to it.
        /// </summary>
        protected bool HalfGraphicsIsOutArea(Point start, Point end)
        {
            var area = ChartFunction.PlotAreaData().GetPlotArea();
            return (start.X < area.Left && end.X <= start.X)
                || (start.X > area.Right && end.X >= start.X)
                || (start.Y < area.Top && end.Y <= start.Y)
                || (start.Y > area.Bottom && end.Y >= start.Y);
        }

        /// <summary>
        /// A shape bounded by the two points lies wholly outside the plot area when both points are
        /// past the same edge.
        /// </summary>
        protected bool FixedGraphicsIsOutArea(Point first, Point second)
        {
            var area = ChartFunction.PlotAreaData().GetPlotArea();
            return (first.X < area.Left && second.X < area.Left)
                || (first.X > area.Right && second.X > area.Right)
                || (first.Y < area.Top && second.Y < area.Top)
                || (first.Y > area.Bottom && second.Y > area.Bottom);
        }

        /// <summary>
        /// Whether any point of the shape is inside the plot area; the shape is shareable then.
        /// </summary>
        protected bool IsPointInPlotArea()
        {
            for (int i = 1; i <= _pointCount; i++)
            {
                if (InPlotArea(GetPoint(i)))
                {
                    Shareable = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Whether the point is inside the plot area, where the shape can be hit.
        /// </summary>
        protected bool IsOutRange(Point point, Rect plotArea)
        {
            return plotArea.Contains(point);
        }

        /// <summary>
        /// The left and right ends of horizontal levels spanning the two points, stretched to the
        /// plot area's edges on the extended sides.
        /// </summary>
        protected void GetHorizontalExtendPoint(Point first, Point second, Rect plotArea, out double leftX, out double rightX)
        {
            leftX = Math.Min(first.X, second.X);
            rightX = Math.Max(first.X, second.X);
            if (IsExtendLeftLine || IsExtendLine)
            {
                leftX = plotArea.Left;
            }

            if (IsExtendRightLine || IsExtendLine)
            {
                rightX = plotArea.Right;
            }
        }
    }
}
