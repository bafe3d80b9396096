/*
 * A TextBlock that adds no behaviour, only public fields (title and separator flags, colour, text
 * format, column span, brush key) for other code to read.
 */
using System.Windows.Controls;

namespace Flight.Product.Controls
{
    public class HqTextBlock : TextBlock
    {
        public bool isTitle = false;
        public bool isSeperator = false;
        public string name = string.Empty;
        public FieldValueColor color = FieldValueColor.plain;
        public FieldValueText format = FieldValueText.number;
        public int ColumnSpan = 1;
        public string brushkey= string.Empty;
    }
}
