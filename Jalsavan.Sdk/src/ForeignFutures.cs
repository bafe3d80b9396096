using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Core;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The foreign futures (Markets.ForeignFutures) as the quote server lists them, loaded once
    /// into ForeignSecuritiesList by its user.
    /// </summary>
    public static class ForeignFutures
    {
        public static List<Security> ForeignSecuritiesList { get; set; } = new List<Security>();

        public static async Task<List<Security>> GetForeignFutures()
        {
            var reply = await DataCenterWrap.RequestMarketSecurityListV2(Markets.ForeignFutures, 0, 0, QuoteFields.full_code, SortOrder.Ascending);
            return new MarketListReplyData(reply).securities;
        }
    }
}
