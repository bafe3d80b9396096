using System.Windows.Media;

namespace Privotec.Interface
{
    /// <summary>
    /// The base of the K-line visuals (normal, solid, American, average and area styles): each
    /// draws CandleParameter's series into itself in DoPlot.
    /// </summary>
    public abstract class CandleVisual : DrawingVisual, IPaintDrawingVisual
    {
        public CandleParameter CandleParameter { get; set; } = new CandleParameter();

        /// <summary>
        /// Scale prices as percentages of the first bar rather than as prices.
        /// </summary>
        public bool IsUsePercentage { get; set; }

        /// <summary>
        /// Draw each bar's lines one by one instead of gathering those of one colour into one geometry.
        /// </summary>
        public bool IsUseDrawLine { get; set; }

        /// <summary>
        /// The price axis is inverted: the high sits below the low on screen.
        /// </summary>
        public bool IsOverTurn { get; set; }

        /// <summary>
        /// The price a line or area style draws through.
        /// </summary>
        public Flight.Base.KLineSourcePrice SourcePrice { get; set; }

        public abstract void DoPlot();

        public virtual DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
