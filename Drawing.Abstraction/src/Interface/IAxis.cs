/*
 * Maps values on a chart axis to position ratios and back; ratio 0 is the first range's minimum
 * and ratio 1 is the last range's maximum, unless NeedOverTurn flips the axis. ContinousAxis keeps
 * the list of ranges and uses lastRange to report whether a newly set single range differs from
 * the previous one. NumericAxis adds percentage and logarithmic modes chosen by axisYType:
 * percentage ranges hold fractional changes from a base price, and logarithmic ranges hold base-10
 * logarithms. A separate percentRange lets an axis that is not in percentage mode still place
 * values as if it were.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drawing.Abstraction.Interface
{
    public enum ChartAxisPosition
    {
	    Left,
	    Top,
	    Right,
	    Bottom
    }

    public interface IAxis<scale_type>
    {
        double ConvertValueToRatio(scale_type value, double baseValue = double.NaN, bool IsUsePercentage = false);

        scale_type ConvertRatioToValue(double ratio);
    }

    public abstract class ContinousAxis<scale_type> : IAxis<scale_type>
    {
        #region IValueAxis

        public abstract double ConvertValueToRatio(scale_type value, double baseValue = double.NaN, bool IsUsePercentage = false);
        public abstract scale_type ConvertRatioToValue(double ratio);

        /// <summary>
        /// Ranges are laid end to end along the axis in list order; SetSingleRange replaces all of
        /// them with a single range.
        /// </summary>
        public IList<AxisRange<scale_type>> ranges = new List<AxisRange<scale_type>>();

        /// <summary>
        /// The range from the previous SetSingleRange call, used only to detect a change; it is
        /// null until the first call.
        /// </summary>
        protected AxisRange<scale_type> lastRange;

        /// <summary>
        /// Returns true on the first call or when either bound differs from the last range,
        /// compared with Equals; setting the same bounds again returns false.
        /// </summary>
        public virtual bool SetSingleRange(scale_type begin, scale_type end)
        {
            ranges.Clear();
            AxisRange<scale_type> range = new AxisRange<scale_type>(begin, end);
            ranges.Add(range);
            bool is_range_changed = false;
            if (lastRange == null || (!range.min.Equals(lastRange.min) || !range.max.Equals(lastRange.max)))
            {
                is_range_changed = true;
            }
            lastRange = range;
            return is_range_changed;
        }

        #endregion

        #region IChartAxis

        public ChartAxisPosition position { get; set; }

        #endregion
        /// <summary>
        /// Bounds read by NumericAxis.ConvertValueToRatio when IsUsePercentage is set; null until
        /// SetSinglePercentRange runs.
        /// </summary>
        protected AxisRange<scale_type> percentRange;
    }

    public class AxisRange<scale_type>
    {
	    public AxisRange(scale_type minimum, scale_type maximum)
        {
	        min = minimum;
	        max = maximum;
        }

	    public scale_type min { get; set; }

	    public scale_type max { get; set; }
    }

    public class NumericAxis : ContinousAxis<double>
    {
        /// <summary>
        /// Selects the mode: Percentage and Logarithm change what the ranges store, and any other
        /// value means the ranges hold prices directly.
        /// </summary>
        public YAxisValueType axisYType;
        /// <summary>
        /// The price that percentage values are measured from: a price v is stored as (v - base) /
        /// |base|.
        /// </summary>
        public double baseValueForPercent;
        /// <summary>
        /// When true, every conversion mirrors the ratio as 1 - ratio.
        /// </summary>
        public bool NeedOverTurn;

        #region ContinuousAxis 

        /// <summary>
        /// Returns a value in range units, not a price; ConvertRatioToPrice undoes the percentage
        /// or logarithm mapping.
        /// </summary>
        public override double ConvertRatioToValue(double ratio)
        {
            // The flip comes first, so for a single range of 100 to 200 a ratio of 0.25 gives 175
            // instead of 125.
            if (NeedOverTurn)
            {
                ratio = 1 - ratio;
            }

            if (ranges.Count == 0)
                return 0;

	        var beginvalue = ranges[0].min;
	        var lastvalue = ranges[ranges.Count-1].max;

            // Ratios within 0.0001 of 0 or 1 snap to the exact outer bounds, so edge positions
            // pick up no rounding error.
            if (ratio < 0.0001 && ratio > -0.0001)
                return beginvalue;
            if (ratio < 1.0001 && ratio > 0.9999)
                return lastvalue;

            // Single range: linear interpolation, for example 100 to 200 at ratio 0.25 gives 125.
            if (ranges.Count == 1)
            {
		        var range = ranges.First();
                var lastMax = range.max;
                
                return range.min + (lastMax - range.min) * ratio;
            }
            else
            {
                // Several ranges: each gets a share of the axis in proportion to its span, and
                // gaps between ranges take no space.
                double totalScale = 0.0;
                var scales = new List<double>();
                foreach (var axis_range in ranges)
                {
                    double min = axis_range.min;
                    double scale = axis_range.max - min;
                    totalScale += scale;
                    scales.Add(scale);
                }

                double resultValue = 0.0;
                double lastMaxRatio = 0.0;
                double maxRatio = 0.0;
                int lastIndex = 0;
                int index = 0;
                foreach (var scale in scales)
                {
                    double subRatio = scale / totalScale;
                    maxRatio = lastMaxRatio + subRatio;
                    // Segments are half-open (start, end], so a ratio exactly on a boundary falls
                    // in the earlier segment.
                    if (ratio > lastMaxRatio && ratio <= maxRatio)
                    {
                        // Subtracting the spans of earlier segments leaves the offset inside this
                        // one: for ranges 0-10 and 20-30 at ratio 0.75, the offset is 15 minus 10
                        // = 5, giving 20 + 5 = 25.
                        double subValue = totalScale * ratio;
                        while (lastIndex > 0)
                        {
                            subValue = subValue - scales[lastIndex - 1];
                            lastIndex--;
                        }

                        return ranges[index].min + subValue;
                    }
                    else
                    {
                        lastMaxRatio += subRatio;
                        lastIndex++;
                        index++;
                    }
                }

                // Reached only for ratios below 0 or above 1 beyond the snapping margins, which
                // then map to 0.
                return resultValue;
            }
        }

        /// <summary>
        /// Percentage mode turns the stored change back into base + change * |base| (base 50 and
        /// change 0.1 give 55); Logarithm mode raises 10 to the stored value; any other mode
        /// returns the range value unchanged.
        /// </summary>
        public double ConvertRatioToPrice(double ratio)
        {
            if (axisYType == YAxisValueType.Percentage)
            {
                return ConvertRatioToValue(ratio) * Math.Abs(baseValueForPercent) + baseValueForPercent;
            }
          
            if (axisYType == YAxisValueType.Logarithm)
            {
                return Math.Pow(10, ConvertRatioToValue(ratio));   
            }

            return ConvertRatioToValue(ratio);
        }

        public void SetSinglePercentRange(double minPercentY, double maxPercentY)
        {
            percentRange = new AxisRange<double>(minPercentY, maxPercentY);
        }

        /// <summary>
        /// Works like the base version, but a first-ever range that is NaN, infinite, begins at
        /// double.MaxValue or ends at double.MinValue is reported as unchanged.
        /// </summary>
        public override bool SetSingleRange(double begin, double end)
        {
            ranges.Clear();
            AxisRange<double> range = new AxisRange<double>(begin, end);
            ranges.Add(range);
            bool is_range_changed = false;
            if (lastRange == null || (!range.min.Equals(lastRange.min) || !range.max.Equals(lastRange.max)))
            {
                is_range_changed = true;
            }

            // Only the return value is affected: the invalid range is still stored in lastRange
            // below, and the next call is compared against it.
            if ((double.IsNaN(begin) || double.IsNaN(end)
                || double.IsInfinity(begin) || double.IsInfinity(end)
                || begin == double.MaxValue || end == double.MinValue) && lastRange == null)
            {
                is_range_changed = false;
            }

            lastRange = range;
            return is_range_changed;
        }

        /// <summary>
        /// Reads only the first range; with no ranges both outputs are 0 and the result is false.
        /// </summary>
        public bool GetRange(out double begin, out double end)
        {
            begin = 0;
            end = 0;
            if (this.ranges.Count > 0)
            {
                begin = this.ranges[0].min;
                end = this.ranges[0].max;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a price into a ratio on the first range, mirrored when NeedOverTurn is set.
        /// </summary>
        public override double ConvertValueToRatio(double value,double baseValue=double.NaN, bool IsUsePercentage = false)
        {
            if (this.axisYType == YAxisValueType.Percentage)
            {
                // A NaN base falls back to baseValueForPercent; if that is also NaN, the ratio is
                // 0.
                if (double.IsNaN(baseValue))
                { 
                    baseValue = this.baseValueForPercent;
                }
               

                if (double.IsNaN(baseValue))
                {
                    return 0;
                }

                double priceValue = (value - baseValue) / Math.Abs(baseValue);

                // ranges[0] is read directly, so at least one range must be set. Example: base 100
                // and price 110 give 0.1, and with a range of -0.2 to 0.2 the ratio is 0.75.
                double ratio = (priceValue - this.ranges[0].min) / (this.ranges[0].max - this.ranges[0].min);
                if (this.NeedOverTurn)
                {
                    return 1 - ratio;
                }
                return ratio;
            }
            else
            {
                // The axis itself is not in percentage mode here, but the value is placed on
                // percentRange, so SetSinglePercentRange must have been called first.
                if (IsUsePercentage) //用于转换成别的坐标而不是当前坐标
                {
                    if (double.IsNaN(baseValue))
                    { 
                        baseValue = this.baseValueForPercent;
                    }
               
                    if (double.IsNaN(baseValue))
                    {
                        return 0;
                    } 

                    double priceValue = (value - baseValue) / Math.Abs(baseValue);
                    if (this.NeedOverTurn)
                    {
                        return (percentRange.max - priceValue) / (percentRange.max - percentRange.min);
                    }
                    else
                    {
                        return (priceValue - percentRange.min) / (percentRange.max - percentRange.min);
                    }
                }
                else
                { 
                    // Logarithmic ranges hold log10 values, so the price is converted first; a
                    // price of 0 gives negative infinity and a negative price gives NaN.
                    if (this.axisYType == YAxisValueType.Logarithm)
                    {
                        value = Math.Log10(value);
                    }


                    double totalScale = 0;
                    double lastScale = 0;
                    int index = 0;
                    // Only the first range is used here, unlike ConvertRatioToValue; for example,
                    // a range of 100 to 200 and a value of 150 give 0.5.
                    if (this.ranges.Count > 0)
                    {
                        var range = this.ranges[0];
                        double begin = range.min;
                        double end = range.max;
                        lastScale = value - begin + totalScale;
                        totalScale += end - begin;
                        index++;
                    }

                    if (totalScale == 0)
                    {
                        return totalScale;
                    }

                    double ratio = lastScale / totalScale;
                    if (this.NeedOverTurn)
                    {
                        return 1 - ratio;
                    }
                    return ratio;
                }
                
            }
        }

        /// <summary>
        /// Tests a price against the first range after the same percentage or logarithm mapping the
        /// ranges use; false when there are no ranges.
        /// </summary>
        public bool is_in_range(double price)
        {
            if (ranges == null || ranges.Count <= 0)
            {
                return false;
            }

            // The price is turned into a ratio and back into range units before the check; a
            // negative base skips this step and compares the raw price.
            if (this.baseValueForPercent >= 0 && this.axisYType == YAxisValueType.Percentage) 
            {
                price = ConvertValueToRatio(price, baseValueForPercent);
                price = price * (ranges[0].max - ranges[0].min) + ranges[0].min;

                if (price  >= ranges[0].min && price <= ranges[0].max)
                {
                    return true; 
                }
            }
            else
            {
                if (this.axisYType == YAxisValueType.Logarithm)  //对数坐标存储 表现不一样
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

        #endregion
    }
}
