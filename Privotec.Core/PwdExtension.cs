using System.Security.Cryptography;
using System.Text;

namespace Privotec.Core
{
    /// <summary>
    /// The password as the login sends it: the MD5 (lower-case hex) of what was typed, which
    /// <see cref="AuthCenter"/> sends as the salted password. A remembered password stands in the
    /// password box in that form already (32 characters, the login box's test), so it is kept.
    /// </summary>
    public static class PwdExtension
    {
        public static string ConvertInPutPasswordToMd5Encry(this string inputedPassword, string userName, UserRecordHistory history)
        {
            UserRecord record = history?.FindUserhistoryRecord(userName);
            if (record != null && !string.IsNullOrEmpty(record.SavedPassword) && record.SavedPassword == inputedPassword)
                return inputedPassword;
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(inputedPassword ?? string.Empty)).Select(b => b.ToString("x2")));
        }
    }
}
