/*
 * Display settings for a trade-history grid: a default list of five columns built from the header
 * names below, plus two flags for row order and open/close coloring.
 */
namespace Flight.Base
{
    public class TradeHistorySettingConfigModel
    {
        public const string DEALTIME = "时间";
        public const string PRICE = "成交";
        public const string COUNT = "现手";
        public const string RISE = "增仓";
        public const string PROPERTY = "开平";

        /// <summary>
        /// Each new instance gets its own five columns, Index 0 to 4; time and price have Checkable
        /// false and the other three can be toggled, and all five start selected.
        /// </summary>
        public List<TradeHistoryGridHeadConfigModel> GridHeadConfigList { get; set; } = new List<TradeHistoryGridHeadConfigModel>()
        {
            new TradeHistoryGridHeadConfigModel() {Index=0,Width=61,Name=DEALTIME,Checkable=false,IsSelected=true },
            new TradeHistoryGridHeadConfigModel() {Index=1,Width=55,Name=PRICE,Checkable=false,IsSelected=true},
            new TradeHistoryGridHeadConfigModel() {Index=2,Width=50,Name=COUNT,Checkable = true,IsSelected=true},
            new TradeHistoryGridHeadConfigModel() {Index=3,Width=45,Name=RISE,Checkable = true,IsSelected=true},
            new TradeHistoryGridHeadConfigModel() {Index=4,Width=40,Name=PROPERTY,Checkable=true,IsSelected=true}
        };


        public bool LatestAtTop { get; set; }

        public bool OpenCloseDifferentColor { get; set; }
    }
}
