namespace Privotec.Core
{
    /// <summary>
    /// A chart period: an id and a display name. The id holds the unit in its upper bits and the
    /// count of units in its low 12 bits (0x1000 seconds, 0x2000 minutes, 0x4000 days,
    /// 0x5000 weeks, 0x6000 months, 0x7000 years); 1 is the intraday trend, 2 the tick chart.
    /// Periods compare by id.
    /// </summary>
    public sealed class Period : IEquatable<Period>
    {
        internal const int TrendId = 1;
        internal const int TickId = 2;
        internal const int SecondUnit = 0x1000;
        internal const int MinuteUnit = 0x2000;
        internal const int DayUnit = 0x4000;
        internal const int WeekUnit = 0x5000;
        internal const int MonthUnit = 0x6000;
        internal const int YearUnit = 0x7000;

        private readonly int _id;

        /// <summary>The display name ("分时", "5分", "日线", ...).</summary>
        public readonly string name;

        /// <summary>The period that stands for "no period" (id -1, empty name).</summary>
        public static readonly Period _bad_value = new Period(-1, string.Empty);

        public Period(int id, string name)
        {
            _id = id;
            this.name = name ?? string.Empty;
        }

        public int Id() => _id;

        /// <summary>The id the quote server takes for this period's data.</summary>
        public int GetRealId() => _id;

        public bool IsBad => _id <= 0;

        public static bool IsNullOrBad(Period period) => period == null || period.IsBad;

        private int Unit => _id & 0xF000;

        private int Count => _id & 0x0FFF;

        /// <summary>Seconds periods (5, 10, 15, 30 seconds, ...).</summary>
        public bool IsSecond => !IsBad && Unit == SecondUnit;

        /// <summary>Periods of a day or longer: one candle spans whole trading days.</summary>
        public bool IsOverDay => !IsBad && Unit >= DayUnit;

        /// <summary>
        /// A short key: "s5", "m15" for seconds and minutes (unit letter then count), "DAY", "WEEK",
        /// "MONTH", "SEASON", "YEAR", "TREND", "TICK"; other periods "D3", "W2", "M2", "Y2";
        /// a bad period "".
        /// </summary>
        public string Key
        {
            get
            {
                if (IsBad)
                    return string.Empty;
                switch (_id)
                {
                    case TrendId: return "TREND";
                    case TickId: return "TICK";
                }
                switch (Unit)
                {
                    case SecondUnit: return "s" + Count;
                    case MinuteUnit: return "m" + Count;
                    case DayUnit: return Count == 1 ? "DAY" : "D" + Count;
                    case WeekUnit: return Count == 1 ? "WEEK" : "W" + Count;
                    case MonthUnit: return Count == 1 ? "MONTH" : Count == 3 ? "SEASON" : "M" + Count;
                    case YearUnit: return Count == 1 ? "YEAR" : "Y" + Count;
                }
                return _id.ToString();
            }
        }

        public bool Equals(Period other) => !ReferenceEquals(other, null) && _id == other._id;

        public override bool Equals(object obj) => Equals(obj as Period);

        public override int GetHashCode() => _id;

        public override string ToString() => _id.ToString();

        public static bool operator ==(Period a, Period b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(Period a, Period b) => !(a == b);
    }
}
