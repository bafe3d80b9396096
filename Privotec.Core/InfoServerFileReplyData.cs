using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// A file fetched from the info server: its text, or null when the reply is bad or missing.
    /// </summary>
    public class InfoServerFileReplyData
    {
        public InfoServerFileReplyData(DataResponseV2 response)
        {
            data = response == null || response.IsBad ? null : response.AsString();
        }

        public string data { get; }
    }
}
