/*
 * Holds a kind/type pair of strings as a plain data item; both properties read and write their
 * backing fields with no checks, so either may be null.
 */
namespace Flight.Product
{
    internal class KindTypeConverterItem
    {
        private string _kind;
        private string _type;

        public string Kind
        {
            get
            {
                return _kind;
            }
            set
            {
                _kind = value;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
    }
}
