/*
 * Maps double values on a vertical axis to and from a 0 to 1 position ratio, in linear, log10 or
 * percentage-change mode chosen by axisYType. ConvertValueToRatio and ConvertRatioToValue are the
 * two directions, and ConvertRatioToPrice undoes the log or percentage transform after the latter.
 * Ranges come from SetSingleRange, and percentRange comes from SetSinglePercentRange, which must
 * run before a ratio is asked for with IsUsePercentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.Interface.Axis
{
    public class NumericAxis : ContinousAxis<double>
    {
        public YAxisValueType axisYType;
        /// <summary>
        /// 百分比比较的时候的基准
        /// </summary>
        public double baseValueForPercent;

        /// <summary>
        /// When true, the conversions flip the ratio to 1 minus ratio, so ratio 0 maps to the
        /// range's max.
        /// </summary>
        public bool NeedOverTurn = false;

        /// <summary>
        /// 通过比率计算值，用于计算Y轴坐标的值
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public override double ConvertRatioToValue(double ratio)
        {
            if (NeedOverTurn)
            {
                ratio = 1 - ratio;
            }
            if (ranges.Count == 0)
            {
                return 0;
            }
            double begin = ranges[0].min;
            double end = ranges[ranges.Count - 1].max;
            // Ratios within 0.0001 of 0 or 1 snap exactly to the first range's min or the last
            // range's max.
            if (ratio < 0.0001 && ratio > -0.0001)
            {
                return begin;
            }
            if (ratio < 1.0001 && ratio > 0.9999)
            {
                return end;
            }

            // One range is linear: min 10, max 20 and ratio 0.25 give 10 + 10 × 0.25 = 12.5.
            if (ranges.Count == 1)
            {
                var range = ranges.First();
                double high = range.max;
                double low = range.min;
                double addValue = (high - low) * ratio;
                return low + addValue;
            }
            else if (ranges.Count > 1)
            {
                // Several ranges share the ratio in proportion to their spans.
                double totalDistance = 0;
                List<double> distances = new List<double>();
                foreach (var range in ranges)
                {
                    double low = range.min;
                    double high = range.max;
                    double distance = high - low;
                    totalDistance += distance;
                    distances.Add(distance);
                }
                double innerPercent = 0;
                double innerFrom = 0;
                double innerTo = 0;
                int colCount = 0;
                int rangeIndex = 0;
                foreach (double distance in distances)
                {
                    double percent = distance / totalDistance;
                    innerTo = innerFrom + percent;
                    // The segment is found by cumulative share, then the spans before it are
                    // subtracted. For [0,10] and [20,30], ratio 0.75 lands in the second segment:
                    // 20 × 0.75 = 15, minus 10 is 5, giving 20 + 5 = 25.
                    if (ratio > innerFrom && ratio <= innerTo)
                    {
                        double adjustRatio = totalDistance * ratio;
                        while (colCount > 0)
                        {
                            adjustRatio -= distances[colCount - 1];
                            colCount--;
                        }
                        return ranges[rangeIndex].min + adjustRatio;
                    }
                    else
                    {
                        innerFrom = innerFrom + percent;
                        colCount++;
                        rangeIndex++;
                    }
                }
            }
            // Reached when no segment holds the ratio, such as a ratio outside 0 to 1.
            return 0;
        }

        /// <summary>
        /// 同屏上不同价格比较
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public double ConvertRatioToPrice(double ratio)
        {
            // Percentage axes hold the fractional change from baseValueForPercent, so base 50 and
            // value 0.1 give 50 + 0.1 × 50 = 55. Logarithm axes hold log10 of prices.
            if (axisYType == YAxisValueType.Percentage)
            {
                return ConvertRatioToValue(ratio) * Math.Abs(baseValueForPercent) + baseValueForPercent;
            }
            else if (axisYType == YAxisValueType.Logarithm)
            {
                return Math.Pow(10, ConvertRatioToValue(ratio));
            }
            else
            {
                return ConvertRatioToValue(ratio);
            }
        }

        /// <summary>
        /// 设置百分比的range，以百分比base的形式存储的
        /// </summary>
        /// <param name="minPercentY"></param>
        /// <param name="maxPercentY"></param>
        public void SetSinglePercentRange(double minPercentY, double maxPercentY)
        {
            // Sets only percentRange, which ConvertValueToRatio reads when IsUsePercentage is set;
            // the ranges list is left as it is.
            this.percentRange = new AxisRange<double>(minPercentY, maxPercentY);
        }

        public override bool SetSingleRange(double begin, double end)
        {
            ranges.Clear();
            AxisRange<double> range = new AxisRange<double>(begin, end);
            ranges.Add(range);
            bool changed = false;
            if (lastRange == null)
            {
                changed = true;
            }
            else if (!range.min.Equals(lastRange.min) || !range.max.Equals(lastRange.max))
            {
                changed = true;
            }
            // A first range with a NaN or infinite bound, a begin of double.MaxValue or an end of
            // double.MinValue reports no change, yet it is still kept as lastRange for the next
            // comparison.
            if ((double.IsNaN(begin) || double.IsNaN(end) || double.IsInfinity(begin) || double.IsInfinity(end) || begin == double.MaxValue || end == double.MinValue) && lastRange == null)
            {
                changed = false;
            }
            lastRange = range;
            return changed;
        }

        /// <summary>
        /// Gives the first range's bounds and true, or zeros and false when no range is set.
        /// </summary>
        public bool GetRange(out double begin, out double end)
        {
            begin = 0;
            end = 0;
            if (ranges.Count > 0)
            {
                begin = ranges[0].min;
                end = ranges[0].max;
                return true;
            }
            return false;
        }

        public override double ConvertValueToRatio(double value, double baseValue = double.NaN, bool IsUsePercentage = false)
        {
            // Percentage mode places the fractional change from the base within the first range:
            // base 100, value 110 and range [-0.2, 0.2] give (0.1 + 0.2) / 0.4 = 0.75.
            if (axisYType == YAxisValueType.Percentage)
            {
                // A NaN base falls back to baseValueForPercent, and 0 is returned if that is NaN
                // too.
                if (double.IsNaN(baseValue))
                {
                    baseValue = this.baseValueForPercent;
                }
                if (double.IsNaN(baseValue))
                {
                    return 0;
                }
                double ratio = ((value - baseValue) / Math.Abs(baseValue) - ranges[0].min) / (ranges[0].max - ranges[0].min);
                if (NeedOverTurn)
                {
                    return 1 - ratio;
                }
                else
                {
                    return ratio;
                }
            }
            else
            {
                // IsUsePercentage on another axis type measures the change against percentRange
                // instead of ranges.
                if (IsUsePercentage)
                {
                    if (double.IsNaN(baseValue))
                    {
                        baseValue = this.baseValueForPercent;
                    }
                    if (double.IsNaN(baseValue))
                    {
                        return 0;
                    }
                    double percent = (value - baseValue) / Math.Abs(baseValue);

                    if (NeedOverTurn)
                    {
                        return ((this.percentRange.max - percent) / (percentRange.max - percentRange.min));
                    }
                    return ((percent - percentRange.min) / (percentRange.max - percentRange.min));
                }
                if (axisYType == YAxisValueType.Logarithm)
                {
                    value = Math.Log10(value);
                }
                double totalDistance = 0;
                double addValue = 0;
                int colCount = 0;
                // Only the first range counts: value 15 in [10, 20] gives (15 - 10) / 10 = 0.5,
                // with log10 applied first on logarithm axes.
                if (ranges.Count > 0)
                {
                    AxisRange<double> range = ranges[0];
                    double low = range.min;
                    double high = range.max;
                    addValue = (value - low) + totalDistance;
                    totalDistance += high - low;
                    colCount++;
                }
                // A zero span, or no range at all, returns 0 instead of dividing by zero.
                if (totalDistance == 0)
                {
                    return totalDistance;
                }
                else
                {
                    double ratio = addValue / totalDistance;
                    if (NeedOverTurn)
                    {
                        return 1 - ratio;
                    }
                    else
                    {
                        return ratio;
                    }
                }
            }
        }

        /// <summary>
        /// 该价格是否超出y轴范围
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        public bool is_in_range(double price)
        {
            if (ranges == null || ranges.Count <= 0)
            {
                return false;
            }
            // Percentage axes with a non-negative base map the ratio back into range units before
            // the bound check. With a negative base, the raw price is compared.
            if (baseValueForPercent >= 0 && axisYType == YAxisValueType.Percentage)
            {
                price = ConvertValueToRatio(price, baseValueForPercent);
                price = price * (ranges[0].max - ranges[0].min) + ranges[0].min;
                if (price >= ranges[0].min && price <= ranges[0].max)
                {
                    return true;
                }
            }
            else
            {
                if (axisYType == YAxisValueType.Logarithm)
                {
                    price = Math.Log10(price);
                }
                if (price >= ranges[0].min && price <= ranges[0].max)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
