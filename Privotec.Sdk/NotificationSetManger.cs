using System.IO;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The user's notification settings per message group ("Subscrip": the group's notices are
    /// kept; "popuWindow": they pop up), kept as <c>group-key=true|false</c> lines in
    /// users\NotificationSet.ini beside the program; a setting never made is on.
    /// </summary>
    public class NotificationSetManger
    {
        public static NotificationSetManger Current { get; } = new NotificationSetManger();

        private readonly Dictionary<string, bool> _values = new Dictionary<string, bool>();

        public string FilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "NotificationSet.ini");

        private NotificationSetManger()
        {
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int i = line.IndexOf('=');
                if (i > 0 && bool.TryParse(line.Substring(i + 1).Trim(), out bool value)) _values[line.Substring(0, i).Trim()] = value;
            }
        }

        public bool GetValue(int gropType, string key)
        {
            lock (_values) return !_values.TryGetValue(gropType + "-" + key, out bool value) || value;
        }

        public void SetValue(int gropType, string key, bool value)
        {
            lock (_values)
            {
                _values[gropType + "-" + key] = value;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllLines(FilePath, _values.Select(kv => kv.Key + "=" + kv.Value.ToString().ToLowerInvariant()));
                }
                catch (IOException ex)
                {
                    LogHelper.Quote.LogError($"NotificationSetManger: {FilePath} not written: {ex.Message}");
                }
            }
        }
    }
}
