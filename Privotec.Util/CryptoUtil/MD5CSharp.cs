using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Privotec.Util
{
    /// <summary>
    /// MD5 of files, to check downloads against the server's file_md5.
    /// </summary>
    public static class MD5CSharp
    {
        /// <summary>
        /// MD5 of the file's bytes as 32 upper-case hex digits.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            using (var file = File.OpenRead(fileName))
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(file);
                var hex = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    hex.Append(b.ToString("X2"));
                }
                return hex.ToString();
            }
        }
    }
}
