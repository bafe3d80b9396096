using System.Text;

namespace Privotec.Util
{
    /// <summary>The encoded form of the text files the client keeps for itself (the login history): base64 of UTF-8.</summary>
    public static class StringCodingExtension
    {
        public static string E(this string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));

        public static string D(this string encoded) => Encoding.UTF8.GetString(Convert.FromBase64String(encoded ?? string.Empty));
    }
}
