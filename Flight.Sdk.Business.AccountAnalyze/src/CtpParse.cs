/*
 * Gives the base SettlementParse the CTP row types into which each settlement section is mapped.
 * CtpBankSerial maps bank transfer fields through SettlementDescriptor codes.
 */
using System;
using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    internal class CtpParse : SettlementParse
    {
        protected override Type AssetType { get; set; } = typeof(CtpAsset);

        protected override Type BankSerialType { get; set; } = typeof(CtpBankSerial);

        protected override Type ClosePositionType { get; set; } = typeof(CtpClosePosition);

        protected override Type TradeType { get; set; } = typeof(CtpTrade);

        protected override Type PositionDetailType { get; set; } = typeof(CtpPositionDetail);

        internal CtpParse(string accountID, string qsid, string wtid) : base(accountID, qsid, wtid, Flight.Base.CounterType.CTP)
        {
        }

        /// <summary>
        /// Left empty, so parsed CTP rows are kept exactly as the base parser fills them.
        /// </summary>
        protected override void ProcessParseModel(ref object instance)
        {
        }
    }

    class CtpBankSerial
    {
        [SettlementDescriptor("1201", "发生日期")]
        public string Date;

        [SettlementDescriptor("1203", "入金")]
        public string InCount;

        [SettlementDescriptor("1204", "出金")]
        public string OutCount;

        [SettlementDescriptor("1206", "币种")]
        public string Currency;
    }
}
