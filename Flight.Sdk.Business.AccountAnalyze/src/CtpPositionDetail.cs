/*
 * Holds one row of the 持仓明细 section of a CTP statement; FixParse and KsftParse name it as their
 * position-detail row type. Each field carries a SettlementDescriptor with a code and its column
 * caption, and every value stays a string, numbers included, so callers convert it themselves.
 */
using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 持仓明细 of a CTP statement, one row per open lot group.
    /// </summary>
    internal class CtpPositionDetail
    {
        [SettlementDescriptor("1404", "交易所")]
        public string Exchange;
        [SettlementDescriptor("1403", "品种")]
        public string Variety;
        [SettlementDescriptor("1402", "合约")]
        public string Symbol;
        [SettlementDescriptor("1408", "开仓日期")]
        public string OpenDate;
        /// <summary>
        /// Hedge holds the 投保 column's text as read.
        /// </summary>
        [SettlementDescriptor("1406", "投保")]
        public string Hedge;
        [SettlementDescriptor("1405", "买卖")]
        public string OrderSide;
        [SettlementDescriptor("1407", "持仓量")]
        public string Quantity;
        [SettlementDescriptor("1409", "开仓价")]
        public string OpenPrice;
        [SettlementDescriptor("1410", "昨结算")]
        public string PreSettlementPrice;
        [SettlementDescriptor("1411", "结算价")]
        public string SettlementPrice;
        [SettlementDescriptor("1412", "浮动盈亏")]
        public string ProfitFloat;
        /// <summary>
        /// SettlePriceProfit is the 盯市盈亏 column (mark-to-market profit), kept apart from
        /// ProfitFloat's 浮动盈亏.
        /// </summary>
        [SettlementDescriptor("1413", "盯市盈亏")]
        public string SettlePriceProfit;
        [SettlementDescriptor("1414", "保证金")]
        public string Margin;
        [SettlementDescriptor("1415", "期权市值")]
        public string OptionMarketValue;
    }
}
