namespace Privotec.Sdk.OpsIndicators
{
    /// <summary>
    /// The kind of a message exchanged with the gateway: a query (Unknown), a subscription or its end.
    /// </summary>
    public enum GatewaySyncType
    {
        Unknown,
        Subscribe,
        Unsubscribe
    }
}
