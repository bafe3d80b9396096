using System.Windows;
using System.Windows.Media;
using Privotec.Interface.Axis;

namespace Privotec.Interface
{
    /// <summary>
    /// What a polyline visual draws and where: the series, the plot area and axes, the bar layout
    /// of candle mode, and the pen and the fill under a trend line. The chart that owns the
    /// visual fills it in.
    /// </summary>
    public class PolylineParameter
    {
        public Rect plot_area;

        public PolyLineDataSet series_data;

        public TimeAxis axis_x;

        public NumericAxis axis_y;

        /// <summary>
        /// Points placed by their bar index (stick layout) rather than by their time on axis_x.
        /// </summary>
        public bool isCandle;

        public double stickWidth;

        public double stickInterval;

        public double leftDefaultMargin;

        /// <summary>A trend (intraday) line: drawn only when isShowTrend, with the area under it filled.</summary>
        public bool isTrend;

        public bool isShowTrend;

        /// <summary>A missing value joins its neighbours instead of breaking the line.</summary>
        public bool IsSkipNaNPoint;

        public Pen series_pen;

        /// <summary>Fill under a trend line: a gradient of trendLinearBrushColor at opacity, or trendFillBrush.</summary>
        public bool IsTrendLinearBrush;

        public double opacity = 1;

        public Color trendLinearBrushColor;

        public Brush trendFillBrush;
    }
}
