namespace Privotec.Sdk.FuturePro
{
    /// <summary>
    /// The small chart window's period (SmallWindowConfigModel).
    /// </summary>
    public class PopupPeriod
    {
        public PeriodInfo PeriodInfo { get; set; }
    }
}
