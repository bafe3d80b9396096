/*
 * Draws a segment from the first point to a filled triangular head at the second point. Nothing is
 * drawn when FixedGraphicsIsOutArea reports the points outside the area. Hit-testing covers only
 * the shaft.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A segment with an arrow head at the second point.
    /// </summary>
    public class GraphicsArrowLine : GraphicsCommon
    {
        /// <summary>
        /// The length of each side of the head, running back from the tip.
        /// </summary>
        private const double HeadLength = 12;

        public override int ID { get; } = (int)ToolType.ArrowLine;

        public override string Name { get; } = "箭头线";

        public GraphicsArrowLine() : this(new Point(), new Point()) { }

        public GraphicsArrowLine(Point start, Point end) : base(start, end)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }

            Shareable = true;
            DrawTwoPointLine(drawingContext, _linePen, _firstPoint, _secondPoint);
            var angle = Math.Atan2(_secondPoint.Y - _firstPoint.Y, _secondPoint.X - _firstPoint.X);
            var head = new PathFigure { StartPoint = _secondPoint, IsClosed = true, IsFilled = true };
            // The head's corners sit HeadLength back from the tip, each turned π/7 off the shaft.
            // For a shaft pointing right (angle 0), the corners are about (tip.X − 10.81, tip.Y ±
            // 5.21).
            head.Segments.Add(new LineSegment(new Point(_secondPoint.X - HeadLength * Math.Cos(angle - Math.PI / 7), _secondPoint.Y - HeadLength * Math.Sin(angle - Math.PI / 7)), true));
            head.Segments.Add(new LineSegment(new Point(_secondPoint.X - HeadLength * Math.Cos(angle + Math.PI / 7), _secondPoint.Y - HeadLength * Math.Sin(angle + Math.PI / 7)), true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(head);
            // The head is filled with the line brush and outlined with _solidPen rather than
            // _linePen.
            drawingContext.DrawGeometry(_lineBrush, _solidPen, geometry);
            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // The head is not tested, so a click on it alone misses the line.
            return IsContainsPoint(point, _firstPoint, _secondPoint);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
