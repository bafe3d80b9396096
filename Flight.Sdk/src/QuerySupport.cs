/*
 * Downloads futures reference data and keeps it in static collections for the whole process:
 * varieties, contracts per product kind, main contract codes, option codes, broker company lists
 * and auth files. Variety data must load first. VarietyInfos is filled by the futures variety
 * request, option and arbitrage varieties copy trading hours from those entries, and every
 * contract conversion looks up VarietyInfos by a code with its digits stripped, so InitVariety
 * should finish before InitTradeContractInfosByQuotesAsync. DataInited stores the last successful
 * load time of each kind, which gives refresh windows of one hour, four hours or thirty minutes.
 * Contracts per kind are kept in _dicTypeContracts under _lockObjDic and flattened into
 * ContractInfosFromQuotes. Failures are logged and returned as false, and the futures and
 * arbitrage contract loaders fall back to a backup cache.
 */
using Flight.API;
using Flight.Base;
using Privotec.Sdk.FuturePro;
using Privotec.Sdk.StockNameQuery;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Flight.Sdk
{
    /// <summary>
    /// Every member is static, so all callers in the process share one set of tables, and a reload
    /// replaces or overwrites entries in place.
    /// </summary>
    public static class QuerySupport
    {
        /// <summary>
        /// Keyed by VarietyInfo.Type. Futures codes are upper case for CZCE and index futures and
        /// lower case otherwise, option varieties carry a "-" prefix, and arbitrage varieties use
        /// the variety string from their own feed. Loads add or overwrite entries and do not remove
        /// any, so a variety missing from a later response keeps its old entry.
        /// </summary>
        public static Dictionary<string, VarietyInfo> VarietyInfos { get; private set; } = new Dictionary<string, VarietyInfo>();

        /// <summary>
        /// 主力合约列表
        /// </summary>
        public static List<string> MainContractInfos { get; private set; } = new List<string>();

        /// <summary>
        /// 期权合约列表
        /// </summary>
        public static List<JALSAVANOptionCode> OptionCodes { get; private set; } = new List<JALSAVANOptionCode>();

        /// <summary>
        /// Backing field of CompanyInfos; LoadCompanyInfo clears the current list and then swaps in
        /// a newly deserialized one.
        /// </summary>
        private static List<CompanyInfo> _companyInfos = new List<CompanyInfo>();
        public static List<CompanyInfo> CompanyInfos { get => _companyInfos; private set => _companyInfos = value; }

        /// <summary>
        /// 品种初始化状态,需要在使用时，检查是否已经初始化
        /// </summary>
        public static Dictionary<InitDataType, DateTime> DataInited = new Dictionary<InitDataType, DateTime>();

        /// <summary>
        /// Keys for both DataInited, which holds each kind's last successful load time, and
        /// _dicTypeContracts, which holds each kind's contract list.
        /// </summary>
        public enum InitDataType
        {
            /// <summary>
            /// 期货品种
            /// </summary>
            FuturesVariety,
            /// <summary>
            /// 期权品种
            /// </summary>
            OptionsVariety,
            /// <summary>
            /// 套利品种
            /// </summary>
            ArbitrageVariety,
            /// <summary>
            /// 主力合约
            /// </summary>
            MainContract,
            /// <summary>
            /// 期货合约信息
            /// </summary>
            FuturesContractInfos,
            /// <summary>
            /// 期权合约信息
            /// </summary>
            OptionContractInfos,
            /// <summary>
            /// 套利合约信息
            /// </summary>
            ArbitrageContractInfos,
            /// <summary>
            /// 实盘TAS
            /// </summary>
            TasContractInfos,
            Company,
        }

        /// <summary>
        /// Maps an exchange to the futures market name used by the quote side. INE shares the
        /// Shanghai market, and NONE, Unkown and SA map to an empty string rather than being
        /// absent, so the indexer does not throw for them.
        /// </summary>
        public static readonly Dictionary<Exchange_F, string> MarketFutDic = new Dictionary<Exchange_F, string>()
        {
            {Exchange_F.IndexFutureEx,           Markets.IndexFuture.ToString()},
            {Exchange_F.CZCE,          Markets.ZhengZhouFutures.ToString()},
            {Exchange_F.DCE,          Markets.DaLianFutures.ToString()},
            {Exchange_F.SHFE,        Markets.ShangHaiFutures.ToString()},
            {Exchange_F.INE,  Markets.ShangHaiFutures.ToString()},
            {Exchange_F.NONE,         ""},
            {Exchange_F.Unkown,       ""},
            {Exchange_F.SA,        ""},
            {Exchange_F.GFEX,        Markets.GuangZhouFutures.ToString()},
        };

        /// <summary>
        /// Option counterpart of MarketFutDic, with the same exchanges and the same empty strings
        /// for NONE, Unkown and SA.
        /// </summary>
        public static readonly Dictionary<Exchange_F, string> MarketOptionDic = new Dictionary<Exchange_F, string>()
        {
            {Exchange_F.IndexFutureEx,           Markets.IndexOption.ToString()},
            {Exchange_F.CZCE,          Markets.ZZOption.ToString()},
            {Exchange_F.DCE,          Markets.DLOption.ToString()},
            {Exchange_F.SHFE,        Markets.SHOption.ToString()},
            {Exchange_F.INE,  Markets.SHOption.ToString()},
            {Exchange_F.NONE,         ""},
            {Exchange_F.Unkown,       ""},
            {Exchange_F.SA,        ""},
            {Exchange_F.GFEX,        Markets.GZOption.ToString()},
        };

        /// <summary>
        /// Holds only CZCE and DCE, so reading any other exchange through the indexer throws
        /// KeyNotFoundException; TryGetValue avoids that.
        /// </summary>
        public static readonly Dictionary<Exchange_F, string> MarketArbitrageDic = new Dictionary<Exchange_F, string>()
        {
            {Exchange_F.CZCE, Markets.UZFM.ToString()},
            {Exchange_F.DCE,  Markets.UDFM.ToString()},
        };

        /// <summary>
        /// Guards both _dicTypeContracts and the rebuild of ContractInfosFromQuotes, so a
        /// flattening pass sees a consistent set of per-kind lists.
        /// </summary>
        private static object _lockObjDic = new object();

        /// <summary>
        /// Holds one list per contract kind. Each update replaces the kind's whole list, so stale
        /// contracts of that kind drop out, and a kind that fails to load keeps its previous list.
        /// </summary>
        private static Dictionary<InitDataType, List<ContractInfo>> _dicTypeContracts = new Dictionary<InitDataType, List<ContractInfo>>();

        /// <summary>
        /// The union of all per-kind lists. It is cleared and refilled under _lockObjDic at the end
        /// of every successful InitTradeContractInfos pass.
        /// </summary>
        public static List<ContractInfo> ContractInfosFromQuotes = new List<ContractInfo>();

        /// <summary>
        /// 对品种进行赋值
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> InitVariety(bool isNeedInitOptionVariety = false, bool isNeedArbitrageVariety = false)
        {
            // The futures load decides the result together with the option load. A failed
            // arbitrage load is only logged: with futures loaded and options skipped, an arbitrage
            // failure still returns true, while a failed option load returns false.
            try
            {
                // Futures come first because the option and arbitrage loads copy IsNightTrading
                // and TradeTimeList from futures entries that must already be in VarietyInfos.
                var resultFutures = await InitFuturesVariety().ConfigureAwait(false);
                // Starts as true so that skipping the option load does not make the combined
                // result fail.
                var resultOption = true;
                if (isNeedInitOptionVariety)
                {
                    resultOption = await InitOptionVariety().ConfigureAwait(false);
                    if (!resultOption)
                    {
                        NotifyCommands.Instance.InvokePrintLogMessage("初始化期权品种失败。");
                    }
                }

                if (isNeedArbitrageVariety)
                {
                    if (!await InitArbitrageVariety().ConfigureAwait(false))
                    {
                        NotifyCommands.Instance.InvokePrintLogMessage("初始化套利品种失败。");
                    }
                }

                return resultFutures && resultOption;
            }
            catch (Exception ex)
            {
                // Any exception from the three loads ends here with false; the inner loads catch
                // their own exceptions, so this mainly covers the logging calls.
                APMLogger.AddTradeExceptionAndLocal(ex, "QuerySupport.Init", "QuerySupport.Init exception：" + ex.ToString());
                return false;
            }
        }

        //对品种进行赋值
        public static async Task<bool> InitFuturesVariety()
        {
            //1小时初始化一次
            if (DataInited.TryGetValue(InitDataType.FuturesVariety, out var initDateTime) && (DateTime.Now - initDateTime) < TimeSpan.FromHours(1))
            {
                // A success less than one hour old skips the network request. For example, a load
                // at 09:10 is reused until 10:10, and the first call after that reloads.
                return true;
            }

            try
            {
                LogHelper.Trade.LogInfo("Begin RequestVariety...");
                // RequestVarietyV2 chooses the URL and RequestVarietyV2Detail fills VarietyInfos;
                // the result only says whether the fill ran.
                var result = await RequestVarietyV2().ConfigureAwait(false);
                if (!result)
                {
                    return false;
                }
                // The timestamp is written only on success, so a failed load is retried on the
                // next call instead of being held off for an hour.
                DataInited[InitDataType.FuturesVariety] = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QuerySupport.InitFuturesVariety", "InitFuturesVariety exception：" + ex.ToString());
                return false;
            }
            finally
            {
                // Runs on every path, including the early false return and the exception path.
                LogHelper.Trade.LogInfo("End RequestVariety");
            }
        }

        /// <summary>
        /// Serves as the validation callback passed to FuturesWebDataHelper and as a second check
        /// after the response comes back. The checks run in order: an empty string, then an
        /// errorcode other than "0", then an empty list each give false.
        /// </summary>
        internal static bool VerifyVarityResponse(string responseStr, FuturesDataType dataType)
        {
            if (string.IsNullOrEmpty(responseStr))
            {
                return false;
            }
            // The string is parsed here to check it and again by the caller to use it.
            var vResult = JsonHelper.DeserializeObjectByString<HuntGoldInfos<HuntGoldVariety>>(responseStr);
            if (vResult.errorcode != "0")
            {
                LogHelper.Trade.LogError("Request varietyV2 error,code：" + vResult.errorcode + ",msg：" + vResult.errormsg);
                return false;
            }
            if (vResult.result.list.Count == 0)
            {
                LogHelper.Trade.LogError("Request varietyV2 error:count=0");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取期货品种配置
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> RequestVarietyV2()
        {
            try
            {
                // With the test-environment setting on, the configuration request is skipped and
                // the test address is queried directly.
                if (VisitTestEnviromentUrl())
                {
                    string testUrl = $"https://testm.futuresdata.example/mobile/info/ftapi/ljapi/futures/contract/basic/";
                    return await RequestVarietyV2Detail(testUrl).ConfigureAwait(false);
                }

                string appCntentUrl = "https://ftapi.futuresdata.example/ljapi/default/appconfig/getall/?app_key=YOUR_APP_KEY";
                // The app configuration names the variety URL, so the endpoint can be changed on
                // the server without changing the client.
                var appContentJson = JsonHelper.GetJObjectByString(await HttpHelper.FlightHttpGetStringAsync(appCntentUrl, "application/x-www-form-urlencoded").ConfigureAwait(false));
                var errorCode = appContentJson["errorcode"];
                // The errorcode token is read without a null check. A reply without it throws into
                // the catch below, which falls back to the default address.
                if (errorCode.ToString() != "0")
                {
                    LogHelper.Trade.LogError($"Request varietyPC error,code：{errorCode},msg：{appContentJson["errormsg"]}");
                    return false;
                }
                // The nested path result.futures_variety.config.url must exist. If any level is
                // missing, the exception sends control to the catch and its default-address
                // request.
                var url = appContentJson["result"]["futures_variety"]["config"]["url"];
                // A blank configured URL falls back to the built-in default address rather than
                // failing.
                if (!string.IsNullOrWhiteSpace(url.ToString()))
                {
                    return await RequestVarietyV2Detail(url.ToString()).ConfigureAwait(false);
                }
                else
                {
                    return await RequestVarietyV2Detail("https://ftapi.futuresdata.example/ljapi/futures/contract/basic/").ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QuerySupport.RequestVarietyV2", "Request varietyV2 Exception：" + ex.ToString());
                // Even when the configuration step throws, the variety load is still tried against
                // the default address. RequestVarietyV2Detail catches its own exceptions, so this
                // await returns false rather than throwing.
                return await RequestVarietyV2Detail("https://ftapi.futuresdata.example/ljapi/futures/contract/basic/").ConfigureAwait(false);
            }
        }

        private static async Task<bool> RequestVarietyV2Detail(string url = "https://ftapi.futuresdata.example/ljapi/futures/contract/basic/")
        {
            try
            {
                // VerifyVarityResponse is passed so the helper can judge the reply; the string it
                // returns is checked again below before use.
                var responseStr = await FuturesWebDataHelper.GetFuturesDataAsStringAsync(url, FuturesDataType.Variety, VerifyVarityResponse);

                // A response that fails the check ends the load without touching VarietyInfos, so
                // entries from earlier loads remain.
                if (!VerifyVarityResponse(responseStr, FuturesDataType.Variety))
                {
                    return false;
                }

                var vResult = JsonHelper.DeserializeObjectByString<HuntGoldInfos<HuntGoldVariety>>(responseStr);

                foreach (var row in vResult.result.list)
                {
                    VarietyInfo varietyInfo = new VarietyInfo
                    {
                        Market = row.market_code,
                        Name = row.name,
                        Type = row.code,
                        TradeUnit = row.trade_amount,
                        BidUnit = (int)row.price_coefficient,
                        PriceUnit = row.price_unit,
                        UnitName = row.trade_unit.Replace("/手", ""),
                        PriceStep = row.min_change,
                    };
                    // Case is normalized so that later lookups by contract code find the variety.
                    // For example, a DCE code "AB" is stored as "ab", and a CZCE code "ab" as
                    // "AB".
                    varietyInfo.Type = varietyInfo.Market == Exchange_F.CZCE || varietyInfo.Market == Exchange_F.IndexFutureEx ? varietyInfo.Type.ToUpper() : varietyInfo.Type.ToLower();
                    // TradeTimeList is assigned only when the row has trading sessions; otherwise
                    // the object keeps whatever its constructor gives.
                    if (row.trade_time != null && row.trade_time.Count > 0)
                    {
                        varietyInfo.TradeTimeList = new List<TradeTimeSpan>();
                        foreach (var tTime in row.trade_time)
                        {
                            TradeTimeSpan tTimeSpan = new TradeTimeSpan();
                            // begin and close are read as fixed HHmmss strings, so "093000"
                            // becomes 09:30:00. A string shorter than six characters makes
                            // Substring throw, and the catch ends the whole load with false.
                            tTimeSpan.StartTime = new TimeSpan(tTime.begin.Substring(0, 2).ToInt(), tTime.begin.Substring(2, 2).ToInt(), tTime.begin.Substring(4, 2).ToInt());
                            tTimeSpan.EndTime = new TimeSpan(tTime.close.Substring(0, 2).ToInt(), tTime.close.Substring(2, 2).ToInt(), tTime.close.Substring(4, 2).ToInt());
                            // Session type "2" marks a night session; the type is trimmed before
                            // the comparison.
                            tTimeSpan.IsNight = tTime.type.Trim() == "2";
                            varietyInfo.TradeTimeList.Add(tTimeSpan);
                        }
                        // The variety counts as night trading when any of its sessions has type
                        // "2".
                        varietyInfo.IsNightTrading = row.trade_time.Exists(x => x.type == "2");
                    }

                    // An upsert: a later row with the same normalized Type replaces an earlier
                    // one, including rows from an earlier load.
                    if (!VarietyInfos.ContainsKey(varietyInfo.Type))
                    {
                        VarietyInfos.Add(varietyInfo.Type, varietyInfo);
                    }
                    else
                    {
                        VarietyInfos[varietyInfo.Type] = varietyInfo;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QuerySupport.RequestVarietyDetail", "Request varietyV2 Exception：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 初始化套利品种
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> InitArbitrageVariety()
        {
            // A success less than four hours old skips the request, a longer window than the
            // one-hour window used for futures and options.
            if (DataInited.TryGetValue(InitDataType.ArbitrageVariety, out var dateTime) && (DateTime.Now - dateTime) < TimeSpan.FromHours(4))
            {
                return true;
            }

            try
            {
                // VerifyArbitrageVarityResponse serves both as the helper's validator and as the
                // check on the next line.
                var responseStr = await FuturesWebDataHelper.GetFuturesDataAsStringAsync(
                    "https://ftapi.futuresdata.example/futgwapi/api/data/v1/accesslayer/automenu?key=futures_arbitrage_variety",
                    FuturesDataType.ArbitrageVariety,
                    VerifyArbitrageVarityResponse);

                if (!VerifyArbitrageVarityResponse(responseStr, FuturesDataType.ArbitrageVariety))
                {
                    return false;
                }

                // The response is parsed again to read its rows after the check passed.
                var result = JsonHelper.DeserializeObjectByString<HuntGoldResponse<ArbitrageVarietyModel>>(responseStr);
                foreach (var row in result.data)
                {
                    // BidUnit is taken directly here, unlike the futures load, which casts
                    // price_coefficient to int.
                    VarietyInfo varietyInfo = new VarietyInfo
                    {
                        Market = row.market_code,
                        Name = row.name,
                        Type = row.variety,
                        TradeUnit = row.trade_amount,
                        BidUnit = row.price_coefficient,
                        PriceUnit = row.price_unit,
                        UnitName = row.trade_unit.Replace("/手", ""),
                        PriceStep = row.min_change,
                        ProductClass = ProductClass.ArbitrageProduct
                    };

                    // Finds the first run of letters that follows a space in the arbitrage type,
                    // ignoring case. In "X abc", the match is " abc", which is trimmed to "abc"
                    // and looked up as a futures variety.
                    var pattern = " [a-z]+";
                    var regex = new Regex(pattern, RegexOptions.IgnoreCase);
                    var match = regex.Match(varietyInfo.Type);
                    if (match != null && !string.IsNullOrEmpty(match.Value))
                    {
                        var matchValue = match.Value.Trim(' ');
                        // The lookup is case-sensitive, so the matched letters must have the same
                        // case as the stored futures key for the trading hours to be copied. On a
                        // miss the entry keeps no trading hours from here.
                        if (VarietyInfos.TryGetValue(matchValue, out var variety))
                        {
                            varietyInfo.IsNightTrading = variety.IsNightTrading;
                            varietyInfo.TradeTimeList = variety.TradeTimeList;
                        }
                    }
                    // The indexer overwrites any existing entry with the same Type, so every
                    // reload refreshes arbitrage varieties.
                    VarietyInfos[varietyInfo.Type] = varietyInfo;
                }
                DataInited[InitDataType.ArbitrageVariety] = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                // On failure no timestamp is written, so the next call requests again.
                LogHelper.Trade.LogError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same three checks as VerifyVarityResponse, but for the arbitrage envelope, which uses
        /// code, msg and data.
        /// </summary>
        internal static bool VerifyArbitrageVarityResponse(string responseStr, FuturesDataType dataType)
        {
            if (string.IsNullOrEmpty(responseStr))
            {
                return false;
            }
            var vResult = JsonHelper.DeserializeObjectByString<HuntGoldResponse<ArbitrageVarietyModel>>(responseStr);
            if (vResult.code != "0")
            {
                LogHelper.Trade.LogError("Request ArbitrageVariety error,code：" + vResult.code + ",msg：" + vResult.msg);
                return false;
            }
            if (vResult.data.Count == 0)
            {
                LogHelper.Trade.LogError("Request ArbitrageVariety error:count=0");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 初始化期权品种,huntgold成功后，api可能存在问题，需要多获取几次，
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> InitOptionVariety()
        {
            // Up to two attempts: the second runs only when the first returns false. Within the
            // one-hour window the first attempt returns true at once.
            bool result = false;
            for (int i = 0; i < 2; i++)
            {
                result = await RequestOptionVariety().ConfigureAwait(false);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 初始化期权品种
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> RequestOptionVariety()
        {
            //一小时刷新一次
            if (DataInited.TryGetValue(InitDataType.OptionsVariety, out var initDateTime) && (DateTime.Now - initDateTime) < TimeSpan.FromHours(1))
            {
                return true;
            }

            try
            {
                //需要调用api，如果使用tas，将不能正常下单。
                var requestUrl = VisitTestEnviromentUrl() ? "http://futures-test.futuresdata.example/futgwapi/api/market/v1/options/market/info" : $"https://ftapi.futuresdata.example/futgwapi/api/market/v1/options/market/info";
                // Only a null reply is rejected here; an empty or malformed string fails in the
                // parse below and ends in the catch.
                var source = await HttpHelper.FlightHttpGetStringAsync(requestUrl, "application/x-www-form-urlencoded", 5000).ConfigureAwait(false);
                if (source == null)
                {
                    LogHelper.Trade.LogError("Response of Optionvariety is null");
                    return false;
                }
                var result = JsonHelper.DeserializeObjectByString<HuntGoldResponse<HuntGoldOptionVariety>>(source);
                // Result codes other than "0" and empty data lists are logged and return false
                // without writing a timestamp.
                if (result.code != "0")
                {
                    LogHelper.Trade.LogError("Request Optionvariety error,code：" + result.code + ",msg：" + result.msg);
                    return false;
                }
                if (result.data.Count == 0)
                {
                    LogHelper.Trade.LogError("Request Optionvariety error:count=0");
                    return false;
                }

                foreach (var row in result.data)
                {
                    // For every market except index futures, trailing "O" characters are removed
                    // from the code. TrimEnd removes all of them, so "abO" becomes "ab" and "aOO"
                    // becomes "a".
                    if (row.marketAbbreviation != Exchange_F.IndexFutureEx && row.@varietyCode.EndsWith("O"))
                        row.@varietyCode = row.@varietyCode.TrimEnd('O');
                    // Uses the same case rule as the futures load (upper case for CZCE and index
                    // futures), so the code matches the futures key used below.
                    row.@varietyCode = row.marketAbbreviation == Exchange_F.CZCE || row.marketAbbreviation == Exchange_F.IndexFutureEx ? row.@varietyCode.ToUpper() : row.@varietyCode.ToLower();
                    // The "-" prefix keeps an option variety apart from the futures variety with
                    // the same code, such as "-ab" and "ab".
                    var varietyType = "-" + row.@varietyCode;
                    // Only missing option varieties are added, so an option variety already in
                    // VarietyInfos is not refreshed by later loads.
                    if (!VarietyInfos.ContainsKey(varietyType))
                    {
                        VarietyInfo varietyInfo = new VarietyInfo
                        {
                            Market = row.marketAbbreviation,
                            Name = row.varietyName,
                            Type = varietyType,
                            TradeUnit = row.tradingUnit,
                            UnitName = !string.IsNullOrEmpty(row.tradingUnitName) ? row.tradingUnitName.Replace("/手", "") : "",
                            BidUnit = row.priceTradeUnit != null ? (int)row.priceTradeUnit.Value : 1,
                            PriceUnit = row.priceUnit,
                            PriceStep = row.minChange,
                            ProductClass = ProductClass.OptionProduct
                        };
                        // Uses the normalized code without the prefix to find the futures variety
                        // and copy its trading hours; without one, the option entry has no hours
                        // from here.
                        if (VarietyInfos.TryGetValue(row.varietyCode, out var variety))
                        {
                            varietyInfo.IsNightTrading = variety.IsNightTrading;
                            varietyInfo.TradeTimeList = variety.TradeTimeList;
                        }
                        VarietyInfos[varietyInfo.Type] = varietyInfo;
                    }
                }
                // Set after the loop, so a failure partway through leaves the entries added so far
                // without a timestamp, and the next call loads again.
                DataInited[InitDataType.OptionsVariety] = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "QuerySupport.RequestOptionVariety", "InitOptionVariety exception：" + ex.ToString());
                return false;
            }
            finally
            {
                LogHelper.Trade.LogInfo("End InitOptionVariety");
            }
        }

        public static async Task<bool> InitTradeContractInfosByQuotesAsync(bool isSupportOption = true, bool isSupportArbitrage = true)
        {
            // Two passes at most. A second pass skips the kinds the first one already timestamped,
            // because their thirty-minute windows are still open.
            bool result = false;
            for (int i = 0; i < 2; i++)
            {
                result = await InitTradeContractInfos(isSupportOption, isSupportArbitrage);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 初始合约
        /// </summary>
        /// <returns></returns>
        private async static Task<bool> InitTradeContractInfos(bool isSupportOption, bool isSupportArbitrage)
        {
            // The pass runs on the thread pool, and its bool result is unwrapped from the inner
            // task.
            return await Task.Run(async () =>
            {
                try
                {
                    // Futures contracts reload when they have never loaded or their last load is
                    // at least thirty minutes old. A futures failure returns false at once, which
                    // skips options, arbitrage, TAS and the rebuild.
                    if (!DataInited.TryGetValue(InitDataType.FuturesContractInfos, out var dateTime) || (DateTime.Now - dateTime) >= TimeSpan.FromMinutes(30))
                    {
                        LogHelper.Trade.LogInfo("InitTradeContractInfo begin");
                        var resultFutures = await GetFuturesContractInfosAsync();
                        // GetFuturesContractInfosAsync can succeed from the backup cache, and that
                        // also counts as a success here.
                        if (resultFutures.IsError || resultFutures.Data == null || resultFutures.Data.Count == 0)
                        {
                            LogHelper.Trade.LogError("GetFuturesContractInfos Error：" + resultFutures.ErrorMsg + "...");
                            return false;
                        }
                        // The timestamp is set before the list is stored; both happen only when
                        // there is data.
                        DataInited[InitDataType.FuturesContractInfos] = DateTime.Now;
                        UpdateContractsDic(InitDataType.FuturesContractInfos, resultFutures.Data);
                        LogHelper.Trade.LogInfo($"Get Futures ContractInfos Count：{resultFutures.Data.Count}...");
                    }

                    //isSupportOption 为true 才取合约
                    if ((!DataInited.TryGetValue(InitDataType.OptionContractInfos, out dateTime) || (DateTime.Now - dateTime) >= TimeSpan.FromMinutes(30)) && isSupportOption)
                    {
                        // Options reload only when isSupportOption is true and their thirty-minute
                        // window has expired.
                        var optionContractInfos = await GetOptionContractInfosFromStockName();

                        // A null or empty result leaves the previous option list and writes no
                        // timestamp, so the next pass tries again. The method still goes on and
                        // returns true.
                        if (optionContractInfos != null && optionContractInfos.Any())
                        {
                            UpdateContractsDic(InitDataType.OptionContractInfos, optionContractInfos);
                            DataInited[InitDataType.OptionContractInfos] = DateTime.Now;
                        }
                        // The logged count is 0 when the query returned null.
                        LogHelper.Trade.LogInfo($"Get Option ContractInfos Count：{optionContractInfos?.Count ?? 0}...");
                    }

                    if ((!DataInited.TryGetValue(InitDataType.ArbitrageContractInfos, out dateTime) || (DateTime.Now - dateTime) >= TimeSpan.FromMinutes(30)) && isSupportArbitrage)
                    {
                        // GetArbitrageContractInfos returns a non-null list, possibly empty, so
                        // Any() is safe to call here.
                        var arbitrageContracts = await GetArbitrageContractInfos();
                        if (arbitrageContracts.Any())
                        {
                            UpdateContractsDic(InitDataType.ArbitrageContractInfos, arbitrageContracts);
                            // The arbitrage code dictionary is initialized after the new list is
                            // stored, and before the timestamp is set.
                            await ArbitrageContractManager.Instance.InitArbitrageCodeDic();
                            DataInited[InitDataType.ArbitrageContractInfos] = DateTime.Now;
                        }
                    }

                    //取TAS，无需判断交易连接是否登录
                    var tasContractInfos = await GetTasContractInfosFromQuoteServer();
                    // TAS contracts are fetched on every pass without a timestamp; an empty result
                    // keeps the previous TAS list.
                    if (tasContractInfos != null && tasContractInfos.Any())
                    {
                        UpdateContractsDic(InitDataType.TasContractInfos, tasContractInfos);
                    }

                    // The flattened list is rebuilt from every kind's current list, including
                    // kinds not reloaded in this pass, so it reflects the newest data of each
                    // kind.
                    lock (_lockObjDic)
                    {
                        ContractInfosFromQuotes.Clear();
                        foreach (var contracts in _dicTypeContracts.Values)
                        {
                            ContractInfosFromQuotes.AddRange(contracts);
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, "QuerySupport.InitTradeContractInfos", ex.ToString() ?? "");
                    // Any exception, including one from a kind loaded after futures, makes this
                    // pass return false; the outer method may then retry once.
                    return false;
                }
                finally
                {
                    LogHelper.Trade.LogInfo("InitTradeContractInfo end");
                }
            });
        }

        /// <summary>
        /// Replaces the kind's whole list under the lock; the caller's list object becomes the
        /// stored list.
        /// </summary>
        private static void UpdateContractsDic(InitDataType dateType, List<ContractInfo> contractInfos)
        {
            lock (_lockObjDic)
            {
                _dicTypeContracts[dateType] = contractInfos;
            }
        }


        /// <summary>
        /// 从服务器取合约
        /// </summary>
        /// <returns></returns>
        private static async Task<ResultInfo<List<ContractInfo>>> GetFuturesContractInfosAsync()
        {
            var stopWatch = Stopwatch.StartNew();
            var result = await GetSecurityListAsync();
            stopWatch.Stop();
            LogHelper.Trade.LogInfo($"GetFuturesContractInfos cost：{stopWatch.ElapsedMilliseconds}ms...");
            // A failed or empty quote request falls back to the last contract list saved in the
            // backup cache.
            if (result.IsError || result.Data == null || result.Data.Count == 0)
            {
                LogHelper.Trade.LogError("GetFuturesContractInfos Cache Error: " + result.ErrorMsg);

                string cacheContractJson = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.FuturesContract.ToString());
                var cacheContracts = JsonHelper.DeserializeObjectByString<List<ContractInfo>>(cacheContractJson);

                if (cacheContracts != null && cacheContracts.Any())
                {
                    // Cached data is reported with code 0, so the caller treats it like fresh data
                    // and starts its thirty-minute window.
                    return new ResultInfo<List<ContractInfo>>(0, "ok", cacheContracts);
                }
                else
                {
                    return new ResultInfo<List<ContractInfo>>(-1, "取期货合约缓存失败", null);
                }
            }
            else
            {
                List<ContractInfo> contractInfos = new List<ContractInfo>();
                // Securities that fail conversion are dropped; this includes filtered codes and
                // codes with no known variety.
                result.Data.ForEach(security =>
                {
                    var contractInfo = ConvertSecurityToContractInfo(security);
                    if (contractInfo != null)
                    {
                        contractInfos.Add(contractInfo);
                    }
                });

                string contractInfosJsonStr = JsonHelper.SerializeObjectByModel(contractInfos);
                // The backup update is started but not awaited, so the method returns before the
                // write completes.
                FuturesDataBackupManager.Instance.UpdateDataAsync(FuturesDataType.FuturesContract.ToString(), contractInfosJsonStr);
                return new ResultInfo<List<ContractInfo>>(0, "ok", contractInfos);
            }
        }

        private static async Task<ResultInfo<List<Security>>> GetSecurityListAsync()
        {

            // A timeout on any of the first three exchange requests aborts the whole list with -1.
            // The later index futures, treasury futures and Guangzhou requests only log their
            // timeouts and continue.
            var resultShanghai = await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.ShangHaiFutures, 0, 0, QuoteFields.unusual_type, SortOrder.None);
            if (resultShanghai.IsTimeOutResponse)
            {
                return new ResultInfo<List<Security>>(-1, "请求上期所合约超时", null);
            }
            var reply_shanghai = new MarketListReplyData(resultShanghai);


            var resultDalian = await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.DaLianFutures, 0, 0, QuoteFields.security_name, SortOrder.None);
            if (resultDalian.IsTimeOutResponse)
            {
                return new ResultInfo<List<Security>>(-1, "请求大商所合约超时", null);
            }
            var reply_dalian = new MarketListReplyData(resultDalian);


            var resultZhengzhou = await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.ZhengZhouFutures, 0, 0, QuoteFields.security_name, SortOrder.None);
            if (resultZhengzhou.IsTimeOutResponse)
            {
                return new ResultInfo<List<Security>>(-1, "请求郑商所合约超时", null);
            }
            var reply_zhengzhou = new MarketListReplyData(resultZhengzhou);

            //增加股指
            var args = new SortArgs(0, 0, SortOrder.None, QuoteFields.security_name);
            // Index futures and treasury futures are requested as sorted block collections rather
            // than by market list.
            var resultIndexFuture = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.index_futures.id, args);
            if (resultIndexFuture.IsTimeOutResponse)
            {
                LogHelper.Trade.LogError("RequestSortedCollectionV2 index_futures TimeOut");
            }
            var reply_indexfuture = new SortedCollectionReplyData(resultIndexFuture, args);


            var args_guozhai = new SortArgs(0, 0, SortOrder.None, QuoteFields.security_name);
            var resultCountryFuture = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.country_futures.id, args_guozhai);
            if (resultCountryFuture.IsTimeOutResponse)
            {
                LogHelper.Trade.LogError("RequestSortedCollectionV2 country_futures TimeOut");
            }
            var reply_guozhai = new SortedCollectionReplyData(resultCountryFuture, args_guozhai);

            //取广州品种的合约
            var guangZhouFutureResult = new MarketListReplyData(new DataResponseV2());
            // The Guangzhou market is requested only when some loaded variety belongs to GFEX,
            // which is one more reason the varieties must load first. Otherwise the empty reply
            // built above adds nothing.
            if (VarietyInfos.Values.FirstOrDefault(x => x.Market == Exchange_F.GFEX) != null)
            {
                var resultGuangZhou = await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.GuangZhouFutures, 0, 0, QuoteFields.security_name, SortOrder.None);
                if (resultGuangZhou.IsTimeOutResponse)
                {
                    LogHelper.Trade.LogError("RequestMarketSecurityListV2 GuangZhouFutures TimeOut");
                }
                guangZhouFutureResult = new MarketListReplyData(resultGuangZhou);
            }

            // Replies with null securities are skipped. The result is code 0 even when the list
            // ends up empty; the caller checks the count itself.
            List<Security> result = new List<Security>();

            if (reply_shanghai.securities != null)
            {
                result.AddRange(reply_shanghai.securities);
            }
            if (reply_dalian.securities != null)
            {
                result.AddRange(reply_dalian.securities);
            }
            if (reply_zhengzhou.securities != null)
            {
                result.AddRange(reply_zhengzhou.securities);
            }
            if (reply_indexfuture.securities != null)
            {
                result.AddRange(reply_indexfuture.securities);
            }
            if (reply_guozhai.securities != null)
            {
                result.AddRange(reply_guozhai.securities);
            }
            if (guangZhouFutureResult.securities != null)
            {
                result.AddRange(guangZhouFutureResult.securities);
            }

            return new ResultInfo<List<Security>>(0, "ok", result);
        }

        private static async Task<List<ContractInfo>> GetTasContractInfosFromQuoteServer()
        {
            List<ContractInfo> tasContractInfos = new List<ContractInfo>();
            // Asks the TAS contract cache for its securities; the conversion below turns them into
            // TasProduct contracts.
            var result = await TasContractClass.Getinstance().GetCacheTasContractSecutiry();  //请求tas合约 

            if (result == null || !result.Any())
            {
                // Returns null rather than an empty list; the caller checks for both.
                return null;
            }

            result.ForEach(r =>
            {
                // Conversion drops securities that are filtered or have no known variety, so the
                // returned list can be shorter than the cache result.
                var tasContract = ConvertSecurityToContractInfo(r, ProductClass.TasProduct);
                if (tasContract != null)
                {
                    // Appends "TAS" to both the name and the symbol unless it is already there, so
                    // "ab2405" becomes "ab2405TAS" and "ab2405TAS" is left as it is.
                    tasContract.ContractName = tasContract.ContractName.EndsWith("TAS") == true ? tasContract.ContractName : tasContract.ContractName + "TAS";
                    tasContract.Symbol = tasContract.Symbol.EndsWith("TAS") == true ? tasContract.Symbol : tasContract.Symbol + "TAS";
                    tasContractInfos.Add(tasContract);
                }
            });

            return tasContractInfos;
        }

        /// <summary>
        /// 查询所有期权信息 2022-09-07  根据股票名称接口查询期权。
        /// </summary>
        private static async Task<List<ContractInfo>> GetOptionContractInfosFromStockName()
        {
            List<ContractInfo> optionContractInfos = new List<ContractInfo>();
            var stopWatch = Stopwatch.StartNew();

            // Reads names from the five option markets in one query.
            var results = await StockNameCache.Instance.AsyncQueryByMarkets(new List<Market> { Markets.DLOption, Markets.IndexOption, Markets.SHOption, Markets.ZZOption, Markets.GZOption });

            if (results == null || results.Rows.Count < 1)
            {
                // Returns null when there are no rows; the caller keeps its previous option list
                // in that case.
                return null;
            }
            for (var i = 0; i < results.Rows.Count; i++)
            {
                // NAME must split on '|' into exactly two non-empty parts: the contract code, then
                // the symbol and exchange joined by '@'.
                var splits = results.Rows[i]["NAME"].ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (splits != null && splits.Length == 2)
                {
                    var code = results.Rows[i]["NAME"].ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var symbolAndExchange = results.Rows[i]["NAME"].ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)[1];
                    // The symbol is the text before the first '@'. A name such as "c1|s1@m" gives
                    // code "c1" and symbol "s1". A missing '@' or one at position 0 leaves the
                    // symbol empty, and the row is skipped.
                    int splitIndex = symbolAndExchange.IndexOf('@');
                    string symbol = string.Empty;
                    if (splitIndex > 0)
                    {
                        symbol = symbolAndExchange.Substring(0, splitIndex);
                    }
                    if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(symbol))
                    {
                        var optionContract = new ContractInfo();
                        optionContract.ProductClass = ProductClass.OptionProduct;
                        optionContract.ContractName = code;
                        optionContract.Symbol = symbol;
                        // The option variety key is "-" plus the letters before the first digit,
                        // so a symbol "ab2405C" looks up "-ab". Rows whose variety is not loaded
                        // are left out.
                        var variety = "-" + GetTypeByOptionSymbol(symbol);
                        if (VarietyInfos.TryGetValue(variety, out var varietyInfo))
                        {
                            optionContract.PricStep = varietyInfo.PriceStep;
                            // Lots is the trading unit times the bid unit, for example 10 × 1 =
                            // 10.
                            optionContract.Lots = varietyInfo.TradeUnit * varietyInfo.BidUnit;
                            optionContract.Exchange = varietyInfo.Market;
                            ProcessCZCEContractInfoToThreeNumber(optionContract);
                            optionContractInfos.Add(optionContract);
                        }
                    }
                }
            }
            stopWatch.Stop();
            LogHelper.Trade.LogInfo($"GetOptionContractInfosFromStockName cost：{stopWatch.ElapsedMilliseconds}ms...");
            return optionContractInfos;
        }


        private static async Task<List<ContractInfo>> GetArbitrageContractInfos()
        {
            var contractInfos = new List<ContractInfo>();
            var stopWatch = Stopwatch.StartNew();
            bool resultContract = true;
            var marketList = new List<Market>();
            marketList.Add(Markets.UDFM);
            marketList.Add(Markets.UZFM);
            // Markets are queried in order. The first error stops the loop and marks the whole
            // result as failed.
            foreach (var market in marketList)
            {
                var result = await GetArbitrageContractInfosFromQuoteServer(market);
                if (result.IsError)
                {
                    resultContract = false;
                    LogHelper.Trade.LogError(result.ErrorMsg);
                    break;
                }
                else
                {
                    if (result.Data != null)
                    {
                        contractInfos.AddRange(result?.Data);
                    }
                }
            }

            stopWatch.Stop();
            LogHelper.Trade.LogInfo($"获取套利合约耗时：{stopWatch.ElapsedMilliseconds}ms...");

            // On an error or an empty result, the cached list replaces everything gathered,
            // including contracts from a market that succeeded before the error. When the cache is
            // empty as well, the partial or empty list is kept.
            if (!resultContract || !contractInfos.Any())
            {
                LogHelper.Trade.LogError("请求套利合约失败，取缓存");

                string cacheContractJson = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.ArbitrageProduct.ToString());
                var cacheContracts = JsonHelper.DeserializeObjectByString<List<ContractInfo>>(cacheContractJson);

                if (cacheContracts != null && cacheContracts.Any())
                {
                    contractInfos = cacheContracts;
                }
                else
                {
                    LogHelper.Trade.LogError("取缓存失败");
                }
            }

            // Whatever list is returned, including one taken from the cache, is written back to
            // the cache in the background without being awaited.
            Task.Run(() =>
            {
                string contractInfosJsonStr = JsonHelper.SerializeObjectByModel(contractInfos);
                FuturesDataBackupManager.Instance.UpdateDataAsync(FuturesDataType.ArbitrageProduct.ToString(), contractInfosJsonStr);
            });
            return contractInfos;
        }

        private static async Task<ResultInfo<List<ContractInfo>>> GetArbitrageContractInfosFromQuoteServer(Market market)
        {
            // A timeout returns -1 for this market. Any other reply is code 0, even when no
            // contract survives the filters below.
            var result = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.unusual_type, SortOrder.None);
            if (result.IsTimeOutResponse)
            {
                return new ResultInfo<List<ContractInfo>>(-1, $"请求{market}套利合约超时", null);
            }

            List<ContractInfo> contracts = new List<ContractInfo>();
            var arbitrageReplyData = new MarketListReplyData(result);
            if (arbitrageReplyData.securities != null)
            {
                // The market list only identifies the securities, so their name and exchange code
                // are requested in a second realtime query.
                var resultList = await NewProtocol.DataCenter.RequestRealtimeV2(arbitrageReplyData.securities, new List<QuoteField>
                {
                    QuoteFields.security_name,
                    QuoteFields.original_code
                });
                var reply = new RealtimeReplyData(resultList, arbitrageReplyData.securities, new List<QuoteField>
                {
                    QuoteFields.security_name,
                    QuoteFields.original_code
                });
                var replyData = reply.data;
                if (replyData != null)
                {
                    foreach (var security in replyData)
                    {
                        if (security.Value != null)
                        {
                            security.Value.TryGetValue(QuoteFields.original_code, out var originalCode);
                            security.Value.TryGetValue(QuoteFields.security_name, out var securityName);

                            // Securities without an original code are skipped, because that code
                            // becomes the contract Symbol.
                            if (!string.IsNullOrEmpty(originalCode?.ToString()))
                            {
                                var optionContract = new ContractInfo
                                {
                                    Symbol = originalCode?.ToString(),
                                    ContractName = securityName?.ToString(),
                                    ProductClass = ProductClass.ArbitrageProduct
                                };
                                // The variety key is the symbol with every digit removed; "xy01"
                                // gives "xy". It must equal an arbitrage variety key in
                                // VarietyInfos, or the contract is dropped.
                                var variety = Regex.Replace(optionContract.Symbol, @"[0-9]", "");
                                if (VarietyInfos.TryGetValue(variety, out var varietyInfo))
                                {
                                    optionContract.PricStep = varietyInfo.PriceStep;
                                    optionContract.Lots = varietyInfo.TradeUnit * varietyInfo.BidUnit;
                                    optionContract.Exchange = varietyInfo.Market;
                                    contracts.Add(optionContract);
                                }
                            }
                        }
                    }
                }
            }
            return new ResultInfo<List<ContractInfo>>(0, "ok", contracts);
        }

        /// <summary>
        /// 转化合约
        /// </summary>
        /// <param name="security"></param>
        /// <param name="productClass"></param>
        /// <returns></returns>
        private static ContractInfo ConvertSecurityToContractInfo(Security security, ProductClass productClass = ProductClass.FutureProduct)
        {
            try
            {
                // Bad or null securities and filtered codes give null, and callers drop null
                // results.
                if (Security.IsNullOrBad(security))
                    return null;
                if (IsNeedFilterSecurity(security))
                    return null;

                var contractInfo = new ContractInfo();
                var code = security.Code.ToString();
                contractInfo.Symbol = code;
                contractInfo.ProductClass = productClass;
                // The variety is the code with every digit removed, so "ab2405" maps to "ab". When
                // that key is missing, the method returns null below.
                var variety = Regex.Replace(code, @"[0-9]", "");
                if (VarietyInfos.TryGetValue(variety, out var varietyInfo))
                {
                    Code_F fCode = new Code_F(contractInfo.Symbol);
                    if (!fCode.IsBad)
                    {
                        // ContractName is set only when Code_F accepts the symbol; otherwise it
                        // keeps its default.
                        contractInfo.ContractName = fCode.GetChineseName();
                    }
                    contractInfo.PricStep = varietyInfo.PriceStep;
                    contractInfo.Lots = varietyInfo.TradeUnit * varietyInfo.BidUnit;
                    contractInfo.Exchange = varietyInfo.Market;
                    // Runs after Exchange is set, because the rewrite applies only to CZCE
                    // contracts.
                    ProcessCZCEContractInfoToThreeNumber(contractInfo);
                }
                else
                {
                    return null;
                }

                return contractInfo;
            }
            catch (Exception ex)
            {
                // Exceptions are caught for each security, so one bad entry drops that contract
                // without stopping the rest of the list.
                APMLogger.AddTradeExceptionAndLocal(ex, "QuerySupport.ConvertSecurityToContractInfo", ex.ToString() ?? "");
                return null;
            }
        }

        private static bool IsNeedFilterSecurity(Security security)
        {
            // A code is filtered out when it contains 7777, 8888 or 9999, ends in LX0 to LX3, or
            // its market is not a futures or spot market.
            return security.Code.ToString().Contains("7777") //主连
              || security.Code.ToString().Contains("8888") //副连
              || security.Code.ToString().Contains("9999") //备份
              || security.Code.ToString().EndsWith("LX0")
              || security.Code.ToString().EndsWith("LX1")
              || security.Code.ToString().EndsWith("LX2")
              || security.Code.ToString().EndsWith("LX3")
              || !security.Market.IsFutureOrSpot(); //只保留期货合约
        }

        /// <summary>
        /// 通过合约清除品种
        /// </summary>
        /// <param name="optionSymbol">  optionSymbol</param>
        /// <returns></returns>
        private static string GetTypeByOptionSymbol(string optionSymbol)
        {
            // Collects characters until the first digit. "ab2405C" gives "ab", a symbol without
            // digits is returned whole, and one that starts with a digit gives an empty string.
            string type = string.Empty;
            foreach (var cSymbol in optionSymbol)
            {
                if (cSymbol >= '0' && cSymbol <= '9')
                {
                    break;
                }
                type += cSymbol;
            }
            return type;
        }


        /// <summary>
        /// 郑商所合约代码转换为交易所合约代码
        /// </summary>
        /// <param name="contractInfo"></param>
        private static void ProcessCZCEContractInfoToThreeNumber(ContractInfo contractInfo)
        {
            if (contractInfo == null)
            {
                return;
            }
            // Only CZCE contracts are rewritten; Symbol becomes the InstrumentId from Code_F. A
            // code that Code_F marks as bad keeps its original Symbol.
            if (contractInfo.Exchange == Exchange_F.CZCE)
            {
                var fCode = new Code_F(contractInfo.Symbol);
                if (fCode.IsBad)
                {
                    return;
                }
                contractInfo.Symbol = fCode.InstrumentId;
            }
        }

        #region CompanyInfo
        public async static Task<List<CompanyInfo>> LoadCompanyInfo()
        {
            try
            {
                // The current list is emptied before the request, so a failed or empty request
                // returns an empty list rather than the previous companies.
                CompanyInfos.Clear();
                string responseHttpResult = await HttpHelper.GetStringAsync("http://ftapi.futuresdata.example/futgwapi/api/trade/v1/futures/company/list", "application/x-www-form-urlencoded");
                if (!string.IsNullOrEmpty(responseHttpResult))
                {
                    // The property is replaced by the deserialized list, not filled in place, so
                    // references to the old list keep pointing at the cleared object.
                    CompanyInfos = JsonHelper.DeserializeObjectByString<WebResult<CompanyInfo>>(responseHttpResult).data;
                }
                return CompanyInfos;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError("LoadCompanyInfo: " + ex.ToString());
                // The exception is logged and the current list is returned instead of the
                // exception being rethrown.
                return CompanyInfos;
            }
        }

        #endregion CompanyInfo


        #region loadOptionCodes
        public async static Task LoadOptionCodesByMarketAsync()
        {
            // Cleared first, so an empty or failed query leaves no option codes at all.
            OptionCodes.Clear();  //加载期权合约前先清除前一日数据
            var results = await StockNameCache.Instance.AsyncQueryByMarkets(new List<Market> { Markets.DLOption, Markets.IndexOption, Markets.SHOption, Markets.ZZOption, Markets.GZOption });
            if (results == null || results.Rows.Count < 1)
            {
                return;
            }
            for (var i = 0; i < results.Rows.Count; i++)
            {
                DataRow row = results.Rows[i];
                JALSAVANOptionCode optionCode = new JALSAVANOptionCode();
                // The CODE and MARKET columns are stored for every row, but only rows whose NAME
                // has exactly two '|' parts are added.
                optionCode.JALSAVANCode = row["CODE"].ToString();
                optionCode.JALSAVANMarket = row["MARKET"].ToString();
                var splits = row["NAME"].ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (splits != null && splits.Length == 2)
                {
                    var exchangeCodeAndMarket = row["NAME"].ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)[1];
                    int spliteIndex = exchangeCodeAndMarket.IndexOf('@');
                    // ExchangeCode stays unset when '@' is missing or first, yet the entry is
                    // still added.
                    if (spliteIndex > 0)
                    {
                        optionCode.ExchangeCode = exchangeCodeAndMarket.Substring(0, spliteIndex);
                    }
                    OptionCodes.Add(optionCode);
                }
            }
        }

        #endregion

        public async static Task HandleCompanyNotice(string companyName, string userAccount)
        {
            // Adds the 期货 suffix so the name matches the broker keys in FutureQsNameToIdClass,
            // which appends the same suffix when it builds them.
            if (!companyName.Contains("期货"))
            {
                companyName += "期货";
            }

            string noticeStr = await FutureQsNameToIdClass.Getinstance().GetNoticeStr(companyName, userAccount);
            if (!string.IsNullOrEmpty(noticeStr))
            {
                // Only non-empty notice arrays are sent, and the send is not awaited.
                ApiController.Instance.SendAsync(MsgType.FutureKml, noticeStr);
            }
        }

        /// <summary>
        /// 是否开启API测试环境
        /// </summary>
        /// <returns></returns>
        public static bool VisitTestEnviromentUrl()
        {
            // Only the exact string "true" turns test mode on; "True" or "1" do not.
            return SettingManager.Instance.GetValue<string>("VisitTestApi", "false") == "true";
        }

        /// <summary>
        /// 改造公司和账户相关信息
        /// </summary>
        /// <returns></returns>
        public async static Task InitCompany()
        {
            // An empty company list makes ConvertCompany throw, and that exception passes on to
            // the caller of InitCompany.
            ConvertCompany(await GetCompanies());
        }

        private static void ConvertCompany(List<ServerCompany> serverCompanies)
        {
            // The collection is replaced before the input is checked, so an empty input leaves no
            // companies and then throws.
            CompanyCollection.Companies = new List<ICompany>();
            if (serverCompanies == null || !serverCompanies.Any())
            {
                throw new Exception("期货公司不能为空");
            }

            try
            {
                foreach (ServerCompany serverCompany in serverCompanies)
                {
                    // Companies, counters and API entries that IsShow rejects are left out at each
                    // level.
                    if (!serverCompany.IsShow())
                        continue;

                    // A duplicate CompanyId is skipped, so the first company with that id wins.
                    if (CompanyCollection.Companies.Any(f => f.CompanyID.Equals(serverCompany.CompanyId)))
                        continue;

                    // Category is the upper-cased first spelling letter of the name's first
                    // character. An empty name makes First() throw, which is caught below.
                    var pingYinChar = PingYinHelper.GetFirstSpell(serverCompany.Name.First().ToString());
                    var company = new Company()
                    {
                        CompanyName = serverCompany.Name,
                        CompanyID = serverCompany.CompanyId,
                        Category = pingYinChar.ToUpper(),
                        AppID = serverCompany.AppId,
                    };

                    // The company type is parsed from its string form; a value that does not parse
                    // leaves the default CompanyType.
                    if (Enum.TryParse(serverCompany.CompanyTypes.ToString(), out CompanyType type))
                    {
                        company.CompanyType = type;
                    }

                    company.CounterList = new List<Counter>();
                    if (serverCompany.Counters != null && serverCompany.Counters.Any())
                    {
                        foreach (ServerCounter serverCounter in serverCompany.Counters)
                        {
                            if (!serverCounter.IsShow())
                                continue;

                            var counterId = serverCounter.CounterId;
                            var counter = new Counter
                            {
                                CounterID = counterId,
                                CounterName = serverCounter.CounterName,
                                CounterType = serverCounter.CounterTypes,
                                AuthCode = serverCounter.AuthCode,
                                BrokerID = serverCounter.BrokerId,
                                AuthFile = serverCounter.FileNameWithExtensions,
                                EntrustWay = serverCounter.EntrustWay,
                                Extension = JsonHelper.DeserializeObjectByString<CounterEx>(serverCounter.Extension),
                                OutCounterID = serverCounter.Wtid,
                                OutCompanyID = serverCompany.Qsid,
                            };
                            // ApiInfos is assigned only when the server sends an API list.
                            if (serverCounter.ApiInfoList != null)
                            {
                                counter.ApiInfos = new List<ApiInfo>();
                                foreach (var serverApiInfo in serverCounter.ApiInfoList)
                                {
                                    if (!serverApiInfo.IsShow())
                                        continue;

                                    counter.ApiInfos.Add(new ApiInfo
                                    {
                                        ApiID = serverApiInfo.ApiId,
                                        ApiName = serverApiInfo.ApiName,
                                        TradeIP = serverApiInfo.TradeIp,
                                        QuoteIP = serverApiInfo.QuoteIp,
                                        DisplayIP = serverApiInfo.DisplayIp,
                                        IsFens = serverApiInfo.IsFens
                                    });
                                }
                            }
                            company.CounterList.Add(counter);
                        }
                    }

                    CompanyCollection.Companies.Add(company);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, but the companies added before it stay in the
                // collection.
                LogHelper.Trade.LogError($"Load New Company Failed: [{ex}]");
            }
        }

        public async static Task<List<ServerCompany>> GetCompanies()
        {
            try
            {
                var isNeedGetCompaniesFromWeb = false;
                // A stored flag of true skips the version check; isNeedGetCompaniesFromWeb then
                // stays false and the helper below is not forced to go to the web.
                var isNeedUpdateVersion = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.IsNeedUpdateCompanyAndCount.ToString());
                if (!bool.TryParse(isNeedUpdateVersion, out var result) || !result)
                {
                    var clientVersion = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.Company.ToString());
                    // The stored client version is part of the request path. A non-empty reply is
                    // stored as the new version and forces a full company download.
                    var serverVersionResult = await FuturesWebDataHelper.GetFuturesVersionAsync($"https://tradeapi.futuresdata.example/v1/api/version/CompanyModification/{clientVersion}", FuturesDataType.Company);
                    if (!string.IsNullOrEmpty(serverVersionResult))
                    {
                        LogHelper.Trade.LogInfo($"CompanyModificationVersion:{serverVersionResult}, Get All Companies");
                        await FuturesDataBackupManager.Instance.UpdateDataAsync(FuturesDataType.Company.ToString(), serverVersionResult);
                        isNeedGetCompaniesFromWeb = true;
                    }
                }
                // The third argument tells the helper whether to force a web fetch instead of
                // deciding on its own.
                return await FuturesWebDataHelper.GetFuturesDataAsync<List<ServerCompany>>("https://tradeapi.futuresdata.example/v1/api/companynews", FuturesDataType.CompanyList, isNeedGetCompaniesFromWeb);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                // On an exception the company list is fetched with a forced web request.
                return await FuturesWebDataHelper.GetFuturesDataAsync<List<ServerCompany>>("https://tradeapi.futuresdata.example/v1/api/companynews", FuturesDataType.CompanyList, true);
            }
        }

        /// <summary>
        /// 初始化主力合约
        /// </summary>
        /// <returns></returns>
        public async static Task InitMainContractAsync(int retryCount = 2)
        {

            //1小时初始化一次
            if (DataInited.TryGetValue(InitDataType.MainContract, out var initDateTime) && (DateTime.Now - initDateTime) < TimeSpan.FromHours(1))
            {
                // A success less than one hour old skips the reload.
                return;
            }

            LogHelper.Trade.LogInfo("Begin GetIsMain...");
            for (int i = 0; i < retryCount; i++)
            {
                // The list is cleared before every attempt, so a failed attempt does not leave
                // duplicates for the next one. A failure on the last attempt can still leave the
                // codes added before its exception.
                MainContractInfos.Clear();
                var result = await RequestMainContract();
                if (result)
                {
                    // The timestamp is written only on success. After retryCount failures the next
                    // call tries again.
                    DataInited[InitDataType.MainContract] = DateTime.Now;
                    break;
                }
            }
            LogHelper.Trade.LogInfo("End GetIsMain...");
        }


        private static async Task<bool> RequestMainContract()
        {
            try
            {
                var result = await FuturesWebDataHelper.GetFuturesDataAsync<List<mainContractInfo>>("https://tradeapi.futuresdata.example/v1/api/maincontract", FuturesDataType.mainContract, true);
                if (result == null || !result.Any())
                {
                    return false;
                }
                foreach (var row in result)
                {
                    // Keeps the text after the first colon, so "p:q" gives "q". A value without a
                    // colon throws, and the catch returns false for that attempt.
                    var code = row.Maincontract.Split(':')[1];
                    MainContractInfos.Add(code);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError("AsyncRunGetIsMain:" + ex.ToString());
                return false;
            }
        }

        #region 下载文件
        /// <summary>
        /// 检查校验文件
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        public async static Task<bool> CheckAuthFile(string fileFullName)
        {
            try
            {
                // An empty name means there is no auth file to check, so the result is true.
                if (string.IsNullOrEmpty(fileFullName))
                {
                    return true;
                }
                var dir = Path.GetDirectoryName(typeof(QuerySupport).Assembly.Location);
                var datDir = Path.GetFullPath(dir + "\\dat");
                // The name is resolved against the dat folder next to the assembly, and the full
                // path must stay inside that folder. A name such as "..\x" resolves outside and is
                // rejected.
                var filePath = Path.GetFullPath(Path.Combine(datDir, fileFullName));
                var datDirPrefix = datDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!filePath.StartsWith(datDirPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    LogHelper.Trade.LogError("AuthFile:" + fileFullName + " is outside the dat folder");
                    return false;
                }


                // An existing file is accepted as it is, without a download.
                if (File.Exists(filePath))
                {
                    return true;
                }

                var byteArray = await HttpHelper.HttpByteArrayAsync($"https://tradeapi.futuresdata.example/v1/api/fileinfo/{fileFullName}");
                if (byteArray == null)
                {
                    LogHelper.Trade.LogError("AuthFile:" + fileFullName + " Download failed");
                    return false;
                }

                //需要做个判断，因为有可能返回要么是文件，要么是一个 {"errorcode":"14","errormsg":"获取信息失败","data":[]}
                string txt = Encoding.UTF8.GetString(byteArray);
                // The download endpoint can answer with a JSON error object instead of the file.
                // When the helper yields a JSON object, the download counts as failed and nothing
                // is written.
                if (JsonHelper.GetJObjectByString(txt) != null)
                {
                    LogHelper.Trade.LogError("AuthFile:" + fileFullName + " Download failed result:" + txt);
                    return false;
                }


                // FileMode.Create creates the file or overwrites one of the same name.
                using (FileStream fileWriter = new FileStream(filePath, FileMode.Create))
                {
                    fileWriter.Write(byteArray, 0, byteArray.Length);
                }
                // The file's existence is checked once more after the write.
                if (!File.Exists(filePath))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                // An exception is logged and reported as true, the same result as for a file that
                // already exists.
                return true;
            }
        }
        #endregion
    }
}
