using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 账户信息结算单
    /// </summary>
    internal class UfxAsset
    {
        /// <summary>统计日期</summary>
        [SettlementDescriptorAttribute("1001", "统计日期")]
        public string UfxStatisticalDate;
        /// <summary>期初余额</summary>
        [SettlementDescriptorAttribute("1002", "期初余额")]
        public string UfxBegin;
        /// <summary>当前余额</summary>
        [SettlementDescriptorAttribute("1003", "当前余额")]
        public string UfxEnd;
        /// <summary>入金</summary>
        [SettlementDescriptorAttribute("1004", "入金")]
        public string UfxIn;
        /// <summary>出金</summary>
        [SettlementDescriptorAttribute("1005", "出金")]
        public string UfxOut;
        /// <summary>平仓盈亏</summary>
        [SettlementDescriptorAttribute("1007", "平仓盈亏")]
        public string UfxCloseProfitFloat;
        /// <summary>持仓盈亏</summary>
        [SettlementDescriptorAttribute("1008", "持仓盈亏")]
        public string UfxPositionProfit;
        /// <summary>手续费</summary>
        [SettlementDescriptorAttribute("1011", "手续费")]
        public string UfxFee;
        /// <summary>行权手续费</summary>
        [SettlementDescriptorAttribute("1012", "行权手续费")]
        public string UfxDoOptionFee;
        /// <summary>期间交割手续费</summary>
        [SettlementDescriptorAttribute("1013", "期间交割手续费")]
        public string UfxDeliveryFee;
        /// <summary>客户权益</summary>
        [SettlementDescriptorAttribute("1014", "客户权益")]
        public string UfxProperty;
        /// <summary>持仓保证金</summary>
        [SettlementDescriptorAttribute("1015", "持仓保证金")]
        public string UfxMargin;
        /// <summary>可用资金</summary>
        [SettlementDescriptorAttribute("1016", "可用资金")]
        public string UfxAvaliable;
        /// <summary>权利金</summary>
        [SettlementDescriptorAttribute("1019", "权利金")]
        public string UfxOptionQLJ;
        /// <summary>客户市值</summary>
        [SettlementDescriptorAttribute("1031", "客户市值")]
        public string UfxMarketValue;
        /// <summary>风险率</summary>
        [SettlementDescriptorAttribute("1032", "风险率")]
        public string UfxRisk;
        /// <summary>追加保证金</summary>
        [SettlementDescriptorAttribute("1033", "追加保证金")]
        public string UfxAsked;
        /// <summary>浮动持仓盈亏</summary>
        [SettlementDescriptorAttribute("1034", "浮动持仓盈亏")]
        public string UfxProfitFloat;
        /// <summary>盯市盈亏</summary>
        [SettlementDescriptorAttribute("1036", "盯市盈亏")]
        public string UfxSettlePriceProfit;
        /// <summary>期权市值</summary>
        [SettlementDescriptorAttribute("1037", "期权市值")]
        public string UfxOptionMarketValue;
    }
}
