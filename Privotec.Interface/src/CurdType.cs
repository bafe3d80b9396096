namespace Privotec.Interface
{
    /// <summary>
    /// Add or remove operation.
    /// </summary>
    public enum CurdType { 
        /// <summary>
        /// 添加
        /// </summary>
        Add,
        /// <summary>
        /// 删除
        /// </summary>
        Remove
    }
}
