using System.ComponentModel;

namespace Privotec.Interface
{
    public enum WatchListType
    {
        /// <summary>
        /// None is the default; the Description text is the label shown for each watch list page.
        /// </summary>
        None,//默认情况
        [Description("期货通自选")]
        FuturesWatchList,//转至期货通自选页面
        [Description("同花顺自选")]
        StockWatchList,//转至同花顺自选页面
        [Description("全部自选")]
        BothWatchList,//转至全部显示页面
        [Description("自定义套利")]
        DiyArbitrageList, //转至自定义套利自选页

        // Names callers use that match no member above.
        InContract,

        // Callers' names for the members above.
        [Description("期货通自选")] Futures = FuturesWatchList,
        [Description("同花顺自选")] Stock = StockWatchList
    }
}
