using System.Collections.Generic;

namespace Privotec.UI
{
    /// <summary>
    /// The user's language settings (users/Language.ini): language, base font size and weight.
    /// </summary>
    public class LanguageManager : UserSettingsFile
    {
        private LanguageManager() : base("Language", new Dictionary<string, string> { { LanguageConfigKeys.LanguageId, "zh_cn" } })
        {
        }

        public static LanguageManager Current { get; } = new LanguageManager();

        /// <summary>
        /// The strings of a language id: en_us's or zh_tw's, zh_cn's (Strings.xaml) for any other id.
        /// </summary>
        public static string StringsFile(string languageId)
        {
            return languageId == "en_us" || languageId == "zh_tw" ? "Themes/Strings." + languageId + ".xaml" : "Themes/Strings.xaml";
        }
    }
}
