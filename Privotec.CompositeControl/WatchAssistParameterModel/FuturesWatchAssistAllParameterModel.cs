namespace Privotec.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// The watch assistant's futures signal parameters (FutureWatchAssistSpyParameter.json). No caller reads a member.
    /// </summary>
    public class FuturesWatchAssistAllParameterModel
    {
    }
}
