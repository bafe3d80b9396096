namespace Privotec.UI
{
    /// <summary>
    /// The platform theme: resources of the running application, looked up by key.
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// Brushes by their key in BrushKeys.
        /// </summary>
        public static SourceBrush Brushes => SourceBrush.Current;
    }
}
