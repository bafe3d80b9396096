namespace Privotec.UI
{
    /// <summary>
    /// Keys of the brush resources in the theme dictionaries.
    /// </summary>
    public sealed class BrushKeys
    {
        private BrushKeys()
        {
        }

        /// <summary>
        /// Rising data (prices, changes).
        /// </summary>
        public static string DataRise { get; } = "Brush.DataRise";
    }
}
