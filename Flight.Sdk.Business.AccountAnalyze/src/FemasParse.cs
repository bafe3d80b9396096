/*
 * Describes the column layout of Femas settlement data. FemasParse passes its three strings and
 * CounterType.Femas to the base SettlementParse, and names one record class per section through
 * five overridden Type properties. Each record class is a flat set of string fields. Each field
 * carries a SettlementDescriptor whose first argument is a four-digit column code and whose second
 * is the Chinese column label. Codes share a prefix by section: 10xx customer funds, 11xx trades,
 * 12xx deposits and withdrawals, 13xx closed positions and 14xx open position detail. All values
 * are typed as strings, and no field here is converted to a number or a date.
 */
using System;
using Flight.Base;
using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    internal class FemasParse : SettlementParse
    {
        /// <summary>
        /// Each property ties one settlement section to the class whose attributed fields describe
        /// its columns, so changing a type here changes which field set the base class is given for
        /// that section.
        /// </summary>
        protected override Type AssetType { get; set; } = typeof(FemasAsset);
        protected override Type BankSerialType { get; set; } = typeof(FemasBankSerial);
        protected override Type ClosePositionType { get; set; } = typeof(FemasClosePosition);
        protected override Type TradeType { get; set; } = typeof(FemasTrade);
        protected override Type PositionDetailType { get; set; } = typeof(FemasPositionDetail);

        /// <summary>
        /// The counter is fixed to CounterType.Femas, and the three string arguments go to the base
        /// constructor as they are.
        /// </summary>
        internal FemasParse(string accountID, string qsid, string wtid)
            : base(accountID, qsid, wtid, CounterType.Femas) { }

        /// <summary>
        /// The instance it is handed is left unchanged, so Femas records keep exactly the values
        /// their fields already hold.
        /// </summary>
        protected override void ProcessParseModel(ref object instance)
        {

        }
    }

    /// <summary>
    /// 出入金
    /// </summary>
    class FemasBankSerial
    {
        /// <summary>
        /// Only codes 1201, 1203, 1204 and 1206 are mapped, so this layout has no direction or
        /// summary field and keeps deposits and withdrawals in separate fields.
        /// </summary>
        [SettlementDescriptor("1201", "结算日期")]
        public string Date;
        [SettlementDescriptor("1203", "入金")]
        public string InCount;
        [SettlementDescriptor("1204", "出金")]
        public string OutCount;
        [SettlementDescriptor("1206", "币种")]
        public string Currency;
    }

    /// <summary>
    /// 平仓明细
    /// </summary>
    class FemasClosePosition
    {
        /// <summary>
        /// Codes run from 1301 to 1318 with gaps at 1313, 1315 and 1316, and a column whose code is
        /// not listed has no field in this class.
        /// </summary>
        [SettlementDescriptor("1301", "统计日期")]
        public string StatisticalDate;
        [SettlementDescriptor("1302", "合约")]
        public string Symbol;
        [SettlementDescriptor("1303", "品种")]
        public string Variety;
        [SettlementDescriptor("1304", "交易所")]
        public string Exchange;
        [SettlementDescriptor("1305", "买卖")]
        public string OrderSide;
        [SettlementDescriptor("1306", "投保")]
        public string Hedge;
        [SettlementDescriptor("1307", "开仓日期")]
        public string OpenDate;
        [SettlementDescriptor("1308", "平仓日期")]
        public string CloseDate;
        [SettlementDescriptor("1309", "手数")]
        public string Quantity;
        [SettlementDescriptor("1310", "开仓价")]
        public string OpenPrice;
        [SettlementDescriptor("1311", "昨结算")]
        public string PreSettlementPrice;
        [SettlementDescriptor("1312", "成交价")]
        public string TradePrice;
        [SettlementDescriptor("1314", "平仓盈亏")]
        public string DropIncome;
        /// <summary>
        /// TradeNo is tied to the column labelled opening number (1317) and CloseNo to the one
        /// labelled trade number (1318), so go by the code rather than the field name when using
        /// these two.
        /// </summary>
        [SettlementDescriptor("1317", "开仓编号")]
        public string TradeNo;
        [SettlementDescriptor("1318", "成交编号")]
        public string CloseNo;
    }

    /// <summary>
    /// 持仓明细
    /// </summary>
    class FemasPositionDetail
    {
        /// <summary>
        /// Code 1415 is skipped. Codes 1416 and 1417 add a trade number and a settlement date,
        /// which the Xone position layout does not map.
        /// </summary>
        [SettlementDescriptor("1401", "统计日期")]
        public string StatisticalDate;
        [SettlementDescriptor("1402", "合约")]
        public string Symbol;
        [SettlementDescriptor("1403", "品种")]
        public string Variety;
        [SettlementDescriptor("1404", "交易所")]
        public string Exchange;
        [SettlementDescriptor("1405", "买卖")]
        public string OrderSide;
        [SettlementDescriptor("1406", "投保")]
        public string Hedge;
        [SettlementDescriptor("1407", "持仓量")]
        public string Quantity;
        [SettlementDescriptor("1408", "开仓日期")]
        public string OpenDate;
        /// <summary>
        /// OpenPrice holds the column labelled trade price (1409), not one labelled opening price.
        /// </summary>
        [SettlementDescriptor("1409", "成交价")]
        public string OpenPrice;
        [SettlementDescriptor("1410", "昨结算")]
        public string PreSettlementPrice;
        [SettlementDescriptor("1411", "今结算")]
        public string SettlementPrice;
        /// <summary>
        /// Two profit columns sit side by side: floating position profit (1412) in DropIncomeFloat
        /// and mark-to-market position profit (1413) in DropIncome.
        /// </summary>
        [SettlementDescriptor("1412", "浮动持仓盈亏")]
        public string DropIncomeFloat;
        [SettlementDescriptor("1413", "盯市持仓盈亏")]
        public string DropIncome;
        [SettlementDescriptor("1414", "保证金")]
        public string Margin;
        [SettlementDescriptor("1416", "成交编号")]
        public string TradeNo;
        [SettlementDescriptor("1417", "结算日期")]
        public string SettlementDate;
    }

    /// <summary>
    /// 客户资金
    /// </summary>
    class FemasAsset
    {
        /// <summary>
        /// Deposits (1004) and withdrawals (1005) are separate columns here, while the Xone layout
        /// maps one combined 1006 column.
        /// </summary>
        [SettlementDescriptor("1001", "统计日期")]
        public string StatisticalDate;
        [SettlementDescriptor("1002", "上日权益")]
        public string Begin;
        [SettlementDescriptor("1003", "当日权益")]
        public string End;
        [SettlementDescriptor("1004", "入金")]
        public string In;
        [SettlementDescriptor("1005", "出金")]
        public string Out;
        /// <summary>
        /// In this layout code 1007 is mark-to-market close profit and 1009 is plain close profit.
        /// The Xone layout uses 1007 for plain close profit, so the same code does not carry the
        /// same meaning across counters.
        /// </summary>
        [SettlementDescriptor("1007", "盯市平仓盈亏")]
        public string CloseProfitFloat;
        [SettlementDescriptor("1008", "盯市持仓盈亏")]
        public string PositionProfit;
        [SettlementDescriptor("1009", "平仓盈亏")]
        public string CloseProfit;
        [SettlementDescriptor("1011", "手续费")]
        public string Fee;
        [SettlementDescriptor("1012", "行权手续费")]
        public string DoOptionFee;
        [SettlementDescriptor("1014", "客户权益")]
        public string Property;
        [SettlementDescriptor("1015", "总保证金占用")]
        public string Margin;
        [SettlementDescriptor("1016", "可用资金")]
        public string Avaliable;
        [SettlementDescriptor("1019", "权利金收支")]
        public string OptionQLJ;
        [SettlementDescriptor("1028", "交割保证金")]
        public string DeliveryMargin;
        [SettlementDescriptor("1031", "客户市值权益")]
        public string MarketValue;
        [SettlementDescriptor("1032", "风险度")]
        public string Risk;
        [SettlementDescriptor("1033", "追加保证金")]
        public string Asked;
        /// <summary>
        /// Floating position profit (1034) is kept apart from mark-to-market position profit
        /// (1008).
        /// </summary>
        [SettlementDescriptor("1034", "浮动持仓盈亏")]
        public string ProfitFloat;
        [SettlementDescriptor("1035", "期权执行盈亏")]
        public string OptionDoPrifit;
        [SettlementDescriptor("1037", "当日期权市值")]
        public string OptionMarketValue;
    }

    /// <summary>
    /// Trade records use codes 1101 to 1117, and Begin holds the column labelled trade date (1101).
    /// </summary>
    class FemasTrade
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
        /// <summary>
        /// The close-today fee (1113) is a column of its own, separate from the ordinary fee
        /// (1112).
        /// </summary>
        [SettlementDescriptor("1113", "平今手续费")]
        public string CloseTodayFee;
        /// <summary>
        /// CloseProfit is tied to mark-to-market close profit (1114) and CloseProfitFloat to
        /// floating close profit (1115).
        /// </summary>
        [SettlementDescriptor("1114", "盯市平仓盈亏")]
        public string CloseProfit;
        [SettlementDescriptor("1115", "浮动平仓盈亏")]
        public string CloseProfitFloat;
        [SettlementDescriptor("1116", "权利金")]
        public string Royalty;
        [SettlementDescriptor("1117", "成交编号")]
        public string TradeNo;
    }
}
