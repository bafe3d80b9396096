using System;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface.Axis;
using Privotec.Interface.DataProvider;

namespace Privotec.Interface
{
    /// <summary>
    /// What a K-line visual (CandleVisual) draws and where: the series, the plot area and axes, and
    /// the pens and brushes of rising and falling bars. The chart that owns the visual fills it in.
    /// </summary>
    public class CandleParameter
    {
        public Rect plot_area;

        public CandleLineDataSet series_data;

        public DiscreteAxis<DateTime> axis_x;

        public ContinousAxis<double> axis_y;

        /// <summary>
        /// True for the chart's main series (bars placed by their index), false for an overlaid one
        /// (bars placed by their time on axis_x).
        /// </summary>
        public bool isMainCandle = true;

        /// <summary>
        /// Draw bars as lines of the pens' own width instead of bodies sized to the stick width.
        /// </summary>
        public bool auto_line_width;

        /// <summary>
        /// Decimals the average-price bars are rounded to.
        /// </summary>
        public double MinMaxDecimal = 2;

        public Pen rise_pen;

        public Pen fall_pen;

        public Pen border_rise_pen;

        public Pen border_fall_pen;

        public Pen line_rise_pen;

        public Pen line_fall_pen;

        public Pen line_pen;

        public Brush body_rise_brush;

        public Brush body_fall_brush;

        public Color area_fill_color;
    }
}
