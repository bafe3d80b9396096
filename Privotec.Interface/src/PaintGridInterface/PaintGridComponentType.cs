/*
 * Names the pluggable grid functions and serves as the key type of the component dictionary in
 * ISecurityGridFunGettable.
 */
namespace Privotec.Interface.PaintGridInterface;

public enum PaintGridComponentType
{
    BelongsBlock,

    //添加自选
    JoinFavourite,

    //取消自选
    RemoveFavourite,

    //便签
    Sticky,

    //标注
    Mark,

    //多股同列
    MultiStockPage,

    //接收/不接收当前block块的的数据
    RequestSecurities,

    //定位到AllMarketGrid当前股票位置
    LocateSecurity,

    //跳到行情主页
    GoToQuotationPage,

    SecuritiesSort,

    SecurityNameToolTip,

    ColumnSetting,

    LastRowAdd,
    
    BidAskColumnClickStrategy
}
