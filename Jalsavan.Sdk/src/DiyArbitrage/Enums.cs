/*
 * Enums for a custom arbitrage setup: the kinds of item in a spread expression, how active and
 * passive legs follow up on orders, and the leg-trading strategy, with Chinese Description
 * attributes as display text.
 */
using System.ComponentModel;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// 表达式内容类型
    /// </summary>
    public enum ExpItemType
    {
        /// <summary>
        /// 运算符(数学和逻辑关系)
        /// </summary>
        Operator = 0,


        /// <summary>
        /// 证券(套利腿)
        /// </summary>
        Security = 1,

        /// <summary>
        /// 系数
        /// </summary>
        Coefficient = 2,
        /// <summary>
        /// These aliases carry the same values 0, 1 and 2, so each compares equal to its original
        /// member.
        /// </summary>
        OperatorType = Operator, SecurityType = Security, CoefficientType = Coefficient,
    }

    /// <summary>
    /// Members get implicit values starting at 0 in declaration order, so reordering them changes
    /// stored numbers.
    /// </summary>
    public enum InitiativeFollowType
    {
        [Description("部分成交不追单")]
        PartialFillNoFollow,
        [Description("部分成交立即追单")]
        PartialFillFollow,
        [Description("不考虑盘口")]
        IgnoreOrder,
    }

    public enum UnInitiativeFollowType
    {
        [Description("立即追单")]
        Follow,
        [Description("条件追单")]
        FollowConditionally,
        [Description("不追单")]
        NoFollow,
    }

    /// <summary>
    /// Concurrent sends all legs at once; Initiative treats one leg as the active one.
    /// </summary>
    public enum ArbitrageTradeStrategy
    {
        [Description("全部同时")]
        Concurrent,
        [Description("区分主动腿")]
        Initiative,
    }
}
