using System;
using System.Collections.Generic;
using System.IO;

namespace Privotec.UI
{
    /// <summary>
    /// A user settings file of the terminal (users/&lt;name&gt;.ini beside the programs, lines
    /// "key=value"), read once; a key the file lacks, or a missing file, gives the key's default.
    /// </summary>
    public abstract class UserSettingsFile
    {
        private readonly Dictionary<string, string> defaults;
        private Dictionary<string, string> values;

        protected UserSettingsFile(string name, Dictionary<string, string> defaults)
        {
            FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", name + ".ini");
            this.defaults = defaults;
        }

        public string FilePath { get; }

        /// <summary>
        /// The setting's value; its default (empty for a key with none) when the file does not set it.
        /// </summary>
        public string GetValue(string key)
        {
            if (values == null)
            {
                values = Read(FilePath);
            }
            if (values.TryGetValue(key, out var value) && value.Length > 0)
            {
                return value;
            }
            return defaults.TryGetValue(key, out var fallback) ? fallback : string.Empty;
        }

        private static Dictionary<string, string> Read(string path)
        {
            var read = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path))
            {
                return read;
            }
            foreach (var line in File.ReadAllLines(path))
            {
                var separator = line.IndexOf('=');
                if (separator > 0 && !line.TrimStart().StartsWith(";"))
                {
                    read[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
            return read;
        }
    }
}
