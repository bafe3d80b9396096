namespace Privotec.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// The watch assistant's option signal parameters (OptionWatchAssistSpyParameter.json). No caller reads a member.
    /// </summary>
    public class OptionWatchAssistAllParameterModel
    {
    }
}
