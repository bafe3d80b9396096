/*
 * Sort modes for left-side items. After None, FirstOrder and DefaultSort, they come in Des and Asc
 * pairs for each key.
 */
namespace Privotec.Interface
{
    public enum LeftItemSortType
    {
        None,
        FirstOrder,
        DefaultSort,
        RiseFallPreDes,
        RiseFallPreAsc,
        PriceDes,
        PriceAsc,
        NameDes,
        NameAsc,
        CodeDes,
        CodeAsc,
        DiyDes,
        DiyAsc,
    }
}
