using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Privotec.Util
{
    /// <summary>
    /// DES encryption of the ids sent to the web services: DES-CBC, the key's first 8 UTF-8 bytes
    /// as key and IV (zero-padded when shorter), PKCS7, Base64 output.
    /// </summary>
    public static class EncryptOrg
    {
        public static string DESEncrypt2(string text, string key)
        {
            var keyBytes = new byte[8];
            Array.Copy(Encoding.UTF8.GetBytes(key ?? string.Empty), keyBytes, Math.Min(8, Encoding.UTF8.GetByteCount(key ?? string.Empty)));
            using (var des = DES.Create())
            using (var output = new MemoryStream())
            {
                des.Key = keyBytes;
                des.IV = keyBytes;
                using (var stream = new CryptoStream(output, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                    stream.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
