/*
 * Lists the trade view modes, normal or merged, with an alias.
 */
using System.ComponentModel;

namespace Flight.BusinessModule
{
    public enum TradeViewMode
    {
        [Description("普通模式")]
        Normal,

        [Description("合并模式")]
        Merged,
        [Description("合并模式")] RecapMode = Merged,
    }
}
