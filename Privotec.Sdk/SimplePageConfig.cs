/*
 * Holds one page's settings in two stores: string values, read lazily from a JSON file on first
 * access and rewritten in full on each SetValue, and small-chart multi-trend counts kept only in
 * memory and announced through an event. Period values are ordinary values whose key gets a
 * "Period_" prefix, so period key "5m" is stored as "Period_5m". Built without a path, the page
 * keeps its values in memory only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Privotec.Sdk
{
    /// <summary>
    /// Settings of one page of a window (LayoutWindow.QuotationPageConfig, RightSmallChartConfig):
    /// string values by key and remembered periods by period key, kept in the page's file when it
    /// has one (a JSON object of key to value), and the multi-day intraday count of each small
    /// chart, by its period key.
    /// </summary>
    public class SimplePageConfig
    {
        /// <summary>
        /// Never written to or read from the file, so the counts start empty with each new
        /// instance.
        /// </summary>
        private readonly Dictionary<string, double> _multiTrendCounts = new Dictionary<string, double>();

        private readonly string _filePath;

        /// <summary>
        /// Null until first reached through Values, which loads it.
        /// </summary>
        private Dictionary<string, string> _values;

        public SimplePageConfig()
        {
        }

        public SimplePageConfig(string filePath)
        {
            _filePath = filePath;
        }

        public event EventHandler<MultiTrendCountChangedEventArgs> SmallChartMultiTrendCountChanged;

        public double GetSmallChartMultiTrendCount(string periodKey, double defaultValue)
        {
            return _multiTrendCounts.TryGetValue(periodKey, out double count) ? count : defaultValue;
        }

        public void SetSmallChartMultiTrendCount(string periodKey, double value, string windowId)
        {
            _multiTrendCounts[periodKey] = value;
            // Raised on every set, even when the value is unchanged; the window id lets listeners
            // tell which window made the change.
            SmallChartMultiTrendCountChanged?.Invoke(this, new MultiTrendCountChangedEventArgs(windowId, value, periodKey));
        }

        public string GetValue(string key, string defaultValue)
        {
            lock (this)
            {
                return Values.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public void SetValue(string key, string value)
        {
            lock (this)
            {
                Values[key] = value;
                // Save writes _values, which the Values access just above has already loaded, so
                // it is not null here; the whole map is rewritten on each set.
                Save();
            }
        }

        public string GetPeriodValue(string periodKey, string defaultValue) => GetValue("Period_" + periodKey, defaultValue);

        public void SetPeriodValue(string periodKey, string value) => SetValue("Period_" + periodKey, value);

        private Dictionary<string, string> Values => _values ??= Load();

        private Dictionary<string, string> Load()
        {
            try
            {
                // A missing file or no path gives an empty map, and so does file content that
                // deserializes to null.
                if (_filePath != null && File.Exists(_filePath))
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_filePath)) ?? new Dictionary<string, string>();
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is IOException)
            {
                // Unreadable JSON or a read error is logged, and the page starts with empty
                // settings.
                Privotec.Util.LogHelper.Quote.LogError($"page config {_filePath} not read: {ex.Message}");
            }
            return new Dictionary<string, string>();
        }

        private void Save()
        {
            if (_filePath == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }
    }
}
