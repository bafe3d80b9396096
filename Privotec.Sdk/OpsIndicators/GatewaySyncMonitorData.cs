using System;

namespace Privotec.Sdk.OpsIndicators
{
    /// <summary>
    /// One captured exchange with the gateway: a request and its answer, or a push.
    /// </summary>
    public class GatewaySyncMonitorData
    {
        public GatewaySyncType Type { get; set; }

        public string ServiceName { get; set; } = string.Empty;

        /// <summary>The method of a request; empty for a push, which names its Topic.</summary>
        public string Method { get; set; } = string.Empty;

        public string Topic { get; set; } = string.Empty;

        public bool IsSuccess { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>Milliseconds until the answer came; 0 for a push.</summary>
        public long ResponseTimeMs { get; set; }

        public string RequestJson { get; set; } = string.Empty;

        public string ResponseJson { get; set; } = string.Empty;
    }
}
