namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// The layouts of a DialogWindow: which parts (text, name box, custom content, check box) and
    /// which buttons it shows. Names callers spell otherwise are aliases.
    /// </summary>
    public enum DialogWindowType
    {
        /// <summary>Text with the left and right buttons.</summary>
        Default = 0,
        /// <summary>Text with the left button alone.</summary>
        OneButton = 1,
        /// <summary>Text alone, no buttons.</summary>
        OnlyTextContent = 2,
        /// <summary>A name box with its tip and warning, and both buttons.</summary>
        Rename = 3,
        /// <summary>The caller's content (DiyContentControl), and both buttons.</summary>
        DiyContent = 4,
        OkCancel = Default,
        Confirm = Default,
        Info = Default,
        NormalButton = Default,
        TitledContent = Default,
        SuperiorBlueHint = Default,
        OK = OneButton,
        Ok = OneButton,
        Prompt = OneButton,
        InputBox = Rename,
    }
}
