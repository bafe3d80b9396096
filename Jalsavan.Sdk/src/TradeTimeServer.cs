/*
 * Answers whether a contract or variety is trading at a given moment. The session-based methods
 * all go through GetTradeTimeFromQuote, which reads the session text held by
 * TimeZoneMarketInfoService, fetches and stores today's sessions from the data center when live
 * data is missing, parses them into a TradeTimeSpanCollection and moves some start minutes.
 * IsTradeTime, IsOnStartTime, GetOpenTime and GetCloseTime then compare against those spans.
 * IsTradingTime, IsClosedTime and UseSettlementPx instead read a VarietyInfo's TradeTimeList and
 * compare time of day only, while IsNoTrading and IsOpenTime use fixed clock windows.
 */
using Flight.Base;
using Privotec;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    public class TradeTimeServer
    {
        /// <summary>
        /// 该时间是否为某一交易时段的开始时间
        /// </summary>
        /// <param name="code"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static async Task<bool> IsOnStartTime(Code_F code, TimeSpan time)
        {
            var tii = await GetTradeTimeFromQuote(code, false).ConfigureAwait(false);
            if (tii == null)
            {
                return false;
            }
            // Midnight always answers false, even if a span starts at 00:00:00; a null session
            // list also answers false.
            if (time.Hours == 0 && time.Minutes == 0 && time.Seconds == 0)
            {
                return false;
            }
            foreach (var ts in tii)
            {
                // Only the hour, minute and second of each start are compared, so the span's date
                // plays no part.
                var tp = new TimeSpan(ts.start.Hour, ts.start.Minute, ts.start.Second);
                if (time == tp)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fixed break windows with inclusive bounds: CME, CBOT and NYMEX 11:30–13:00; SHFE, DCE,
        /// CZCE and CFFEX 10:15–10:30 and 11:30–13:30; every other exchange answers false. Any hour
        /// outside 10–13 is rejected first, so SHFE at 10:20 gives true and at 13:45 gives false.
        /// </summary>
        public static bool IsNoTrading(Exchange_F exchange, DateTime time)
        {
            if (time.Hour < 10 || time.Hour > 13)
            {
                return false;
            }
            else if (exchange == Exchange_F.CME || exchange == Exchange_F.CBOT || exchange == Exchange_F.NYMEX)
            {

                if (new TimeSpan(11, 30, 0) <= time.TimeOfDay && time.TimeOfDay <= new TimeSpan(13, 0, 0))
                {
                    return true;
                }
            }
            else if (exchange == Exchange_F.SHFE || exchange == Exchange_F.DCE || exchange == Exchange_F.CZCE || exchange == Exchange_F.CFFEX)
            {
                if (new TimeSpan(10, 15, 0) <= time.TimeOfDay && time.TimeOfDay <= new TimeSpan(10, 30, 0))
                {
                    return true;
                }
                if (new TimeSpan(11, 30, 0) <= time.TimeOfDay && time.TimeOfDay <= new TimeSpan(13, 30, 0))
                {
                    return true;
                }
            }
            return false;
        }

        public enum MarketStatus
        {
            Open,
            NoTrading,
            Closed,
            // Product.Base's names: 开市, 休市, 闭市
            OpenMarket = Open, CloseMarket = NoTrading, SuspendMarket = Closed,
        }

        /// <summary>
        /// Returns the start of the first span, or DateTime.MinValue when no sessions are
        /// available. GetCloseTime mirrors this with the last span's stop and DateTime.MaxValue.
        /// </summary>
        public static async Task<DateTime> GetOpenTime(Code_F code)
        {
            var tii = await GetTradeTimeFromQuote(code, false).ConfigureAwait(false);
            if (tii == null || tii.Count == 0)
            {
                return DateTime.MinValue;
            }
            return tii.First().start;
        }

        public static async Task<DateTime> GetCloseTime(Code_F code)
        {
            var tii = await GetTradeTimeFromQuote(code, false).ConfigureAwait(false);
            if (tii == null || tii.Count == 0)
            {
                return DateTime.MaxValue;
            }
            return tii.Last().stop;
        }

        public static async Task<MarketStatus> IsTradeTime(Code_F code, bool isReplay)
        {
            var time = DateTimeService.ServerTime;

            // Uses the server clock and queries with replay set to false, whatever isReplay holds.
            return await IsTradeTime(code, time, false).ConfigureAwait(false);
        }

        public static async Task<MarketStatus> IsTradeTime(Code_F code, DateTime time, bool isReplay)
        {
            if (code == null || code.IsBad)
            {
                return MarketStatus.Closed;
            }
            // Builds a Security from the code's market code and code and asks for the default
            // trade date, 0.
            return await IsTradeTime(new Security(code.CodeModel?.MarketCode, code.CodeModel?.Code), time, isReplay, 0).ConfigureAwait(false);
        }

        /// <summary>
        /// Walks the spans in their stored order and relies on that order being ascending. A time
        /// before the first start is Closed, a time inside a span with both bounds inclusive is
        /// Open, a time strictly between one stop and the next start is NoTrading, and a time after
        /// the last stop is Closed. Missing or empty sessions also give Closed. Example: spans
        /// 09:00–10:15 and 10:30–11:30 give NoTrading at 10:20 and Closed at 11:31. Full DateTime
        /// values are compared, so the date counts.
        /// </summary>
        public static async Task<MarketStatus> IsTradeTime(Security security, DateTime time, bool isReplay = false, int tradeDate = 0)
        {
            var tii = await GetTradeTimeFromQuote(security, isReplay, tradeDate).ConfigureAwait(false);

            if (tii == null)
            {
                return MarketStatus.Closed;
            }
            for (int i = 0; i < tii.Count; i++)
            {
                if ((i == 0) && (time < tii[i].start))
                {
                    return MarketStatus.Closed;
                }
                if (time >= tii[i].start && time <= tii[i].stop)
                {
                    return MarketStatus.Open;
                }
                if (i < tii.Count - 1)
                {
                    if (time > tii[i].stop && time < tii[i + 1].start)
                    {
                        return MarketStatus.NoTrading;
                    }
                }
                if (i == tii.Count - 1 && time > tii[i].stop)
                {
                    return MarketStatus.Closed;
                }

            }

            return MarketStatus.Closed;
        }

        protected static async Task<TradeTimeSpanCollection?> GetTradeTimeFromQuote(Code_F code, bool isReplay)
        {
            if (code == null || code.IsBad)
            {
                return null;
            }
            // Requests live data for the default trade date regardless of the isReplay argument.
            return await GetTradeTimeFromQuote(new Security(code.CodeModel.MarketCode, code.CodeModel.Code), false, 0).ConfigureAwait(false);
        }
        public static async Task<TradeTimeSpanCollection?> GetTradeTimeFromQuote(Security security, bool isReplay, int tradeDate)
        {
            try
            {
                var xml = TimeZoneMarketInfoService.instance.GetSession(security, isReplay, tradeDate);
                if (String.IsNullOrEmpty(xml))
                {
                    // Only live requests fetch from the data center and store the reply. Replay
                    // requests skip the fetch but still fall back to the default trade date below.
                    if (isReplay == false)
                    {
                        var timeInfoResponse = await DataCenterWrap.RequestTodayTimeInfoV2(security).ConfigureAwait(false);
                        TimeZoneMarketInfoService.instance.SaveData(security, timeInfoResponse.AsString());
                    }
                    // Rereads with trade date 0, so a request for a specific date falls back to
                    // whatever is held under the default.
                    xml = TimeZoneMarketInfoService.instance.GetSession(security, isReplay, 0);
                }
                if (String.IsNullOrEmpty(xml))
                {
                    return null;
                }

                var arg = JalsavanSdkHelper.GetTimeConvertArg(security, false, security);

                var info = TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, xml, arg);
                if (info == null)
                {
                    return null;
                }
                // Every span after the first whose start minute ends in 1 is moved one minute
                // earlier, so 10:31 becomes 10:30 and 13:01 becomes 13:00. The first span is never
                // altered.
                for (int i = 0; i < info.Count; i++)
                {
                    var spanStart = info[i].start;
                    if (i > 0)
                    {
                        var trailNum = spanStart.Minute.ToString();
                        if (trailNum.EndsWith("1"))
                        {
                            info[i].start = info[i].start.AddMinutes(-1);
                        }
                    }
                }
                return info;
            }
            catch (Exception ex)
            {
                // Any failure, including the data center request, is logged and returned as null,
                // which the callers here treat as having no sessions.
                APMLogger.AddTradeExceptionAndLocal(ex, "TradeTimeServer.GetTradeTimeFromQuote", ex.ToString()??"");
                return null;
            }
        }

        /// <summary>
        /// 开市时间，可向前和向后延伸【工作日的09:00:00-15:15:00+夜盘21:00:00-2:30:00】
        /// </summary>
        /// <param name="forwardMin">向前延伸时间，默认为0</param>
        /// <param name="backwoardMin">向后延伸时间，默认为0</param>
        /// <param name="isNightTrading">是否需要判断夜盘，默认需要判断。部分简单模块只需要判断早晨三大交易所交易时间，比如外部cta邮件发送</param>
        /// <returns></returns>
        public static bool IsOpenTime(int forwardMin = 0, int backwoardMin = 0, bool isNightTrading = true)
        {
            // Only the server time of day is checked, so weekday and date are not considered. The
            // day window is widened by moving the current time forward: with forwardMin 5, 08:56
            // counts because 09:01 ≥ 09:00. It is also widened by pushing 15:15 later by
            // backwoardMin.
            var forwardTimeSpan = new TimeSpan(0, forwardMin, 0);
            var backwoardTimeSpan = new TimeSpan(0, backwoardMin, 0);
            var currentDateTime = Privotec.Util.DateTimeService.ServerTime;

            // 开盘时间 09:00:00-15:15:00
            if (currentDateTime.TimeOfDay.Add(forwardTimeSpan) >= new TimeSpan(9, 0, 0))
            {
                if (currentDateTime.TimeOfDay <= new TimeSpan(15, 15, 0).Add(backwoardTimeSpan))
                {
                    return true;
                }
            }

            // 夜盘时间 21:00:00-2:30:00
            if (isNightTrading)
            {
                // The night window wraps midnight, so either condition suffices: at or after 21:00
                // less the forward margin, or at or before 02:30 plus the backward margin.
                if (currentDateTime.TimeOfDay.Add(forwardTimeSpan) >= new TimeSpan(21, 0, 0) ||
                    currentDateTime.TimeOfDay <= new TimeSpan(2, 30, 0).Add(backwoardTimeSpan))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// 开市时间，可向前和向后延伸【按tradetimelist配置文件】
        /// </summary>
        /// <param name="forwardSecond">向前延伸秒数</param>
        /// <param name="backwoardSecond">向后延伸秒数</param>
        /// <returns></returns>
        public static bool IsTradingTime(VarietyInfo variety, int forwardSecond = 10, int backwoardSecond = 10)
        {
            return TradeTimeServer.IsTradingTime(variety, DateTimeService.ServerTime, forwardSecond, backwoardSecond);
        }


        /// <summary>
        /// 开市时间，可向前和向后延伸【按tradetimelist配置文件】
        /// </summary>
        /// <param name="forwardSecond">向前延伸秒数</param>
        /// <param name="backwoardSecond">向后延伸秒数</param>
        /// <returns></returns>
        public static bool IsTradingTime(VarietyInfo variety, DateTime dateTime, int forwardSecond = 10, int backwoardSecond = 10)
        {
            if (variety == null || variety.TradeTimeList == null || variety.TradeTimeList.Count == 0)
            {
                return false;
            }


            var ct = dateTime.TimeOfDay;  // 当前时间
            var forwardTs = new TimeSpan(0, 0, forwardSecond); // 向前延长
            var backwoardTs = new TimeSpan(0, 0, backwoardSecond);   // 向后延长
            // Picks the segment whose start gets a five-minute lead: the first night segment for
            // night-trading varieties, otherwise the first day segment. First throws when no
            // segment matches, such as IsNightTrading set with no IsNight segment.
            var nightStartTime = variety.IsNightTrading ? variety.TradeTimeList.First(x => x.IsNight).StartTime : variety.TradeTimeList.First(x => !x.IsNight).StartTime;//夜盘开始时间

            foreach (var item in variety.TradeTimeList)
            {
                var startTs = item.StartTime;
                if (item.StartTime == nightStartTime)
                {
                    //如果取到夜盘开始时间，则开始时间支持提前5分钟
                    startTs = item.StartTime.Add(new TimeSpan(0, -5, 0));
                }

                // A segment matches when now plus the forward margin reaches its start, possibly
                // advanced, and now is no later than its end plus the backward margin. Example: a
                // night start of 21:00 is advanced to 20:55, so 20:54:55 matches with the default
                // 10 s margin.
                if (ct.Add(forwardTs) >= startTs)
                {
                    if (ct <= item.EndTime.Add(backwoardTs))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 闭市时间，可向前和向后延伸【按tradetimelist配置文件】
        /// </summary>
        /// <param name="backwoardSecond">向后延伸秒数</param>
        /// <returns></returns>
        public static bool IsClosedTime(VarietyInfo variety, int backwoardSecond = 10)
        {
            return TradeTimeServer.IsClosedTime(variety, DateTimeService.ServerTime, backwoardSecond);
        }

        /// <summary>
        /// 闭市时间，可向前和向后延伸【按tradetimelist配置文件】
        /// 增加当前时间是否指定时区时间的闭市时间
        /// </summary>
        /// <param name="backwoardSecond">向后延伸秒数</param>
        /// <returns></returns>
        public static bool IsClosedTime(VarietyInfo variety, DateTime dateTime, int backwoardSecond = 10)
        {
            if (variety == null || variety.TradeTimeList == null || variety.TradeTimeList.Count == 0)
            {
                return false;
            }

            var ct = dateTime.TimeOfDay;  // 当前时间
            var forwardTs = new TimeSpan(0, -5, 0);
            var backwoardTs = new TimeSpan(0, 0, backwoardSecond);   // 向后延长
            // Day open is the first day segment's start less five minutes; day close is the last
            // day segment's end plus backwoardSecond.
            var tradeDayOpenTs = variety.TradeTimeList.First(x => !x.IsNight).StartTime.Add(forwardTs);  // 当前首段时间开始之前原则上为非交易时间
            var tradeDayCloseTs = variety.TradeTimeList.Last(x => !x.IsNight).EndTime.Add(backwoardTs);  // 当前末段时间加延时大于10s为非交易时间

            // 有夜盘的品种需要判断零点到日开盘之间的部分
            if (variety.IsNightTrading)
            {
                // For night-trading varieties, only the gap after day close and before the night
                // open less five minutes counts as closed; times after midnight and before the day
                // open answer false. Example: with a close of 15:00 plus 10 s and a night open of
                // 21:00, 16:00 is closed and 20:56 is not.
                var nightTradeDayOpenTs = variety.TradeTimeList.First(x => x.IsNight).StartTime.Add(forwardTs);
                if (ct < nightTradeDayOpenTs)
                {
                    if (ct > tradeDayCloseTs)
                    {
                        return true;
                    }
                }
            }
            else  // 无夜盘的品种
            {
                // Without night trading, any time after day close or before day open is closed, so
                // 08:00 is closed for a 09:00 first segment.
                if (ct > tradeDayCloseTs/*闭市时间后*/ || ct < tradeDayOpenTs/*日开盘前*/)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 处于闭市时间且60分钟之内：用户此时拿到的行情是可以用结算价 
        /// </summary>
        /// <param name="variety"></param>
        /// <returns></returns>
        public static bool UseSettlementPx(VarietyInfo variety)
        {
            // True from ten seconds after the last day segment ends until an hour after it,
            // because the time is closed with the 10 s margin but not yet with 3600 s. Example: an
            // end of 15:00 gives true at 15:30 and false at 16:30. Before the day open both calls
            // agree, so the result is false.
            return TradeTimeServer.IsClosedTime(variety) && !TradeTimeServer.IsClosedTime(variety, 3600);
        }

    }


}
