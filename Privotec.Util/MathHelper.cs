using System;
using System.Globalization;

namespace Privotec.Util
{
    /// <summary>
    /// Price-step arithmetic.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// Number of decimals of a price step: 0.2 gives 1, 0.005 gives 3, 5 gives 0.
        /// </summary>
        public static int GetFormat(double priceStep)
        {
            var text = ((decimal)priceStep).ToString(CultureInfo.InvariantCulture);
            int dot = text.IndexOf('.');
            return dot < 0 ? 0 : text.TrimEnd('0').Length - dot - 1;
        }

        /// <summary>
        /// The ToString format showing as many decimals as the price step: 0.2 gives "F1".
        /// </summary>
        public static string GetFormatString(double priceStep)
        {
            return "F" + GetFormat(priceStep);
        }

        /// <summary>
        /// Greatest common divisor of two decimal steps: 0.5 and 0.2 give 0.1.
        /// </summary>
        public static double CalculateGCD(double a, double b)
        {
            int digits = Math.Max(GetFormat(a), GetFormat(b));
            double scale = Math.Pow(10, digits);
            long x = Math.Abs((long)Math.Round(a * scale));
            long y = Math.Abs((long)Math.Round(b * scale));
            while (y != 0)
            {
                long t = x % y;
                x = y;
                y = t;
            }
            return x / scale;
        }
    }
}
