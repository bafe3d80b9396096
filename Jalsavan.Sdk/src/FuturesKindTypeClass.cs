/*
 * Turns futures security codes into variety (kind) strings. For CME realtime markets, a singleton
 * loads a list of varieties per market from a server endpoint once, at construction, and matches
 * the code against it by prefix. For other markets the code is cut before its first digit.
 * GetHomeSecurityTypeStr and GetMainContractTypeStr instead resolve a code through the code
 * database and the main-contract cache, falling back to stripping digits.
 */
using System;
using System.Text.RegularExpressions;
using Flight.Base;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Util;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Linq;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 期货品种类型的请求工具类
    /// </summary>
    public class FuturesKindTypeClass
    {
        #region 单例

        /// <summary>
        /// Created eagerly by the static initializer, so the constructor, and with it the server
        /// request, runs when the class is first used; the null check in Instance then never
        /// creates another instance.
        /// </summary>
        private static FuturesKindTypeClass _instance = new FuturesKindTypeClass();
        private static object _sync = new object();

        public static FuturesKindTypeClass Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_sync)
                    {
                        if (_instance == null)
                        {
                            _instance = new FuturesKindTypeClass();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// The pending or finished InitCache run; lookups wait on it only while it is still
        /// running.
        /// </summary>
        private Task _initTask;

        /// <summary>
        /// key:市场Code，value:品种类型
        /// </summary>
        private Dictionary<string, List<string>> _dicKindType = new Dictionary<string, List<string>>();

        private FuturesKindTypeClass()
        {
            _initTask = InitCache();
        }

        /// <summary>
        /// Fills _dicKindType from the FuturesKindType endpoint. The reply must have code "0" and a
        /// data array of objects with "market" and "variety"; an empty reply, another code or
        /// missing data leaves the map empty. Varieties are added per market in reply order without
        /// duplicates, e.g. entries (M1, au), (M1, ag), (M1, au) give M1 → [au, ag].
        /// </summary>
        private async Task InitCache()
        {
            string result = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.FuturesKindType), "application/x-www-form-urlencoded");
            if (string.IsNullOrEmpty(result))
            {
                return;
            }
            var jObject = JsonHelper.GetJObjectByString(result);
            if (jObject == null || string.IsNullOrEmpty(jObject.ToString()))
            {
                LogHelper.Quote.LogError("Request FuturesKindType Null");
                return;
            }
            var code = jObject["code"];
            if (code == null || string.IsNullOrEmpty(code.ToString()) || code.ToString() != "0")
            {
                LogHelper.Quote.LogError($"Request FuturesKindType error,code：{code},msg：{jObject["msg"]}");
                return;
            }
            var data = jObject["data"];
            if (data == null)
            {
                return;
            }
            var marketCodeLs = data.AsArray().Select(p => p["market"]?.ToString()).Distinct().ToList();
            if (marketCodeLs == null)
            {
                return;
            }
            foreach (var key in marketCodeLs)
            {
                var items = data.AsArray().Where(p => p != null && p["market"] != null && p["market"].ToString().Equals(key)).ToList();
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (item == null)
                        {
                            continue;
                        }
                        var varietyName = item["variety"];
                        if (varietyName == null || key == null)
                        {
                            continue;
                        }
                        if (!_dicKindType.TryGetValue(key.ToString(), out List<string> list))
                        {
                            _dicKindType[key.ToString()] = new List<string>();
                        }
                        if (!_dicKindType[key.ToString()].Contains(varietyName.ToString()))
                        {
                            _dicKindType[key.ToString()].Add(varietyName.ToString());
                        }
                    }
                }
            }
        }

        private async Task<string> GetSecurityKindType(Security security)
        {
            // Waits for the initial load only while it is still running. A completed or failed
            // load is not awaited again, and an empty map makes every lookup return an empty
            // string.
            if (_initTask != null && !_initTask.IsCompleted)
            {
                await _initTask;
            }
            var marketCode = security.Market.ToString();
            var code = security.Code.ToString();
            if (_dicKindType.ContainsKey(marketCode))
            {
                foreach (var kind in _dicKindType[marketCode])
                {
                    //对于同时包含大写和小写的品种简称，如对国际黄金同时包含“AUTD”和“autd”，目前品种过滤默认采用精确原则；
                    if (code.StartsWith(kind))
                    {
                        // The first variety in list order that is a case-sensitive prefix of the
                        // code wins: with [A, AU], the code "AU2406" returns "A".
                        return kind;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取主力合约品种（DCE.IF,DCE-IF类型）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetMainContractTypeStr(string str)
        {
            // The text after the first colon is used when there is one, e.g. "DCE:IF" → "IF";
            // otherwise the whole string is used with hyphens removed, so "DCE-IF" becomes
            // "DCEIF". The result is resolved by GetHomeSecurityTypeStr and lower-cased. A string
            // with no characters besides colons yields no parts, and temps[0] throws.
            var temps = str.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (temps.Length > 1)
            {
                str = temps[1];
            }
            else
            {
                str = temps[0];
            }
            return GetHomeSecurityTypeStr(str.Replace(":", "").Replace("-", "")).ToLower().Trim();
        }

        /// <summary>
        /// 得到对应主页需要的期货代码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetHomeSecurityTypeStr(string codeStr)
        {
            string str = string.Empty;

            //获取处理后的code
            var codeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(codeStr);
            // There are three outcomes. A main-contract entry for the model's original variety
            // gives its VarietyCode. Otherwise, the DaLianAvgFutures market takes the first run of
            // letters plus "MAF", e.g. "JDR1505" → "JDRMAF". Any other case, including an unknown
            // code, removes all digits, e.g. "rb2410" → "rb".
            if (codeModel != null)
            {
                var mainContractDetail = MainContractClass.Getinstance().GetCacheMainContractDetail()?.Find(o => o.Variety == codeModel.OriVarietyCode);
                //期货需要精确请求到品种
                if (mainContractDetail != null)
                {
                    str = mainContractDetail.VarietyCode;
                }
                else if (codeModel.MarketCode == Markets.DaLianAvgFutures.ToString())
                {
                    //大商所日均需要特殊处理，JDR1505不在MainContractDetail数据中，当返回T的时候会导致不返回任何数据
                    var reg = Regex.Matches(codeStr, "[a-zA-Z]+");
                    if (reg.Count > 0)
                    {
                        str = reg[0].Value + "MAF";
                    }
                    else
                    {
                        // Reached only when the code has no letters at all, so only digits are
                        // removed.
                        str = Regex.Replace(codeStr, @"[0-9]", "", RegexOptions.IgnoreCase).Trim(); ;
                    }
                }
                else
                {
                    str = Regex.Replace(codeStr, @"[0-9]", "", RegexOptions.IgnoreCase).Trim();
                }
            }
            else
            {
                str = Regex.Replace(codeStr, @"[0-9]", "", RegexOptions.IgnoreCase).Trim();
            }
            return str;
        }

        /// <summary>
        /// 得到对应主页需要的期货代码,去掉了沥向
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetHomeSecurityTypeStrWithoutLX(string codeStr)
        {
            // Gives exactly the same result as GetHomeSecurityTypeStr.
            return GetHomeSecurityTypeStr(codeStr);
        }

        public static async Task<string> GetSecurityTypeStrAsync(Security security)
        {
            // CME realtime markets use the server-loaded variety list; every other market takes
            // the characters before the first digit, e.g. "IF2406" → "IF".
            if (security.Market.IsCMERealtimeMarket())
            {
                return await Instance.GetSecurityKindType(security);
            }
            string code = security.Code.ToString();
            Regex reg = new Regex(@"\d");
            var index = reg.Match(code).Index;
            // Index is 0 both when the code has no digit and when it starts with one, so in both
            // cases the whole code is returned.
            return index > 0 ? new string(code.Take(index).ToArray()) : code;
        }
    }
}
