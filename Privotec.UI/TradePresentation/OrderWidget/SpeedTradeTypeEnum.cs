namespace Privotec.UI.TradePresentation.OrderWidget
{
    /// <summary>
    /// The fast-trade panels an order can come from; its name is passed on as the order's source.
    /// </summary>
    public enum SpeedTradeTypeEnum
    {
        旋风下单,
    }
}
