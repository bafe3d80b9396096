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

        /// <summary>The login is the guest account's (user name "guest"), as UserRecord.IsGuest tells.</summary>
        public bool IsGuest => string.Equals(Info?.InputUserName, "guest", StringComparison.OrdinalIgnoreCase);
    }
}
