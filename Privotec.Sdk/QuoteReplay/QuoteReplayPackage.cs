using System.Collections.Generic;

namespace Privotec.Sdk.QuoteReplay
{
    /// <summary>
    /// The quote records of one replay step: by time stamp, each record a map of field id to value.
    /// </summary>
    public class QuoteReplayPackage
    {
        public SortedList<long, List<Dictionary<int, object>>> ReplayData { get; set; } = new SortedList<long, List<Dictionary<int, object>>>();
    }
}
