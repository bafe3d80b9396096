using System.Windows;

namespace GalvoLin
{
    /// <summary>
    /// An axis of a chart: a line from Start to End in the plot's coordinates, on which each value
    /// has a position, the fraction of the way from Start to End (NaN off the axis).
    /// </summary>
    public abstract class AxisVisual : ModuleDrawingVisual
    {
        protected AxisVisual(Abstractions.AxisPosition position)
        {
            Position = position;
        }

        public Abstractions.AxisPosition Position { get; }

        public Vector Start { get; set; }

        public Vector End { get; set; }

        public abstract double GetPosition(IVariable value);

        public override ContextData DefaultData => null;

        /// <summary>
        /// The axis draws no line of its own; its values are placed by the series.
        /// </summary>
        public override void Plot()
        {
            using (RenderOpen())
            {
            }
        }
    }
}
