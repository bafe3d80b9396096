using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.Api.Quotes
{
    /// <summary>
    /// A push of a subscription read for the subscribed fields: for each security the push
    /// carries, the values of those fields that it holds.
    /// </summary>
    public class GenericSubscribePushData
    {
        private readonly RealtimeReplyData _reply;

        public GenericSubscribePushData(DataResponseV2 response, IEnumerable<QuoteField> fields)
        {
            _reply = new RealtimeReplyData(response, fields);
        }

        /// <summary>The pushed values of <paramref name="security"/>, or null when the push holds none.</summary>
        public Dictionary<Field, object> FindDataBySecurity(Security security)
        {
            return security != null && _reply.data.TryGetValue(security, out Dictionary<Field, object> values) ? values : null;
        }

        public Dictionary<Field, object> find_data_by_security(Security security) => FindDataBySecurity(security);
    }
}
