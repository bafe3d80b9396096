using System;

namespace Privotec.Util
{
    /// <summary>
    /// Conversions of the server's time stamps.
    /// </summary>
    public static class converter
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Unix milliseconds (the pushes' time fields) to local time.</summary>
        public static DateTime to_datetime(long unixMilliseconds)
        {
            return UnixEpoch.AddMilliseconds(unixMilliseconds).ToLocalTime();
        }
    }
}
