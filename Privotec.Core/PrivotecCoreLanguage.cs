namespace Privotec.Core
{
    /// <summary>The language of the core texts, set once at start from the user's choice.</summary>
    public static class PrivotecCoreLanguage
    {
        public static LanguageKey Current { get; set; } = LanguageKey.Chinese;
    }
}
