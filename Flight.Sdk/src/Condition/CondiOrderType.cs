namespace Flight.Sdk.Condition
{
    /// <summary>
    /// The gateway's condition-order codes (bit flags; AllType is their union, the 225 Product.Data's query sends;
    /// ManualStopLoss is the open order with stops that Product.Data creates nested as 32).
    /// </summary>
    public enum CondiOrderType
    {
        Price = 1,
        ManualStopLoss = 32,
        OpenTrade = 64,
        ReverseTrade = 128,
        AllType = Price | ManualStopLoss | OpenTrade | ReverseTrade,
    }
}
