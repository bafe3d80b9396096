namespace Jalsavan.Sdk
{
    /// <summary>
    /// 列颜色类型
    /// </summary>
    public enum ColumnColorType
    {
        /// <summary>
        /// 自定义
        /// </summary>
        Custom,

        /// <summary>
        /// 涨跌变色
        /// </summary>
        RiseByZero,
    }
}
