using System.Reflection;

namespace Privotec.Core.Data
{
    /// <summary>Lookups of the quote data model by the numeric ids the server sends.</summary>
    public static class DataModelConstants
    {
        private static readonly Lazy<Dictionary<uint, QuoteField>> _fieldsById = new Lazy<Dictionary<uint, QuoteField>>(() =>
        {
            var map = new Dictionary<uint, QuoteField>();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            IEnumerable<QuoteField> known = typeof(QuoteFields).GetFields(flags).Where(f => f.FieldType == typeof(QuoteField)).Select(f => (QuoteField)f.GetValue(null))
                .Concat(typeof(QuoteFields).GetProperties(flags).Where(p => p.PropertyType == typeof(QuoteField)).Select(p => (QuoteField)p.GetValue(null)));
            foreach (QuoteField field in known)
            {
                // The first descriptor of an id wins, so the named fields take precedence.
                if (field != null && !map.ContainsKey(field.FieldID))
                    map[field.FieldID] = field;
            }
            return map;
        });

        /// <summary>
        /// The quote field with <paramref name="id"/> among <see cref="QuoteFields"/>; for an id
        /// no descriptor names, a new double field named by the id.
        /// </summary>
        public static QuoteField GetQuoteField(uint id, int valueCount)
        {
            if (_fieldsById.Value.TryGetValue(id, out QuoteField field))
                return field;
            return new QuoteField(id, id.ToString(), FieldDataType.Double, valueCount);
        }
    }
}
