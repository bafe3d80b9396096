namespace Privotec.Interface
{
    /// <summary>
    /// Settable flag for how suspended instruments are handled in the grid.
    /// </summary>
    public interface IShowStopBrandSettable
    {
        /// <summary>
        /// IsStopShow 是否在需要显示停牌品种在最后若没有品种时，自动隐藏行
        /// </summary>
        bool IsStopShow { get; set; }
    }
}
