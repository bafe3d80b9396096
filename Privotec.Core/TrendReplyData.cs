using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// A security's intraday trend: its samples in time order. A bad or missing reply gives no
    /// samples.
    /// </summary>
    public class TrendReplyData
    {
        public TrendReplyData()
        {
        }

        public TrendReplyData(DataResponseV2 response)
        {
            data = ReplyItems.ToTrendItems(response, false);
        }

        public List<TrendReplyDataItem> data { get; } = new List<TrendReplyDataItem>();
    }
}
