/*
 * Wraps a list of EntityFile messages as the body of a cloud-storage exchange. AccountStorage
 * parses a pull's body into it and copies File into the answer's files. Each file travels under
 * tag 10 as a length-prefixed EntityFile, so the list order is the wire order.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The files pushed to the account's cloud storage in one request; its bytes are the body of
    /// the push. Wire format: 1 file (repeated EntityFile).
    /// </summary>
    public sealed class UploadRequest : IMessage<UploadRequest>
    {
        /// <summary>
        /// Tag 10 is field 1, length-delimited. The codec writes each file as tag, length and
        /// EntityFile bytes, and parses them with EntityFile.Parser.
        /// </summary>
        private static readonly FieldCodec<EntityFile> _repeated_file_codec = FieldCodec.ForMessage(10, EntityFile.Parser);

        private readonly RepeatedField<EntityFile> file_ = new RepeatedField<EntityFile>();

        public UploadRequest()
        {
        }

        private UploadRequest(UploadRequest other)
        {
            file_ = other.file_.Clone();
        }

        public RepeatedField<EntityFile> File => file_;

        MessageDescriptor IMessage.Descriptor => null;

        public void WriteTo(CodedOutputStream output) => file_.WriteTo(output, _repeated_file_codec);

        public int CalculateSize() => file_.CalculateSize(_repeated_file_codec);

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if (tag == 10)
                {
                    // Each tag 10 adds one file, so files are kept in the order they arrive.
                    file_.AddEntriesFrom(input, _repeated_file_codec);
                }
                else
                {
                    input.SkipLastField();
                }
            }
        }

        public void MergeFrom(UploadRequest other)
        {
            if (other != null)
            {
                // This appends other's file objects themselves, not copies, so both requests then
                // share them.
                file_.Add(other.file_);
            }
        }

        public UploadRequest Clone() => new UploadRequest(this);

        public bool Equals(UploadRequest other) => !ReferenceEquals(other, null) && file_.Equals(other.file_);

        public override bool Equals(object other) => Equals(other as UploadRequest);

        public override int GetHashCode() => file_.GetHashCode();
    }
}
