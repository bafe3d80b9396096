namespace GalvoLin
{
    /// <summary>
    /// Checks the chart's drawing code shares.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// The visual's data as the kind of data the caller draws from, when it is that kind.
        /// </summary>
        public static bool TryTransformVisualData<T>(object visualData, out T data) where T : class
        {
            data = visualData as T;
            return data != null;
        }

        /// <summary>
        /// True for a position that cannot be drawn (NaN or infinite).
        /// </summary>
        public static bool IsBad(double value) => double.IsNaN(value) || double.IsInfinity(value);
    }
}
