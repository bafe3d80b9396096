namespace Privotec.Core.Protocols
{
    /// <summary>
    /// What a packet between the data centre and the quote or auth server carries. The client
    /// sends text (key=value pairs joined by '&amp;'); the server answers with a packed reply.
    /// </summary>
    public enum QuotePacketKind : byte
    {
        /// <summary>Opens a quote session with the user's token.</summary>
        Login = 1,
        RequestV2 = 2,
        RequestV3 = 3,
        SubscribeV2 = 4,
        SubscribeV3 = 5,
        /// <summary>Ends the subscription whose packet number the text holds.</summary>
        Unsubscribe = 6,
        /// <summary>Asks the auth server for its public key.</summary>
        AuthPublicKey = 16,
        /// <summary>Logs a user in at the auth server; the answer is the session info.</summary>
        AuthLogin = 17,
        /// <summary>Asks the auth server for the passport of a session.</summary>
        AuthPassport = 18,
        /// <summary>Asks the auth server for a guest account of this machine; the answer holds its password.</summary>
        AuthRegisterGuest = 19,
        /// <summary>The answer to the client packet of the same number.</summary>
        Reply = 128,
        /// <summary>A push of the subscription opened by the client packet of the same number.</summary>
        Push = 129,
        /// <summary>The server sends the user off line.</summary>
        Kick = 130,
        /// <summary>A market was initialised for a new trading day.</summary>
        MarketInitial = 131,
        /// <summary>The code table was updated (json text).</summary>
        CodeUpdate = 132,
    }
}
