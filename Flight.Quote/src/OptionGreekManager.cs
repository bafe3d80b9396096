/*
 * Keeps a shared cache of option Greeks (delta, gamma, rho, theta, vega) and refreshes it from the
 * data center on a clock. The static constructor hooks the date-time tick. On each tick at least
 * 10 seconds after the last refresh, the handler merges every account's subscribed codes, requests
 * the Greeks, rebuilds the cache and raises GreekUpdated with the new values. SubGreek replaces an
 * account's list and resets the timer so the next tick refreshes at once. The
 * TryGetOptionGreekValue overloads only read the cache.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Flight.Quote
{
    /// <summary>
    /// 期权Greek管理器，和报价无关
    /// 独立管理
    /// 每10秒定时发送<security>到数据中心，获取数据
    /// </summary>
    public class OptionGreekManager
    {
        /// <summary>
        /// 期权实时数据字段
        /// </summary>
        static readonly List<QuoteField> _optionExtDataTypeFields = new List<QuoteField>
        {
            QuoteFields.delta,
            QuoteFields.gamma,
            QuoteFields.rho,
            QuoteFields.theta,
            QuoteFields.vega,
        };

        /// <summary>
        /// 期权额外数据更新了
        /// </summary>
        public static event Action<Dictionary<Code_F, Dictionary<string, double>>> GreekUpdated;

        /// <summary>
        /// 期权额外数据：dictionary<greek名称, 数值>
        /// </summary>
        static ConcurrentDictionary<Code_F, Dictionary<string, double>> _dicOptionExtraValue =
           new ConcurrentDictionary<Code_F, Dictionary<string, double>>();

        /// <summary>
        /// Time of the last refresh. DateTime.MinValue makes the next tick refresh, because any
        /// tick is more than 10 seconds past it.
        /// </summary>
        static DateTime _optionExtraValueUpdateDt;

        /// <summary>
        /// 所有需要请求期权额外额数据的合约
        /// </summary>
        static ConcurrentDictionary<BrokerAccount, List<Code_F>> _dicOptionCodeList =
            new ConcurrentDictionary<BrokerAccount, List<Code_F>>();

        static OptionGreekManager()
        {
            // Runs once, the first time the class is used, for example by SubGreek. No refresh
            // happens before that.
            DateTimeService.DataTimeChange += DateTimeService_DataTimeChange;
        }

        public static void SubGreek(BrokerAccount account, List<Code_F> optionList)
        {
            // Replaces this account's earlier list rather than merging with it, so codes left out
            // are no longer requested unless another account still lists them.
            _dicOptionCodeList[account] = optionList;
            _optionExtraValueUpdateDt = DateTime.MinValue;
        }

        /// <summary>
        /// Returns true only when every code is cached. On false, result still holds the codes that
        /// were found. An empty codeList returns true with an empty result. Entries are the cached
        /// dictionaries themselves.
        /// </summary>
        public static bool TryGetOptionGreekValue(List<Code_F> codeList, out Dictionary<Code_F, Dictionary<string, double>> result)
        {
            result = new Dictionary<Code_F, Dictionary<string, double>>();
            List<Code_F> lackList = new List<Code_F>();
            foreach (var code in codeList)
            {
                if (_dicOptionExtraValue.TryGetValue(code, out var temp))
                {
                    result[code] = temp;
                }
                else
                {
                    lackList.Add(code);
                }
            }
            return !lackList.Any();
        }

        public static bool TryGetOptionGreekValue(Code_F code, out Dictionary<string, double> result)
        {
            // On a miss the caller gets an empty dictionary, not null.
            result = new Dictionary<string, double>();

            if (_dicOptionExtraValue.TryGetValue(code, out var temp))
            {
                result = temp;
                return true;
            }

            return false;
        }
  
        private static async Task<Dictionary<Code_F, Dictionary<string, double>>> RequestOptionExtraValue(List<Code_F> codeList)
        {
            // The cache is emptied before the await, so readers miss every code until the reply is
            // stored. Codes absent from the reply stay missing until a later refresh.
            _dicOptionExtraValue.Clear();

            List<Security> securities = new List<Security>();

            string market = null;
            string codeName = null;

            foreach (var code in codeList)
            {
                // Codes with no market mapping are skipped, so they never get Greeks.
                if (QuerySupport.GetJALSAVANMarketCode(code, out market, out codeName))
                {
                    var security = new Security(market, codeName);
                    securities.Add(security);
                }
            }

            Dictionary<Code_F, Dictionary<string, double>> dicUpdated = new Dictionary<Code_F, Dictionary<string, double>>();

            // With no mappable codes no request is sent, and the tick handler still raises
            // GreekUpdated with an empty map.
            if (securities.Any())
            {
                var response = await RequestOptionArgFieldsAsync(securities, _optionExtDataTypeFields);

                SensitiveParameterReplyData _sensitiveParameterReplyData = new SensitiveParameterReplyData(response, securities,
                    _optionExtDataTypeFields);

                if (_sensitiveParameterReplyData.data != null)
                {
                    foreach (var item in _sensitiveParameterReplyData.data)
                    {
                        //创建hs格式的code
                        string hsCode = await item.Key.GetFutOrderCode();

                        // The cache key is rebuilt from the reply's security through
                        // GetFutOrderCode. It is not taken from the caller's Code_F, so lookups
                        // match only if both forms agree.
                        var dicExtValue = new Dictionary<string, double>();

                        // A field that is missing or NaN is stored as 0, so a zero Greek may mean
                        // "not supplied".
                        dicExtValue.Add("Delta", GetValueInDic(item.Value, QuoteFields.delta));

                        dicExtValue.Add("Gamma", GetValueInDic(item.Value, QuoteFields.gamma));

                        dicExtValue.Add("Rho", GetValueInDic(item.Value, QuoteFields.rho));

                        dicExtValue.Add("Theta", GetValueInDic(item.Value, QuoteFields.theta));

                        dicExtValue.Add("Vega", GetValueInDic(item.Value, QuoteFields.vega));

                        //保存数据
                        _dicOptionExtraValue[(Code_F)hsCode] = dicExtValue;

                        dicUpdated[(Code_F)hsCode] = dicExtValue;
                    }
                }
            }

            return dicUpdated;
        }

        private static async Task<IEnumerable<DataResponseV2>> RequestOptionArgFieldsAsync(IEnumerable<Security> securities, List<QuoteField> fields)
        {
            List<DataResponseV2> responseV2List = new List<DataResponseV2>();

            try
            {
                // If fields is empty, no request is made and the result is empty.
                List<QuoteField> list = new List<QuoteField>();

                foreach (var item in fields)
                {
                    list.Add(item);
                }

                //protoBuf
                if (list.Any())
                {
                    var tDataResponseV2 = await NewProtocol.DataCenter.RequestOptionArg(securities, list);
                    // Null or timed-out replies leave the list empty, the same outcome as an
                    // exception caught below.
                    if (tDataResponseV2 != null && !tDataResponseV2.IsTimeOutResponse())
                    {
                        responseV2List.AddRange(tDataResponseV2);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $"OptionGreekManager.RequestOptionArgFieldsAsync", "");
            }

            return responseV2List;
        }

        /// <summary>
        /// For example, NaN becomes 0, a missing key becomes 0, and 0.35 stays 0.35.
        /// </summary>
        private static double GetValueInDic(Dictionary<Field, object> dic, Field field)
        {
            double result = 0;

            if (dic.TryGetValue(field, out var rawValue))
            {
                double value = rawValue.ValueAsDouble();

                if (!double.IsNaN(value))
                {
                    return value;
                }
                else
                {
                    return result;
                }
            }
            else
            {
                return result;
            }

        }

        static async void DateTimeService_DataTimeChange(DateTime dt)
        {
            // For example, if the last refresh was at 09:30:00, a tick at 09:30:09 returns here. A
            // tick at 09:30:10 continues, because a gap of exactly 10 seconds is not less than 10.
            if (dt - _optionExtraValueUpdateDt < new TimeSpan(0, 0, 10))
            {
                return;
            }

            // Stamped before the await, so ticks that arrive while the request is pending do not
            // start a second one.
            _optionExtraValueUpdateDt = dt;
            
            // Distinct sends a code listed by several accounts only once.
            var dic = await RequestOptionExtraValue(_dicOptionCodeList.Values.SelectMany(codeList => codeList).Distinct().ToList());
            GreekUpdated?.Invoke(dic);
        }

    }
}
