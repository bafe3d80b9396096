namespace Privotec.Core
{
    /// <summary>
    /// The period lists offered when the user has saved none. Both lists leave out the day period,
    /// which callers add where they want it. The lists are shared: a caller that changes one
    /// changes it for every later caller.
    /// </summary>
    public static class DefaultPeriods
    {
        /// <summary>The periods shown on the period bar by default.</summary>
        public static List<Period> periods = new List<Period>
        {
            Periods.one_min, Periods.three_min, Periods.five_min, Periods.fifteen_min, Periods.thirty_min,
            Periods.sixty_min, Periods.week, Periods.month,
        };

        /// <summary>Every period the quote source supports.</summary>
        public static List<Period> all_periods = new List<Period>
        {
            Periods.tick, Periods.five_sec, Periods.ten_sec, Periods.fifteen_sec, Periods.thirty_sec,
            Periods.one_min, Periods.three_min, Periods.five_min, Periods.fifteen_min, Periods.thirty_min,
            Periods.sixty_min, Periods.week, Periods.month, Periods.season, Periods.year,
        };
    }
}
