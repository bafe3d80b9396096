using Privotec.Core;

namespace Privotec.Sdk
{
    /// <summary>
    /// Trace data of this process for the failure logs: the quote (V2) server that requests go to,
    /// named by its server group of workspace\Services.xml (the data centre's first session).
    /// </summary>
    public class TraceIDControl
    {
        public static readonly TraceIDControl instance = new TraceIDControl();

        public string GetV2Ip()
        {
            return DataCenter.Current.CurrentAllSessions.FirstOrDefault()?.Tags ?? string.Empty;
        }
    }
}
