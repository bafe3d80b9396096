using System.IO;

namespace Privotec.Sdk
{
    /// <summary>
    /// The small window's settings, <c>key=value</c> lines in users\SmallWindow.ini beside the
    /// program; the start mode (ConfigureKeys.DefaultOpen) is DefaultOpenType.MainWindow until set.
    /// </summary>
    public class SmallWindowConfig
    {
        public static SmallWindowConfig Instance { get; } = new SmallWindowConfig();

        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string FilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "SmallWindow.ini");

        private SmallWindowConfig()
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
            lock (_values) return _values.TryGetValue(key, out var value) ? value : DefaultOpenType.MainWindow.ToString();
        }
    }
}
