namespace Privotec.UI.Controls
{
    /// <summary>
    /// The buttons a NotifyBox answers with: OK is a notice the user acknowledges.
    /// </summary>
    public enum NotifyType
    {
        OK
    }
}
