/*
 * Identifies components of a paint grid. They cover favourites and block membership, top, bottom
 * and sticky placement, marks, navigation, sorting, tooltips, header setup, extra name icons and
 * mini-trend cells. Values are implicit, so the order of declaration fixes each integer.
 */
namespace Privotec.Interface
{
    public enum PaintGridComponentType
    {
        BelongsBlock,
        JoinFavourite,
        RemoveFavourite,
        RemoveFromBlock,
        ReplaceSecurity,
        SetBottom,
        SetTop,
        Sticky,
        Mark,
        MultiStockPage,
        RequestSecurities,
        LocateSecurity,
        GoToQuotationPage,
        SecuritiesSort,
        SecurityNameToolTip,
        ColumnHeaderSetting,
        LastRowAdd,
        BidAskColumnClickStrategy,
        WatchListFilter,
        ColumnSortRestore,
        CellNameExtraIcon,
        MiniTrend,
        SmallWindowScrollMenuItem,//向下滚动窗口菜单眼动

    }
}
