using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Privotec.Util.CryptoUtil
{
    /// <summary>
    /// AES encryption of stored and sent texts, URL encoding and the Base64 decoding of server
    /// fields.
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// AES-CBC with PKCS7 padding of the UTF-8 text; the cipher text comes back as hex, in upper
        /// case when isUpperCase is set.
        /// </summary>
        public static string AESEncrypt(string key, string text, string iv, bool isUpperCase)
        {
            using (var aes = CreateAes(key, iv, CipherMode.CBC))
            using (var encryptor = aes.CreateEncryptor())
            {
                var plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                var hex = new StringBuilder(cipher.Length * 2);
                foreach (var b in cipher)
                {
                    hex.Append(b.ToString(isUpperCase ? "X2" : "x2"));
                }
                return hex.ToString();
            }
        }

        /// <summary>
        /// Reverses AESEncrypt: hex cipher text (either case) back to the UTF-8 text.
        /// </summary>
        public static string AESDecrypt(string key, string hexText, string iv, bool isUpperCase)
        {
            if (string.IsNullOrEmpty(hexText))
            {
                return string.Empty;
            }
            var cipher = new byte[hexText.Length / 2];
            for (int i = 0; i < cipher.Length; i++)
            {
                cipher[i] = Convert.ToByte(hexText.Substring(i * 2, 2), 16);
            }
            using (var aes = CreateAes(key, iv, CipherMode.CBC))
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        /// <summary>
        /// Decrypts Base64 cipher text that the web service sent, AES-ECB with PKCS7 padding, to
        /// UTF-8 text.
        /// </summary>
        public static string DecryptByAES(string base64Text, string key)
        {
            if (string.IsNullOrEmpty(base64Text))
            {
                return base64Text;
            }
            var cipher = Convert.FromBase64String(base64Text);
            using (var aes = CreateAes(key, null, CipherMode.ECB))
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        public static string UrlEncode(string text) => WebUtility.UrlEncode(text);

        public static string UrlDecode(string text) => WebUtility.UrlDecode(text);

        /// <summary>
        /// Decodes Base64 text; count gets the number of decoded bytes.
        /// </summary>
        public static byte[] GarvitiaBase64Decode(string encodeText, ref int count)
        {
            var bytes = Convert.FromBase64String(encodeText ?? string.Empty);
            count = bytes.Length;
            return bytes;
        }

        /// <summary>
        /// The key is the UTF-8 bytes of its text, padded with zero bytes to 16, 24 or 32 bytes;
        /// the IV likewise to 16.
        /// </summary>
        private static Aes CreateAes(string key, string iv, CipherMode mode)
        {
            var aes = Aes.Create();
            aes.Mode = mode;
            aes.Padding = PaddingMode.PKCS7;
            var keyBytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
            var keySize = keyBytes.Length <= 16 ? 16 : keyBytes.Length <= 24 ? 24 : 32;
            Array.Resize(ref keyBytes, keySize);
            aes.Key = keyBytes;
            if (iv != null)
            {
                var ivBytes = Encoding.UTF8.GetBytes(iv);
                Array.Resize(ref ivBytes, 16);
                aes.IV = ivBytes;
            }
            return aes;
        }
    }
}
