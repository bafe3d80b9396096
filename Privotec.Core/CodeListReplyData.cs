using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// The hits of a security search, in the server's order. Each record gives a security; its
    /// security_name value is the hit's name. A bad or missing reply gives no hits.
    /// </summary>
    public class CodeListReplyData
    {
        public CodeListReplyData(DataResponseV2 response)
        {
            if (response == null || response.IsBad)
                return;
            foreach (DataRecord record in response.Records)
            {
                if (Security.IsNullOrBad(record.Security))
                    continue;
                data.Add(new CodeListItem
                {
                    market_str = record.Security.Market.ToString(),
                    code = record.Security.Code.ToString(),
                    name = record[QuoteFields.security_name].ValueAsString(),
                });
            }
        }

        public List<CodeListItem> data { get; } = new List<CodeListItem>();
    }
}
