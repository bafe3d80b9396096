namespace Jalsavan.Sdk
{
    /// <summary>
    /// 列样式类型
    /// </summary>
    public enum ColumnStyleType
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default,

        /// <summary>
        /// 文本链接
        /// </summary>
        TextLink,

        /// <summary>
        /// 显示Tip
        /// </summary>
        ShowTip,

        /// <summary>
        /// 下拉列表框
        /// </summary>
        Combox,
    }
}
