using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// The option sensitivity values (delta, gamma, vega, theta, rho, ...) of securities: a
    /// real-time snapshot limited to the asked securities and fields.
    /// </summary>
    public class SensitiveParameterReplyData : RealtimeReplyData
    {
        public SensitiveParameterReplyData(IEnumerable<DataResponseV2> responses, IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
            : base(responses, securities, fields)
        {
        }
    }
}
