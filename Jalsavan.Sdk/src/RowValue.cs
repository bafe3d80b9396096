/*
 * Wraps one table cell as display text plus the key of its foreground brush. The constructors turn
 * strings, ints, doubles and decimals into that text, and TableValueConvert later reads each part
 * for binding.
 */
namespace Jalsavan.Sdk
{
    using Privotec.Core;
    using Privotec.UI;

    public class RowValue
    {
        public string Value { get; set; }
        public string ForegroundKey { get; set; }
        public RowValue(string value, string brushkey)
        {
            // Turning null into an empty string means this constructor never stores null in Value,
            // which ToString dereferences.
            if (value == null) { value = ""; }
            this.Value = value;
            this.ForegroundKey = brushkey;
        }
        public RowValue(int value, string brushkey)
        {
            this.Value = value.ToString();
            this.ForegroundKey = brushkey;
        }
        public RowValue(double value, string brushkey)
        {
            // Doubles go through a shared helper with an empty format argument, unlike the other
            // overloads, which use ToString.
            this.Value = Flight.Base.Extension.DoubleToString(value, "");
            this.ForegroundKey = brushkey;
        }
        public RowValue(decimal value, string brushkey)
        {
            this.Value = value.ToString();
            this.ForegroundKey = brushkey;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
