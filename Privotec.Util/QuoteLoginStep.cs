namespace Privotec.Util
{
    /// <summary>
    /// 行情登录步骤, in the order the login passes them.
    /// </summary>
    public enum QuoteLoginStep
    {
        APMLoginSDKInit,
        TokenAPIRequest,
        ConnectQuoteServer,
        ShowClient
    }
}
