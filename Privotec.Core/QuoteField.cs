namespace Privotec.Core
{
    /// <summary>
    /// A quote field: a field of the quote server's real-time, trend and candle data, with the
    /// number of values it carries per record (1 for a plain value).
    /// </summary>
    public class QuoteField : Field
    {
        public QuoteField(uint id, string name, FieldDataType dataType, int valueCount)
            : base(id, name, dataType)
        {
            ValueCount = valueCount;
        }

        public int ValueCount { get; }

        /// <summary>The field's name as shown to the user; the field name when none is set.</summary>
        public string DisplayName { get => string.IsNullOrEmpty(_displayName) ? Name : _displayName; set => _displayName = value; }

        private string _displayName;
    }
}
