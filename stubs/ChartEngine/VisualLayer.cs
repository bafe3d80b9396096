// Stand-in part of the chart engine: the layer that shows the drawing visuals a chart function adds to
// its chart (AdjustVisuals).
using System.Windows;
using System.Windows.Media;

namespace ChartEngine
{
    public class VisualLayer : FrameworkElement
    {
        private readonly VisualCollection _visuals;

        public VisualLayer()
        {
            _visuals = new VisualCollection(this);
            IsHitTestVisible = false;
        }

        public void Add(Visual visual)
        {
            if (visual != null && !_visuals.Contains(visual))
            {
                _visuals.Add(visual);
            }
        }

        public void Remove(Visual visual) => _visuals.Remove(visual);

        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index) => _visuals[index];
    }
}
