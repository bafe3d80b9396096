using System.Collections.Generic;
using System.IO;

namespace PrivotecControl
{
    /// <summary>
    /// Settings of one distribution of the installer: the key=value lines of InstallConfig.ini beside
    /// the installer (keys without case; lines starting with # or ; and [sections] are skipped).
    /// A missing file gives no settings. Key read: LinkName, the desktop shortcut's name.
    /// </summary>
    public class InstallConfig : Dictionary<string, string>
    {
        const string FILE_NAME = "InstallConfig.ini";

        public static InstallConfig Current { get; } = Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME));

        private InstallConfig() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        static InstallConfig Load(string path)
        {
            var config = new InstallConfig();
            try
            {
                if (!File.Exists(path))
                {
                    return config;
                }
                foreach (var raw in File.ReadAllLines(path))
                {
                    var line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (eq <= 0 || line.StartsWith("#") || line.StartsWith(";") || line.StartsWith("["))
                    {
                        continue;
                    }
                    config[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut($"read {path} error: {ex.Message}");
            }
            return config;
        }
    }
}
