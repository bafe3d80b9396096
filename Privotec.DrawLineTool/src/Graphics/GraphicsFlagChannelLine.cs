/*
 * Draws a flag from four points. The pole runs from the first point to the second, the upper edge
 * from the second to the third, and a parallel edge from the fourth. The quadrilateral between the
 * two edges is filled when the background is visible. Points three and four start at (-1,-1), and
 * each part appears only once the points it needs are placed. Contains tests the same three
 * strokes.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A flag: the pole from the first point to the second, the flag's edge from the second to the
    /// third and its parallel through the fourth, the flag filled with the background.
    /// </summary>
    public class GraphicsFlagChannelLine : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.FlagChannelLine;

        public override string Name { get; } = "旗型通道线";

        public GraphicsFlagChannelLine() : this(new Point(), new Point(), new Point(-1, -1), new Point(-1, -1)) { }

        public GraphicsFlagChannelLine(Point first, Point second, Point third, Point fourth) : base(first, second, third, fourth)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel);
        }

        /// <summary>The far corner of the flag: the fourth point moved along the flag's edge.</summary>
        private Point FarCorner => _fourthPoint + (_thirdPoint - _secondPoint);

        public override void Draw(DrawingContext drawingContext)
        {
            // Drawing is skipped when the pole lies wholly past one plot edge and the upper edge,
            // if placed, does too; the parallel edge is not considered.
            if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint) && (!IsPlaced(_thirdPoint) || FixedGraphicsIsOutArea(_secondPoint, _thirdPoint)))
            {
                return;
            }

            Shareable = true;
            DrawTwoPointLine(drawingContext, _linePen, _firstPoint, _secondPoint);
            if (IsPlaced(_thirdPoint))
            {
                DrawTwoPointLine(drawingContext, _linePen, _secondPoint, _thirdPoint);
            }

            if (IsPlaced(_fourthPoint))
            {
                // The figure runs through the second point, the third, the far corner and the
                // fourth. Its segments are unstroked, so the figure supplies only the fill and the
                // outline comes from the separate lines. For example, second (10,10), third
                // (30,20) and fourth (10,40) put the far corner at (30,50).
                var figure = new PathFigure { StartPoint = _secondPoint, IsClosed = true, IsFilled = true };
                figure.Segments.Add(new LineSegment(_thirdPoint, false));
                figure.Segments.Add(new LineSegment(FarCorner, false));
                figure.Segments.Add(new LineSegment(_fourthPoint, false));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                if (BackgroundVisible)
                {
                    drawingContext.DrawGeometry(_backgroundBrush, null, geometry);
                }

                DrawTwoPointLine(drawingContext, _linePen, _fourthPoint, FarCorner);
            }

            // While points are being set, each of the four points gets its number, placed 5 pixels
            // left of and 6 below the point.
            if (SettingKeyPoints)
            {
                for (int i = 1; i <= 4; i++)
                {
                    var p = GetPoint(i);
                    DrawKeyPointIndex(drawingContext, i, new Point(p.X - 5, p.Y + 6), _lineBrush);
                }
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return IsContainsPoint(point, _firstPoint, _secondPoint)
                || (IsPlaced(_thirdPoint) && IsContainsPoint(point, _secondPoint, _thirdPoint))
                || (IsPlaced(_fourthPoint) && IsContainsPoint(point, _fourthPoint, FarCorner));
        }
    }
}
