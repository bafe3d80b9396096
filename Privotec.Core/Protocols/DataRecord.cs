namespace Privotec.Core.Protocols
{
    /// <summary>
    /// One record of a table reply: the values of one security, or of one time point of a series,
    /// by field. Values are doubles, integers or strings.
    /// </summary>
    public class DataRecord
    {
        public Security Security { get; set; } = Security.BadSecurity;

        /// <summary>The time point of a series record; default for a security's snapshot.</summary>
        public DateTime Time { get; set; }

        public Dictionary<Field, object> Values { get; set; } = new Dictionary<Field, object>();

        /// <summary>The value of a field, or null when the record lacks it.</summary>
        public object this[Field field] => field != null && Values.TryGetValue(field, out object v) ? v : null;
    }
}
