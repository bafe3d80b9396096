namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// Where a MessageTipWindow puts its link (ContentPart2): after the last line of text, at the right.
    /// </summary>
    public enum HyperlinkLocation
    {
        LastRight,
    }
}
