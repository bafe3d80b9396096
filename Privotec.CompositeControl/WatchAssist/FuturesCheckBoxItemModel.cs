namespace Privotec.CompositeControl.WatchAssist
{
    /// <summary>
    /// The watch assistant's futures check-box choices (users/&lt;account&gt;/watch_assist/FutureWatchAssistSet.json). No caller reads a member.
    /// </summary>
    public class FuturesCheckBoxItemModel
    {
    }
}
