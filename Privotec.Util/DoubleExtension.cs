namespace Privotec.Util
{
    public static class DoubleExtension
    {
        /// <summary>
        /// The value, or defaultValue when it is not a number (NaN or infinite) and can't be shown.
        /// </summary>
        public static double ToDouble(this double value, double defaultValue = 0)
        {
            return double.IsNaN(value) || double.IsInfinity(value) ? defaultValue : value;
        }
    }
}
