using System.Text;

namespace Privotec.Util
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) of a text's UTF-8 bytes, as eight
    /// uppercase hex characters; the stock-name cache uses it as the version of a market's names.
    /// </summary>
    public class CommonCRC32
    {
        private readonly uint[] _table = new uint[256];

        public CommonCRC32()
        {
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                _table[i] = c;
            }
        }

        public string GetCRC32Str(string text)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(text ?? string.Empty))
            {
                crc = _table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return (crc ^ 0xFFFFFFFF).ToString("X8");
        }
    }
}
