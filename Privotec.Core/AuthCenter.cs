using System.Security.Cryptography;
using System.Text;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// The login at the auth server named by the services file (<c>&lt;Auth port=".."&gt;&lt;Address&gt;..</c>):
    /// the server's public key, then the user and the password sent under it, then the passport
    /// of the session that opened. The token it gives is what the data centre logs in with.
    /// </summary>
    public static class AuthCenter
    {
        /// <summary>The password handed in is salted: the MD5 (lower-case hex) of the typed password (<see cref="PwdExtension"/>); the server is told so.</summary>
        public static bool IsNeedSalt { get; set; }

        /// <summary>The user confirms the kind of login; sent to the server with the login.</summary>
        public static bool IsNeedConfirmAuthType { get; set; }

        /// <summary>
        /// Logs a user in; null when the auth server cannot be reached. A delegate so a login can
        /// be done again later (cookie refresh, screen unlock) with the same call.
        /// </summary>
        public static Func<string, string, Task<AuthTokenV1>> AuthAsync { get; set; } = (user, password) => LoginAsync(user, password, false);

        /// <summary>As <see cref="AuthAsync"/>, for a user of the B2C product.</summary>
        public static Task<AuthTokenV1> AuthB2CAsync(string user, string password) => LoginAsync(user, password, true);

        /// <summary>The passport of a session again (after a risk check); null when the server cannot be reached.</summary>
        public static async Task<AuthPassport> GetAuthPassportAsync(AuthSessionInfo info)
        {
            DataSession session = await ConnectAsync().ConfigureAwait(false);
            if (session == null)
                return null;
            try
            {
                return await RequestPassportAsync(session, info).ConfigureAwait(false);
            }
            finally
            {
                session.Close();
            }
        }

        /// <summary>The password of a guest account the auth server opens; null when it opens none.</summary>
        public static async Task<string> RegisterGuestAsync()
        {
            DataSession session = await ConnectAsync().ConfigureAwait(false);
            if (session == null)
                return null;
            try
            {
                DataResponseV2 guest = await session.RequestAsync<DataResponseV2>(QuotePacketKind.AuthRegisterGuest, string.Empty).ConfigureAwait(false);
                return guest.IsBad ? null : new AuthReply(guest.AsString(), 0, null).GetValue("password", null);
            }
            finally
            {
                session.Close();
            }
        }

        private static async Task<AuthTokenV1> LoginAsync(string user, string password, bool isB2C)
        {
            DataSession session = await ConnectAsync().ConfigureAwait(false);
            if (session == null)
                return null;
            try
            {
                var token = new AuthTokenV1();
                DataResponseV2 key = await session.RequestAsync<DataResponseV2>(QuotePacketKind.AuthPublicKey, string.Empty).ConfigureAwait(false);
                token.AuthPublicKey = new AuthPublicKey(key.AsString(), key.ErrorCode, key.ErrorMessage);
                if (token.AuthPublicKey.IsBad)
                {
                    token.Info = new AuthSessionInfo(string.Empty, key.ErrorCode, key.ErrorMessage, user, password);
                    token.AuthPassport = new AuthPassport(string.Empty, key.ErrorCode, key.ErrorMessage);
                    return token;
                }
                string login = $"user={Uri.EscapeDataString(user ?? string.Empty)}&password={Uri.EscapeDataString(token.AuthPublicKey.Encrypt(password))}" +
                               $"&salt={(IsNeedSalt ? 1 : 0)}&confirmauthtype={(IsNeedConfirmAuthType ? 1 : 0)}&b2c={(isB2C ? 1 : 0)}";
                DataResponseV2 info = await session.RequestAsync<DataResponseV2>(QuotePacketKind.AuthLogin, login).ConfigureAwait(false);
                token.Info = new AuthSessionInfo(info.AsString(), info.ErrorCode, info.ErrorMessage, user, password);
                token.AuthPassport = token.Info.IsBad
                    ? new AuthPassport(string.Empty, info.ErrorCode, info.ErrorMessage)
                    : await RequestPassportAsync(session, token.Info).ConfigureAwait(false);
                return token;
            }
            finally
            {
                session.Close();
            }
        }

        private static async Task<AuthPassport> RequestPassportAsync(DataSession session, AuthSessionInfo info)
        {
            DataResponseV2 passport = await session.RequestAsync<DataResponseV2>(QuotePacketKind.AuthPassport,
                $"userid={Uri.EscapeDataString(info.UserID)}&sessionid={Uri.EscapeDataString(info.SessionID)}").ConfigureAwait(false);
            return new AuthPassport(passport.AsString(), passport.ErrorCode, passport.ErrorMessage);
        }

        /// <summary>A connection to the first auth server that answers; null when none does.</summary>
        private static async Task<DataSession> ConnectAsync()
        {
            var element = DataCenter.Current.ConfigXml?.Element("Auth");
            if (element == null)
                return null;
            var session = new DataSession(DataServerGroup.Parse(element));
            foreach (var endPoint in session.Group.EndPoints)
            {
                if (await session.ConnectAsync(endPoint).ConfigureAwait(false))
                    return session;
            }
            return null;
        }
    }
}
