using System.Windows;

namespace Privotec.UI
{
    /// <summary>
    /// Text in the current language: the language dictionary's entry under the text (or key), the
    /// text itself where the dictionary has none (the program's texts are written in zh_cn).
    /// </summary>
    public static class Languages
    {
        public static string GetCurrentLanguageText(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return Application.Current?.TryFindResource(text) as string ?? text;
        }
    }
}
