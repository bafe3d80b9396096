namespace Privotec.Interface
{
    /// <summary>
    /// A key bound to one of the one-key actions (close all, cancel all, backhand, ...).
    /// </summary>
    public class OtherTradeBoardKey : KeyboardConfig
    {
        public KeyBoardOrder KeyBoardOrderEnum { get; set; }
    }
}
