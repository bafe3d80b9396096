using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// The securities of a market or block list, in the reply's order, with the size of the whole
    /// list. A bad or missing reply gives an empty list and a total of 0.
    /// </summary>
    public class MarketListReplyData
    {
        public MarketListReplyData(DataResponseV2 response)
        {
            if (response == null || response.IsBad)
                return;
            securities = response.Records.Select(r => r.Security).Where(s => !Security.IsNullOrBad(s)).Distinct().ToList();
            total_count = response.TotalCount >= 0 ? response.TotalCount : securities.Count;
        }

        public List<Security> securities { get; } = new List<Security>();

        public int total_count { get; }
    }
}
