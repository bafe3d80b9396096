namespace Privotec.Interface
{
    /// <summary>
    /// A key that sends a limit sell order.
    /// </summary>
    public class SellLimit : KeyboardConfig
    {
        public OpenOrClose OpenOrCloseEnum { get; set; }

        public KeyBoardOrderType OrderTypeEnum { get; set; }
    }
}
