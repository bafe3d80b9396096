using Privotec.UI.StandardWindows;

namespace Privotec.Sdk
{
    /// <summary>
    /// Asks for the name of a new block: a rename dialog with an empty name box.
    /// </summary>
    public class CreateNewBlockCtrl
    {
        public DialogWindow ReNameWindow { get; } = new DialogWindow(DialogWindowType.Rename);
    }
}
