using System;
using System.Globalization;

namespace Privotec.Util
{
    /// <summary>
    /// 科学计数法: numbers too long for a grid cell shown as mantissa and exponent.
    /// </summary>
    public static class ScienceCalculate
    {
        /// <summary>
        /// The value with digits decimals in the mantissa: 123456789 with 2 gives "1.23E+8".
        /// </summary>
        public static string ConvertToScienceCalculate<T>(T value, int digits)
        {
            var number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var format = digits > 0 ? "0." + new string('0', digits) + "E+0" : "0E+0";
            return number.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
