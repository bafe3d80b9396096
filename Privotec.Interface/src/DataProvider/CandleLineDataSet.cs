/*
 * Holds the candles of one chart series in a public list and derives the series' price range from
 * them, skipping candles whose high or low is NaN. It also carries drawing settings for stick
 * width, stick spacing and left margin, plus a previous-close value. Clear empties the list, after
 * which is_empty is true and both range properties return NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.Interface.DataProvider
{
    public class CandleLineDataSet : SeriesDataSet
    {
        /// <summary>
        /// Public and mutable; highest and lowest rescan it on every read.
        /// </summary>
        public List<CandlePoint> points = new List<CandlePoint>();

        public bool is_empty
        {
            get { return points.Count == 0; }
        }

        public override void Clear()
        {
            points.Clear();
        }

        public double highest
        {
            get
            {
                if (points.Count <= 0)
                {
                    return double.NaN;
                }
                // NaN highs are mapped to double.MinValue so Max passes over them; for highs 3,
                // NaN, 5 the result is 5.
                double max = points.Max(cp => double.IsNaN(cp.high) ? double.MinValue : cp.high);
                //所有 high 都是 NaN，返回 NaN
                if (max == double.MinValue)
                {
                    return double.NaN;
                }

                return max;
            }
        }

        public double lowest
        {
            get
            {
                if (points.Count <= 0)
                {
                    return double.NaN;
                }
                // 与 highest 对称：用 MaxValue 作为 NaN 哨兵，所有 low 都是 NaN 时返回 NaN
                double min = points.Min(cp => double.IsNaN(cp.low) ? double.MaxValue : cp.low);
                if (min == double.MaxValue)
                {
                    return double.NaN;
                }

                return min;
            }
        }

        public double stickWidth { get; set; } = 5.0;

        public double stickInterval { get; set; } = 2.0;

        public double leftDefaultMargin { get; set; } = 3.0;

        public double pre_close = 0.0;
    }

    public class CandlePoint
    {
        /// <summary>
        /// The parameters come in high, low, open, close order; sourcePrice is not set here and
        /// stays 0 until assigned.
        /// </summary>
        public CandlePoint(DateTime date_time, double high, double low, double open, double close)
        {
            this.date_time = date_time;
            this.high      = high;
            this.open      = open;
            this.low       = low;
            this.close     = close;
        }

        public DateTime date_time;

        public double high;
        public double open;
        public double low;
        public double close;
        public double sourcePrice;
    }
}
