using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// A security's call-auction samples in time order. A bad or missing reply gives no samples.
    /// </summary>
    public class AuctionReplyData
    {
        public AuctionReplyData()
        {
        }

        public AuctionReplyData(DataResponseV2 response)
        {
            data = ReplyItems.ToTrendItems(response, false);
        }

        public List<TrendReplyDataItem> data { get; } = new List<TrendReplyDataItem>();
    }
}
