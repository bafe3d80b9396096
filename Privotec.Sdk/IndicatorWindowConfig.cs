namespace Privotec.Sdk
{
    /// <summary>
    /// The indicator window's saved settings, users/&lt;account&gt;/function/IndicatorWindowConfig.json,
    /// which Product.Data's ConfigService persists. No caller reads a member.
    /// </summary>
    public class IndicatorWindowConfig
    {
    }
}
