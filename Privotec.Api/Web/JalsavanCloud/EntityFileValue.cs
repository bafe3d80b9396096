/*
 * Holds one sector's name, query sentence and securities as a three-field protobuf message of
 * strings, read and written field by field. Each setter rejects null, so the three fields are at
 * least empty, and the Length tests in WriteTo, CalculateSize and MergeFrom read them directly. An
 * empty string is left out when writing and comes back empty when reading. A removed sector, whose
 * name is empty, therefore encodes without field 1.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The content of one sector file: its name (Ln) and query sentence (Xn), both Base64 text,
    /// and its securities (Context, "code|code,market|market"). An empty name marks a removed
    /// sector. Wire format: 1 ln, 2 xn, 3 context (strings).
    /// </summary>
    public sealed class EntityFileValue : IMessage<EntityFileValue>
    {
        private string ln_ = string.Empty;
        private string xn_ = string.Empty;
        private string context_ = string.Empty;

        public EntityFileValue()
        {
        }

        private EntityFileValue(EntityFileValue other)
        {
            ln_ = other.ln_;
            xn_ = other.xn_;
            context_ = other.context_;
        }

        public string Ln
        {
            get { return ln_; }
            set { ln_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public string Xn
        {
            get { return xn_; }
            set { xn_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public string Context
        {
            get { return context_; }
            set { context_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        MessageDescriptor IMessage.Descriptor => null;

        public void WriteTo(CodedOutputStream output)
        {
            if (ln_.Length != 0)
            {
                // Tag 10 is field 1, length-delimited. WriteString puts the UTF-8 byte count and
                // then the bytes.
                output.WriteRawTag(10);
                output.WriteString(ln_);
            }
            if (xn_.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(xn_);
            }
            if (context_.Length != 0)
            {
                // Tag 26 is field 3, length-delimited.
                output.WriteRawTag(26);
                output.WriteString(context_);
            }
        }

        public int CalculateSize()
        {
            int size = 0;
            if (ln_.Length != 0)
            {
                // This counts UTF-8 bytes, not characters: a 4-character ASCII name gives 1 + 1 +
                // 4 = 6. Text of 128 bytes or more needs a two-byte length prefix.
                size += 1 + CodedOutputStream.ComputeStringSize(ln_);
            }
            if (xn_.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(xn_);
            }
            if (context_.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(context_);
            }
            return size;
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            // This reads until ReadTag returns 0. A repeated field keeps its last value, and
            // unknown fields are skipped, so they are not written back.
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    case 10:
                        Ln = input.ReadString();
                        break;
                    case 18:
                        Xn = input.ReadString();
                        break;
                    case 26:
                        Context = input.ReadString();
                        break;
                    default:
                        input.SkipLastField();
                        break;
                }
            }
        }

        public void MergeFrom(EntityFileValue other)
        {
            if (other == null)
            {
                return;
            }
            // Empty values in other are ignored, so merging a removed sector (empty Ln) onto this
            // one keeps its old name.
            if (other.ln_.Length != 0)
            {
                Ln = other.Ln;
            }
            if (other.xn_.Length != 0)
            {
                Xn = other.Xn;
            }
            if (other.context_.Length != 0)
            {
                Context = other.Context;
            }
        }

        public EntityFileValue Clone() => new EntityFileValue(this);

        public bool Equals(EntityFileValue other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            // This is an ordinal string comparison of all three fields. GetHashCode XORs the same
            // three, so equal values hash alike.
            return ReferenceEquals(other, this) || (Ln == other.Ln && Xn == other.Xn && Context == other.Context);
        }

        public override bool Equals(object other) => Equals(other as EntityFileValue);

        public override int GetHashCode() => Ln.GetHashCode() ^ Xn.GetHashCode() ^ Context.GetHashCode();
    }
}
