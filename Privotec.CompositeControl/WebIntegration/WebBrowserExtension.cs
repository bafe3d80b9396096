namespace Privotec.CompositeControl.WebIntegration
{
    /// <summary>
    /// Helpers for the windows that show web pages.
    /// </summary>
    public static class WebBrowserExtension
    {
        /// <summary>
        /// Longest page title a web window's caption shows whole.
        /// </summary>
        public const int MaxTitleLength = 30;

        /// <summary>
        /// The page title cut to MaxTitleLength characters, with "..." where it was cut.
        /// </summary>
        public static string GetLimitedTitle(this string title)
        {
            if (title == null || title.Length <= MaxTitleLength)
            {
                return title;
            }
            return title.Substring(0, MaxTitleLength) + "...";
        }
    }
}
