namespace Privotec.Interface
{
    public enum WhereFromType
    {
        /// <summary>
        /// Where a keyboard or page request came from, which decides how it is handled.
        /// </summary>
        None,
        IsFromKeyboard,             //显示键盘
        IsFromBlockSameCol,         //由交易页面点击左侧列表的行业提示信息传递而来
        IsFromList,                 //由简版板块列表的弹窗传进来的数据
        IsFromTransactionHistory,   //由交易历史键盘传进来的参数
        IsFromTitleBarClick,        //title的相关动作(增减多周期等相关action传过来的值)
        IsFromStatusBarClick,       //由底部指数点击后弹出的键盘命令
        IsFormF3F4,
        /// <summary>
        /// IsQuotationNoHandled marks a command that has not been handled yet.
        /// </summary>
        IsQuotationNoHandled,      //act方式时，没有处理过的命令
        IsListClear,                //键盘传清除列表相关参数
        /// <summary>
        /// IsFromPage takes the target from the current or another page without changing the system
        /// block.
        /// </summary>
        IsFromPage,                //目标股票只来源于当前或他页面（不改变系统板块）
        IsFromBelongs,             //自选股由归属的概念，股票板块里右键【归属于板块】
        IsFromFuturesOuterTrade,     //来源于期限外盘报价
        /// <summary>
        /// IsFromLimitupGene means codes are switched to stock codes before being sent to
        /// favorites.
        /// </summary>
        IsFromLimitupGene, //来源于连板梯队或者涨停梯队，发送到自选股换成同花顺的代码
        IsFromHotPageSearch, //热点搜索
        IsFromWeb,  //来源于网页的跳转
        IsFromStockSelfCode,//同花顺自选股
        IsFromFuturesWatchList,//期货通自选板块
        IsFromMultiStock,//多股同列
        IsFromBothSelfCode,//自选
        IsFromArbitrageSelfCode, //套利自选股
        IsFromVolumeStatistics, //来源于量能走势统计
        IsFromeKeyBoardBlock,//三键模式下切换板块

        // Names callers use that match no member above.
        where_from_else
    }
}
