namespace Jalsavan.Sdk
{
    /// <summary>
    /// 开平类型枚举
    /// </summary>
    public enum OpenCloseType
    {
        /// <summary>
        /// 自动开平
        /// </summary>
        Auto,
        /// <summary>
        /// 传统开平
        /// </summary>
        Traditional
    }
}
