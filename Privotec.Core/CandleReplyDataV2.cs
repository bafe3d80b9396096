using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// A security's candles by time. A bad or missing reply gives no candles.
    /// </summary>
    public class CandleReplyDataV2
    {
        public CandleReplyDataV2(DataResponseV2 response)
        {
            if (response == null || response.IsBad)
                return;
            foreach (DataRecord record in response.Records)
                data[record.Time] = record.Values.ToDictionary(p => p.Key, p => new FieldValue(p.Value));
        }

        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data { get; } = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
    }
}
