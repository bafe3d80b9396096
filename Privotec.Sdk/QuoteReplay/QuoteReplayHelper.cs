using System.Collections.Concurrent;

namespace Privotec.Sdk.QuoteReplay
{
    /// <summary>
    /// Settings of running replays, by replay handle.
    /// </summary>
    public static class QuoteReplayHelper
    {
        private static readonly ConcurrentDictionary<long, long> AutoPauseSeconds = new ConcurrentDictionary<long, long>();

        /// <summary>After how many seconds the replay <paramref name="replayHandle"/> pauses by itself.</summary>
        public static void SetAutoPauseTimerDuration(long replayHandle, long seconds)
        {
            AutoPauseSeconds[replayHandle] = seconds;
        }
    }
}
