namespace Privotec.Core
{
    /// <summary>The interface languages of the core texts.</summary>
    public enum LanguageKey
    {
        Chinese,
        American,
        HKAndTW,
    }
}
