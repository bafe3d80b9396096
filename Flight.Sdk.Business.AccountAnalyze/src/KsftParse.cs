using System;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// Kingstar statements come out of the script in the CTP statement's sections and captions, so the
    /// CTP row types take them; rows need no change after parsing.
    /// </summary>
    internal class KsftParse : SettlementParse
    {
        protected override Type AssetType { get; set; } = typeof(CtpAsset);

        protected override Type BankSerialType { get; set; } = typeof(CtpBankSerial);

        protected override Type ClosePositionType { get; set; } = typeof(CtpClosePosition);

        protected override Type TradeType { get; set; } = typeof(CtpTrade);

        protected override Type PositionDetailType { get; set; } = typeof(CtpPositionDetail);

        internal KsftParse(string accountID, string qsid, string wtid) : base(accountID, qsid, wtid, Flight.Base.CounterType.KSFT)
        {
        }

        protected override void ProcessParseModel(ref object instance)
        {
        }
    }
}
