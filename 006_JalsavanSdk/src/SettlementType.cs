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
        [Description("yhzh_info")] TYPE_ASSET = Asset, [Description("zjmx")] TYPE_BANKSERIAL = BankFuturesSerial, [Description("yhpc_info")] TYPE_CLOSEPOSITION = ClosePosition, [Description("cjjl")] TYPE_TRADE = TradeDetail, [Description("yhcs_info")] TYPE_POSITION_DETAIL = PositionDetail,
        // the five tables the upload sends, as AccountSettlementHandler names them
        [Description("yhzh_info")] CtpAsset = Asset, [Description("zjmx")] CtpHold = BankFuturesSerial, [Description("yhcs_info")] CtpHoldDetail = PositionDetail, [Description("yhpc_info")] CtpClosePosition = ClosePosition, [Description("cjjl")] CtpTrade = TradeDetail,
    }
}
