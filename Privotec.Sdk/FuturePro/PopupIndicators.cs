namespace Privotec.Sdk.FuturePro
{
    /// <summary>
    /// The indicators shown on one of the small chart window's charts (SmallWindowConfigModel).
    /// </summary>
    public class PopupIndicators
    {
        public ArrayOfString Array { get; set; }
    }
}
