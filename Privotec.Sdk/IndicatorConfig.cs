using System.IO;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The user's own indicators: those kept beside the program (users\Indicator\*.json, by file
    /// name) are read at login; the cloud copy has no service in the commit, so the cloud step keeps
    /// the local list.
    /// </summary>
    public class IndicatorConfig
    {
        public static IndicatorConfig Instance { get; } = new IndicatorConfig();

        public string IndicatorFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "Indicator");

        public List<string> LocalIndicators { get; } = new List<string>();

        public Task InitLocalIndicatorsAsync()
        {
            return Task.Run(() =>
            {
                if (!Directory.Exists(IndicatorFolder))
                    return;
                lock (LocalIndicators)
                {
                    LocalIndicators.Clear();
                    LocalIndicators.AddRange(Directory.GetFiles(IndicatorFolder, "*.json").Select(Path.GetFileNameWithoutExtension));
                }
            });
        }

        public Task InitCloudIndicatorsAsync()
        {
            LogHelper.Quote.LogInfo($"IndicatorConfig: {LocalIndicators.Count} local indicators, no cloud indicator service");
            return Task.CompletedTask;
        }
    }
}
