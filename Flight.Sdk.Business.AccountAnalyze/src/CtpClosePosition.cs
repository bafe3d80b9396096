/*
 * Holds one row of the 平仓明细 section of a CTP statement; FixParse and KsftParse name it as their
 * close-position row type. Each field carries a SettlementDescriptor with a code and its column
 * caption, and every value, prices and lots included, is kept as text.
 */
using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 平仓明细 of a CTP statement, one row per closed lot group.
    /// </summary>
    internal class CtpClosePosition
    {
        [SettlementDescriptor("1308", "平仓日期")]
        public string CloseDate;
        [SettlementDescriptor("1304", "交易所")]
        public string Exchange;
        [SettlementDescriptor("1303", "品种")]
        public string Variety;
        [SettlementDescriptor("1302", "合约")]
        public string Symbol;
        [SettlementDescriptor("1307", "开仓日期")]
        public string OpenDate;
        [SettlementDescriptor("1305", "买卖")]
        public string OrderSide;
        [SettlementDescriptor("1309", "手数")]
        public string Quantity;
        [SettlementDescriptor("1310", "开仓价")]
        public string OpenPrice;
        [SettlementDescriptor("1311", "昨结算")]
        public string PreSettlementPrice;
        [SettlementDescriptor("1312", "成交价")]
        public string TradePrice;
        /// <summary>
        /// DropIncome takes the 平仓盈亏 column, the close profit and loss.
        /// </summary>
        [SettlementDescriptor("1314", "平仓盈亏")]
        public string DropIncome;
        [SettlementDescriptor("1315", "权利金收支")]
        public string Royalty;
    }
}
