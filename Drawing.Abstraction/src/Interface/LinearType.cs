namespace Drawing.Abstraction.Interface
{
    /// <summary>
    /// 折线图种类
    /// </summary>
    public enum LinearType
    {
        /// <summary>
        /// 常规
        /// </summary>
        Normal,

        /// <summary>
        /// 拐点
        /// </summary>
        Marked,

        /// <summary>
        /// 梯形
        /// </summary>
        Trapezoid
    };
}
