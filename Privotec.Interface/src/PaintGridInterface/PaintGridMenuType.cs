/*
 * Enumerates the context-menu actions a grid can offer, numbered implicitly from zero in
 * declaration order.
 */
namespace Privotec.Interface.PaintGridInterface;

public enum PaintGridMenuType
{
    FutOrder,
    JoinFavourite,
    RemoveFavourite,
    JoinStockBlock,
    Replace,
    SetTop,
    SetBottom,
    BelongBlock,
    StockWarning,
    MutliStock,
    Sticky,
    Mark,
    Inquiry,
    InquiryRecord,
    DeleteDiyArbitrage,
    ModifyDiyArbitrage,
    TradeDiyArbitrage
}
