using System;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// FIX statements come out of the script in the CTP statement's sections and captions, so the
    /// CTP row types take them; rows need no change after parsing.
    /// </summary>
    internal class FixParse : SettlementParse
    {
        protected override Type AssetType { get; set; } = typeof(CtpAsset);

        protected override Type BankSerialType { get; set; } = typeof(CtpBankSerial);

        protected override Type ClosePositionType { get; set; } = typeof(CtpClosePosition);

        protected override Type TradeType { get; set; } = typeof(CtpTrade);

        protected override Type PositionDetailType { get; set; } = typeof(CtpPositionDetail);

        internal FixParse(string accountID, string qsid, string wtid) : base(accountID, qsid, wtid, Flight.Base.CounterType.FIX)
        {
        }

        protected override void ProcessParseModel(ref object instance)
        {
        }
    }
}
