/*
 * A plain rectangle. The box-based parent class handles the handles, dragging, drawing and hit
 * tests, and this type supplies only a rectangular outline and its default line properties.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    public class GraphicsRectangle : GraphicsRectangleBase
    {
        public override int ID { get; } = (int)ToolType.Rectangle;

        public override string Name { get; } = "矩形";

        /// <summary>
        /// This starts with an all-zero box, which Contains treats as not yet placed.
        /// </summary>
        public GraphicsRectangle() : this(0, 0, 0, 0) { }

        public GraphicsRectangle(double left, double top, double right, double bottom) : base(left, top, right, bottom)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine);
        }

        protected override Geometry GetShapeGeometry(Rect box)
        {
            return new RectangleGeometry(box);
        }
    }
}
