namespace Privotec.Core
{
    /// <summary>
    /// A market's information of the day (trade date, sessions, ...), as the ini text the quote
    /// server sends: values by section and key.
    /// </summary>
    public class MarketDailyInfo
    {
        public Dictionary<string, Dictionary<string, string>> Sections { get; } = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Parses ini text: "[section]" lines open a section, "key=value" lines fill it (keys and
        /// values trimmed); lines starting with ';' or '#', and lines without '=', are skipped.
        /// Keys before the first section go to the section "". Null text gives no sections.
        /// </summary>
        public static MarketDailyInfo LoadFromIniString(string ini)
        {
            var info = new MarketDailyInfo();
            var current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            info.Sections[string.Empty] = current;
            foreach (string raw in (ini ?? string.Empty).Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!info.Sections.TryGetValue(name, out current))
                        info.Sections[name] = current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0)
                    current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            if (info.Sections[string.Empty].Count == 0)
                info.Sections.Remove(string.Empty);
            return info;
        }
    }
}
