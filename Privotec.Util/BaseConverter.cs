using System;

namespace Privotec.Util
{
    /// <summary>
    /// 进制转换 between decimal numbers and text in a base from 2 to 36 (digits 0-9 then A-Z).
    /// </summary>
    public static class BaseConverter
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Reads text written in the given base, upper or lower case: "VV" in base 32 gives 1023.
        /// Throws on a character that is no digit of that base.
        /// </summary>
        public static long ArbitraryToDecimalSystem(string value, int radix)
        {
            CheckRadix(radix);
            long result = 0;
            foreach (var c in value.Trim().ToUpperInvariant())
            {
                int digit = Digits.IndexOf(c);
                if (digit < 0 || digit >= radix)
                {
                    throw new FormatException($"'{c}' is no digit of base {radix}");
                }
                result = checked(result * radix + digit);
            }
            return result;
        }

        /// <summary>
        /// Writes a non-negative number in the given base without leading zeros: 1023 in base 32
        /// gives "VV".
        /// </summary>
        public static string DecimalToArbitrarySystem(long value, int radix)
        {
            CheckRadix(radix);
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }
            if (value == 0)
            {
                return "0";
            }
            var chars = new char[64];
            int i = chars.Length;
            while (value > 0)
            {
                chars[--i] = Digits[(int)(value % radix)];
                value /= radix;
            }
            return new string(chars, i, chars.Length - i);
        }

        private static void CheckRadix(int radix)
        {
            if (radix < 2 || radix > Digits.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(radix));
            }
        }
    }
}
