/*
 * Answers market-hours questions for futures contracts. The Code_F and Security methods get
 * today's sessions through GetTradeTimeFromQuote. That method caches the session JSON in
 * time_zone_market_info_service, fetches from the data center on a miss, and moves later session
 * starts back by a minute. IsOnStartTime, GetOpenTime, GetCloseTime and IsTradeTime then compare a
 * time against those spans. IsTradingTime and IsClosedTime instead compare time of day with a
 * VarietyInfo's TradeTimeList. IsNoTrading and IsOpenTime use fixed clock windows, and server time
 * is the default clock.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Flight.Sdk
{
    /// <summary>
    /// 交易时间（结合行情数据）
    /// </summary>
    public class TradeTimeServer
    {
        /// <summary>
        /// 是否在开始出时间
        /// </summary>
        /// <param name="code"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static async Task<bool> IsOnStartTime(Code_F code, TimeSpan time)
        {
            var tradeTime = await GetTradeTimeFromQuote(code).ConfigureAwait(false);
            if (tradeTime == null) return false;
            // Exact midnight is never reported as a start, even when a span begins then.
            if (time.Hours == 0 && time.Minutes == 0 && time.Seconds == 0) return false;
            foreach (var t in tradeTime)
            {
                // Compares time of day to the second against the shifted starts, so a session
                // listed at 13:31 matches 13:30:00.
                TimeSpan ts = new TimeSpan(t.start.Hour, t.start.Minute, t.start.Second);
                if (time == ts)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否是非交易时间段 10-13 点
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static bool IsNoTrading(Exchange_F exchange, DateTime time)
        {
            // Only hours 10 through 13 can fall in a break; any other hour returns false before
            // the exchange is checked.
            if (time.Hour < 10 || time.Hour > 13)
            {
                return false;
            }
            // Both bounds are inclusive, so 11:30:00 and 13:00:00 report a break.
            if ((exchange == Exchange_F.SHFE || exchange == Exchange_F.SH || exchange == Exchange_F.SZ))
            {
                //11:30-13:00 上期所 上交所
                if (TimeSpan.Parse("11:30:00") <= time.TimeOfDay && time.TimeOfDay <= TimeSpan.Parse("13:00:00"))
                {
                    return true;
                }
            }
            else if (exchange == Exchange_F.INE || exchange == Exchange_F.DCE || exchange == Exchange_F.SFG || exchange == Exchange_F.CZCE)
            {
                //10:15-10:30
                //11:30-13:30
                //10:15-10:30 上海能源 大连商品 郑州商品
                if (TimeSpan.Parse("10:15:00") <= time.TimeOfDay && time.TimeOfDay <= TimeSpan.Parse("10:30:00"))
                {
                    return true;
                }
                // For these exchanges the lunch break runs to 13:30 instead of 13:00.
                if (TimeSpan.Parse("11:30:00") <= time.TimeOfDay && time.TimeOfDay <= TimeSpan.Parse("13:30:00")) //11:30-13:30 大连商品 郑州商品        
                {
                    return true;
                }
            }
            // Exchanges not listed above never report a break.
            return false;
        }

        /// <summary>
        /// 获取品种开市时间
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static async Task<DateTime> GetOpenTime(Code_F code)
        {
            var tradeTimeSpanCollection = await GetTradeTimeFromQuote(code).ConfigureAwait(false);
            if (tradeTimeSpanCollection == null || tradeTimeSpanCollection.Count == 0)
            {
                // MinValue marks missing data, not a real open time.
                return DateTime.MinValue;
            }
            else
            {
                // Takes the first span in collection order as the open.
                return tradeTimeSpanCollection.First().start;
            }
        }

        /// <summary>
        /// 获取品种闭市时间
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static async Task<DateTime> GetCloseTime(Code_F code)
        {
            var tradeTimeSpanCollection = await GetTradeTimeFromQuote(code).ConfigureAwait(false);
            if (tradeTimeSpanCollection == null || tradeTimeSpanCollection.Count == 0)
            {
                // MaxValue marks missing data, mirroring GetOpenTime's MinValue.
                return DateTime.MaxValue;
            }
            else
            {
                return tradeTimeSpanCollection.Last().stop;
            }
        }
        /// <summary>
        /// Closed covers before the first session, after the last one, and missing data.
        /// </summary>
        public enum MarketStatus
        {
            Open = 0,     //开盘
            NoTrading,  //非交易时间段
            Closed  //未开盘
        }

        /// <summary>
        /// 是否是交易时间
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static async Task<MarketStatus> IsTradeTime(Code_F code)
        {
            return await IsTradeTime(code, DateTimeService.ServerTime).ConfigureAwait(false);
        }

        public static async Task<MarketStatus> IsTradeTime(Code_F code, DateTime time)
        {
            // A missing or bad code is treated as Closed before the MarketFutDic lookup.
            if (code == null || code.IsBad)
            {
                return MarketStatus.Closed; //未开盘
            }
            // Builds the quote Security from the exchange's market entry and the display code,
            // which for CZCE is the four-digit form rather than InstrumentId.
            return await IsTradeTime(new Security(QuerySupport.MarketFutDic[code.Exchange], code.DisplayCode), time).ConfigureAwait(false);
        }

        /// <summary>
        /// 是否是交易时间
        /// </summary>
        /// <param name="security"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static async Task<MarketStatus> IsTradeTime(Security security, DateTime time)
        {
            var tradeTime = await GetTradeTimeFromQuote(security).ConfigureAwait(false);
            if (tradeTime == null)
            {
                return MarketStatus.Closed; //未开盘
            }
            // Expects spans in ascending order and compares full DateTimes. With spans 09:00–10:15
            // and 10:30–11:30, 10:20 is NoTrading, 10:15 is Open and 12:00 is Closed.
            for (int i = 0; i < tradeTime.Count; i++)
            {
                if (i == 0 && time < tradeTime[i].start)
                {
                    return MarketStatus.Closed; //未开盘
                }
                if (time >= tradeTime[i].start && time <= tradeTime[i].stop)
                {
                    return MarketStatus.Open; //开盘
                }
                else if (i < tradeTime.Count - 1 && time > tradeTime[i].stop && time < tradeTime[i + 1].start)
                {
                    return MarketStatus.NoTrading; //非交易时间段
                }
                else if (i == tradeTime.Count - 1 && time > tradeTime[i].stop)
                {
                    return MarketStatus.Closed; //未开盘
                }
            }
            // An empty collection falls through to Closed.
            return MarketStatus.Closed;
        }

        /// <summary>
        /// 获取品种交易时间
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        protected async static Task<TradeTimeSpanCollection> GetTradeTimeFromQuote(Code_F code)
        {
            // Null or bad codes return before any request is made.
            if (code == null || code.IsBad)
            {
                return null;
            }
            return await GetTradeTimeFromQuote(new Security(QuerySupport.MarketFutDic[code.Exchange], code.DisplayCode)).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取品种交易时间
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public async static Task<TradeTimeSpanCollection> GetTradeTimeFromQuote(Security security)
        {
            try
            {
                // Reads the cache first. On a miss, the raw response is saved and read back
                // through the same cache, so both paths parse the same stored form.
                string jsonData = time_zone_market_info_service.instance.GetSession(security);
                if (string.IsNullOrEmpty(jsonData))
                {
                    var response = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(security).ConfigureAwait(false);
                    time_zone_market_info_service.instance.SaveData(security, response.AsString());
                    jsonData = time_zone_market_info_service.instance.GetSession(security);
                }

                if (string.IsNullOrEmpty(jsonData))
                {
                    // Callers turn null into false, Closed, MinValue or MaxValue.
                    return null;
                }
                var convertArg = Helpers.GetTimeConvertArg(security, false, security);
                var tradeTimeSpanCollection = TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, jsonData, convertArg);

                if (tradeTimeSpanCollection == null)
                {
                    return null;
                }
                for (int i = 0; i < tradeTimeSpanCollection.Count; i++)
                {
                    //后续时段开始分钟以1结尾时提前一分钟
                    var dt = tradeTimeSpanCollection[i].start;
                    // The first session keeps its listed start.
                    if (i > 0)
                    {
                        // Tests the minute's last digit, so minutes 1, 11, 21, 31, 41 and 51 move
                        // back; 13:31 becomes 13:30 for every caller.
                        if (dt.Minute.ToString().EndsWith("1"))
                        {
                            tradeTimeSpanCollection[i].start = tradeTimeSpanCollection[i].start.AddMinutes(-1);
                        }
                    }
                }
                return tradeTimeSpanCollection;
            }
            catch (Exception ex)
            {
                // Any failure in lookup, request or parsing is logged and then reported as null,
                // the same as missing data.
                APMLogger.AddTradeExceptionAndLocal(ex, "TradeTimeServer.GetTradeTimeFromQuote", (ex.ToString() ?? ""));
            }
            return null;
        }

        /// <summary>
        /// 满足条件就是开盘时间
        /// </summary>
        /// <param name="forwardMin">向前一定时间开始</param>
        /// <param name="backwoardMin">向后一定时间开始</param>
        /// <param name="isNightTrading">是否有夜盘交易</param>
        /// <returns></returns>
        public static bool IsOpenTime(int forwardMin = 0, int backwoardMin = 0, bool isNightTrading = true)
        {
            // Offsets here are minutes, unlike the seconds IsTradingTime uses.
            TimeSpan forwardSpan = new TimeSpan(0, forwardMin, 0);
            TimeSpan backwoardSpan = new TimeSpan(0, backwoardMin, 0);

            DateTime time = DateTimeService.ServerTime;
            // Day window: time plus forwardMin must reach 09:00 and time must not pass 15:15 plus
            // backwoardMin; with forwardMin 5, 08:56 counts as open.
            if (time.TimeOfDay.Add(forwardSpan) >= new TimeSpan(9, 0, 0))
            {
                if (time.TimeOfDay <= new TimeSpan(15, 15, 0).Add(backwoardSpan))
                {
                    return true;
                }
            }

            if (isNightTrading)
            {
                // The night window crosses midnight, so it is tested as two parts: from 21:00 less
                // forwardMin onward, or from midnight up to 02:30 plus backwoardMin.
                if (time.TimeOfDay.Add(forwardSpan) >= new TimeSpan(21, 0, 0) || time.TimeOfDay <= new TimeSpan(2, 30, 0).Add(backwoardSpan))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 判断时间是否是敞开状态
        /// 方法是判断开盘时刻还是收盘时刻
        /// </summary>
        /// <param name="forwardSecond">前端指示，向前几秒. 这样可以保证开盘的时间的时候，明明系统还是封闭时间，但是可以给用户开盘的感觉</param>
        /// <param name="backwoardSecond">后端指示，向后几秒.这样可以保证收盘的时间的时候，明明系统还是开放时间，但是可以给用户封闭的感觉</param>
        public static bool IsTradingTime(VarietyInfo variety, int forwardSecond = 10, int backwoardSecond = 10)
        {
            // The default 10-second offsets open the window slightly early and keep it open
            // slightly late.
            return IsTradingTime(variety, DateTimeService.ServerTime, forwardSecond, backwoardSecond);
        }

        public static bool IsTradingTime(VarietyInfo variety, DateTime dateTime, int forwardSecond = 10,
            int backwoardSecond = 10)
        {
            // No variety or no spans counts as not trading.
            if (variety == null || variety.TradeTimeList == null || variety.TradeTimeList.Count == 0)
            {
                return false;
            }
            TimeSpan time = dateTime.TimeOfDay;
            TimeSpan forwardSpan = new TimeSpan(0, 0, forwardSecond);
            TimeSpan backwoardSpan = new TimeSpan(0, 0, backwoardSecond);

            // First throws when no span has the required IsNight flag, so night varieties need a
            // night span and others a day span.
            var firstTime = variety.IsNightTrading ? variety.TradeTimeList.First(x => x.IsNight).StartTime : variety.TradeTimeList.First(x => !x.IsNight).StartTime;

            foreach (var span in variety.TradeTimeList)
            {
                TimeSpan startTime = span.StartTime;
                if (span.StartTime == firstTime)
                {
                    // Auction buffer: a 21:00 night start becomes 20:55, and with forwardSecond 10
                    // the check passes from 20:54:50.
                    startTime = span.StartTime.Add(new TimeSpan(0, -5, 0)); //开盘前五分钟收集行情集合竞价
                }
                // Both ends inclusive; backwoardSecond keeps each span open that many seconds past
                // EndTime.
                if (time.Add(forwardSpan) >= startTime && time <= span.EndTime.Add(backwoardSpan))
                {
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 是否在闭市时间段
        /// </summary>
        /// <param name="variety"></param>
        /// <param name="backwoardSecond"></param>
        /// <returns></returns>
        public static bool IsClosedTime(VarietyInfo variety, int backwoardSecond = 10)
        {
            return IsClosedTime(variety, DateTimeService.ServerTime, backwoardSecond);
        }

        public static bool IsClosedTime(VarietyInfo variety, DateTime dateTime, int backwoardSecond = 10)
        {
            if (variety == null || variety.TradeTimeList == null || variety.TradeTimeList.Count == 0)
            {
                // Missing data reports false here, so neither closed nor trading is signalled.
                return false;
            }

            TimeSpan time = dateTime.TimeOfDay;
            var forwardSpan = new TimeSpan(0, -5, 0); //向前5分钟缓冲
            TimeSpan backwoardSpan = new TimeSpan(0, 0, backwoardSecond);

            // Day bounds are the first day start less five minutes and the last day end plus
            // backwoardSecond; First and Last throw if there is no day span.
            var firstTime = variety.TradeTimeList.First(x => !x.IsNight).StartTime.Add(forwardSpan);
            var lastTime = variety.TradeTimeList.Last(x => !x.IsNight).EndTime.Add(backwoardSpan);

            if (variety.IsNightTrading)
            {
                TimeSpan nightStartTime = variety.TradeTimeList.First(x => x.IsNight).StartTime.Add(forwardSpan);
                // For night varieties, only the gap strictly between day end and night start
                // counts: with 15:00, 10 seconds and 21:00, times after 15:00:10 and before 20:55
                // are closed.
                if (time < nightStartTime && time > lastTime)
                {
                    return true;
                }
            }
            else if (time > lastTime ||
                     time < firstTime
            )
            {
                // Without night trading, any time before the buffered start or after the day end
                // is closed, e.g. 03:00 with a 09:00 start.
                return true;
            }
            return false;
        }
    }
}
