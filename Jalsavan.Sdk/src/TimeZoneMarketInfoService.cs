/*
 * Keeps per-security trading-session metadata in one shared instance guarded by a single lock:
 * time-zone offsets, daylight flags, session time strings, auction times, pre- and post-market
 * times and trade dates. SaveData parses a newline-separated key=value text block and routes each
 * recognised key to its setter. Other classes read the values back through the getters, which
 * return an empty string, false or a default offset when nothing was stored. Time-zone and
 * daylight values are also copied into PublicDictionary.instance. Auction-time conversion depends
 * on the stored time zone and daylight flag, so those keys are applied in a first pass before
 * auction times.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalsavan.Sdk
{
    public class TimeZoneMarketInfoService
    {
        /// <summary>
        /// 时区相关
        ///</summary>
        List<Market> _multiMarkets = new List<Market> { Markets.foreign_exchange, Markets.ZhengZhouFutures, Markets.SpecialFutures, Markets.ForeignFutures, Markets.PreciousMetal, Markets.DaLianFutures, Markets.ShangHaiFutures, Markets.ZhengZhouFutures, Markets.UsaIndex, Markets.IndexFuture, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.GuangZhouFutures };
        /// <summary>
        /// Offset per security, as parsed from "markettimezone". A missing entry makes GetTimeZone
        /// fall back to its default.
        /// </summary>
        Dictionary<Security, int> _combinecodeToTimeZone = new Dictionary<Security, int>();
        Dictionary<Market, int> _marketToTimeZone = new Dictionary<Market, int>();

        /// <summary>
        /// Daylight is tracked by presence: a security listed in _combinecodeToDaylight has the
        /// flag set. Entries are added only by SetTimeDayLights and removed only by MarketChanged
        /// or Clear.
        /// </summary>
        List<Market> _marketToDayLight = new List<Market>();
        List<Security> _combinecodeToDaylight = new List<Security>();

        /// <summary>
        /// Replay sessions are stored per security and then per trade date, so several days of one
        /// security can coexist.
        /// </summary>
        Dictionary<Security, Dictionary<int, string>> _replayCodeToTimeasix = new Dictionary<Security, Dictionary<int, string>>();
        Dictionary<Security, string> _combinecodeToTimeasix = new Dictionary<Security, string>();
        Dictionary<Market, string> _marketToTimeasix = new Dictionary<Market, string>();

        /// <summary>
        /// Keyed by market, not by security, so a "newminute" value from any security applies to
        /// every security of that market, with the last write winning.
        /// </summary>
        Dictionary<Market, bool> _marketToNewTime = new Dictionary<Market, bool>();//新的时间关系

        Dictionary<Security, string> _combinecodeToTradedate = new Dictionary<Security, string>();
        Dictionary<Market, string> _marketToTradedate = new Dictionary<Market, string>();

        Dictionary<Security, string> _autiontimeToTimeasix = new Dictionary<Security, string>();
        Dictionary<Security, string> _nativeAutiontimeToTimeasix = new Dictionary<Security, string>();


        /// <summary>
        /// 像港股这样的,盘前盘后时间是区分的
        ///</summary>
        Dictionary<Security, string> _beforeAfterTimeasix = new Dictionary<Security, string>();
        /// <summary>
        /// Expects lines like key=value. A line with no '=' or with more than one '=' does not
        /// split into exactly two parts and is skipped, as are unknown keys. Null or empty data
        /// does nothing. Each setter takes the lock on its own, so another thread can observe a
        /// block that is only partly applied.
        /// </summary>
        public void SaveData(Security code, string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                var linestrings = data.Split('\n');
                foreach (var linestring in linestrings)
                {
                    var linedata = linestring.Split('=');
                    if (linedata.Length == 2)
                    {
                        if (linedata[0] == "peraft")
                        {
                            string resultString = string.Empty;
                            // peraft values are ranges joined by ';' with '-' between start and
                            // end. Every numeric piece is appended with a trailing comma, so
                            // "930-1130;1300-1500" becomes "930,1130,1300,1500,". Non-numeric
                            // pieces are dropped.
                            var timerangeStrings = linedata[1].Split(';');
                            foreach (var timeRangeString in timerangeStrings)
                            {
                                var timeRangeStrings = timeRangeString.Split('-');
                                foreach (var timestr in timeRangeStrings)
                                {
                                    long result = 0;

                                    if (long.TryParse(timestr, out result))
                                    {
                                        resultString += timestr + ",";
                                    }
                                }
                            }
                            SetBeforeAfterSession(code, resultString);
                        }
                        else if(linedata[0] == "timeindex")
                        {
                            // Each numeric entry in the comma list is converted by
                            // from_garvitia_time_with_long and written back into the text in place
                            // of the number. Non-numeric entries stay as they are, and the whole
                            // text is then stored as the live session.
                            foreach(var time in linedata[1].Split(','))
                            {
                                long result = 0;

                                if (long.TryParse(time, out result))
                                {
                                    var timeStr = JalsavanSdkHelper.from_garvitia_time_with_long(result);
                                    linedata[1] = linedata[1].Replace(time, timeStr.ToString());
                                }
                            }
                            SetSession(code, linedata[1]);
                        }
                        else if (linedata[0] == "daylight")
                        {
                            // Only the exact text "1" counts as true. A false value is passed on
                            // but does not remove an earlier true, because SetTimeDayLights only
                            // adds entries.
                            SetTimeDayLights(code, linedata[1] == "1" ? true : false);
                        }
                        else if (linedata[0] == "markettimezone")
                        {
                            int time_zone_int = 0;
                            // A value that is not an integer is ignored, keeping any earlier
                            // offset.
                            if (int.TryParse(linedata[1], out time_zone_int))
                            {
                                SetTimeZone(code, time_zone_int);
                            }
                        }
                        else if (linedata[0] == "newminute")
                        {
                            if (linedata[1] == "1")
                            {
                                SetNewTime(code, true);
                            }
                            else
                            {
                                SetNewTime(code, false);
                            }
                        }
                        else if (linedata[0] == "tradedate")
                        {
                            SetTradeDate(code, linedata[1]);
                        }

                    }
                }
                // This second pass ensures that markettimezone and daylight lines anywhere in the
                // same block are already stored before auction times are converted.
                foreach (var linestring in linestrings)
                {
                    var linedata = linestring.Split('=');
                    if (linedata.Length == 2)
                    {
                        if (linedata[0] == "auctiontime")
                        {
                            // The unconverted text is stored first, so GetNativeAuctiontimeSession
                            // returns the raw numbers and GetAuctiontimeSession returns the
                            // formatted ones.
                            SetNativeAuctiontimeSession(code, linedata[1]);
                            var times = linedata[1].Split(',');
                            for (int i = 0; i < times.Length; i++)
                            {
                                long result = 0;

                                if (long.TryParse(times[i], out result))
                                {
                                    // Each numeric entry is turned into a date-time by
                                    // PrivotecHelper.ToDateTime, using this security's stored
                                    // offset and daylight flag, and is then formatted as
                                    // yyyyMMddHHmm. Non-numeric entries pass through unchanged.
                                    var dateTime = PrivotecHelper.ToDateTime(result, GetTimeZone(code), GetTimeDayLights(code));
                                    var timeStr = dateTime.ToString("yyyyMMddHHmm");
                                    times[i] = timeStr;
                                }
                            }
                            linedata[1] = string.Join(",", times);
                            SetAuctiontimeSession(code, linedata[1]);
                            // Returns after the first auctiontime line, so later auctiontime lines
                            // in the same block are not applied.
                            return;
                        }
                    }
                }
            }
        }
        public int GetTimeZone(Security code)
        {
            lock (_sync)
            {
                if (_combinecodeToTimeZone.ContainsKey(code))
                {
                    return _combinecodeToTimeZone[code];
                }
            }

            // Falls back to -8 * 3600, that is -28800, when no offset has been stored for the
            // security.
            return -8 * 3600;
        }

        /// <summary>
        /// Returns false for every security, regardless of the daylight list. The stored flag is
        /// read by GetTimeDayLights instead.
        /// </summary>
        public bool IsDayLighting(Security code)
        {
            return false;
        }
        public void SetTimeZone(Security code, int timezone)
        {
            lock (_sync)
            {
                _combinecodeToTimeZone[code] = timezone;
                // The same offset is mirrored into PublicDictionary.instance while the lock is
                // still held.
                PublicDictionary.instance.combinecode_to_time_zone[code] = timezone;
            }
        }

        /// <summary>
        /// Acts only when the argument is exactly two characters long; otherwise nothing changes.
        /// Trade-date, auction, before/after, new-minute and replay maps are left untouched.
        /// </summary>
        public void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                lock (_sync)
                {
                    // Each filter keeps an entry unless the first match of the argument in its
                    // market text starts at position 1. A market text that does not contain the
                    // argument gives -1 and is kept. Each filtered map is rebuilt as a new
                    // collection.
                    _combinecodeToTimeZone = _combinecodeToTimeZone.Where(item => item.Key.Market.ToString().IndexOf(market) != 1).ToDictionary(item => item.Key, item => item.Value);
                    _marketToTimeZone = _marketToTimeZone.Where(item => item.Key.ToString().IndexOf(market) != 1).ToDictionary(item => item.Key, item => item.Value);

                    _marketToDayLight = _marketToDayLight.Where(item => item.ToString().IndexOf(market) != 1).ToList();
                    _combinecodeToDaylight = _combinecodeToDaylight.Where(item => item.Market.ToString().IndexOf(market) != 1).ToList();

                    _combinecodeToTimeasix = _combinecodeToTimeasix.Where(item => item.Key.Market.ToString().IndexOf(market) != 1).ToDictionary(item => item.Key, item => item.Value);
                    _marketToTimeasix = _marketToTimeasix.Where(item => item.Key.ToString().IndexOf(market) != 1).ToDictionary(item => item.Key, item => item.Value);
                }
            }
        }

        private TimeZoneMarketInfoService()
        {

        }
        /// <summary>
        /// A single shared instance is created at type initialization, and the private constructor
        /// prevents any other instance.
        /// </summary>
        public static TimeZoneMarketInfoService instance = new TimeZoneMarketInfoService();
        /// <summary>
        /// One lock covers all maps of this instance, including the PublicDictionary updates done
        /// in SetTimeZone and SetTimeDayLights.
        /// </summary>
        object _sync = new object();

        /// <summary>
        /// Clear
        ///</summary> 
        public void Clear()
        {
            lock (_sync)
            {
                // Only the time-zone, daylight, session and replay maps are emptied. Auction,
                // before/after, trade-date and new-minute entries remain.
                _combinecodeToTimeZone.Clear();
                _marketToTimeZone.Clear();

                _marketToDayLight.Clear();
                _combinecodeToDaylight.Clear();

                _combinecodeToTimeasix.Clear();
                _marketToTimeasix.Clear();

                _replayCodeToTimeasix.Clear();
            }
        }


        public void SetTimeDayLights(Security code, bool is_daylights)
        {
            lock (_sync)
            {
                // Adds a security only once, and only on a true flag. The PublicDictionary list
                // gets the security on that same first add, so this path never adds it there
                // twice.
                var index = _combinecodeToDaylight.IndexOf(code);
                if (index < 0 && is_daylights)
                {
                    _combinecodeToDaylight.Add(code);
                    PublicDictionary.instance.combinecode_to_daylight.Add(code);
                }
            }
        }
        public bool GetTimeDayLights(Security code)
        {
            lock (_sync)
            {
                var index = _combinecodeToDaylight.IndexOf(code);
                if (index >= 0)
                {
                    return true;
                }
            }
            return false;
        }


        public List<KeyValuePair<Security, string>> GetAllSessionData()
        {
            lock (_sync)
            {
                // Returns a copied list so the caller can enumerate it after the lock is released.
                return _combinecodeToTimeasix.ToList();
            }
        }
        public string GetSession(Security code, bool isReplay, int tradeDate)
        {
            lock (_sync)
            {
                string resultstring = string.Empty;
                // In replay mode only the per-trade-date map is consulted. A miss returns an empty
                // string without falling back to the live session.
                if (isReplay)
                {
                    string resultTradedateString;
                    if ((_replayCodeToTimeasix.ContainsKey(code)) && (_replayCodeToTimeasix[code].TryGetValue(tradeDate, out resultTradedateString)))
                    {
                        return resultTradedateString;
                    }
                    else
                    {
                        return resultstring;
                    }
                }
                else if (_combinecodeToTimeasix.ContainsKey(code))
                {
                    return _combinecodeToTimeasix[code];
                }
                return resultstring;
            }
        }
        public void SetReplaySession(Security code, int tradeDate, string session)
        {
            lock (_sync)
            {
                // The inner map is created on first use, and a repeat call for the same trade date
                // overwrites the stored session.
                if (!_replayCodeToTimeasix.ContainsKey(code))
                {
                    _replayCodeToTimeasix[code] = new Dictionary<int, string>();
                }
                _replayCodeToTimeasix[code][tradeDate] = session;
            }
        }
        public void SetSession(Security code, string session)
        {
            lock (_sync)
            {
                _combinecodeToTimeasix[code] = session;
            }
        }



        public string GetNativeAuctiontimeSession(Security code)
        {
            lock (_sync)
            {
                string resultstring = string.Empty;
                if (_nativeAutiontimeToTimeasix.ContainsKey(code))
                {
                    return _nativeAutiontimeToTimeasix[code];
                }
            }
            return string.Empty;
        }
        public void SetNativeAuctiontimeSession(Security code, string session)
        {
            lock (_sync)
            {
                _nativeAutiontimeToTimeasix[code] = session;
            }
        }

        public string GetAuctiontimeSession(Security code)
        {
            lock (_sync)
            {
                string resultstring = string.Empty;
                if (_autiontimeToTimeasix.ContainsKey(code))
                {
                    return _autiontimeToTimeasix[code];
                }
            }
            return string.Empty;
        }
        public void SetAuctiontimeSession(Security code, string session)
        {
            lock (_sync)
            {
                _autiontimeToTimeasix[code] = session;
            }
        }

        void SetBeforeAfterSession(Security code, string session)
        {
            lock (_sync)
            {
                _beforeAfterTimeasix[code] = session;
            }
        }
        public string GetBeforeAfterSession(Security code)
        {
            lock (_sync)
            {
                string resultstring = string.Empty;
                if (_beforeAfterTimeasix.ContainsKey(code))
                {
                    return _beforeAfterTimeasix[code];
                }
            }
            return string.Empty;
        }



        public string GetTradeDate(Security code)
        {
            lock (_sync)
            {
                if (_combinecodeToTradedate.ContainsKey(code))
                {
                    return _combinecodeToTradedate[code];
                }
            }
            return string.Empty;
        }
        public void SetTradeDate(Security code, string session)
        {
            lock (_sync)
            {
                _combinecodeToTradedate[code] = session;
            }
        }

        public void SetNewTime(Security code, bool isNew)
        {
            lock (_sync)
            {
                _marketToNewTime[code.Market] = isNew;
            }
        }
        public bool IsNewTime(Security code)
        {
            lock (_sync)
            {
                if (_marketToNewTime.ContainsKey(code.Market))
                    return _marketToNewTime[code.Market];
            }
            return false;
        }
    }
}
