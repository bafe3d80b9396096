namespace Privotec.UI.Controls
{
    /// <summary>
    /// A broker's button of the broker choice grid.
    /// </summary>
    public class CompanyButton : CornerButton
    {
    }
}
