namespace Privotec.UI
{
    /// <summary>
    /// The keys of the language settings (LanguageManager).
    /// </summary>
    public static class LanguageConfigKeys
    {
        /// <summary>zh_cn (default), zh_tw or en_us.</summary>
        public const string LanguageId = "LanguageId";

        /// <summary>The Normal font size; empty keeps the theme's sizes.</summary>
        public const string BaseFontSize = "BaseFontSize";

        /// <summary>The default font weight (Normal, Bold...); empty keeps the theme's.</summary>
        public const string FontWeight = "FontWeight";
    }
}
