namespace Privotec.Sdk
{
    /// <summary>
    /// The indicator window's saved settings, users/&lt;account&gt;/function/IndicatorWindowConfig.json,
    /// which 013's ConfigService persists. No caller in the commit reads a member.
    /// </summary>
    public class IndicatorWindowConfig
    {
    }
}
