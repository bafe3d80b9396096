namespace Privotec.Core
{
    /// <summary>
    /// A quote field: a field of the quote server's real-time, trend and candle data. The value
    /// count (values per record, 1 for a plain value) is taken in the form callers write it.
    /// </summary>
    public class QuoteField : Field
    {
        public QuoteField(uint id, string name, FieldDataType dataType, int valueCount)
            : base(id, name, dataType)
        {
        }

        /// <summary>The field's name as shown to the user.</summary>
        public string DisplayName => Name;
    }
}
