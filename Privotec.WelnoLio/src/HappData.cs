/*
 * Process-wide mutable settings shared through static properties: NetMqCenter's loops poll
 * IsHappRun, TraceIDControl reads HappVersion and UserId, and LogNotification builds its log
 * folder from HappVersion when its static fields initialize.
 */
using System;

namespace Privotec.WelnoLio
{
    public static class HappData
    {
        public static string HappSendPort { get; set; } = "5000";

        public static string HappRecievePort { get; set; } = "5001";

        /// <summary>
        /// TraceIDControl.IsOpen splits this on '.' and needs at least four parts; the default
        /// gives 3, 0, 2 and 41.
        /// </summary>
        public static string HappVersion { get; set; } = "3.0.2.41";

        public static string VerityMsg { get; set; } = string.Empty;

        public static string UserId { get; set; } = string.Empty;

        public static string UserName { get; set; } = string.Empty;

        public static string UserTocken { get; set; } = string.Empty;

        /// <summary>
        /// 副进程状态
        /// </summary>
        public static bool IsHappRun { get; set; } = true;

    public static int HappProcessId { get; set; }

        public static bool IsInnerUser { get; set; }

        public static int QuoteWindowCount { get; set; }

        public static DateTime StartTime { get; set; }
    }
}
