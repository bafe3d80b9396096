/*
 * Lists the settings categories, each with a Chinese display name in its Description attribute,
 * such as general, basic settings, default lots and stop-loss/take-profit. General through
 * MouseOrder take the values 0 to 9, and the trading categories are fixed at 10 and 20 to 22.
 */
using System.ComponentModel;

namespace Flight.Product
{
    public enum SettingType
    {
        [Description("通用")]
        General,

        [Description("基本设置")]
        Basic,

        [Description("默认手数")]
        DefaultLots,

        [Description("超价")]
        OverPrice,

        [Description("追价")]
        FollowPrice,

        [Description("交易安全")]
        Security,

        [Description("条件单")]
        Condition,

        [Description("止损止盈")]
        StopOrder,

        [Description("键盘下单")]
        KeyBoardOrder,

        [Description("旋风下单")]
        MouseOrder,

        [Description("期货交易")]
        Future = 10,

        [Description("期权交易")]
        Option = 20,

        [Description("股票期权交易")]
        StockOption = 21,

        [Description("证券现货")]
        Stock = 22,

    }
}
