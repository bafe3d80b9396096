namespace Privotec.Sdk
{
    /// <summary>
    /// A control of several pages, one of them shown.
    /// </summary>
    public interface PageIndex
    {
        int SelectedIndex { get; set; }
    }
}
