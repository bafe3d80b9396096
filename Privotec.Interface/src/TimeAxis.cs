using System;
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// A chart's time axis: its points (one per bar or minute) and the trading sessions they
    /// cover.
    /// </summary>
    public class TimeAxis : DiscreteAxis<DateTime>
    {
        public TimeAxis(IEnumerable<DateTime> times, TradeTimeSpanCollection tradeTimeline)
        {
            scales.AddRange(times);
            TradeTimeline = tradeTimeline ?? new TradeTimeSpanCollection();
        }

        public int count => scales.Count;

        public TradeTimeSpanCollection TradeTimeline { get; }
    }
}
