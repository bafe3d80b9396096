using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>The trend samples of one push, in time order, each marked as pushed.</summary>
    public class TrendPushDataV2
    {
        public TrendPushDataV2(DataResponseV2 response)
        {
            data = ReplyItems.ToTrendItems(response, true);
        }

        public List<TrendReplyDataItem> data { get; }
    }
}
