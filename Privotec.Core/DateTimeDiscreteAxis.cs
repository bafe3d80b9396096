namespace Privotec.Core
{
    /// <summary>
    /// A chart's time axis of discrete points (one per candle or trend sample), in ascending order
    /// without repeats.
    /// </summary>
    public class DateTimeDiscreteAxis
    {
        public DateTimeDiscreteAxis(IEnumerable<DateTime> times)
        {
            Times = (times ?? Enumerable.Empty<DateTime>()).Distinct().OrderBy(t => t).ToList();
        }

        public IReadOnlyList<DateTime> Times { get; }
    }
}
