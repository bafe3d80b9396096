using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Privotec.Core.Protocols
{
    /// <summary>Conversions of the quote protocol: its GBK text, Unix times and request values.</summary>
    public static class PrivotecHelper
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The GBK (code page 936) encoding of the quote server's text.</summary>
        public static Encoding GbkEncoding { get; } = Encoding.GetEncoding(936);

        /// <summary>Unix seconds to local time.</summary>
        public static DateTime UnixTimeStampToDateTime(this long unixTimeStamp)
        {
            return UnixEpoch.AddSeconds(unixTimeStamp).ToLocalTime();
        }

        /// <summary>Unix milliseconds to local time.</summary>
        public static DateTime UnixMilliTimeStampToDateTime(this long unixMilliTimeStamp)
        {
            return UnixEpoch.AddMilliseconds(unixMilliTimeStamp).ToLocalTime();
        }

        /// <summary>
        /// A time to Unix seconds. Local and unspecified times are taken as local time.
        /// </summary>
        public static long DateTimeToUnixTimeStamp(DateTime dateTime)
        {
            DateTime utc = dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();
            return (long)Math.Floor((utc - UnixEpoch).TotalSeconds);
        }

        /// <summary>
        /// Unix seconds to the wall-clock time of a market's zone. <paramref name="timeZoneOffset"/>
        /// is the zone's offset in seconds counted westward (-28800 for UTC+8); daylight saving adds
        /// one hour.
        /// </summary>
        public static DateTime ToDateTime(long unixTimeStamp, int timeZoneOffset, bool isDaylight)
        {
            DateTime time = UnixEpoch.AddSeconds(unixTimeStamp).AddSeconds(-timeZoneOffset);
            if (isDaylight)
                time = time.AddHours(1);
            return DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// The Unix seconds of a wall-clock time of a market's zone, the inverse of
        /// <see cref="ToDateTime(long, int, bool)"/>.
        /// </summary>
        public static long ToTimeStamp(this DateTime time, int timeZoneOffset, bool isDaylight)
        {
            if (isDaylight)
                time = time.AddHours(-1);
            return (long)Math.Floor((DateTime.SpecifyKind(time, DateTimeKind.Utc).AddSeconds(timeZoneOffset) - UnixEpoch).TotalSeconds);
        }

        /// <summary>The text of an HTML fragment: tags dropped, entities decoded, trimmed.</summary>
        public static string GetPlainHtmlValue(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", string.Empty)).Trim();
        }

        /// <summary>
        /// The sections of an ini file read as GBK. A missing file gives no sections; see
        /// <see cref="ParseIniFlag"/> for a file that fails part way.
        /// </summary>
        public static IniDictionary ParseIniFile(string iniFilePath, ParseIniFlag flag = ParseIniFlag.Original)
        {
            var result = new IniDictionary();
            if (!File.Exists(iniFilePath))
                return result;
            try
            {
                using (var reader = new StreamReader(iniFilePath, GbkEncoding))
                    ParseIni(reader, flag, result);
            }
            catch (Exception)
            {
                if (flag != ParseIniFlag.FileNotAllContentExsit)
                    return new IniDictionary();
            }
            return result;
        }

        /// <summary>The sections of ini text; null text gives no sections.</summary>
        public static IniDictionary ParseIniString(string ini, ParseIniFlag flag = ParseIniFlag.Original)
        {
            var result = new IniDictionary();
            using (var reader = new StringReader(ini ?? string.Empty))
                ParseIni(reader, flag, result);
            return result;
        }

        /// <summary>
        /// Line by line: leading spaces skipped; "[name]" (or "[name;") opens a section, a repeated
        /// name opening a section whose keys are dropped; "key=value" splits at the first '='
        /// (value to the line end); the first value of a key wins; keys before the first section
        /// and lines without '=' are dropped.
        /// </summary>
        private static void ParseIni(TextReader reader, ParseIniFlag flag, IniDictionary result)
        {
            IniSection section = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string text = line.TrimStart(' ');
                if (text.Length == 0)
                    continue;
                if (text[0] == '[')
                {
                    int end = text.IndexOfAny(new[] { ']', ';' }, 1);
                    if (end < 0)
                        continue;
                    string name = text.Substring(1, end - 1);
                    section = new IniSection();
                    if (!result.ContainsKey(name))
                        result.Add(name, section);
                    continue;
                }
                int eq = text.IndexOf('=');
                if (eq < 0 || section == null)
                    continue;
                string key = text.Substring(0, eq);
                string value = text.Substring(eq + 1);
                if (flag != ParseIniFlag.Original)
                    value = value.Trim();
                if (!section.ContainsKey(key))
                    section.Add(key, value);
            }
        }

        /// <summary>
        /// A client version text made safe for a request value (the request's separators escaped).
        /// </summary>
        public static string EncodeClientVersion(string version)
        {
            return Uri.EscapeDataString(version ?? string.Empty);
        }
    }
}
