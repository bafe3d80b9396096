namespace Privotec.Core.Auth.V1
{
    /// <summary>
    /// A user's login at the auth server: the server's public key, the session it opened and the
    /// session's passport. Each part may be bad; the login holds only when none is.
    /// </summary>
    public class AuthTokenV1
    {
        public AuthPublicKey AuthPublicKey { get; set; }

        public AuthSessionInfo Info { get; set; }

        public AuthPassport AuthPassport { get; set; }

        public string UserId => Info?.UserID ?? string.Empty;

        /// <summary>A login of the machine's guest account.</summary>
        public bool IsGuest => Info?.InputUserName == "guest";

        /// <summary>The product the token logs in to the quote servers for; sent with the session login when set.</summary>
        public string ProductValue { get; set; } = string.Empty;
    }
}
