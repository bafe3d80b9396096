namespace Privotec.Interface
{
    /// <summary>
    /// 动态差价板块
    /// </summary>
    public enum BriefBoardType
    {
        /// <summary>
        /// 普通行情简览板块
        /// </summary>
        Normal,
        /// <summary>
        /// 金融级行情简览板块
        /// </summary>
        Financial,
        /// <summary>
        /// 个股行情界面
        /// </summary>
        SelfStockAtRight,
        /// <summary>
        /// 底部指示栏
        /// </summary>
        BottomIndexesBar,
        /// <summary>
        /// 个股行情界面（没有字段排序和字段选择）
        /// </summary>
        NormalAtRight,
        /// <summary>
        /// These explicit values repeat 2 and 3, which SelfStockAtRight and BottomIndexesBar
        /// already have, so the names share values.
        /// </summary>
        L2HKP1 = 2,
        L2HKP2 = 3,
        /// <summary>
        /// 非上市证券
        /// </summary>
        UnlistedStock = 5,
        /// <summary>
        /// Takes the value 6, one more than UnlistedStock.
        /// </summary>
        NewBoradType
    }
}
