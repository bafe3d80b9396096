/*
 * Keeps a shape's box as four edge coordinates and routes every edit through them. Handle drags
 * and whole-shape drags change the edges and then rebuild the two key points, and ReSetKeyPoints
 * copies edited key points back into the edges. Drawing and hit testing both take the outline from
 * GetShapeGeometry, so a subclass only has to supply that geometry for a box. The edges are not
 * kept in order, so after a drag left may exceed right.
 */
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
    /// Base of the shapes drawn in a box (rectangle, ellipse). Eight handles go round the box
    /// from the top-left corner: 1 top-left, 2 top middle, 3 top-right, 4 right middle,
    /// 5 bottom-right, 6 bottom middle, 7 bottom-left, 8 left middle. The key points are the
    /// top-left and bottom-right corners.
    /// </summary>
    public abstract class GraphicsRectangleBase : GraphicsBase
    {
        /// <summary>
        /// These are in the same coordinates as the mouse points given to MoveHandleTo. Dragging
        /// one edge past its opposite leaves them crossed, and any Rect built from two corners
        /// still spans both.
        /// </summary>
        protected double _rectangleLeft;
        protected double _rectangleTop;
        protected double _rectangleRight;
        protected double _rectangleBottom;

        protected GraphicsRectangleBase(double left, double top, double right, double bottom)
        {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;
            // The key points are rebuilt here so that KeyPoints matches the edges from the start.
            ReloadKeyPointsList();
        }

        /// <summary>The box with its edges in screen order.</summary>
        public Rect TargetRectangle => new Rect(new Point(_rectangleLeft, _rectangleTop), new Point(_rectangleRight, _rectangleBottom));

        public override int HandleCount => 8;

        /// <summary>
        /// Starts at the top-left corner and changes only the coordinates in which a handle
        /// differs, so handle 1 and any number outside 2–8 stay top-left. Example: left 10, right
        /// 50, top 20, bottom 60 puts handle 4 at (50, 40).
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            double xCenter = (_rectangleRight + _rectangleLeft) / 2;
            double yCenter = (_rectangleBottom + _rectangleTop) / 2;
            double x = _rectangleLeft;
            double y = _rectangleTop;
            switch (handleNumber)
            {
                case 2: x = xCenter; break;
                case 3: x = _rectangleRight; break;
                case 4: x = _rectangleRight; y = yCenter; break;
                case 5: x = _rectangleRight; y = _rectangleBottom; break;
                case 6: x = xCenter; y = _rectangleBottom; break;
                case 7: y = _rectangleBottom; break;
                case 8: y = yCenter; break;
            }

            AnchorPoint.Point = new Point(x, y);
            // Only corners 1 and 5 are flagged, matching the two corners that ReloadKeyPointsList
            // stores.
            AnchorPoint.IsKeyPoint = handleNumber == 1 || handleNumber == 5;
            return AnchorPoint;
        }

        /// <summary>
        /// Corners on the same diagonal share a diagonal cursor, and the middle handles get a
        /// vertical or horizontal cursor. An unknown handle number gets the default cursor.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 5:
                    return Cursors.SizeNWSE;
                case 3:
                case 7:
                    return Cursors.SizeNESW;
                case 2:
                case 6:
                    return Cursors.SizeNS;
                case 4:
                case 8:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// Each handle moves only the edges it touches: a corner sets one x edge and one y edge,
        /// and a middle handle sets one edge. Example: dragging handle 4 left of the left edge
        /// makes _rectangleRight smaller than _rectangleLeft, and the shape is drawn flipped.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);
            switch (handleNumber)
            {
                case 1: _rectangleLeft = point.X; _rectangleTop = point.Y; break;
                case 2: _rectangleTop = point.Y; break;
                case 3: _rectangleRight = point.X; _rectangleTop = point.Y; break;
                case 4: _rectangleRight = point.X; break;
                case 5: _rectangleRight = point.X; _rectangleBottom = point.Y; break;
                case 6: _rectangleBottom = point.Y; break;
                case 7: _rectangleLeft = point.X; _rectangleBottom = point.Y; break;
                case 8: _rectangleLeft = point.X; break;
            }

            // Rebuilding here keeps KeyPoints in step after every handle move.
            ReloadKeyPointsList();
        }

        /// <summary>
        /// All four edges move by the same deltas, so the size is kept. If CanMove rejects the x
        /// delta for the left and right edges, the whole move is refused and the y delta is not
        /// applied either.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            if (!CanMove(new List<double> { _rectangleLeft, _rectangleRight }, deltaX, true))
            {
                return;
            }

            _rectangleLeft += deltaX;
            _rectangleRight += deltaX;
            _rectangleTop += deltaY;
            _rectangleBottom += deltaY;
            ReloadKeyPointsList();
        }

        public override void ReloadKeyPointsList()
        {
            // The top-left corner goes first and the bottom-right second, the order that
            // ReSetKeyPoints reads back.
            KeyPoints.Clear();
            KeyPoints.Add(new Point(_rectangleLeft, _rectangleTop));
            KeyPoints.Add(new Point(_rectangleRight, _rectangleBottom));
        }

        /// <summary>
        /// This is the inverse of ReloadKeyPointsList. With fewer than two key points the edges are
        /// left unchanged and it returns false.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count < 2)
            {
                return false;
            }

            _rectangleLeft = KeyPoints[0].X;
            _rectangleTop = KeyPoints[0].Y;
            _rectangleRight = KeyPoints[1].X;
            _rectangleBottom = KeyPoints[1].Y;
            return true;
        }

        /// <summary>The outline of the shape in the box, for drawing and hit tests.</summary>
        protected abstract Geometry GetShapeGeometry(Rect box);

        public override void Draw(DrawingContext drawingContext)
        {
            var box = TargetRectangle;
            // A box outside the plot area returns here, so neither Shareable nor base.Draw is
            // reached.
            if (!DrawlineUtil.IsRectCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), box))
            {
                return;
            }

            Shareable = true;
            // The fill is drawn only when BackgroundVisible is set. The outline always uses
            // _linePen.
            drawingContext.DrawGeometry(BackgroundVisible ? _backgroundBrush : null, _linePen, GetShapeGeometry(box));
            if (SettingKeyPoints)
            {
                // The index labels sit just above-left of the top-left corner and below the
                // bottom-right corner of the spanned box.
                DrawKeyPointIndex(drawingContext, 1, new Point(box.Left - 5, box.Top - 20), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(box.Right - 5, box.Bottom + 6), _lineBrush);
            }

            base.Draw(drawingContext);
        }

        /// <summary>
        /// A shape with a visible fill, or a selected one, is hit anywhere inside; otherwise only
        /// near its outline.
        /// </summary>
        public override bool Contains(Point point)
        {
            // An all-zero box, as the parameterless GraphicsRectangle constructor creates, never
            // counts as hit.
            if (_rectangleLeft == 0 && _rectangleTop == 0 && _rectangleRight == 0 && _rectangleBottom == 0)
            {
                return false;
            }

            var geometry = GetShapeGeometry(TargetRectangle);
            // The stroke test uses _hitTestPen, so that pen's thickness sets how close to the
            // outline a point must be.
            return (BackgroundVisible || IsSelected) ? geometry.FillContains(point) || geometry.StrokeContains(_hitTestPen, point) : geometry.StrokeContains(_hitTestPen, point);
        }
    }
}
