namespace Privotec.Interface
{
    /// <summary>
    /// Horizontal alignment of a column; Auto follows the data type.
    /// </summary>
    public enum ColumnAlignment
    {
        /// <summary>
        /// 与数据类型相同
        /// </summary>
        Auto,
        /// <summary>
        /// 左对齐
        /// </summary>
        Left,
        /// <summary>
        /// 右对齐
        /// </summary>
        Right,
        /// <summary>
        /// 居中对齐
        /// </summary>
        Center
    }
}
