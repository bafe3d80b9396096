namespace Privotec.UI.Controls
{
    /// <summary>
    /// A plain themed button outside dialogs.
    /// </summary>
    public class NomalBtn : DialogButton
    {
    }
}
