namespace Privotec.Sdk.FuturePro
{
    /// <summary>
    /// The small (popup) chart window's saved choices, users/&lt;account&gt;/SmallWindowConfig.xml:
    /// its period and the indicators of its trend and candle charts (Privotec's SmallWindowPopupManager).
    /// </summary>
    public class SmallWindowConfigModel
    {
        public PopupPeriod PopupPeriod { get; set; }

        public PopupIndicators PopupTrendIndicators { get; set; }

        public PopupIndicators PopupCadleIndicators { get; set; }
    }
}
