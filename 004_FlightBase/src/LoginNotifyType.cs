namespace Flight.Base
{
    /// <summary>
    /// What a login notice (MsgType.LoginNotifyMsg and its stock-option and warning forms) asks of
    /// the trading module; 013's FutureOrderHelper sends it as the message's number.
    /// </summary>
    public enum LoginNotifyType
    {
        ShowMainTrade = 0,
        WarnShowMainTrade = 1,
        AlreadyHaveMainTrade = 2,
        ShowMultiAccout = 3,
        ClosePriceOrder = 4,
    }
}
