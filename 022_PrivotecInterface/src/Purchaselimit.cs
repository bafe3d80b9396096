namespace Privotec.Interface
{
    /// <summary>
    /// A key that sends a 限价买入 order: opening or closing, at the chosen price type.
    /// </summary>
    public class Purchaselimit : KeyboardConfig
    {
        public OpenOrClose OpenOrCloseEnum { get; set; } = OpenOrClose.None;

        public KeyBoardOrderType OrderTypeEnum { get; set; } = KeyBoardOrderType.None;
    }
}
