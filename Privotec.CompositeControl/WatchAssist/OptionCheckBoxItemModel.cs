namespace Privotec.CompositeControl.WatchAssist
{
    /// <summary>
    /// The watch assistant's option check-box choices (OptionWatchAssistSet.json). No caller reads a member.
    /// </summary>
    public class OptionCheckBoxItemModel
    {
    }
}
