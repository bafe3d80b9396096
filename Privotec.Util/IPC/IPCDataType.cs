namespace Privotec.Util.IPC
{
    /// <summary>
    /// Kind of a message on the IPC channel. The receiving process picks its handler by this value;
    /// a reply carries the DataType of its request.
    /// </summary>
    public enum IPCDataType
    {
        /// <summary>Protobuf RPC call of a service method (RpcRequest in, RpcResponse back).</summary>
        DynamicCall = 1,
        /// <summary>Older names of the RPC call that the service proxies send.</summary>
        RpcCall = DynamicCall,
        ProtoBuf = DynamicCall,

        /// <summary>Subscribe or unsubscribe a service event (EventSubscriptionRequest).</summary>
        DynamicSubscribe = 2,
        EventSubscription = DynamicSubscribe,

        /// <summary>A service event raised in the data process, sent to a subscribed window process.</summary>
        EventNotification = 3,

        QuoteRequestV2 = 10,
        QuoteRequestV3 = 11,
        QuoteSubscribeV2 = 12,
        QuoteSubscribeV3 = 13,
        QuoteUnSubscribe = 14,
        /// <summary>Push of a V2 quote subscription: 36-byte job id, then the packed response.</summary>
        QuoteSubscribe = 15,
        /// <summary>Push of a V3 quote subscription, same frame as QuoteSubscribe.</summary>
        V2ReceiverQuoteSubscribe = 16,

        /// <summary>A message between the intelligent-trade application and its host: name, line break, JSON.</summary>
        IntelliTrade = 20,
    }
}
