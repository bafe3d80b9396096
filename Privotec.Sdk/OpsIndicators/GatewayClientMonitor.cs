using System;

namespace Privotec.Sdk.OpsIndicators
{
    /// <summary>
    /// The capture point of the gateway client's traffic that the monitor window's ProSDK page
    /// shows: which kinds are captured, and the event each captured exchange is handed to.
    /// </summary>
    public static class GatewayClientMonitor
    {
        /// <summary>Whether requests and their answers are captured.</summary>
        public static bool CaptureRequest { get; set; } = true;

        /// <summary>Whether pushes are captured.</summary>
        public static bool CapturePush { get; set; } = true;

        public static event Action<GatewaySyncMonitorData> OnCommunication;
    }
}
