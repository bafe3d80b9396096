using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 银期转账结算单
    /// </summary>
    internal class UfxBankSerial
    {
        /// <summary>日期</summary>
        [SettlementDescriptorAttribute("1201", "日期")]
        public string UfxDate;
        /// <summary>入金</summary>
        [SettlementDescriptorAttribute("1203", "入金")]
        public string UfxInCount;
        /// <summary>出金</summary>
        [SettlementDescriptorAttribute("1204", "出金")]
        public string UfxOutCount;
        /// <summary>币种</summary>
        [SettlementDescriptorAttribute("1206", "币种")]
        public string UfxCurrency;
    }
}
