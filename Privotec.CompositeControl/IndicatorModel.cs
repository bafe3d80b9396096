namespace Privotec.CompositeControl
{
    /// <summary>
    /// An indicator's saved settings (IndicatorModel:&lt;name&gt;, one json per indicator). No caller reads a member.
    /// </summary>
    public class IndicatorModel
    {
    }
}
