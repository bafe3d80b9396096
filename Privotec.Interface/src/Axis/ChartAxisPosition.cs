namespace Privotec.Interface.Axis
{
    /// <summary>
    /// Left and Right are vertical axes, while Top and Bottom are horizontal.
    /// </summary>
    public enum ChartAxisPosition
    {
        /// <summary>
        /// 左边的（纵）
        /// </summary>
        Left,

        /// <summary>
        /// 顶部的（横）
        /// </summary>
        Top,

        /// <summary>
        /// 右边的（纵）
        /// </summary>
        Right,

        /// <summary>
        /// 底部的（横）
        /// </summary>
        Bottom
    }
}
