namespace Privotec.Core.Auth.V1
{
    /// <summary>The session the auth server opened for a user (<c>userid</c>, <c>account</c>, <c>sessionid</c>).</summary>
    public class AuthSessionInfo : AuthReply
    {
        public AuthSessionInfo(string text, int errorCode, string errorMessage, string inputUserName, string inputPassword)
            : base(text, errorCode, errorMessage)
        {
            InputUserName = inputUserName;
            InputPassword = inputPassword;
        }

        public string UserID => GetValue("userid", string.Empty);

        public string Account => GetValue("account", string.Empty);

        public string SessionID => GetValue("sessionid", string.Empty);

        public string UserAvatarUrl => GetValue("avatar", string.Empty);

        /// <summary>The user name as the user typed it.</summary>
        public string InputUserName { get; }

        /// <summary>The password as the user typed it.</summary>
        public string InputPassword { get; }
    }
}
