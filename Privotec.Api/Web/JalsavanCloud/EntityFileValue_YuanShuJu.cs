/*
 * Holds the sector order as one string in a one-field protobuf message, read and written by hand.
 * The setter refuses null, and an empty Sortstr is neither written nor counted. An order with no
 * sectors therefore encodes as zero bytes and reads back as an empty string.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The content of the sector-order file (元数据): the sector ids in hex, joined by commas.
    /// Wire format: 1 sortstr (string).
    /// </summary>
    public sealed class EntityFileValue_YuanShuJu : IMessage<EntityFileValue_YuanShuJu>
    {
        private string sortstr_ = string.Empty;

        public EntityFileValue_YuanShuJu()
        {
        }

        private EntityFileValue_YuanShuJu(EntityFileValue_YuanShuJu other)
        {
            sortstr_ = other.sortstr_;
        }

        public string Sortstr
        {
            get { return sortstr_; }
            set { sortstr_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        MessageDescriptor IMessage.Descriptor => null;

        public void WriteTo(CodedOutputStream output)
        {
            if (sortstr_.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(sortstr_);
            }
        }

        /// <summary>
        /// Sortstr "1,a,2f" is 6 UTF-8 bytes, which gives tag 1 + length 1 + 6 = 8.
        /// </summary>
        public int CalculateSize() => sortstr_.Length != 0 ? 1 + CodedOutputStream.ComputeStringSize(sortstr_) : 0;

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if (tag == 10)
                {
                    // A second field 1 in the input replaces the first rather than being appended
                    // to it.
                    Sortstr = input.ReadString();
                }
                else
                {
                    input.SkipLastField();
                }
            }
        }

        public void MergeFrom(EntityFileValue_YuanShuJu other)
        {
            // An empty Sortstr in other leaves this one unchanged, so merging cannot clear the
            // order.
            if (other != null && other.sortstr_.Length != 0)
            {
                Sortstr = other.Sortstr;
            }
        }

        public EntityFileValue_YuanShuJu Clone() => new EntityFileValue_YuanShuJu(this);

        public bool Equals(EntityFileValue_YuanShuJu other) => !ReferenceEquals(other, null) && Sortstr == other.Sortstr;

        public override bool Equals(object other) => Equals(other as EntityFileValue_YuanShuJu);

        public override int GetHashCode() => Sortstr.GetHashCode();
    }
}
