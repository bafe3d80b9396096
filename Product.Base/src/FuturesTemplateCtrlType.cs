namespace Product.Base
{
    /// <summary>
    /// What a FuturesTemplateCtrl dialog does: name a new template or layout, rename one, confirm a
    /// delete or a clear, or confirm overwriting a name that is taken.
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
