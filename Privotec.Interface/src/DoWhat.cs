namespace Privotec.Interface
{
    /// <summary>
    /// Add or delete action.
    /// </summary>
    public enum DoWhat
    {
        /// <summary>
        /// 添加
        /// </summary>
        Add,

        /// <summary>
        /// 删除
        /// </summary>
        Delete
    }
}
