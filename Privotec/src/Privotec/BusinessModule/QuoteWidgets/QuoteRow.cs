using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// One security of a quote list or board, with the values the quote service gave for it (the
    /// snapshot, then its pushes). Values are read on the UI thread while pushes write them, so
    /// both go under a lock.
    /// </summary>
    public class QuoteRow
    {
        private readonly Dictionary<Field, object> _values = new Dictionary<Field, object>();

        public QuoteRow(Security security)
        {
            Security = security;
        }

        public Security Security { get; }

        public string Code => Security.Code.ToString();

        public string Name => Text(QuoteFields.security_name);

        public string Latest => Text(QuoteFields.latest);

        /// <summary>The value of a field as shown; "--" while the service gave none.</summary>
        public string Text(Field field)
        {
            lock (_values)
            {
                return _values.TryGetValue(field, out object value) ? value.ValueAsString() : "--";
            }
        }

        /// <summary>Takes the values of a snapshot or push; a pushed value that carries nothing keeps the old one.</summary>
        internal void Update(Dictionary<Field, object> values)
        {
            lock (_values)
            {
                foreach (var pair in values)
                {
                    if (!pair.Value.IsBad())
                    {
                        _values[pair.Key] = pair.Value;
                    }
                }
            }
        }
    }
}
