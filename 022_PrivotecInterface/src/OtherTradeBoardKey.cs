namespace Privotec.Interface
{
    /// <summary>
    /// A key bound to one of the board's other actions (close all, back-hand, cancel ...).
    /// </summary>
    public class OtherTradeBoardKey : KeyboardConfig
    {
        public KeyBoardOrder KeyBoardOrderEnum { get; set; }
    }
}
