using System.Text;

namespace Privotec.Sdk
{
    /// <summary>
    /// The text fields of a watchlist group in the cloud store (name, selection statement): UTF-8
    /// in Base64.
    /// </summary>
    public static class BlockStockBase64Extention
    {
        public static string ToHexinBase64Code(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        /// <summary>
        /// The text of a stored field; empty for an empty or malformed one.
        /// </summary>
        public static string FromHexinBase64Code(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return string.Empty;
            }
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(code));
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }
    }
}
