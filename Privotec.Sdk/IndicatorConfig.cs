using System.IO;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The indicator registry of the charts: the local indicators (IndicatorIds), the candle
    /// indicators each page offers, and the mapping of indicator names and keys saved by older
    /// settings to today's indicator ids.
    /// The user's own indicators (users\Indicator\*.json, by file name) are read at login; the
    /// cloud copy has no known service, so the cloud step keeps the local list.
    /// </summary>
    public class IndicatorConfig
    {
        public static IndicatorConfig Instance { get; } = new IndicatorConfig();

        private static readonly List<IndicatorInfo> LocalIndicators = new List<IndicatorInfo>
        {
            new IndicatorInfo("均价", IndicatorIds.TrendAverageIndicatorId, false),
            new IndicatorInfo("VOL", IndicatorIds.TrendVolumeIndicatorId, false),
            new IndicatorInfo("QZXVOL", IndicatorIds.TrendFutureQZXVolumeIndicatorId, false),
            new IndicatorInfo("MACD", IndicatorIds.TrendMacdIndicatorId, false),
            new IndicatorInfo("KDJ", IndicatorIds.TrendKdjIndicatorId, false),
            new IndicatorInfo("RSI", IndicatorIds.TrendRsiIndicatorId, false),
            new IndicatorInfo("K线", IndicatorIds.CandleIndicatorId, true),
            new IndicatorInfo("MA", IndicatorIds.CandleMaIndicatorId, true),
            new IndicatorInfo("VOL", IndicatorIds.CandleVolumeIndicatorId, true),
            new IndicatorInfo("Tick", IndicatorIds.TickIndicatorId, false),
        };

        /// <summary>The candle indicator ids a page offers, by page name (a page without an entry offers the basic candle indicator).</summary>
        public Dictionary<string, HashSet<string>> PageNameToCandleIndicatorIdsDic { get; } = new Dictionary<string, HashSet<string>>();

        /// <summary>Saved names that a name match would take for the wrong indicator, and the id each stands for.</summary>
        public Dictionary<string, string> ForceReplaceNameIndicatorDic { get; } = new Dictionary<string, string>
        {
            { "MA", IndicatorIds.CandleMaIndicatorId },
        };

        /// <summary>Saved indicator keys and the pack name their indicator is kept under.</summary>
        public Dictionary<string, string> IndicatorKeyToPackName { get; } = new Dictionary<string, string>();

        /// <summary>Pack names and their indicator (name, id).</summary>
        public Dictionary<string, Tuple<string, string>> IndicatorKeyToIdDic { get; } = new Dictionary<string, Tuple<string, string>>();

        public static List<IndicatorInfo> GetAllLocalIndicator() => LocalIndicators.ToList();

        /// <summary>Today's id of a saved indicator key or name (the key itself when it already is one, or is unknown).</summary>
        public static string GetReplaceIndicatorId(string key, bool isCandle)
        {
            if (string.IsNullOrEmpty(key) || LocalIndicators.Any(i => i.IndicatorId == key)) return key;
            if (Instance.ForceReplaceNameIndicatorDic.TryGetValue(key, out var forced)) return forced;
            if (Instance.IndicatorKeyToPackName.TryGetValue(key, out var pack) && Instance.IndicatorKeyToIdDic.TryGetValue(pack, out var pair)) return pair.Item2;
            var local = LocalIndicators.FirstOrDefault(i => i.IsCandle == isCandle && i.Name == key) ?? LocalIndicators.FirstOrDefault(i => i.Name == key);
            return local?.IndicatorId ?? key;
        }

        public static HashSet<string> GetReplaceIndicatorSet(HashSet<string> keys, bool isCandle)
        {
            return keys == null ? new HashSet<string>() : new HashSet<string>(keys.Select(k => GetReplaceIndicatorId(k, isCandle)));
        }

        /// <summary>The name of a local indicator id, null for an id the program does not hold.</summary>
        public static string GetIndicatorName(string indicatorId) => LocalIndicators.FirstOrDefault(i => i.IndicatorId == indicatorId)?.Name;

        public string IndicatorFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "Indicator");

        public List<string> UserIndicators { get; } = new List<string>();

        public Task InitLocalIndicatorsAsync()
        {
            return Task.Run(() =>
            {
                if (!Directory.Exists(IndicatorFolder))
                    return;
                lock (UserIndicators)
                {
                    UserIndicators.Clear();
                    UserIndicators.AddRange(Directory.GetFiles(IndicatorFolder, "*.json").Select(Path.GetFileNameWithoutExtension));
                }
            });
        }

        public Task InitCloudIndicatorsAsync()
        {
            LogHelper.Quote.LogInfo($"IndicatorConfig: {UserIndicators.Count} user indicators, no cloud indicator service");
            return Task.CompletedTask;
        }
    }
}
