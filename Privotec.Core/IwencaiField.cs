namespace Privotec.Core
{
    /// <summary>
    /// A field of the iWencai screener, asked for by its query text (<see cref="ui_text"/>), its
    /// index in the query's result and the query's timestamp rather than by a quote field id.
    /// </summary>
    public class IwencaiField : Field
    {
        public IwencaiField(uint id, string ui_text, int index, string timestamp)
            : base(id, ui_text, FieldDataType.Double)
        {
            this.ui_text = ui_text ?? string.Empty;
            this.index = index;
            this.timestamp = timestamp ?? string.Empty;
        }

        public readonly string ui_text;

        public readonly int index;

        public readonly string timestamp;
    }
}
