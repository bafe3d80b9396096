namespace Privotec.CompositeControl.WatchAssist
{
    /// <summary>
    /// The watch assistant's option check-box choices (OptionWatchAssistSet.json). No caller in the commit reads a member.
    /// </summary>
    public class OptionCheckBoxItemModel
    {
    }
}
