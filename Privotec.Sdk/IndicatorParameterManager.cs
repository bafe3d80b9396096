using System.IO;

namespace Privotec.Sdk
{
    /// <summary>
    /// The indicators' parameters the user changed, by indicator id, cached at login from
    /// users\IndicatorParameter.ini beside the program (<c>id=parameters</c> lines; the cloud copy
    /// has no known service).
    /// </summary>
    public class IndicatorParameterManager
    {
        public static IndicatorParameterManager Instance { get; } = new IndicatorParameterManager();

        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public string FilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "IndicatorParameter.ini");

        public Task InitCloudParamCacheAsync()
        {
            return Task.Run(() =>
            {
                if (!File.Exists(FilePath))
                    return;
                lock (_parameters)
                {
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) _parameters[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                    }
                }
            });
        }

        public string GetParameters(string indicatorId)
        {
            lock (_parameters) return _parameters.TryGetValue(indicatorId, out var value) ? value : null;
        }
    }
}
