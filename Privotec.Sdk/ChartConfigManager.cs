/*
 * Keeps the signed-in user's chart settings, loaded once from a JSON file in that user's folder
 * and written back on request, plus per-setting lists of change handlers. ChartShowConfig loads
 * and caches the settings, and SaveChartConfigFile writes that cached object, loading it first if
 * needed. Subscribing and unsubscribing edit the handler lists under a lock on the dictionary; no
 * code here invokes the handlers.
 */
using System.IO;
using Flight.Base;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The signed-in user's chart settings (users\&lt;account&gt;\ChartConfig.json, the file the chart
    /// settings are stored in), read on first use, and the handlers subscribed to changes of
    /// single settings.
    /// </summary>
    public static class ChartConfigManager
    {
        /// <summary>
        /// Handlers by the setting they follow. The event-message tool page reads this field by
        /// name.
        /// </summary>
        private static readonly Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>> dicChartConfigEvent = new Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>>();

        private static ChartShowConfig _chartShowConfig;

        /// <summary>
        /// Built on each access; an empty account segment is skipped by Path.Combine, giving
        /// users\ChartConfig.json.
        /// </summary>
        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "ChartConfig.json");

        public static ChartShowConfig ChartShowConfig
        {
            get
            {
                if (_chartShowConfig == null)
                {
                    // A missing file, or one that reads as null, gives default settings.
                    _chartShowConfig = File.Exists(FilePath) ? JsonHelper.ReadJsonFileData<ChartShowConfig>(FilePath, out _) ?? new ChartShowConfig() : new ChartShowConfig();
                }
                return _chartShowConfig;
            }
        }

        public static void SaveChartConfigFile()
        {
            // Creates the user's folder so the first save has somewhere to write.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            JsonHelper.SaveJsonFile(ChartShowConfig, FilePath);
        }

        public static void SubscribeChartConfigEvent(Action<ChartShowConfig> handler, ChartConfigEunm[] settings)
        {
            lock (dicChartConfigEvent)
            {
                foreach (var setting in settings)
                {
                    if (!dicChartConfigEvent.TryGetValue(setting, out var handlers))
                    {
                        // A handler subscribed twice to one setting is listed twice.
                        dicChartConfigEvent[setting] = handlers = new List<Action<ChartShowConfig>>();
                    }
                    handlers.Add(handler);
                }
            }
        }

        public static void StopSubscribeChartConfigEvent(Action<ChartShowConfig> handler, ChartConfigEunm[] settings)
        {
            lock (dicChartConfigEvent)
            {
                foreach (var setting in settings)
                {
                    if (dicChartConfigEvent.TryGetValue(setting, out var handlers))
                    {
                        // Removes one copy per call, and an emptied list stays in the dictionary.
                        handlers.Remove(handler);
                    }
                }
            }
        }
    }
}
