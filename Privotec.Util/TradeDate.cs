using System;
using System.Threading.Tasks;

namespace Privotec.Util
{
    /// <summary>
    /// 交易日计算. Monday to Friday are trading days. The trading day changes at 20:00, when the
    /// night session of the next trading day is prepared.
    /// </summary>
    public static class TradeDate
    {
        /// <summary>
        /// Hour from which the clock belongs to the next trading day.
        /// </summary>
        private const int NightSessionHour = 20;

        /// <summary>
        /// Hour before which an early-morning time still belongs to the night session.
        /// </summary>
        private const int DaySessionHour = 8;

        public static Task<bool> IsTradeDay(DateTime date)
        {
            return Task.FromResult(IsWeekday(date));
        }

        /// <summary>
        /// 当前交易日: after 20:00 the next trading day, else today when it is a trading day,
        /// else the next one.
        /// </summary>
        public static DateTime GetTradeDate()
        {
            var now = DateTimeService.ServerTime;
            if (now.Hour < NightSessionHour && IsWeekday(now))
            {
                return now.Date;
            }
            return NextTradeDay(now.Date);
        }

        public static Task<DateTime> GetTradeDateAsync()
        {
            return Task.FromResult(GetTradeDate());
        }

        /// <summary>
        /// 上一交易日: the last trading day before the given date.
        /// </summary>
        public static Task<(bool IsError, DateTime Data)> GetLastTradeDay(DateTime date)
        {
            return Task.FromResult((false, PreviousTradeDay(date.Date)));
        }

        /// <summary>
        /// 自然日: the calendar date and time at which the given time of day falls in the current
        /// trading day. Evening times fall on the previous trading day, times after midnight on
        /// the day after it, day-session times on the trading day itself.
        /// </summary>
        public static Task<DateTime> GetNatureDate(DateTime time)
        {
            var tradeDate = GetTradeDate();
            var timeOfDay = time.TimeOfDay;
            var previous = PreviousTradeDay(tradeDate);
            if (time.Hour >= NightSessionHour)
            {
                return Task.FromResult(previous + timeOfDay);
            }
            if (time.Hour < DaySessionHour)
            {
                return Task.FromResult(previous.AddDays(1) + timeOfDay);
            }
            return Task.FromResult(tradeDate + timeOfDay);
        }

        private static bool IsWeekday(DateTime date)
        {
            return date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday;
        }

        private static DateTime NextTradeDay(DateTime date)
        {
            do
            {
                date = date.AddDays(1);
            } while (!IsWeekday(date));
            return date;
        }

        private static DateTime PreviousTradeDay(DateTime date)
        {
            do
            {
                date = date.AddDays(-1);
            } while (!IsWeekday(date));
            return date;
        }
    }
}
