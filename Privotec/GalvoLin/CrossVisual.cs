using System.Windows;
using System.Windows.Media;

namespace GalvoLin
{
    /// <summary>
    /// The chart's cross-hair: a horizontal and a vertical line through Pointer across PlotArea;
    /// nothing while Pointer is null.
    /// </summary>
    public class CrossVisual : ModuleDrawingVisual
    {
        public Point? Pointer { get; set; }

        public Rect PlotArea { get; set; }

        public Pen CrossPen { get; set; } = new Pen(Brushes.Gray, 1);

        public override ContextData DefaultData => null;

        public override void Plot()
        {
            using (var dc = RenderOpen())
            {
                if (Pointer is Point p && PlotArea.Contains(p))
                {
                    dc.DrawLine(CrossPen, new Point(PlotArea.Left, p.Y), new Point(PlotArea.Right, p.Y));
                    dc.DrawLine(CrossPen, new Point(p.X, PlotArea.Top), new Point(p.X, PlotArea.Bottom));
                }
            }
        }
    }
}
