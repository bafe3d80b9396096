namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 成交记录 of a CTP statement, one row per trade: the same columns as <see cref="XoneTrade"/>.
    /// </summary>
    internal class CtpTrade : XoneTrade
    {
    }
}
