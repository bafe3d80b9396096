/*
 * Keeps a process-wide map from the exchange codes of arbitrage contracts to quote-server security
 * codes, and answers lookups in both directions. InitArbitrageCodeDic builds the map from three
 * futures markets, falls back to a locally backed-up copy when the server gives nothing, swaps the
 * map in under _lockObj and writes it back to the backup. Both lookups start a load when the map
 * is empty and report failure for that call, so lookups made before loading finishes miss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Core;
using Privotec.Core.Protocols;
using System.Threading.Tasks;
using Jalsavan.Sdk.FuturePro;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    public class ArbitrageContractManager
    {
        private ArbitrageContractManager()
        {

        }
        /// <summary>
        /// Lazily created singleton using double-checked locking on _objLock.
        /// </summary>
        public static ArbitrageContractManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ArbitrageContractManager();
                        }
                    }
                }

                return _instance;
            }
        }

        private static ArbitrageContractManager _instance;
        /// <summary>
        /// Key: the original_code (exchange code) reported by the quote server; value: the
        /// security's quote code. The map is replaced as a whole, never edited in place.
        /// </summary>
        private Dictionary<string, string> _dicArbitrageCode = new Dictionary<string, string>();
        /// <summary>
        /// Guards reads of _dicArbitrageCode and its replacement.
        /// </summary>
        private readonly object _lockObj = new object();
        private static object _objLock = new object();
        public async Task InitArbitrageCodeDic()
        {
            try
            {
                Dictionary<string, string> dicCode = new Dictionary<string, string>();
                var markets = new List<Market> { Markets.UDFM, Markets.UZFM, Markets.UGAM };
                foreach (var marketItem in markets)
                {
                    var arbitrageDic = await GetArbitrageContractInfosFromQuoteServer(marketItem);
                    foreach (var item in arbitrageDic)
                    {
                        // Add throws if the same exchange code appears in two markets; the outer
                        // catch then logs, and the previous map stays in place.
                        dicCode.Add(item.Key, item.Value);
                    }
                }
                // The backup is used only when all three markets return nothing, through timeouts
                // or no securities. A failed or empty backup logs an error and leaves the current
                // map unchanged.
                if (!dicCode.Any())
                {
                    var strJson = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.ARBITRAGEQUOTECODEDIC.ToString());
                    var arbitrageCodeDic = JsonParser.Instanse.DeserializeToStr<Dictionary<string, string>>(strJson);
                    if (arbitrageCodeDic == null || !arbitrageCodeDic.Any())
                    {
                        LogHelper.Quote.LogError("get arbitrage cache error");
                        return;
                    }
                    dicCode = arbitrageCodeDic;
                }
                lock (_lockObj)
                {
                    _dicArbitrageCode = dicCode;
                }
                // The chosen map, whether built from the server or read from the backup, is saved
                // again; the write is started without awaiting it.
                var jsonStr = JsonParser.Instanse.Serialize(_dicArbitrageCode);
                FuturesDataBackupManager.Instance.UpdateDataAsync(FuturesDataType.ARBITRAGEQUOTECODEDIC.ToString(), jsonStr);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "ArbitrageContractManager.InitArbitrageCodeDic", $"{ex.ToString()}");
            }
        }

        /// <summary>
        /// Lists every security of the market, then requests realtime data for each security's
        /// original_code field and maps that code to the security code. A timeout on the list
        /// returns an empty map. Securities without an original_code are skipped, and a repeated
        /// original_code keeps the last security seen.
        /// </summary>
        private async Task<Dictionary<string, string>> GetArbitrageContractInfosFromQuoteServer(Market market)
        {
            DataResponseV2 response = await DataCenterWrap.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.unusual_type, SortOrder.None);
            if (response.IsTimeOutResponse)
            {
                LogHelper.Quote.LogError($"request {market} arbitrage timeout");
                return new Dictionary<string, string>();
            }
            var arbitrageReplyData = new MarketListReplyData(response);
            Dictionary<string, string> dicCode = new Dictionary<string, string>();
            if (arbitrageReplyData.securities != null)
            {
                //reqFields是key，对应着下面的QuoteFields.original_code
                IEnumerable<DataResponseV2> realtimeResponse = await DataCenterWrap.RequestRealtimeV2(arbitrageReplyData.securities, new List<QuoteField> { QuoteFields.original_code });

                foreach (var realtimeData in new RealtimeReplyData(realtimeResponse, arbitrageReplyData.securities, new List<QuoteField>() { QuoteFields.original_code }).data)
                {
                    if (realtimeData.Value != null)
                    {
                        realtimeData.Value.TryGetValue(QuoteFields.original_code, out object value);
                        var key = value?.ToString();
                        if (!string.IsNullOrEmpty(key))
                        {
                            dicCode[key] = realtimeData.Key.Code.ToString();
                        }
                    }
                }
            }
            return dicCode;
        }

        /// <summary>
        /// quoteCode转exChangeCode
        /// </summary>
        /// <param name="securityCode"></param>
        /// <param name="exchangeCode"></param>
        /// <returns></returns>
        public bool TryGetExchangeCode(string securityCode, out string exchangeCode)
        {
            // On any miss the output is the input unchanged, so callers can use it even when false
            // is returned.
            exchangeCode = securityCode;
            lock (_lockObj)
            {
                if (!_dicArbitrageCode.Any())
                {
                    // Starts a load without waiting for it; this call returns false.
                    InitArbitrageCodeDic();
                    return false;
                }
                // Reverse lookup: a linear scan for the first entry whose value equals
                // securityCode. With no match, FirstOrDefault yields a pair with a null Value,
                // which the check below treats as not found.
                var keyPair = _dicArbitrageCode.FirstOrDefault(r => r.Value == securityCode);
                if (!string.IsNullOrEmpty(keyPair.Value))
                {
                    exchangeCode = keyPair.Key;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// exChangeCode转quoteCode
        /// </summary>
        /// <param name="exchangeCode"></param>
        /// <param name="securityCode"></param>
        /// <returns></returns>
        public bool TryGetQuoteCode(string exchangeCode, out string securityCode)
        {
            // Null or empty input returns false with the output set to the input. Otherwise the
            // empty-map behaviour is the same as in TryGetExchangeCode.
            securityCode = exchangeCode;
            if (!string.IsNullOrEmpty(exchangeCode))
            {
                if (!_dicArbitrageCode.Any())
                {
                    InitArbitrageCodeDic();
                    return false;
                }
                lock (_lockObj)
                {
                    // Forward lookup by exchange code; an entry with an empty value counts as not
                    // found.
                    _dicArbitrageCode.TryGetValue(exchangeCode, out string value);
                    if (!string.IsNullOrEmpty(value))
                    {
                        securityCode = value;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
