using System.Security.Cryptography;
using System.Text;

namespace Privotec.Core.Auth.V1
{
    /// <summary>The auth server's RSA public key (<c>key=</c> its XML form), which the password is sent under.</summary>
    public class AuthPublicKey : AuthReply
    {
        public AuthPublicKey(string text, int errorCode, string errorMessage) : base(text, errorCode, errorMessage)
        {
        }

        public string OriginalResonse => OriginalString;

        /// <summary>The text encrypted under the key (PKCS#1 v1.5), in base64.</summary>
        public string Encrypt(string text)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(GetValue("key", string.Empty));
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text ?? string.Empty), false));
            }
        }
    }
}
