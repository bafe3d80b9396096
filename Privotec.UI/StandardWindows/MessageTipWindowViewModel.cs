namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// The title of a MessageTipWindow and whether it closes by itself after DurationTime seconds.
    /// </summary>
    public class MessageTipWindowViewModel
    {
        public string Title { get; set; } = string.Empty;

        public int DurationTime { get; set; }

        public bool IsAutoClose { get; set; }
    }
}
