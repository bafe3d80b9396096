/*
 * Menu entries for a paint grid. They cover ordering, favourite and block membership, replacement,
 * top and bottom placement, warnings, marks, inquiry, custom arbitrage entries, scrolling and
 * header setup.
 */
namespace Privotec.Interface
{
    public enum PaintGridMenuType
    {
        FutOrder, //下单
        JoinFavourite,
        RemoveFavourite,
        RemoveFromBlock,
        JoinStockBlock,
        ReplaceSecurities,
        SetTop,
        SetBottom,
        BelongBlock,
        StockWarning,
        MutliStock,
        Mark,
        Inquiry,//询价撤销
        InquiryRecord,//询价记录
        DeleteDiyArbitrage, //自定义套利菜单：删除自定义套利品种
        ModifyDiyArbitrage, //自定义套利菜单：编辑自定义套利品种
        TradeDiyArbitrage, //自定义套利菜单：交易自定义套利品种
        GridScroll, //向下滚动列表
        HeaderSetting,//表头配置
    }
}
