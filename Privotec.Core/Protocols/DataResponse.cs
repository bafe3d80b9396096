namespace Privotec.Core.Protocols
{
    /// <summary>
    /// A reply of the quote data centre. <see cref="ErrorCode"/> 0 is success; a reply with any
    /// other code is bad.
    /// </summary>
    public class DataResponse
    {
        /// <summary>The error code of a request that got no reply in time.</summary>
        private const int TimeOutErrorCode = -1;

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; } = string.Empty;

        public virtual bool IsBad => ErrorCode != 0;

        /// <summary>True when the request timed out.</summary>
        public bool IsTimeOutResponse => ErrorCode == TimeOutErrorCode;

        /// <summary>
        /// The reply packed for sending to another process: a <see cref="BinaryPack"/> whose body
        /// is this reply's bytes (see <see cref="WriteBody"/>).
        /// </summary>
        public BinaryPack ExportBinaryPack()
        {
            using (var ms = new MemoryStream())
            using (var writer = new BinaryWriter(ms, System.Text.Encoding.UTF8))
            {
                writer.Write(ErrorCode);
                writer.Write(ErrorMessage ?? string.Empty);
                WriteBody(writer);
                writer.Flush();
                var pack = new BinaryPack();
                pack.FillBody(ms.ToArray());
                return pack;
            }
        }

        /// <summary>Writes the reply's content after the error code and message.</summary>
        protected virtual void WriteBody(BinaryWriter writer)
        {
        }

        /// <summary>Reads the content that <see cref="WriteBody"/> wrote.</summary>
        protected virtual void ReadBody(BinaryReader reader)
        {
        }

        /// <summary>
        /// Fills a reply from the body of a pack that <see cref="ExportBinaryPack"/> made (the bytes
        /// after the pack's head).
        /// </summary>
        public static T FromBody<T>(byte[] body) where T : DataResponse, new()
        {
            var response = new T();
            using (var reader = new BinaryReader(new MemoryStream(body ?? new byte[0]), System.Text.Encoding.UTF8))
            {
                response.ErrorCode = reader.ReadInt32();
                response.ErrorMessage = reader.ReadString();
                response.ReadBody(reader);
            }
            return response;
        }
    }
}
