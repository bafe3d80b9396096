namespace Privotec.Core
{
    /// <summary>The type of a field's values.</summary>
    public enum FieldDataType
    {
        Double,
        Int32,
        Int64,
        STRING,
        DateTime,
    }
}
