/*
 * Draws a dashed horizontal line and a dashed vertical line through a stored point, both spanning
 * the plot area, on a visual of their own. DrawDashedLine stores the point and whether to show it.
 * DoPlot repaints from that stored state, so a later plot keeps the guide in step with the current
 * plot area.
 */
using System.Windows;
using System.Windows.Media;
using Drawing.Abstraction.Interface;
using Privotec.DrawLineTool.UI;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// The snap guide: dashed cross lines through the point a drawing snaps to.
    /// </summary>
    public class GraphicsCixi : DrawingVisual, IPaintDrawingVisual
    {
        private readonly DrawLineChartFunction _chartFunction;
        private Point _point;
        private bool _visible;

        public GraphicsCixi(DrawLineChartFunction chartFunction)
        {
            _chartFunction = chartFunction;
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            Render();
        }

        /// <summary>
        /// Shows the guide through the point, or clears it.
        /// </summary>
        public void DrawDashedLine(Point point, bool isClear)
        {
            _point = point;
            _visible = !isClear;
            Render();
        }

        private void Render()
        {
            using (var drawingContext = RenderOpen())
            {
                // RenderOpen replaces the visual's earlier content, so leaving here with nothing
                // drawn is what clears the guide.
                if (!_visible)
                {
                    return;
                }

                var area = _chartFunction.PlotAreaData().GetPlotArea();
                var pen = Theme.Pens.CreateFrozenPen(Theme.Brushes[BrushKeys.F1], 1, DashStyles.Dash);
                drawingContext.DrawLine(pen, new Point(area.Left, _point.Y), new Point(area.Right, _point.Y));
                drawingContext.DrawLine(pen, new Point(_point.X, area.Top), new Point(_point.X, area.Bottom));
            }
        }
    }
}
