namespace Flight.Base
{
    /// <summary>
    /// The number-to-text member of Flight.Base.Extension that grid cells and asset panels call
    /// (006/015 RowValue, 017's asset widgets); the rest of the class is 016's
    /// Util/DrawLineDataExtension.cs.
    /// </summary>
    public static partial class Extension
    {
        /// <summary>
        /// The value as text in the given .NET format; an empty format gives the shortest
        /// round-trip text.
        /// </summary>
        public static string DoubleToString(this double value, string format = "")
        {
            return value.ToString(format);
        }
    }
}
