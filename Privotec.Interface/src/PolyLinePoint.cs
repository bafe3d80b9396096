using System;

namespace Privotec.Interface
{
    /// <summary>
    /// A point of a polyline series: its value, its time and its bar index. A value type: the
    /// default point (DateTime.MinValue) stands for "none", and the visuals skip points without a
    /// time.
    /// </summary>
    public struct PolyLinePoint
    {
        public PolyLinePoint(double yValue, DateTime xDateTime)
        {
            YValue = yValue;
            XDateTime = xDateTime;
            XIndex = 0;
        }

        public double YValue { get; set; }

        public DateTime XDateTime { get; set; }

        /// <summary>Bar index of the point, used in candle mode.</summary>
        public int XIndex { get; set; }
    }
}
