/*
 * Groups the data providers for each chart kind behind one interface and defines the candle series
 * data they exchange. CandleLineDataSet holds the bars plus drawing geometry and computes its
 * highest and lowest prices on demand, ignoring NaN entries. FloatWindowDataSet carries the fixed
 * values of one row, plus an optional dictionary of extra fields that is created on first write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Core;

namespace Drawing.Abstraction.Interface
{
    /// <summary>
    /// 扩展数据的接口
    /// </summary>
    public interface IOuterDataProvider
    {
        ITrendOuterDataProvider TrendDataCollection { get; set; }
        ICandleOuterDataProvider CandleDataCollection { get; set; }
        ITickOuterDataProvider TickDataCollection { get; set;}
        IIndicatorOuterDataProvider IndicatorCollection { get; set; }
        IBaseOuterDataProvider CurDataCollection { get; }
        bool IsTrend { get; }
        bool IsCandle { get; }
        bool IsTick { get; }
    }

    public class CandleLineDataSet : SeriesDataSet
    {
        public bool is_empty
        {
            get
            {
                return this.points.Count == 0;
            }
        }

        public List<CandlePoint> points = new List<CandlePoint>();

        public double pre_close; //前收

        /// <summary>
        /// KLINE的蜡烛宽度
        /// </summary>
        public double stickWidth { get; set; } = 5;

        /// <summary>
        /// 蜡烛间隔
        /// </summary>
        public double stickInterval { get; set; } = 2;

        public double leftDefaultMargin { get; set; } = 3;

        /// <summary>
        /// Empties only the bars; pre_close and the geometry values keep their current settings.
        /// </summary>
        public override void Clear()
        {
            this.points.Clear();
        }

        public double highest
        {
            get
            {
                if (points.Count <= 0)
                {
                    return double.NaN;
                }
                
                // NaN highs become double.MinValue so Max skips them: highs of NaN, 12 and 15 give
                // 15, and if every high is NaN the sentinel survives and the result is NaN.
                double max = points.Max(
                    (CandlePoint cp) => 
                {
                    return (double.IsNaN(cp.high)) ? double.MinValue : cp.high;
                });

                return (max == double.MinValue) ? double.NaN : max;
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

                // Mirror of highest, with double.MaxValue as the sentinel for NaN lows.
                double min = points.Min(
                    (CandlePoint cp) =>
                    {
                        return (double.IsNaN(cp.low)) ? double.MaxValue : cp.low;
                    });
                return (min == double.MaxValue) ? double.NaN : min; 
            }
        }
    }

    public class CandlePoint
    {
        public CandlePoint(DateTime date_time, double high, double low, double open, double close)
        {
            this.date_time = date_time;
            this.high = high;
            this.low = low;
            this.open = open;
            this.close = close;
        }

        /// <summary>
        /// The constructor does not set this field, so it stays 0 until assigned.
        /// </summary>
        public double sourcePrice;

        public DateTime date_time;
        public double high;
        public double open;
        public double low;
        public double close;
    }

   
    public class FloatWindowDataSet
    {
        //显示项
        public DateTime date_time;
        public double lastest_price;
        public double rise_and_fall;
        public double rise_precent;
        public double average_price;
        public double position;
        public double sum_transaction_volume;
        public double sum_transaction_amount;
        public double transaction_volume;
        public double transaction_amount;

        //可扩展的数据
        private Dictionary<Field, FieldValue> _extra_data;

        /// <summary>
        /// Creates the dictionary on first use, overwrites an existing key, and returns this so
        /// calls can be chained.
        /// </summary>
        public FloatWindowDataSet set_extra_data(Field key, FieldValue value)
        {
            if (_extra_data == null)
            {
                _extra_data = new Dictionary<Field, FieldValue>();
            }
            _extra_data[key] = value;
            return this;
        }

        /// <summary>
        /// Returns FieldValue.bad_value both when nothing has ever been stored and when the key is
        /// absent.
        /// </summary>
        public FieldValue get_extra_data(Field key)
        {
            FieldValue value;
            if (_extra_data == null || !_extra_data.TryGetValue(key, out value))
            {
                return FieldValue.bad_value;
            }
            return value;
        }
    }

    /// <summary>
    /// Common base that lets series data of any kind be cleared through one call.
    /// </summary>
    public abstract class SeriesDataSet
    {
        public abstract void Clear();
    }
}
