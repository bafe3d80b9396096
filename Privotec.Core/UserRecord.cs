namespace Privotec.Core
{
    /// <summary>
    /// A login remembered on this machine: the user name as typed, the saved password (empty when
    /// it is not saved), and how it was saved.
    /// </summary>
    public class UserRecord
    {
        /// <summary>The user name of a guest login.</summary>
        private const string GuestUserName = "guest";

        public UserRecord(string inputedUserName, string savedPassword, bool isPasswordSaved, bool isPasswordUnchanged, string expireTimestamp, bool isSaltAuth)
        {
            InputedUserName = inputedUserName ?? string.Empty;
            SavedPassword = savedPassword ?? string.Empty;
            IsPasswordSaved = isPasswordSaved;
            ExpireTimestamp = expireTimestamp ?? string.Empty;
            IsSaltAuth = isSaltAuth;
        }

        public string InputedUserName { get; set; } = string.Empty;

        public string SavedPassword { get; set; } = string.Empty;

        public bool IsPasswordSaved { get; set; }

        /// <summary>Unix time (seconds) when the saved login expires, as text; empty when the password is not saved.</summary>
        public string ExpireTimestamp { get; set; } = string.Empty;

        public bool IsSaltAuth { get; set; }

        /// <summary>The user confirms the kind of login at the next login.</summary>
        public bool IsNeedConfirmAuthType { get; set; }

        /// <summary>The user is asked to change the password at the next login.</summary>
        public bool NeetPromptChangePassword { get; set; }

        /// <summary>A record without a user name is bad.</summary>
        public bool IsBad() => string.IsNullOrWhiteSpace(InputedUserName);

        public bool IsGuest() => string.Equals(InputedUserName, GuestUserName, StringComparison.OrdinalIgnoreCase);
    }
}
