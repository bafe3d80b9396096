using System.Diagnostics;

namespace Privotec.Util.Logs
{
    /// <summary>
    /// One process-wide stopwatch for performance logs: callers start it once and take the cost of
    /// a step as the difference of two readings.
    /// </summary>
    public class BenchMarkManager
    {
        public static BenchMarkManager Current { get; } = new BenchMarkManager();

        public Stopwatch PerformanceStopwatch { get; } = new Stopwatch();
    }
}
