namespace Privotec.Interface
{
    /// <summary>
    /// A key that sends a limit buy order.
    /// </summary>
    public class Purchaselimit : KeyboardConfig
    {
        public OpenOrClose OpenOrCloseEnum { get; set; }

        public KeyBoardOrderType OrderTypeEnum { get; set; }
    }
}
