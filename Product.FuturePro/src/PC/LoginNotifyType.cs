namespace Privotec.PC.Product.FuturePro
{
    /// <summary>
    /// What a login notice asks of the trading module; the data process (Product.Data's FutureOrderHelper)
    /// sends it as the number of the notice's text.
    /// </summary>
    public enum LoginNotifyType
    {
        ShowMainTrade,
        WarnShowMainTrade,
        AlreadyHaveMainTrade,
        ShowMultiAccout,
        ClosePriceOrder,
    }
}
