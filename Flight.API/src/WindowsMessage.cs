namespace Flight.API
{
    /// <summary>
    /// The window commands the trading module sends the host with MsgType.WindowControl
    /// ("handle|command|show flag").
    /// </summary>
    public enum WindowsMessage
    {
        /// <summary>
        /// Embed the window (show flag 5) or release it (0).
        /// </summary>
        Embed = 1,
    }
}
