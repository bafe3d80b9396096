using System.IO;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The function-guide flags (which first-use tips were seen, the last version started), kept as
    /// key=value lines in users\FuncGuide.ini beside the program.
    /// </summary>
    public class FuncGuideConfigManager
    {
        public static readonly FuncGuideConfigManager instance = new FuncGuideConfigManager();

        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>The version the previous start ran, as the data process read it at start.</summary>
        public string LastVersion { get; set; }

        private string FilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "FuncGuide.ini");

        private FuncGuideConfigManager()
        {
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int i = line.IndexOf('=');
                if (i > 0) _values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
        }

        public string GetValue(string key)
        {
            lock (_values) return _values.TryGetValue(key, out var value) ? value : null;
        }

        public void SetValue(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllLines(FilePath, _values.Select(kv => kv.Key + "=" + kv.Value));
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError($"FuncGuideConfigManager: {FilePath} not written: {ex.Message}");
                }
            }
        }
    }
}
