namespace Privotec.UI.Controls
{
    /// <summary>
    /// The refusing button of dialogs: Esc presses it.
    /// </summary>
    public class CancelButton : DialogButton
    {
        public CancelButton()
        {
            IsCancel = true;
        }
    }
}
