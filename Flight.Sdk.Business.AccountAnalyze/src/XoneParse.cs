/*
 * Describes the column layout of Xone settlement data in the same pattern as the Femas classes.
 * XoneParse passes its three strings and CounterType.Xone to SettlementParse and supplies one
 * record class per section through the same five Type properties. Each field is a string tagged
 * with a four-digit SettlementDescriptor code and a Chinese label, grouped by prefix: 10xx funds,
 * 11xx trades, 12xx deposits and withdrawals, 13xx closed positions and 14xx position detail. Many
 * codes match the Femas layout, but some sections add or drop columns and a few codes carry
 * different labels, so the two sets of classes are not interchangeable.
 */
using System;
using Flight.Base;
using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    internal class XoneParse : SettlementParse
    {
        /// <summary>
        /// Only the record classes differ from FemasParse, and each property names the class for
        /// one section.
        /// </summary>
        protected override Type AssetType { get; set; } = typeof(XoneAsset);
        protected override Type BankSerialType { get; set; } = typeof(XoneBankSerial);
        protected override Type ClosePositionType { get; set; } = typeof(XoneClosePosition);
        protected override Type TradeType { get; set; } = typeof(XoneTrade);
        protected override Type PositionDetailType { get; set; } = typeof(XonePositionDetail);

        /// <summary>
        /// The counter is fixed to CounterType.Xone, and the three string arguments are forwarded
        /// as they are.
        /// </summary>
        internal XoneParse(string accountID, string qsid, string wtid)
            : base(accountID, qsid, wtid, CounterType.Xone) { }

        /// <summary>
        /// The instance is left unchanged, so Xone records keep the values their fields already
        /// hold.
        /// </summary>
        protected override void ProcessParseModel(ref object instance)
        {

        }
    }

    /// <summary>
    /// Besides the date, amounts and currency, this layout also maps deposit and withdrawal
    /// direction (1202) and summary (1205).
    /// </summary>
    class XoneBankSerial
    {
        [SettlementDescriptor("1201", "日期")]
        public string Date;
        [SettlementDescriptor("1203", "入金")]
        public string InCount;
        [SettlementDescriptor("1204", "出金")]
        public string OutCount;
        [SettlementDescriptor("1206", "币种")]
        public string Currency;
        /// <summary>
        /// Summary and direction are declared after Currency, out of code order, and the attribute
        /// carries each field's code.
        /// </summary>
        [SettlementDescriptor("1205", "摘要")]
        public string Summary;
        [SettlementDescriptor("1202", "出入金方向")]
        public string InOutDirection;

    }

    /// <summary>
    /// 平仓明细
    /// </summary>
    class XoneClosePosition
    {
        /// <summary>
        /// There is no hedge (1306), opening number (1317) or trade number (1317, 1318) column in
        /// this layout, so a closed position record holds no trade number.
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
    }

    /// <summary>
    /// 持仓明细
    /// </summary>
    class XonePositionDetail
    {
        /// <summary>
        /// Codes 1401 to 1414 match the Femas layout, but here 1409 is labelled opening price and
        /// 1415 carries option market value.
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
        [SettlementDescriptor("1409", "开仓价")]
        public string OpenPrice;
        [SettlementDescriptor("1410", "昨结算")]
        public string PreSettlementPrice;
        [SettlementDescriptor("1411", "结算价")]
        public string SettlementPrice;
        [SettlementDescriptor("1412", "浮动盈亏")]
        public string DropIncomeFloat;
        [SettlementDescriptor("1413", "持仓盯市盈亏")]
        public string DropIncome;
        [SettlementDescriptor("1414", "保证金")]
        public string Margin;
        [SettlementDescriptor("1415", "期权市值")]
        public string OptionMarketValue;
    }

    /// <summary>
    /// 客户资金
    /// </summary>
    class XoneAsset
    {
        /// <summary>
        /// Fields are declared out of code order: 1008 comes before 1007, and 1015 and 1024 appear
        /// near the end. Read codes from the attributes, not from field position.
        /// </summary>
        [SettlementDescriptor("1001", "统计日期")]
        public string StatisticalDate;
        [SettlementDescriptor("1002", "上日结存")]
        public string Begin;
        [SettlementDescriptor("1003", "当日结存")]
        public string End;
        /// <summary>
        /// A single deposit and withdrawal column (1006) takes the place of the separate in and out
        /// columns of the Femas layout.
        /// </summary>
        [SettlementDescriptor("1006", "出入金")]
        public string InOut;
        [SettlementDescriptor("1008", "盯市持仓盈亏")]
        public string PositionProfit;
        /// <summary>
        /// Here 1007 is plain close profit, while in the Femas layout the same code is
        /// mark-to-market close profit.
        /// </summary>
        [SettlementDescriptor("1007", "平仓盈亏")]
        public string CloseProfit;
        [SettlementDescriptor("1011", "手续费")]
        public string Fee;
        [SettlementDescriptor("1012", "行权手续费")]
        public string DoOptionFee;
        [SettlementDescriptor("1013", "交割手续费")]
        public string DeliveryFee;
        [SettlementDescriptor("1014", "客户权益")]
        public string Property;
        [SettlementDescriptor("1016", "可用资金")]
        public string Avaliable;
        /// <summary>
        /// Premium income (1017) and premium outlay (1018) are split, while the Femas layout has
        /// one combined 1019 column.
        /// </summary>
        [SettlementDescriptor("1017", "权利金收入")]
        public string OptionQLJIn;
        [SettlementDescriptor("1018", "权利金支出")]
        public string OptionQLJOut;
        /// <summary>
        /// Codes 1020 to 1025 cover currency pledged in and out, the currency pledge change amount,
        /// the pledge change amount and pledge money.
        /// </summary>
        [SettlementDescriptor("1020", "货币质入")]
        public string MonetaryIn;
        [SettlementDescriptor("1021", "货币质出")]
        public string MonetaryOut;
        [SettlementDescriptor("1022", "货币质押变动金额")]
        public string MonetaryChanged;
        [SettlementDescriptor("1023", "质押变动金额")]
        public string MassChanged;
        [SettlementDescriptor("1025", "质押金")]
        public string Mass;
        [SettlementDescriptor("1031", "市值权益")]
        public string MarketValue;
        [SettlementDescriptor("1032", "风险度")]
        public string Risk;
        [SettlementDescriptor("1033", "追加保证金")]
        public string Asked;
        [SettlementDescriptor("1035", "期权执行盈亏")]
        public string OptionDoPrifit;
        [SettlementDescriptor("1015", "保证金占用")]
        public string MarginOccupation;
        [SettlementDescriptor("1024", "基础保证金")]
        public string BasicMargin;
        /// <summary>
        /// oocpm holds the column labelled currency-pledge margin occupied (1026).
        /// </summary>
        [SettlementDescriptor("1026", "货币质押保证金占用")]
        public string oocpm;
        [SettlementDescriptor("1028", "交割保证金")]
        public string DeliveryDeposit;
    }

    /// <summary>
    /// This layout has no close-today fee (1113) and no mark-to-market close profit (1114) column.
    /// </summary>
    class XoneTrade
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
        /// CloseProfitFloat holds the column labelled close profit (1115), which the Femas layout
        /// labels floating close profit.
        /// </summary>
        [SettlementDescriptor("1115", "平仓盈亏")]
        public string CloseProfitFloat;
        [SettlementDescriptor("1116", "权利金收支")]
        public string Royalty;
        /// <summary>
        /// Code 1117 is labelled trade sequence number here, where the Femas layout labels it trade
        /// number.
        /// </summary>
        [SettlementDescriptor("1117", "成交序号")]
        public string TradeNo;
    }
}
