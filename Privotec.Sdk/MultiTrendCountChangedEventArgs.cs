using System;

namespace Privotec.Sdk
{
    /// <summary>
    /// The multi-day intraday count of a window changed: for one page group or small chart (its
    /// period key), or for the whole window (an empty period key).
    /// </summary>
    public class MultiTrendCountChangedEventArgs : EventArgs
    {
        public MultiTrendCountChangedEventArgs(string windowId, double multiTrendCount, string periodKey)
        {
            WindowId = windowId;
            MultiTrendCount = multiTrendCount;
            PeriodKey = periodKey;
        }

        public string WindowId { get; }

        public double MultiTrendCount { get; }

        /// <summary>The new count, as the chart group reads it.</summary>
        public double NewValue => MultiTrendCount;

        public string PeriodKey { get; }
    }
}
