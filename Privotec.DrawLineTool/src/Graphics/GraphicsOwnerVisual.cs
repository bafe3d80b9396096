using System.Windows.Media;
using Drawing.Abstraction.Interface;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// The chart visual that holds every drawing of one chart function: each redraw paints the
    /// visible drawings of its GraphicsList in order.
    /// </summary>
    public class GraphicsOwnerVisual : DrawingVisual, IPaintDrawingVisual
    {
        private readonly DrawLineChartFunction _chartFunction;

        public GraphicsOwnerVisual(DrawLineChartFunction chartFunction)
        {
            _chartFunction = chartFunction;
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawAllVisual();
        }

        /// <summary>
        /// Paints all drawings; after a colour change each rebuilds its brushes and pens first.
        /// </summary>
        public void DrawAllVisual(bool changeColor = false)
        {
            using (var drawingContext = RenderOpen())
            {
                foreach (var graphic in _chartFunction.GraphicsList.ToArray())
                {
                    if (graphic == null || !graphic.IsVisible || !graphic.CanDraw)
                    {
                        continue;
                    }

                    if (changeColor)
                    {
                        graphic.UpdateBrushPen();
                    }

                    graphic.Draw(drawingContext);
                }
            }
        }
    }
}
