namespace Flight.Sdk.Condition
{
    /// <summary>
    /// The gateway's stop-order condition codes, bit flags that a query ORs together
    /// (2 | 8 | 16 = 26, the set Product.Data's stop-order query sends; Flight's CondiConvert writes the same codes).
    /// </summary>
    public enum SignalType
    {
        StopOrder = 2,
        StopDynamicLoss = 8,
        StopBreakEvent = 16,
    }
}
