/*
 * Carries one string as chart event data; the constructor always replaces the empty default.
 */
namespace Privotec.Interface.CustomizedArgs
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
