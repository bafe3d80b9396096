namespace Privotec.CompositeControl
{
    /// <summary>
    /// What the custom-layout template dialog is asked to do.
    /// </summary>
    public enum FuturesTemplateCtrlType
    {
        Add,
        Rename,
        Delete,
        Clear,
        Repeat,
    }
}
