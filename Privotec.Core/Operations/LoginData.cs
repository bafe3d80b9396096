namespace Privotec.Core.Operations
{
    /// <summary>
    /// The login box's state of the current login: the saved password's expiry (Unix seconds, as
    /// the history keeps it), whether the user is to be told to change the password, and whether
    /// this is a new login (a name or password typed) rather than the saved one.
    /// </summary>
    public static class LoginData
    {
        public static string ExpireTimestamp { get; set; } = string.Empty;

        public static bool ModifyPasswordCue { get; set; }

        public static bool IsNewLogin { get; set; }

        /// <summary>True while a saved password with this expiry may still be used.</summary>
        public static bool IsSavedPassword(string expireTimestamp)
        {
            return long.TryParse(expireTimestamp, out long seconds)
                && DateTimeOffset.FromUnixTimeSeconds(seconds) > DateTimeOffset.UtcNow;
        }
    }
}
