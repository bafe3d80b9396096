namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// The layouts of a MessageTipWindow.
    /// </summary>
    public enum MessageTipWindowType
    {
        /// <summary>Text with an action button.</summary>
        OnlyTextContent_Default,
        /// <summary>Text alone.</summary>
        OnlyTextContent_NoActionButton,
        /// <summary>The title alone.</summary>
        OnlyHeader_NoUrl,
        /// <summary>The title with a link (ContentPart1, ContentPart2).</summary>
        HeaderWithLink,
        /// <summary>A pushed message: title, text and a link.</summary>
        InforPushWithLink,
        /// <summary>A pushed message: title, text and an action button.</summary>
        InforPushWithBtn,
        /// <summary>A short tip that closes by itself.</summary>
        TipWindow,
        /// <summary>A reminder that closes by itself.</summary>
        TipReminder,
    }
}
