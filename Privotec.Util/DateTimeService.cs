using System;
using System.Threading;

namespace Privotec.Util
{
    /// <summary>
    /// 服务器时间. Raises DataTimeChange once a second with the current time, for the checks that
    /// run on the clock (idle lock, hourly refreshes).
    /// </summary>
    public static class DateTimeService
    {
        private static readonly Timer _timer = new Timer(_ => DataTimeChange?.Invoke(ServerTime), null, 1000, 1000);

        private static TimeSpan _serverOffset;

        /// <summary>
        /// 当前服务器时间: the machine clock moved by the server's offset, as the quote server told
        /// it at login (the machine clock until then).
        /// </summary>
        public static DateTime ServerTime => DateTime.Now + _serverOffset;

        /// <summary>Takes the server's clock (local time) as it is now.</summary>
        public static void SetServerTime(DateTime serverTime)
        {
            _serverOffset = serverTime - DateTime.Now;
        }

        /// <summary>
        /// Raised every second on a pool thread with ServerTime.
        /// </summary>
        public static event Action<DateTime> DataTimeChange;
    }
}
