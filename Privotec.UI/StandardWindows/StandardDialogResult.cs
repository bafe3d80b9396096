namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// How a standard window was closed: by its left (primary) button, its right (secondary)
    /// button, the title bar's close button, or not at all. Callers name the two buttons in several
    /// ways; those names are aliases of Left and Right.
    /// </summary>
    public enum StandardDialogResult
    {
        None = 0,
        Left = 1,
        Right = 2,
        Close = 3,
        OK = Left,
        Ok = Left,
        Yes = Left,
        OKButton = Left,
        OK2 = Left,
        LeftOk = Left,
        LeftClick = Left,
        PrimaryChosen = Left,
        Button1 = Left,
        Cancel = Right,
        No = Right,
        Btn2 = Right,
    }
}
