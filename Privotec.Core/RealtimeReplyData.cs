using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// The real-time snapshot of securities from one or more replies: for each security, the
    /// values of the asked fields (every field the reply holds when no fields are given). A later
    /// record of a security adds to, and overrides, the earlier ones. Bad replies add nothing.
    /// </summary>
    public class RealtimeReplyData
    {
        public RealtimeReplyData(DataResponseV2 response)
            : this(response == null ? null : new[] { response }, null, null)
        {
        }

        public RealtimeReplyData(DataResponseV2 response, IEnumerable<QuoteField> fields)
            : this(response == null ? null : new[] { response }, null, fields)
        {
        }

        public RealtimeReplyData(IEnumerable<DataResponseV2> responses)
            : this(responses, null, null)
        {
        }

        public RealtimeReplyData(IEnumerable<DataResponseV2> responses, IEnumerable<QuoteField> fields)
            : this(responses, null, fields)
        {
        }

        /// <summary>
        /// As the other constructors, keeping only <paramref name="securities"/> when given.
        /// </summary>
        public RealtimeReplyData(IEnumerable<DataResponseV2> responses, IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
        {
            HashSet<Security> wanted = securities == null ? null : new HashSet<Security>(securities.Where(s => s != null));
            List<Field> wantedFields = fields?.Where(f => f != null).Cast<Field>().ToList();
            foreach (DataResponseV2 response in responses ?? Enumerable.Empty<DataResponseV2>())
            {
                if (response == null || response.IsBad)
                    continue;
                foreach (DataRecord record in response.Records)
                {
                    if (Security.IsNullOrBad(record.Security) || (wanted != null && !wanted.Contains(record.Security)))
                        continue;
                    if (!data.TryGetValue(record.Security, out Dictionary<Field, object> values))
                        data[record.Security] = values = new Dictionary<Field, object>();
                    foreach (var pair in record.Values)
                    {
                        if (wantedFields == null || wantedFields.Count == 0 || wantedFields.Contains(pair.Key))
                            values[pair.Key] = pair.Value is FieldValue fv ? fv.Value : pair.Value;
                    }
                }
            }
        }

        /// <summary>The values by security, in the order the replies gave the securities.</summary>
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new Dictionary<Security, Dictionary<Field, object>>();

        /// <summary>A reply set that gave no security is bad.</summary>
        public bool IsBad() => data.Count == 0;
    }
}
