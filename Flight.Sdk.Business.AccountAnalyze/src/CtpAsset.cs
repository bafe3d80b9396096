/*
 * Declares the fund-summary fields of a CTP settlement statement for attribute-driven mapping.
 * Each public field carries a SettlementDescriptor that pairs a numeric code with the Chinese
 * caption the statement prints.
 */
using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 资金状况 of a CTP statement: each field takes the value whose caption matches, and goes to
    /// the capital code beside it.
    /// </summary>
    internal class CtpAsset
    {
        /// <summary>
        /// Every field is a string, so values keep the statement's text; nothing is parsed here.
        /// </summary>
        [SettlementDescriptor("1001", "统计日期")]
        public string StatisticalDate;
        /// <summary>
        /// Codes are unique and rise in declaration order, with gaps, e.g. 1003 is followed by 1006
        /// and 1008 by 1011. A new field needs a code not used here.
        /// </summary>
        [SettlementDescriptor("1002", "上日结存")]
        public string Begin;
        [SettlementDescriptor("1003", "期末结存")]
        public string End;
        [SettlementDescriptor("1006", "出入金")]
        public string InOut;
        [SettlementDescriptor("1007", "平仓盈亏")]
        public string CloseProfit;
        [SettlementDescriptor("1008", "持仓盯市盈亏")]
        public string PositionProfit;
        [SettlementDescriptor("1011", "手续费")]
        public string Fee;
        [SettlementDescriptor("1012", "行权手续费")]
        public string DoOptionFee;
        [SettlementDescriptor("1013", "交割手续费")]
        public string DeliveryFee;
        [SettlementDescriptor("1014", "客户权益")]
        public string Property;
        [SettlementDescriptor("1015", "保证金占用")]
        public string Margin;
        [SettlementDescriptor("1016", "可用资金")]
        public string Avaliable;
        [SettlementDescriptor("1017", "权利金收入")]
        public string OptionQLJIn;
        [SettlementDescriptor("1018", "权利金支出")]
        public string OptionQLJOut;
        [SettlementDescriptor("1024", "基础保证金")]
        public string BasicMargin;
        [SettlementDescriptor("1025", "质押金")]
        public string Mass;
        [SettlementDescriptor("1031", "市值权益")]
        public string MarketValue;
        [SettlementDescriptor("1032", "风险度")]
        public string Risk;
        [SettlementDescriptor("1033", "追加保证金")]
        public string Asked;
        [SettlementDescriptor("1037", "期权市值")]
        public string OptionMarketValue;
    }
}
