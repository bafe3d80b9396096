/*
 * Chart event argument wrapping one string; the constructor's value always replaces the empty
 * default, null included.
 */
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    public class StringArgs : ChartEventArgs
    {
        public string Str = string.Empty;
        public StringArgs(string str)
        {
            Str = str;
        }
    }
}
