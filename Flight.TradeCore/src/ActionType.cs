/*
 * Choice to execute or abandon, numbered 1 and 2, with display descriptions.
 */
using System.ComponentModel;

namespace Flight.TradeCore
{
    public enum ActionType
    {
        [Description("执行")]
        Execute = 1,
        [Description("放弃")]
        Abandon = 2,
    }
}
