using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 成交记录 of a CTP statement, one row per trade.
    /// </summary>
    internal class CtpTrade
    {
        [SettlementDescriptor("1101", "成交日期")]
        public string Begin;
        [SettlementDescriptor("1102", "合约")]
        public string Symbol;
        [SettlementDescriptor("1103", "品种")]
        public string Variety;
        [SettlementDescriptor("1104", "交易所")]
        public string Exchange;
        [SettlementDescriptor("1105", "买卖")]
        public string OrderSide;
        [SettlementDescriptor("1106", "投保")]
        public string Hedge;
        [SettlementDescriptor("1107", "成交价")]
        public string TradePrice;
        [SettlementDescriptor("1108", "手数")]
        public string Quantity;
        [SettlementDescriptor("1109", "成交额")]
        public string TradeAmount;
        [SettlementDescriptor("1111", "开平")]
        public string Offset;
        [SettlementDescriptor("1112", "手续费")]
        public string Fee;
        [SettlementDescriptor("1115", "平仓盈亏")]
        public string CloseProfitFloat;
        [SettlementDescriptor("1116", "权利金收支")]
        public string Royalty;
        [SettlementDescriptor("1117", "成交序号")]
        public string TradeNo;
    }
}
