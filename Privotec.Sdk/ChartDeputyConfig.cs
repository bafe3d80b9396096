namespace Privotec.Sdk
{
    /// <summary>
    /// The sub-chart (deputy) settings of a layout window's charts, by page and setting name
    /// (LayoutWindow.ChartDeputyConfigInstance, and SmallChartDeputyConfigInstance for its small
    /// charts). A setting is a list "indicator,indicator:value,...".
    /// </summary>
    public class ChartDeputyConfig
    {
        private readonly SimplePageConfig _values;

        public ChartDeputyConfig(string filePath)
        {
            _values = new SimplePageConfig(filePath);
        }

        /// <summary>
        /// The setting's text; empty when it is not set.
        /// </summary>
        public string GetDeputyConfig(string pageName, string configKey)
        {
            return _values.GetValue(pageName + "/" + configKey, string.Empty);
        }

        /// <summary>
        /// The height proportion of each sub-chart indicator, from the setting.
        /// </summary>
        public Dictionary<string, double> GetDeputyProportionConfig(string pageName, string configName, bool isCandle = true)
        {
            return GetDicConfig(GetDeputyConfig(pageName, configName), isCandle);
        }

        /// <summary>
        /// The main-chart indicators in their order.
        /// </summary>
        public List<string> GetCandleMainIndicatorOrderConfig(string pageName, string configName)
        {
            return GetCandleMainIndicatorOrderConfigDic(pageName, configName).Keys.ToList();
        }

        /// <summary>
        /// The main-chart indicators in their order, each with its value ("1" when the entry has none).
        /// </summary>
        public Dictionary<string, string> GetCandleMainIndicatorOrderConfigDic(string pageName, string configName)
        {
            var dic = new Dictionary<string, string>();
            foreach (var entry in GetDeputyConfig(pageName, configName).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 1 && parts.Length <= 2 && !dic.ContainsKey(parts[0]))
                {
                    dic.Add(parts[0], parts.Length == 2 ? parts[1] : "1");
                }
            }
            return dic;
        }

        /// <summary>
        /// Reads "indicator:proportion,..." into proportions by indicator (candle and intraday
        /// settings are written alike); entries without a number are left out.
        /// </summary>
        public Dictionary<string, double> GetDicConfig(string configValue, bool isCandle = true)
        {
            var dic = new Dictionary<string, double>();
            foreach (var entry in (configValue ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split(':');
                if (parts.Length == 2 && double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var proportion))
                {
                    dic[parts[0]] = proportion;
                }
            }
            return dic;
        }
    }
}
