namespace Privotec.Sdk
{
    /// <summary>
    /// The window's record of the pages on which the trend chart's average line was already set up
    /// from the global time-average option (the layout page, each multi-period page), so it is done
    /// once per page and the user's later choice stays. Kept in the window's TrendAverage.json.
    /// </summary>
    public class TrendAverageComptible
    {
        private readonly SimplePageConfig _config;

        public TrendAverageComptible(string filePath)
        {
            _config = new SimplePageConfig(filePath);
        }

        /// <summary>The key of the custom layout page.</summary>
        public string DiyPage => "DiyPage";

        /// <summary>The key prefix of the multi-period pages ("MultiPeriod/&lt;page&gt;").</summary>
        public string MultiPeriod => "MultiPeriod";

        /// <summary>"true" once the page was set up, null before.</summary>
        public string GetConfig(string key) => key == null ? null : _config.GetValue(key, null);

        public void SaveConfig(string key)
        {
            if (key != null) _config.SetValue(key, "true");
        }
    }
}
