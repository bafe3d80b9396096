namespace PrivotecControl
{
    /// <summary>
    /// Keys of the brush resources in the theme dictionaries (ColorGray.xaml).
    /// </summary>
    public static class BrushKeys
    {
        /// <summary>
        /// Window and page background.
        /// </summary>
        public static string Window { get; } = "Brush.Window";

        /// <summary>
        /// Text and glyphs.
        /// </summary>
        public static string Text { get; } = "Brush.Text";

        /// <summary>
        /// Text on an accent background, and glyphs under the mouse.
        /// </summary>
        public static string TextHighlight { get; } = "Brush.TextHighlight";
    }
}
