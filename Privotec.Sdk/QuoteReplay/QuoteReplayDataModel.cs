using Privotec.Core;

namespace Privotec.Sdk.QuoteReplay
{
    /// <summary>
    /// One packet of a quote replay: the replay it belongs to (handle, trading day, security and
    /// period) and its records.
    /// </summary>
    public class QuoteReplayDataModel
    {
        public long ReplayHandlerId { get; set; }

        /// <summary>The replayed trading day, as yyyyMMdd.</summary>
        public int ReplayTradeDate { get; set; }

        public Security ReplaySecurity { get; set; }

        public Period period { get; set; }

        public QuoteReplayPackage ReplayData { get; set; }
    }
}
