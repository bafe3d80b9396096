namespace Privotec.Interface
{
    public enum MultiStockSourceType
    {
        /// <summary>
        /// 我的自选
        /// </summary>
        Favorite,

        /// <summary>
        /// 个股本地板块
        /// </summary>
        SelfBlock,

        /// <summary>
        /// 同花顺板块
        /// </summary>
        SystemBlock,

        /// <summary>
        /// 大智慧板块
        /// </summary>
        ForeignBlock,

        /// <summary>
        /// 行情分类板块
        /// </summary>
        MarketBlock,
        /// <summary>
        /// Local and DiyAbirtage come after the block sources, so inserting before them moves their
        /// ordinal values.
        /// </summary>
        Local,
        DiyAbirtage         //diyAbitrage候选列表（基差套利：已选品种列表）
    }
}
