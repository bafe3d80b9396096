namespace Privotec.Interface
{
    /// <summary>
    /// Source of a custom security grid.
    /// </summary>
    public enum DiySecurityGridListType
    {
        /// <summary>
        /// 自选股列表
        /// </summary>
        WatchList,
        /// <summary>
        /// 板块对应的品种列表
        /// </summary>
        Block,

        // Names callers use that match no member above.
        InContract
    }
}
