/*
 * Holds the serial number that identifies one file of the sector list, encoded as a one-field
 * protobuf message whose bytes become an EntityFile's Id. WriteTo and CalculateSize both leave Sn
 * 0 out. The order file's id therefore encodes to zero bytes, and the EntityFile carrying it
 * writes no id field.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The id of a sector-list file: its serial number, 0 for the file that holds the order of
    /// the sectors. Wire format: 1 sn (int32).
    /// </summary>
    public sealed class EntityFileId : IMessage<EntityFileId>
    {
        public EntityFileId()
        {
        }

        private EntityFileId(EntityFileId other)
        {
            Sn = other.Sn;
        }

        public int Sn { get; set; }

        MessageDescriptor IMessage.Descriptor => null;

        public void WriteTo(CodedOutputStream output)
        {
            if (Sn != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(Sn);
            }
        }

        /// <summary>
        /// Sn 5 gives tag 08 and varint 05, 2 bytes in all; a negative Sn takes 1 + 10.
        /// </summary>
        public int CalculateSize() => Sn != 0 ? 1 + CodedOutputStream.ComputeInt32Size(Sn) : 0;

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if (tag == 8)
                {
                    Sn = input.ReadInt32();
                }
                else
                {
                    input.SkipLastField();
                }
            }
        }

        public void MergeFrom(EntityFileId other)
        {
            // Sn 0 in other is skipped, so a merge never resets this id to the order file's.
            if (other != null && other.Sn != 0)
            {
                Sn = other.Sn;
            }
        }

        public EntityFileId Clone() => new EntityFileId(this);

        public bool Equals(EntityFileId other) => !ReferenceEquals(other, null) && Sn == other.Sn;

        public override bool Equals(object other) => Equals(other as EntityFileId);

        public override int GetHashCode() => Sn.GetHashCode();
    }
}
