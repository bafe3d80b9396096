/*
 * Base for axes whose values map continuously onto a 0 to 1 ratio. Subclasses supply both
 * conversions, while the base keeps the list of ranges and the last range set, so a caller can
 * tell whether the range changed.
 */
using Privotec.Interface;
using System;
using System.Collections.Generic;

namespace Privotec.Interface.Axis
{
    public abstract class ContinousAxis<scale_type> : IAxis<scale_type>
    {
        protected AxisRange<scale_type> lastRange = null;

        protected AxisRange<scale_type> percentRange = null;

        public abstract double ConvertValueToRatio(scale_type value, double baseValue = double.NaN, bool IsUsePercentage = false);

        public abstract scale_type ConvertRatioToValue(double ratio);

        public ChartAxisPosition position { get; set; }

        public IList<AxisRange<scale_type>> ranges = new List<AxisRange<scale_type>>();

        /// <summary>
        /// Replaces all ranges with one and returns true on the first call or when either bound
        /// differs, by Equals, from the previous call's.
        /// </summary>
        public virtual bool SetSingleRange(scale_type begin, scale_type end)
        {
            ranges.Clear();
            AxisRange<scale_type> range = new AxisRange<scale_type>(begin, end);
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
            lastRange = range;
            return changed;
        }
    }
}
