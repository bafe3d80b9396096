/*
 * Integer codes for cross-period levels. They rise from second (0) to year (6) as the period
 * lengthens.
 */
namespace Flight.Base
{
    public class CrossPeriodIsCheckedLevel
    {

        public const int SecondLevel = 0;

        public const int MinuteLevel = 1;

        public const int DayLevel = 2;

        public const int WeekLevel = 3;

        public const int MonthLevel = 4;

        public const int SeasonLevel = 5;

        public const int YearLevel = 6;
    }
}
