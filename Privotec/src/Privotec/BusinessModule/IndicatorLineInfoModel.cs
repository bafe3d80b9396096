namespace Privotec.BusinessModule
{
    /// <summary>
    /// An indicator line as the settings page edits it; IndicatorSetParameter keeps these per
    /// period and hands them back as they were stored.
    /// </summary>
    public class IndicatorLineInfoModel
    {
    }
}
