using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// An image drawn from a theme drawing ("DrawingGroup.*" key), so it follows theme changes; its
    /// size comes from SizePattern.
    /// </summary>
    public class PrivotecIconConst : Image
    {
        private string resourceKey;
        private IconSizePattern sizePattern;

        public PrivotecIconConst()
        {
            SizePattern = IconSizePattern.Control;
        }

        public PrivotecIconConst(string drawingResourceKey) : this()
        {
            ResourceKey = drawingResourceKey;
        }

        /// <summary>
        /// The key of the drawing (an image source) shown.
        /// </summary>
        public string ResourceKey
        {
            get => resourceKey;
            set
            {
                resourceKey = value;
                SetResourceReference(SourceProperty, value);
            }
        }

        /// <summary>
        /// Sets Width and Height to the pattern's size; Adaptive leaves them to layout.
        /// </summary>
        public IconSizePattern SizePattern
        {
            get => sizePattern;
            set
            {
                var size = value == IconSizePattern.Adaptive ? double.NaN : PrivotecIcon.SizePatternDictionary[value];
                Width = size;
                Height = size;
                sizePattern = value;
            }
        }
    }
}
