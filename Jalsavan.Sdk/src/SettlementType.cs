using System.ComponentModel;
namespace Jalsavan.Sdk
{
    public enum SettlementType
    {
        /// <summary>
        /// 银期流水
        /// </summary>
        [Description("zjmx")]
        BankFuturesSerial,
        /// <summary>
        /// 账户信息
        /// </summary>
        [Description("yhzh_info")]
        Asset,
        /// <summary>
        /// 持仓明细
        /// </summary>
        [Description("yhcs_info")]
        PositionDetail,
        /// <summary>
        /// 平仓明细
        /// </summary>
        [Description("yhpc_info")]
        ClosePosition,
        /// <summary>
        /// 成交记录
        /// </summary>
        [Description("cjjl")]
        TradeDetail,

        /// <summary>
        /// Unlike the other members, this one has no Description, so it has no query key of its
        /// own.
        /// </summary>
        AccountNew,
        // No second names: each value's name (ToString) is its table's name in the account-analysis
        // database, and a value with two names gives either.
    }
}
