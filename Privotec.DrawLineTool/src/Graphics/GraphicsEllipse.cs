/*
 * Draws an ellipse inscribed in the box that its rectangle base keeps; the base supplies the box
 * and everything except the shape's geometry.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    public class GraphicsEllipse : GraphicsRectangleBase
    {
        public override int ID { get; } = (int)ToolType.Ellipse;

        public override string Name { get; } = "椭圆";

        public GraphicsEllipse() : this(0, 0, 0, 0) { }

        public GraphicsEllipse(double left, double top, double right, double bottom) : base(left, top, right, bottom)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse);
        }

        /// <summary>
        /// The ellipse touches the middle of each side of the box.
        /// </summary>
        protected override Geometry GetShapeGeometry(Rect box)
        {
            return new EllipseGeometry(box);
        }
    }
}
