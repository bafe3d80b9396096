namespace Privotec.Core.Protocols
{
    /// <summary>A reply of the version-3 quote protocol, whose content is text (json).</summary>
    public class DataResponseV3 : DataResponse
    {
        public string Text { get; set; } = string.Empty;

        public override bool IsBad => base.IsBad;

        public string AsString() => Text ?? string.Empty;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(Text ?? string.Empty);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Text = reader.ReadString();
        }
    }
}
