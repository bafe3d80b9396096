using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.IO;

namespace Privotec.Sdk
{
    /// <summary>
    /// The chart display settings (ChartShowConfig) of this process, read from and saved to a JSON
    /// file, and the handlers subscribed to changes of single settings.
    /// </summary>
    public static class ChartConfigManager
    {
        /// <summary>
        /// Keyed by setting, static, so subscriptions outlive any one config object.
        /// </summary>
        private static readonly Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>> dicChartConfigEvent = new Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>>();
        private static ChartShowConfig _chartShowConfig;

        public static string FilePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "ChartConfig.json");

        /// <summary>
        /// Read from the file on first use; defaults when there is none.
        /// </summary>
        public static ChartShowConfig ChartShowConfig
        {
            get
            {
                if (_chartShowConfig == null)
                {
                    _chartShowConfig = File.Exists(FilePath) ? JsonHelper.ReadJsonFileData<ChartShowConfig>(FilePath, out _) : new ChartShowConfig();
                }
                return _chartShowConfig;
            }
            set { _chartShowConfig = value; }
        }

        public static void SaveChartConfigFile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            JsonHelper.SaveJsonFile(ChartShowConfig, FilePath);
        }

        /// <summary>
        /// An action subscribed again to a setting is moved to the end, never added twice.
        /// </summary>
        public static void SubscribeChartConfigEvent(Action<ChartShowConfig> action, params ChartConfigEunm[] chartConfigEunm)
        {
            lock (dicChartConfigEvent)
            {
                foreach (var o in chartConfigEunm)
                {
                    if (!dicChartConfigEvent.TryGetValue(o, out var list))
                    {
                        dicChartConfigEvent[o] = list = new List<Action<ChartShowConfig>>();
                    }
                    list.Remove(action);
                    list.Add(action);
                }
            }
        }

        public static void StopSubscribeChartConfigEvent(Action<ChartShowConfig> action, params ChartConfigEunm[] chartConfigEunm)
        {
            lock (dicChartConfigEvent)
            {
                foreach (var o in chartConfigEunm)
                {
                    if (dicChartConfigEvent.TryGetValue(o, out var list))
                    {
                        list.Remove(action);
                    }
                }
            }
        }
    }
}
