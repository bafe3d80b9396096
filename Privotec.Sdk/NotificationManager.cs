using System;

namespace Privotec.Sdk
{
    /// <summary>
    /// The notification centre's hand-over points: the sources of notices raise NotifyIncomeFirst,
    /// the product's handler stores and passes them on through NotifyIncomeSecond.
    /// </summary>
    public class NotificationManager
    {
        public static EventHandler<NotifyIncomeArgs> NotifyIncomeFirst;

        public static EventHandler<NotifyIncomeArgs> NotifyIncomeSecond;

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// A notice's "time" field (Unix milliseconds, as the pushes send it) as local time; a
        /// missing or non-numeric field gives DateTime's default.
        /// </summary>
        public static DateTime TimeSpanToDateTime(string time)
        {
            if (!long.TryParse(time, out long milliseconds))
                return default;
            return UnixEpoch.AddMilliseconds(milliseconds).ToLocalTime();
        }
    }
}
