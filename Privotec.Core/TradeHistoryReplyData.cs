using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// A security's trade history (ticks) in time order. A bad or missing reply gives an empty
    /// list.
    /// </summary>
    public class TradeHistoryReplyData
    {
        public TradeHistoryReplyData(DataResponseV2 response)
        {
            if (response == null || response.IsBad)
                return;
            data = response.Records
                .OrderBy(r => r.Time)
                .Select(r => new TradeHistroyDataItem(r.Time, r.Values.ToDictionary(p => p.Key, p => new FieldValue(p.Value))))
                .ToList();
        }

        public List<TradeHistroyDataItem> data { get; } = new List<TradeHistroyDataItem>();
    }
}
