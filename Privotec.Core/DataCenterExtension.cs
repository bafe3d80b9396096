namespace Privotec.Core
{
    /// <summary>
    /// The request text of the quote protocol: key=value pairs joined by '&amp;', lists of values
    /// joined by ','; and how a list of fields is split into requests by request id.
    /// </summary>
    public static class DataCenterExtension
    {
        /// <summary>The request ids a field list is sent under.</summary>
        public enum RequestType
        {
            realtime,
            trend,
            candle,
        }

        /// <summary>One request of a split field list: its id, its fields and, when it has its own, its securities.</summary>
        public class QuoteFieldRequestInfo
        {
            public int request_id { get; set; }

            public IEnumerable<QuoteField> request_ids { get; set; } = new List<QuoteField>();

            /// <summary>Null when the request is for the securities the caller asks for.</summary>
            public IEnumerable<Security> securities { get; set; }
        }

        /// <summary>The realtime request id (snapshot of securities).</summary>
        public const int RealtimeRequestId = 202;

        /// <summary>The trend (time-sharing) request id.</summary>
        public const int TrendRequestId = 207;

        /// <summary>The candle request id.</summary>
        public const int CandleRequestId = 201;

        /// <summary>
        /// The fields whose values are counted over the year (asked for with the FuncPeriod key);
        /// the data set served knows none.
        /// </summary>
        public static List<QuoteField> realtime_year_period_field { get; } = new List<QuoteField>();

        /// <summary>The info kind that asks for the info tree.</summary>
        public static InfoType info_tree_id => InfoType.info_tree;

        public static string MakeKeyValue(string key, string value) => key + "=" + value;

        public static string MakeKeyValues(string key, IEnumerable<string> values) => key + "=" + string.Join(",", values ?? Enumerable.Empty<string>());

        /// <summary>A version-2 request: the non-empty pairs joined by '&amp;'.</summary>
        public static string JoinKeyValuesV2(params string[] keyValues) => string.Join("&", keyValues.Where(kv => !string.IsNullOrEmpty(kv)));

        /// <summary>A version-3 request, joined as a version-2 one.</summary>
        public static string JoinKeyValuesV3(params string[] keyValues) => JoinKeyValuesV2(keyValues);

        /// <summary>
        /// The requests of the calculated fields of a list (fields the server computes under their
        /// own request id); with <paramref name="remove"/> they are taken out of the list. The
        /// data set served has no calculated fields, so the list stays as it is.
        /// </summary>
        public static List<QuoteFieldRequestInfo> ResetClaculatorIds(List<QuoteField> fields, bool remove = false)
        {
            return new List<QuoteFieldRequestInfo>();
        }

        /// <summary>The realtime requests of a field list: one realtime request with every field.</summary>
        public static IEnumerable<QuoteFieldRequestInfo> ClassifiedRealTimeRequestIds(IEnumerable<Security> securities, List<QuoteField> fields)
        {
            if (fields.Count == 0)
                return Enumerable.Empty<QuoteFieldRequestInfo>();
            return new[] { new QuoteFieldRequestInfo { request_id = RealtimeRequestId, request_ids = fields.ToList() } };
        }

        /// <summary>The requests of a field list of the given kind: one request with every field.</summary>
        public static IEnumerable<QuoteFieldRequestInfo> DistributeRequestIds(IEnumerable<QuoteField> fields, RequestType type)
        {
            int id = type == RequestType.trend ? TrendRequestId : type == RequestType.candle ? CandleRequestId : RealtimeRequestId;
            return new[] { new QuoteFieldRequestInfo { request_id = id, request_ids = fields.ToList() } };
        }
    }
}
