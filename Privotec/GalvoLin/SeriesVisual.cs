using System.Windows;
using System.Windows.Media;
using GalvoLin.Abstractions;

namespace GalvoLin
{
    /// <summary>
    /// A data series drawn on a chart: it belongs to a chart (Assembly), is found there by Id
    /// (which maps it to its axes), draws inside PlotArea with its brush (BrushKey) from its data
    /// (VisualData), and draws nothing while disabled.
    /// </summary>
    public abstract class SeriesVisual : ModuleDrawingVisual, IVisualControllable, ILocatable
    {
        public int Id { get; set; }

        /// <summary>
        /// The chart the series is part of.
        /// </summary>
        public object Assembly { get; set; }

        public object VisualData { get; set; }

        /// <summary>
        /// The theme brush key of the series' line.
        /// </summary>
        public string BrushKey { get; set; }

        public bool IsVisualEnable { get; set; } = true;

        public Rect PlotArea { get; set; }

        public Vector Offset { get; set; }

        /// <summary>
        /// A series draws only the data it is given.
        /// </summary>
        public override ContextData DefaultData => null;

        public abstract void PlotToDc(DrawingContext dc);

        public override void Plot()
        {
            using (var dc = RenderOpen())
            {
                if (IsVisualEnable)
                {
                    PlotToDc(dc);
                }
            }
        }

        public void Clear()
        {
            using (RenderOpen())
            {
            }
        }
    }
}
