using System.Collections.Generic;
using System.Windows.Media;

namespace Privotec.Interface
{
    /// <summary>
    /// A series of columns, each from a begin to an end value at a time, drawn with one pen.
    /// </summary>
    public class ColumnDataSet
    {
        public List<ColumnPonit> points = new List<ColumnPonit>();

        /// <summary>Column width; negative: the parameter's LineWidth.</summary>
        public double LineWidth = -1;

        /// <summary>Placed as candle bodies on the bar layout; otherwise volume lines spread over the axis.</summary>
        public bool IsCandle;

        /// <summary>Columns filled with the pen's brush rather than hollow.</summary>
        public bool isFill;

        public Pen pen;
    }
}
