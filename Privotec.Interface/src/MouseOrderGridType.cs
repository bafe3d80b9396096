namespace Privotec.Interface
{
    public enum MouseOrderGridType
    {
        /// <summary>
        /// Explicit values keep the chosen layout stable; each mode is a table of a different size.
        /// </summary>
        ModeOne = 0,        //14*6的表
        ModeTwo             = 1,        //5*4的表
        ModeThree           = 2,        //22*5的表
        ModeFour            = 3,        //22*4的表

        // Names callers use that match no member above.
        Younger,
        Small,
        NormalMode,
        Elder,
        ThinTick,
        VeryThinkTick,
        VeryThinTickStop
    }
}
