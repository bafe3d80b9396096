/*
 * Holds one grid cell's display text together with the key of the theme brush used for its
 * foreground. Each constructor turns its input into text, and a null string becomes empty.
 */
using Flight.Base;

namespace Flight.BusinessModule
{
    public class RowValue
    {
        public string Value { get; set; }

        public string ForegroundKey { get; set; }

        public RowValue(string value, string brushkey)
        {
            if (value == null)
            {
                value = "";
            }
            Value = value;
            ForegroundKey = brushkey;
        }

        public RowValue(int value, string brushkey)
        {
            Value = value.ToString();
            ForegroundKey = brushkey;
        }

        public RowValue(double value, string brushkey)
        {
            // Doubles are formatted through Extension.DoubleToString with an empty second
            // argument, not through the plain ToString used for int and decimal.
            Value = Extension.DoubleToString(value, "");
            ForegroundKey = brushkey;
        }

        public RowValue(decimal value, string brushkey)
        {
            Value = value.ToString();
            ForegroundKey = brushkey;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
