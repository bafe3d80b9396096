namespace Privotec.Sdk
{
    /// <summary>
    /// Flags of the user's window bars (e.g. a first-use tip that was closed), kept in the user's
    /// personal settings under title_bar/&lt;key&gt;; a flag never set reads as an empty text.
    /// </summary>
    public class TitleBarUserConfigManagement
    {
        public static readonly TitleBarUserConfigManagement instance = new TitleBarUserConfigManagement();

        /// <summary>The DIY-arbitrage grid's "create one now" tip was closed ("True").</summary>
        public const string ShowedAddDiyArbitrageTip = nameof(ShowedAddDiyArbitrageTip);

        public string GetValue(string key) => personal_center.instance.GetValue("title_bar/" + key) ?? string.Empty;

        public void SetValue(string key, string value) => personal_center.instance.SetValue("title_bar/" + key, value);
    }
}
