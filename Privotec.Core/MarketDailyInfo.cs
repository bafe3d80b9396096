using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// A market's information of the day (trade date, sessions, ...), as the ini text the quote
    /// server sends: values by section and key.
    /// </summary>
    public class MarketDailyInfo
    {
        public IniDictionary Sections { get; private set; } = new IniDictionary();

        /// <summary>The sections of the ini text, read as <see cref="PrivotecHelper.ParseIniString"/> reads them (values trimmed).</summary>
        public static MarketDailyInfo LoadFromIniString(string ini)
        {
            return new MarketDailyInfo { Sections = PrivotecHelper.ParseIniString(ini, ParseIniFlag.TrimSpace) };
        }
    }
}
