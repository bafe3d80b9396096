namespace Privotec.Util
{
    /// <summary>
    /// 交易登录步骤, in the order the trade login passes them; Relogin marks a login started again
    /// after a drop.
    /// </summary>
    public enum TradeLoginStep
    {
        Start,
        LoginApi,
        InitAPI,
        ContractInfo,
        QuoteContractInitSucceed,
        Ready,
        Relogin
    }
}
