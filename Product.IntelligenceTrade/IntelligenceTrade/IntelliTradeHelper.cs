using Privotec.UI;

namespace Privotec.Sdk.IntelligenceTrade
{
    /// <summary>
    /// Helpers for the values the intelligent-trade host hands over.
    /// </summary>
    public static class IntelliTradeHelper
    {
        /// <summary>
        /// The theme for the host's skin argument: the host's skin name when it gives one, else
        /// the default theme.
        /// </summary>
        public static string GetThemeId(string skin) => string.IsNullOrEmpty(skin) ? ResourcesManager.DefaultThemeName : skin;
    }
}
