/*
 * Draws a plain two-point segment whose drawing, hit test and handle moves all go to shared
 * GraphicsCommon helpers, with extension past either end switched by flags. The style defaults and
 * both extension flags come from the Line entry of the default line properties.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    public class GraphicsLine : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.Line;

        public override string Name { get; } = "线段";

        public GraphicsLine() : this(new Point(), new Point()) { }

        public GraphicsLine(Point start, Point end) : base(start, end)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.DashLineType;

            // The left and right flags are read separately, so a segment can extend to one side
            // only.
            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsExtendRightLine;
        }

        /// <summary>
        /// Segment drawing, extension and handle labels come from the shared base helpers,
        /// following the extension flags set in the constructor.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            DrawLineSegment(drawingContext);

            this.DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // Hit testing is left entirely to the base segment helper.
            return this.IsLineSegementContain(point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle moves go through the same base helper that GraphicsHalfLine uses.
            base.EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
