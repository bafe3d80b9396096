/*
 * Tests local clock time against fixed trading-session windows, reading DateTime.Now on each call.
 */
namespace Flight.TradeCore
{
    using Flight.Base;
    using System;

    public class TradeTime
    {
        /// <summary>
        /// True only strictly between 15:30:00 and 20:30:00, so exactly 15:30:00 returns false.
        /// </summary>
        public static bool AfterHours()
        {
            return ((DateTime.Now.TimeOfDay > new TimeSpan(15, 30, 0)) && (DateTime.Now.TimeOfDay < new TimeSpan(20, 30, 0)));
        }

        /// <summary>
        /// 11:30 up to, but not including, 13:30 is a pause for every exchange. 10:15–10:30 counts
        /// only for exchanges other than CFFEX, so 10:20 gives true with the default NONE but false
        /// for CFFEX.
        /// </summary>
        public static bool IsSleepingForFuture(Flight.Base.Exchange_F exchange = Flight.Base.Exchange_F.NONE)
        {
            TimeSpan timeOfDay = DateTime.Now.TimeOfDay;
            if ((timeOfDay >= new TimeSpan(11, 30, 0)) && (timeOfDay < new TimeSpan(13, 30, 0)))
            {
                return true;
            }
            return ((exchange != Flight.Base.Exchange_F.CFFEX) && ((timeOfDay >= new TimeSpan(10, 15, 0)) && (timeOfDay < new TimeSpan(10, 30, 0))));
        }
    }
}
