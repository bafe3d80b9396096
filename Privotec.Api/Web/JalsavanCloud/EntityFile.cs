/*
 * Carries one stored file as a protobuf message that is read and written field by field through
 * Google.Protobuf's coded streams. AccountStorage receives these inside an UploadRequest: the
 * repeated-field codec calls Parser to build each instance, and MergeFrom(CodedInputStream) fills
 * it from its length-delimited slice. WriteTo and CalculateSize follow the same rule of leaving
 * empty bytes and a zero Version out, so the reported size always matches what is written.
 * MergeFrom, Clone and the equality members all act on the same three values.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// One file of the account's cloud storage: its id, its content and its version.
    /// Wire format: 1 id (bytes), 2 value (bytes), 3 version (int32).
    /// </summary>
    public sealed class EntityFile : IMessage<EntityFile>
    {
        /// <summary>
        /// FieldCodec.ForMessage in UploadRequest uses this to create and fill each file it reads.
        /// </summary>
        public static MessageParser<EntityFile> Parser { get; } = new MessageParser<EntityFile>(() => new EntityFile());

        private ByteString id_ = ByteString.Empty;
        private ByteString value_ = ByteString.Empty;

        public EntityFile()
        {
        }

        /// <summary>
        /// ByteString is immutable, so sharing the two values with other still gives an independent
        /// copy.
        /// </summary>
        private EntityFile(EntityFile other)
        {
            id_ = other.id_;
            value_ = other.value_;
            Version = other.Version;
        }

        /// <summary>
        /// The file name, or an encoded EntityFileId.
        /// </summary>
        public ByteString Id
        {
            get { return id_; }
            // CheckNotNull throws on null, so Length in WriteTo and CalculateSize never meets a
            // null value.
            set { id_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public ByteString Value
        {
            get { return value_; }
            set { value_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public int Version { get; set; }

        /// <summary>
        /// No compiled .proto descriptor goes with the cloud messages; they are read and written
        /// field by field.
        /// </summary>
        MessageDescriptor IMessage.Descriptor => null;

        public void WriteTo(CodedOutputStream output)
        {
            // Tag 10 is field 1 with wire type 2 (length-delimited). An empty id is not written,
            // so it reads back as empty.
            if (id_.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteBytes(id_);
            }
            if (value_.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteBytes(value_);
            }
            // Tag 24 is field 3 as a varint. A negative Version is written sign-extended in ten
            // bytes.
            if (Version != 0)
            {
                output.WriteRawTag(24);
                output.WriteInt32(Version);
            }
        }

        public int CalculateSize()
        {
            int size = 0;
            if (id_.Length != 0)
            {
                // This counts one byte for the tag plus the length prefix and the bytes: a 5-byte
                // id gives 1 + 1 + 5 = 7.
                size += 1 + CodedOutputStream.ComputeBytesSize(id_);
            }
            if (value_.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeBytesSize(value_);
            }
            if (Version != 0)
            {
                // Version 300 is the varint AC 02, so this adds 1 + 2 = 3 bytes.
                size += 1 + CodedOutputStream.ComputeInt32Size(Version);
            }
            return size;
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            // ReadTag gives 0 at the end of the input. A field seen twice keeps its last value,
            // and unknown fields are skipped and not kept.
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    case 10:
                        Id = input.ReadBytes();
                        break;
                    case 18:
                        Value = input.ReadBytes();
                        break;
                    case 24:
                        Version = input.ReadInt32();
                        break;
                    default:
                        input.SkipLastField();
                        break;
                }
            }
        }

        public void MergeFrom(EntityFile other)
        {
            if (other == null)
            {
                return;
            }
            // Only the non-empty values of other are taken, so a merge cannot reset Id, Value or
            // Version to empty or 0.
            if (other.id_.Length != 0)
            {
                Id = other.Id;
            }
            if (other.value_.Length != 0)
            {
                Value = other.Value;
            }
            if (other.Version != 0)
            {
                Version = other.Version;
            }
        }

        public EntityFile Clone() => new EntityFile(this);

        public bool Equals(EntityFile other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            // ByteString's == compares contents, so two files with equal bytes and an equal
            // version are equal.
            return ReferenceEquals(other, this) || (Id == other.Id && Value == other.Value && Version == other.Version);
        }

        public override bool Equals(object other) => Equals(other as EntityFile);

        public override int GetHashCode() => Id.GetHashCode() ^ Value.GetHashCode() ^ Version.GetHashCode();
    }
}
