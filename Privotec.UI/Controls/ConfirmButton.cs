namespace Privotec.UI.Controls
{
    /// <summary>
    /// A confirming button, coloured as the accepting one.
    /// </summary>
    public class ConfirmButton : OkButton
    {
    }
}
