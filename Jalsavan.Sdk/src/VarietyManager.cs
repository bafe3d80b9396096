/*
 * Keeps a process-wide table of tradable varieties keyed by variety code, filled from a single web
 * request that returns futures, options and arbitrage lists. InitVariety serialises loads behind
 * an async lock, and InitAllVariety skips the request if the last full load succeeded within an
 * hour. RequestAllVariety fetches and parses the response and hands each list to its converter,
 * which filters by exchange and writes VarietyInfo entries into VarietyInfos. A data-time change
 * handler starts InitAllVariety once data time has moved on more than ten minutes, and
 * GetTradeUnit and GetTradeCoefficient read the table.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk.FuturePro;
using URLTYPE = Jalsavan.Sdk.UrlType;
namespace Jalsavan.Sdk
{
    public class VarietyManager
    {
        /// <summary>
        /// Shared by all three converters: futures and arbitrage entries overwrite an existing key,
        /// while option entries never replace one. Nothing here removes entries, so a variety that
        /// drops out of the response stays in the table.
        /// </summary>
        public static ConcurrentDictionary<string, VarietyInfo> VarietyInfos { get; private set; } = new ConcurrentDictionary<string, VarietyInfo>();
        private static TimeSpan VARIETYINTERVAL = new TimeSpan(1, 0, 0);
        private static readonly AsyncLock _initAsyncLock = new AsyncLock();
        /// <summary>
        /// Time of the last successful load for each product class; only the All entry is read, as
        /// the gate in InitAllVariety.
        /// </summary>
        private static readonly ConcurrentDictionary<ProductClass, DateTime> DataInited = new ConcurrentDictionary<ProductClass, DateTime>();
        /// <summary>
        /// Exchanges accepted by each converter; items for other exchanges, or whose market_code
        /// does not parse to Exchange_F, are skipped silently.
        /// </summary>
        private static readonly HashSet<Exchange_F> MarketFutSet = new HashSet<Exchange_F>() { Exchange_F.CFFEX, Exchange_F.CZCE, Exchange_F.DCE, Exchange_F.INE, Exchange_F.SHFE, Exchange_F.GFEX };
        private static readonly HashSet<Exchange_F> MarketOptionSet = new HashSet<Exchange_F>() { Exchange_F.CFFEX, Exchange_F.CZCE, Exchange_F.DCE, Exchange_F.INE, Exchange_F.SHFE, Exchange_F.GFEX, Exchange_F.SH, Exchange_F.SZ };
        private static readonly HashSet<Exchange_F> MarketArbitrageSet = new HashSet<Exchange_F>() { Exchange_F.CZCE, Exchange_F.DCE, Exchange_F.GFEX };
        /// <summary>
        /// Data time at the last refresh trigger; MinValue means no event has arrived yet.
        /// </summary>
        private static DateTime _lastDateTime = DateTime.MinValue;
        static VarietyManager()
        {
            // Runs once, on first use of the class, so refreshes start only after something
            // touches VarietyManager.
            DateTimeService.DataTimeChange += DateTimeService_DataTimeChange;
        }

        public static async Task<bool> InitVariety()
        {
            try
            {
                // Holding the lock across the whole load stops two callers from requesting and
                // writing the table at the same time; the second waits, then usually hits the
                // one-hour gate.
                using (await _initAsyncLock.LockAsync())
                {
                    return await InitAllVariety().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, $"{nameof(VarietyManager)}.Init", $@"{nameof(VarietyManager)}.Init exception：{e}");
                return false;
            }
        }

        /// <summary>
        /// 初始化全部品种信息
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> InitAllVariety()
        {
            // Example: a full load succeeded at 09:00; a call at 09:40 returns true with no
            // request, and a call at 10:01 requests again. A failed load records no time, so the
            // next call tries again at once.
            if (DataInited.TryGetValue(ProductClass.All, out var time) &&
                DateTime.Now - time < VARIETYINTERVAL)
            {
                return true;
            }
            try
            {
                LogHelper.Trade.LogInfo("Begin RequestVariety...");

                if (await RequestAllVariety().ConfigureAwait(false))
                {
                    DataInited[ProductClass.All] = DateTime.Now;
                    return true;
                }
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, $"{nameof(VarietyManager)}.{nameof(InitAllVariety)}", $@"{nameof(InitAllVariety)} exception：{e}");
            }
            finally
            {
                LogHelper.Trade.LogInfo("End RequestVariety");
            }
            return false;
        }
        /// <summary>
        /// 拉取全部品种详情
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> RequestAllVariety()
        {
            try
            {
                // A null or empty body counts as failure and is not logged.
                var result = await FuturesWebDataHelper.GetFuturesDataAsStringAsync(HttpManager.GetReplaceUrl(URLTYPE.CombineVarieties), FuturesDataType.AllVarietyInfo, null);
                if (string.IsNullOrEmpty(result))
                {
                    return false;
                }
                var alldata = JsonHelper.DeserializeObjectByString<HuntGoldResponse>(result);
                // Only code "0" is accepted; any other code, or a body that deserialises to null,
                // is logged with its message and fails.
                if (alldata == null || alldata.code != "0")
                {
                    LogHelper.Trade.LogError("Request variety error,code：" + alldata?.code + ",msg：" + alldata?.msg);
                    return false;
                }

                //具体品种集合
                if (alldata.data != null)
                {
                    //期货商品
                    InitFuturesVariety(alldata.data.trade_contract);
                    //期权
                    InitOptionVariety(alldata.data.option);
                    //加载套利品种
                    InitArbitrageVariety(alldata.data.arbitrage);
                }
                // True here means the response was accepted. The converters' results are not
                // checked and a null data block also returns true, so InitAllVariety records the
                // load time even if a list was empty.
                return true;
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, $"{nameof(VarietyManager)}.RequestVarietyDetail", $@"Request varietyV2 Exception：{e}");
                return false;
            }
        }
        /// <summary>
        /// 初始化期货品种数据
        /// </summary>
        /// <param name="huntGoldVarietys"></param>
        /// <returns></returns>
        private static bool InitFuturesVariety(List<HuntGoldVariety> huntGoldVarietys)
        {
            try
            {
                // An empty list is treated as an error and caught below, so the method logs and
                // returns false without touching the table.
                if (huntGoldVarietys == null || huntGoldVarietys.Count == 0)
                {
                    throw new Exception("获取期货品种数据为空");
                }
                foreach (var item in huntGoldVarietys)
                {
                    // Each item has its own try, so one malformed item, such as a null trade_unit
                    // or a time string shorter than six characters, is logged and skipped while
                    // the rest still load.
                    try
                    {
                        if (Enum.TryParse(item.market_code, out Exchange_F market))
                        {
                            if (!MarketFutSet.Contains(market))
                            {
                                continue;
                            }
                            var varietyInfo = new VarietyInfo()
                            {
                                Market = market,
                                Name = item.variety_name,
                                Type = item.variety_code,
                                ExchangeType = item.exchange_variety,
                                TradeUnit = item.trade_amount,
                                BidUnit = item.price_coefficient,
                                PriceUnit = item.price_unit,
                                UnitName = item.trade_unit.Replace("/手", ""),
                                PriceStep = item.min_change,
                            };
                            // Case follows the exchange: CZCE and CFFEX codes are upper-cased and
                            // all others lower-cased, so "CU" on SHFE is stored as "cu".
                            // GetTradeUnit looks entries up by GetVarietyCode, so the stored case
                            // has to agree with that key.
                            varietyInfo.Type = varietyInfo.Market == Exchange_F.CZCE || varietyInfo.Market == Exchange_F.CFFEX ? varietyInfo.Type.ToUpper() : varietyInfo.Type.ToLower();

                            if (item.trade_time != null && item.trade_time.Count > 0)
                            {
                                varietyInfo.TradeTimeList = new List<TradeTimeSpan>();
                                foreach (var t in item.trade_time)
                                {
                                    TradeTimeSpan ts = new TradeTimeSpan();
                                    // Times arrive as HHmmss text and are cut into hour, minute
                                    // and second fields, so "213000" gives 21:30:00. TimeSpan
                                    // accepts an hour of 24, so "240000" becomes a full day here
                                    // without special handling.
                                    ts.StartTime = new TimeSpan(t.begin.Substring(0, 2).ToInt(), t.begin.Substring(2, 2).ToInt(), t.begin.Substring(4, 2).ToInt());
                                    ts.EndTime = new TimeSpan(t.close.Substring(0, 2).ToInt(), t.close.Substring(2, 2).ToInt(), t.close.Substring(4, 2).ToInt());
                                    ts.IsNight = t.type.Trim() == "2";
                                    varietyInfo.TradeTimeList.Add(ts);
                                }
                                // Session type "2" marks a night session; a variety counts as
                                // night-trading if any of its sessions has it.
                                varietyInfo.IsNightTrading = item.trade_time.Exists(x => (x.type == "2"));
                            }
                            // Overwrites any existing entry for this key, so a refresh updates
                            // futures data in place.
                            VarietyInfos[varietyInfo.Type] = varietyInfo;
                        }
                    }
                    catch (Exception ex)
                    {
                        APMLogger.AddTradeExceptionAndLocal(ex, $"{nameof(VarietyManager)}.RequestVarietyDetail", $@"convert to varietyinfo Exception：{ex}");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, $"{nameof(VarietyManager)}.{nameof(InitFuturesVariety)}", $@"InitFuturesVariety exception：{e}");
            }
            finally
            {
                LogHelper.Trade.LogInfo("End RequestVariety");
            }
            return false;
        }

        private static bool InitArbitrageVariety(List<ArbitrageVarietyModel> arbitrages)
        {
            try
            {
                if (arbitrages == null || arbitrages.Count == 0)
                {
                    // As with futures, an empty list logs and returns false, and the Combination
                    // time is then not updated.
                    throw (new Exception("获取套利品种数据为空"));
                }
                foreach (var item in arbitrages)
                {
                    try
                    {
                        if (Enum.TryParse(item.market_code, out Exchange_F market))
                        {
                            if (!MarketArbitrageSet.Contains(market))
                            {
                                continue;
                            }

                            VarietyInfo varietyInfo = new VarietyInfo()
                            {
                                Market = market,
                                Name = item.variety_name,
                                Type = item.variety_code,
                                ExchangeType = item.exchange_variety,
                                TradeUnit = item.trade_amount,
                                BidUnit = item.price_coefficient,
                                PriceUnit = item.price_unit,
                                UnitName = item.trading_unit.Replace("/手", ""),//套利选择品种页面，单位需要去掉后面的"/手"
                                PriceStep = item.min_change,
                                ProductClass = ProductClass.Combination
                            };
                            // Adjusts the code's case after construction; unlike futures, the
                            // whole code is not upper- or lower-cased.
                            ChangeVarietyInfoType(varietyInfo);

                            if (item.trade_time != null && item.trade_time.Count > 0)
                            {
                                varietyInfo.TradeTimeList = new List<TradeTimeSpan>();
                                foreach (var t in item.trade_time)
                                {
                                    TradeTimeSpan ts = new TradeTimeSpan();
                                    ts.StartTime = new TimeSpan(t.begin.Substring(0, 2).ToInt(), t.begin.Substring(2, 2).ToInt(), t.begin.Substring(4, 2).ToInt());
                                    ts.EndTime = new TimeSpan(t.close.Substring(0, 2).ToInt(), t.close.Substring(2, 2).ToInt(), t.close.Substring(4, 2).ToInt());
                                    ts.IsNight = t.type.Trim() == "2";
                                    varietyInfo.TradeTimeList.Add(ts);
                                }
                                varietyInfo.IsNightTrading = item.trade_time.Exists(x => (x.type == "2"));
                            }
                            VarietyInfos[varietyInfo.Type] = varietyInfo;
                        }
                    }
                    catch (Exception ex)
                    {
                        APMLogger.AddTradeExceptionAndLocal(ex, $"{nameof(VarietyManager)}.{nameof(InitArbitrageVariety)}", $@"convert to ArbitrageVariety Exception：{ex}");
                    }
                }
                // Written whenever the list was non-empty, even if every item was skipped.
                DataInited[ProductClass.Combination] = DateTime.Now;
                return true;
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, $"{nameof(VarietyManager)}.{nameof(InitArbitrageVariety)}", $"{e}");
                return false;
            }
        }

        /// <summary>
        /// 改变品种名称 达到期权和期货类型相区分
        /// </summary>
        /// <param name="variety"></param>
        private static void ChangeVarietyInfoType(VarietyInfo variety)
        {
            // Only GFEX and DCE codes are rewritten; for other exchanges the code keeps the case
            // the server sent.
            if (variety.Market == Exchange_F.GFEX || variety.Market == Exchange_F.DCE)
            {
                var strs = variety.Type.Split(' ');
                if (strs.Count() > 1)
                {
                    // Keeps the first token as sent and lower-cases the second, so "X YZ" becomes
                    // "X yz". A third token is dropped, and a code without a space is left
                    // unchanged.
                    variety.Type = strs[0] + " " + strs[1].ToLower();
                }
            }
        }

        private static bool InitOptionVariety(List<HuntGoldOptionVariety> options)
        {
            try
            {
                if (options == null || options.Count == 0)
                {
                    throw (new Exception("获取期权品种数据为空"));
                }
                foreach (var item in options)
                {
                    try
                    {
                        if (Enum.TryParse(item.market_code, out Exchange_F market))
                        {
                            if (!MarketOptionSet.Contains(market))
                            {
                                continue;
                            }
                            string Type = string.Empty;
                            // SH and SZ stock options keep the code exactly as sent and get no
                            // prefix.
                            if (market == Exchange_F.SH || market == Exchange_F.SZ)
                            {
                                Type = item.variety_code;
                            }
                            else
                            {
                                //不能再次添加后缀
                                if (market != Exchange_F.CFFEX && item.variety_code.EndsWith("O"))
                                {
                                    // Strips one trailing "O" except on CFFEX, so a DCE code "mO"
                                    // becomes "m"; the code on the item itself is changed.
                                    item.variety_code = item.variety_code.Substring(0, item.variety_code.Length - 1);
                                }
                                item.variety_code = market == Exchange_F.CZCE || market == Exchange_F.CFFEX ? item.variety_code.ToUpper() : item.variety_code.ToLower();
                                // The "-" prefix keeps option keys apart from futures keys: a DCE
                                // option "mO" is stored under "-m", while a future with code "m"
                                // stays under "m".
                                Type = "-" + item.variety_code;
                            }
                            // An existing key is kept, including one from an earlier refresh, so
                            // an option entry is written only by the first load that sees it and
                            // later refreshes do not update it.
                            if (VarietyInfos.ContainsKey(Type))
                            {
                                continue;
                            }
                            // price_coefficient is truncated to an int, so 10.5 becomes 10, and a
                            // missing value defaults to 1; a missing trade_unit gives an empty
                            // UnitName.
                            var varietyInfo = new VarietyInfo()
                            {
                                Market = market,
                                Name = item.variety_name,
                                Type = Type,
                                ExchangeType = item.exchange_variety,
                                TradeUnit = item.trade_amount,
                                UnitName = !string.IsNullOrEmpty(item.trade_unit) ? item.trade_unit.Replace("/手", "") : "",
                                BidUnit = item.price_coefficient != null ? (int)(double)item.price_coefficient : 1,
                                PriceUnit = item.price_unit,
                                PriceStep = item.min_change,
                                ProductClass = ProductClass.Options
                            };
                            if (market == Exchange_F.SH || market == Exchange_F.SZ)
                            {
                                varietyInfo.ProductClass = ProductClass.StockOption;
                            }
                            if (item.trade_time != null && item.trade_time.Count > 0)
                            {
                                varietyInfo.TradeTimeList = new List<TradeTimeSpan>();
                                foreach (var t in item.trade_time)
                                {
                                    var timeFormat = "HHmmss";
                                    TradeTimeSpan ts = new TradeTimeSpan();
                                    // ParseExact with "HH" rejects hour 24, so "240000" is mapped
                                    // to a 24-hour TimeSpan by hand. Any other text that is not
                                    // six digits throws and skips the item.
                                    if (t.begin.Equals("240000"))
                                    {
                                        ts.StartTime = new TimeSpan(24, 00, 00);
                                    }
                                    else
                                    {
                                        DateTime startTime = DateTime.ParseExact(t.begin, timeFormat, CultureInfo.InvariantCulture);
                                        ts.StartTime = new TimeSpan(startTime.Hour, startTime.Minute, startTime.Second);
                                    }

                                    if (t.close.Equals("240000"))
                                    {
                                        ts.EndTime = new TimeSpan(24, 00, 00);
                                    }
                                    else
                                    {
                                        DateTime endTime = DateTime.ParseExact(t.close, timeFormat, CultureInfo.InvariantCulture);
                                        ts.EndTime = new TimeSpan(endTime.Hour, endTime.Minute, endTime.Second);
                                    }

                                    ts.IsNight = t.type.Trim() == "2";
                                    varietyInfo.TradeTimeList.Add(ts);
                                }
                                varietyInfo.IsNightTrading = item.trade_time.Exists(x => x.type == "2");
                            }

                            VarietyInfos[varietyInfo.Type] = varietyInfo;
                        }
                    }
                    catch (Exception ex)
                    {
                        APMLogger.AddTradeExceptionAndLocal(ex, $"{nameof(VarietyManager)}.RequestOptionVariety", $@"convert to Optionvariety Exception：{ex}");
                    }
                }
                DataInited[ProductClass.Options] = DateTime.Now;
                return true;
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, $"{nameof(VarietyManager)}.RequestOptionVariety", $@"InitOptionVariety exception：{e}");
            }
            finally
            {
                LogHelper.Trade.LogInfo("End InitOptionVariety");
            }
            return false;
        }

        /// <summary>
        /// The handler has no await, so it runs synchronously and starts InitAllVariety without
        /// waiting for it. It calls InitAllVariety directly, so it does not take _initAsyncLock;
        /// InitAllVariety catches its own exceptions.
        /// </summary>
        private static async void DateTimeService_DataTimeChange(DateTime dateTime)
        {
            try
            {
                if (_lastDateTime == DateTime.MinValue)
                {
                    _lastDateTime = dateTime;
                }
                // Example: the first event, at 09:00, sets the mark; events up to 09:10 do
                // nothing; one at 09:10:01 moves the mark and starts a load, which still returns
                // early if the last full load was less than an hour ago. If data time jumps
                // backwards the difference is negative, and nothing fires until time passes the
                // old mark by ten minutes.
                if (dateTime - _lastDateTime > new TimeSpan(0, 10, 0))
                {
                    _lastDateTime = dateTime;
                    _ = InitAllVariety();
                    LogHelper.Quote.LogInfo("refresh futures variety");
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $"{nameof(VarietyManager)}.{nameof(DateTimeService_DataTimeChange)}", "");
            }
        }

        public static double GetTradeUnit(Code_F code)
        {
            // Stock options take the trade amount from their own code model. Everything else,
            // including stock options without a model, falls back to the variety table, and an
            // unknown variety gives 0.
            if (code.IsStockOption() && code.CodeModel != null)
            {
                return code.CodeModel.TradeAmount;
            }
            VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo info);
            if (info != null)
            {
                return info.TradeUnit;
            }
            return 0;
        }

        public static double GetTradeCoefficient(Code_F code)
        {
            // The coefficient is trade unit times price coefficient, multiplied as decimals, so
            // TradeUnit 10 and BidUnit 5 give 50. Stock options with a code model return their
            // trade amount instead, but only when their variety is found in the table; otherwise
            // the result is 0.
            VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo info);
            if (info != null)
            {
                if (code.IsStockOption() && code.CodeModel != null)
                {
                    return code.CodeModel.TradeAmount;
                }
                if (info != null)
                {
                    return (double)(info.TradeUnit.ToDecimal() * info.BidUnit.ToDecimal());
                }
            }
            return 0;
        }
    }
}
