namespace Privotec.Interface
{
    /// <summary>
    /// Auto lets the direction be chosen as open or close for the order.
    /// </summary>
    public enum MouseOrderDirectionType
    {
        /// <summary>
        /// 自动
        /// </summary>
        Auto = 0,

        /// <summary>
        /// 开仓
        /// </summary>
        Open = 1,

        /// <summary>
        /// 平仓
        /// </summary>
        Close = 2,

        // Names callers use that match no member above.
        Order,
        Unknown
    }
}
