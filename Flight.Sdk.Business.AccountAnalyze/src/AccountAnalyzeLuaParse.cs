/*
 * Turns raw settlement text for a broker account into a SettlementAccount by running it through a
 * Lua script and then a parser chosen for the account's counter type. ParseSettlement returns null
 * for counter types other than CTP, KSFT, UFX and FIX. In release mode it also returns null for
 * days already cached locally and for accounts whose analyze switch is off. The LuaWrap is created
 * on the first parse that gets that far, from a script path fetched by AccountAnalyzeWebHelper,
 * and is reused until Dispose. The Lua output must be a non-empty JSON array before
 * GetSettlementParse's parser consumes it.
 */
using Flight.Base;
using Privotec.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    public class AccountAnalyzeLuaParse : IDisposable
    {
        /// <summary>
        /// Used both for the local cache lookup here and for the upload range built by
        /// AccountSettlementHandler; a day becomes eight digits, year then month then day.
        /// </summary>
        internal const string SETTLEMENTDATEFORMAT = "yyyyMMdd";

        /// <summary>
        /// Created on the first ParseSettlement call that passes the checks, reused by later calls,
        /// and released and set to null by Dispose.
        /// </summary>
        private LuaWrap _luaWrap;

        public AccountAnalyzeLuaParse()
        {
        }

        /// <summary>
        /// Returns null rather than throwing on every failure path: an unsupported counter, a
        /// cached day, the switch being off, unusable Lua output, or any exception, which is
        /// logged. With releaseMode false the cache and switch checks are skipped, so debug input
        /// is parsed even for a cached day.
        /// </summary>
        public async Task<SettlementAccount> ParseSettlement(BrokerAccount account, string settlementInfo, DateTime reqDate, bool releaseMode = true)
        {
            try
            {
                var accountID = account.AccountID;
                var counter = CompanyCollection.GetCounter(account);
                var support = new List<CounterType>
                {
                    CounterType.CTP,
                    CounterType.KSFT,
                    CounterType.UFX,
                    CounterType.FIX
                };
                if (!support.Contains(counter.CounterType))
                {
                    return null;
                }
                var qsid = counter.OutCompanyID;
                var wtid = counter.OutCounterID;
                if (releaseMode)
                {
                    // The lookup key is the account, both counter IDs and the request day in
                    // SETTLEMENTDATEFORMAT; a day already stored locally is not parsed again.
                    if (AccountAnalyzeDbManager.Instance.ExistLocalCache(accountID, qsid, wtid, reqDate.ToString(SETTLEMENTDATEFORMAT)))
                    {
                        return null;
                    }
                    var accountAnalyzeSwitch = await AccountAnalyzeWebHelper.HandleAccountAnalyzeSwitch(account);
                    if (!accountAnalyzeSwitch)
                    {
                        return null;
                    }
                }

                // Loading the script once per instance means the web lookup of its path happens
                // only on the first call that reaches this point.
                if (_luaWrap == null)
                {
                    var luaFile = await AccountAnalyzeWebHelper.GetLuaScriptPath();
                    _luaWrap = new LuaWrap(luaFile);
                }

                // The Lua call and the parse run on a thread-pool thread through Task.Run, keeping
                // this synchronous work off the caller's thread.
                return await Task.Run(() =>
                 {
                     SettlementAccount settlement = null;
                     // parseWithText receives the raw text, the numeric id from GetCounterLuaId
                     // and wtid; the first return value is expected to hold a JSON array as text.
                     var result = _luaWrap.CallFunction("parseWithText", settlementInfo, GetCounterLuaId(counter.CounterType), wtid);
                     if (CheckParseStringResult(result))
                     {
                         var content = result[0].ToString();
                         settlement = GetSettlementParse(counter.CounterType, accountID, qsid, wtid).Parse(content);
                     }
                     return settlement;
                 });
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogInfo(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Maps the counter type to the id the Lua script expects: UFX gives 2, KSFT gives 3, FIX
        /// gives 4, and CTP or any other type gives 1.
        /// </summary>
        private static int GetCounterLuaId(CounterType type)
        {
            int counterID = 1;
            switch (type)
            {
                case CounterType.UFX:
                    counterID = 2;
                    break;

                case CounterType.KSFT:
                    counterID = 3;
                    break;

                case CounterType.FIX:
                    counterID = 4;
                    break;

                case CounterType.CTP:
                default:
                    counterID = 1;
                    break;
            }
            return counterID;
        }

        /// <summary>
        /// Rejects a null or empty result, a null first value, empty text, the literal "[]", and
        /// text that parses to a JSON object or scalar instead of an array. Malformed JSON throws
        /// here and ends in ParseSettlement's catch, which returns null.
        /// </summary>
        private static bool CheckParseStringResult(object[] result)
        {
            if (result == null || !result.Any() || result[0] == null)
            {
                return false;
            }
            var content = result[0].ToString();
            if (string.IsNullOrEmpty(content) || content == "[]")
            {
                return false;
            }
            var jsonArray = JsonConvert.DeserializeObject(content);
            if (!(jsonArray is JArray))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same mapping as GetCounterLuaId, so CTP and unknown types both get CtpParse;
        /// each call builds a new parser bound to the account and both counter IDs.
        /// </summary>
        private static SettlementParse GetSettlementParse(CounterType type, string accountID, string qsid, string wtid)
        {
            SettlementParse settlement;
            switch (type)
            {
                case CounterType.UFX:
                    settlement = new UfxParse(accountID, qsid, wtid);
                    break;

                case CounterType.KSFT:
                    settlement = new KsftParse(accountID, qsid, wtid);
                    break;

                case CounterType.FIX:
                    settlement = new FixParse(accountID, qsid, wtid);
                    break;

                case CounterType.CTP:
                default:
                    settlement = new CtpParse(accountID, qsid, wtid);
                    break;
            }
            return settlement;
        }

        #region Dispose

        private bool disposedValue = false;

        /// <summary>
        /// Releases the Lua wrapper only on an explicit Dispose; disposedValue makes repeated calls
        /// do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _luaWrap?.Dispose();
                    _luaWrap = null;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
}
