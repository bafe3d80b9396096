namespace Jalsavan.Sdk
{
    /// <summary>
    /// 列类型
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// 字符串
        /// </summary>
        String,

        /// <summary>
        /// 精确
        /// </summary>
        Preceise,

        /// <summary>
        /// 数值
        /// </summary>
        Number,

        /// <summary>
        /// 百分比
        /// </summary>
        Percentage,
    }
}
