/*
 * Settings model for a multi-period view, made of INI-style sections. A global section holds the
 * count, a second section holds the selected index, and a dictionary marked IniRemainingSections
 * maps each further section name to one MutilPeriodSection. Most per-period values, indices and
 * sizes among them, are kept as strings. IsShowTrend is the only bool and SelectIndex the only
 * int.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class MutilPeriodSection
    {
        public string TrendSelectIndex
        {
            get; set;
        }

        public string TrendSelectSize
        {
            get; set;
        }

        public string trend_main_indicator_last_visible
        {
            get; set;
        }

        public string trend_vice_indicator_last_visible
        {
            get; set;
        }

        public bool IsShowTrend { get; set; }

        public string CandlePeriod
        {
            get; set;
        }

        public string CandleSelectIndex
        {
            get; set;
        }

        public string CandleSelectSize
        {
            get; set;
        }

        public string candle_main_indicator_last_visible
        {
            get; set;
        }

        public string candle_vice_indicator_last_visible
        {
            get; set;
        }

        public string TickSelectIndex
        {
            get; set;
        }
    }

    public class MutilPeriodGlobalConfig
    {
        public string MutilCount
        {
            get; set;
        }
    }

    public class MutilPeriodSelectIndexConfig
    {
        public int SelectIndex
        {
            get; set;
        }
    }

    public class CommonMutilPeriodConfig
    {
        public MutilPeriodGlobalConfig Config { get; set; }

        public MutilPeriodSelectIndexConfig SelectIndex { get; set; }

        /// <summary>
        /// Starts empty, so a file with no per-period sections still gives a dictionary that can be
        /// iterated.
        /// </summary>
        [IniRemainingSections]
        public Dictionary<string, MutilPeriodSection> MutilPeriods { get; set; } = new Dictionary<string, MutilPeriodSection>();
    }
}
