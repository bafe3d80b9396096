using System.Text;

namespace Privotec.Core.Operations
{
    /// <summary>
    /// The saved form of the login password: the user history keeps the Base64 of what was sent
    /// at login (the login box decodes it again before sending). The typed password's form is
    /// <see cref="PwdExtension.ConvertInPutPasswordToMd5Encry"/>.
    /// </summary>
    public static class PasswordEncryExtension
    {
        /// <summary>A password of an older history in the saved form (Base64 of its ASCII bytes).</summary>
        public static string ConvertSavePasswordToBase64Md5Encry(this string savedPassword)
        {
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(savedPassword ?? string.Empty));
        }
    }
}
