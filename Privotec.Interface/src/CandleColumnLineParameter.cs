using System.Collections.Generic;
using System.Windows;
using Privotec.Interface.Axis;

namespace Privotec.Interface
{
    /// <summary>
    /// What a column visual (volume bars, candle columns) draws and where: its series, the plot
    /// area and axes, the bar layout and the default line width. The chart that owns the visual
    /// fills it in.
    /// </summary>
    public class CandleColumnLineParameter
    {
        public Rect plot_area;

        public List<ColumnDataSet> seriesDatas;

        public TimeAxis axis_x;

        public NumericAxis axis_y;

        /// <summary>Width of a column for series that give none (a negative LineWidth).</summary>
        public double LineWidth = 1;

        public double stickWidth;

        public double stickInterval;

        public double leftDefaultMargin;
    }
}
