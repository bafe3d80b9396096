using System.Collections.Concurrent;
using System.Net;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The trade days and times of a security over a date range, fetched once from the quote web
    /// service (UrlType.TradeDayAndTimeUrl: code, market, start, end as yyyyMMdd) and kept by
    /// security and range, so the charts' crosshair can map bars to trade days.
    /// </summary>
    public class TradeDayAndTimeManager
    {
        private static readonly TradeDayAndTimeManager _instance = new TradeDayAndTimeManager();

        private readonly ConcurrentDictionary<string, Task<string>> _replies = new ConcurrentDictionary<string, Task<string>>();

        public static TradeDayAndTimeManager GetInstance() => _instance;

        /// <summary>The service's reply for the security and range (requested on the first call, null when it failed).</summary>
        public Task<string> GetTradeDayTime(Security security, DateTime begin, DateTime end)
        {
            if (Security.IsNullOrBad(security)) return Task.FromResult<string>(null);
            string start = begin.ToString("yyyyMMdd"), stop = end.ToString("yyyyMMdd");
            string key = $"{security.Market}|{security.Code}|{start}|{stop}";
            return _replies.GetOrAdd(key, _ => Request(string.Format(HttpManager.GetReplaceUrl(UrlType.TradeDayAndTimeUrl), security.Code, security.Market.OldIdOrNewMarket, start, stop), key));
        }

        private async Task<string> Request(string url, string key)
        {
            try
            {
                using (var client = new WebClient())
                {
                    return await client.DownloadStringTaskAsync(url);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"TradeDayAndTimeManager: {url} not read: {ex.Message}");
                _replies.TryRemove(key, out _);
                return null;
            }
        }
    }
}
