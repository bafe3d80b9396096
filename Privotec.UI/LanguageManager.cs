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
    }
}
