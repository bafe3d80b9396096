using System.Text;

namespace Privotec.Core.Operations
{
    /// <summary>
    /// The forms of the login password. A saved password is kept in the user history as the
    /// Base64 of what was sent at login (the login box decodes it again before sending); a typed
    /// one is sent as typed, AuthCenter salting it (MD5) when the server asks for salt.
    /// </summary>
    public static class PasswordEncryExtension
    {
        /// <summary>
        /// The password to log in with from the password box: the history's saved form when the
        /// box still holds the user's saved password, else the typed text.
        /// </summary>
        public static string ConvertInPutPasswordToMd5Encry(this string inputed, string userName, UserRecordHistory history)
        {
            var record = history?.FindUserhistoryRecord(userName);
            if (record != null && !string.IsNullOrEmpty(record.SavedPassword) && record.SavedPassword == inputed)
            {
                return record.SavedPassword;
            }
            return inputed ?? string.Empty;
        }

        /// <summary>A password of an older history in the saved form (Base64 of its ASCII bytes).</summary>
        public static string ConvertSavePasswordToBase64Md5Encry(this string savedPassword)
        {
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(savedPassword ?? string.Empty));
        }
    }
}
