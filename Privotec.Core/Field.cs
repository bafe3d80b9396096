namespace Privotec.Core
{
    /// <summary>
    /// A data field, named by its numeric id. Fields compare by id alone, so a field made anew
    /// with a known id finds the values stored under that id.
    /// </summary>
    public class Field : IEquatable<Field>
    {
        public Field(uint id, string name, FieldDataType dataType)
        {
            FieldID = id;
            Name = name ?? string.Empty;
            DataType = dataType;
        }

        public uint FieldID { get; }

        public string Name { get; }

        public FieldDataType DataType { get; }

        /// <summary>A field with id 0 names no data.</summary>
        public bool IsBad => FieldID == 0;

        public bool Equals(Field other) => !ReferenceEquals(other, null) && FieldID == other.FieldID;

        public override bool Equals(object obj) => Equals(obj as Field);

        public override int GetHashCode() => unchecked((int)FieldID);

        public override string ToString() => FieldID.ToString();
    }
}
