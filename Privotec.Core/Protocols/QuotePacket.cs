using System.Text;

namespace Privotec.Core.Protocols
{
    /// <summary>
    /// One packet of the quote protocol: a <see cref="BinaryPack"/> (head with the body length)
    /// whose body is the packet number, the kind and the payload.
    /// </summary>
    public class QuotePacket
    {
        public QuotePacket(int number, QuotePacketKind kind, byte[] payload)
        {
            Number = number;
            Kind = kind;
            Payload = payload ?? new byte[0];
        }

        public QuotePacket(int number, QuotePacketKind kind, string text)
            : this(number, kind, Encoding.UTF8.GetBytes(text ?? string.Empty))
        {
        }

        /// <summary>A packet answering another: a packed reply as its payload.</summary>
        public QuotePacket(int number, QuotePacketKind kind, DataResponse response)
            : this(number, kind, response.ExportBinaryPack().FullBytes.Skip(BinaryPack.GarvitiaHeadLength).ToArray())
        {
        }

        public int Number { get; }

        public QuotePacketKind Kind { get; }

        public byte[] Payload { get; }

        public string Text => Encoding.UTF8.GetString(Payload);

        /// <summary>The payload read as a reply of the given version.</summary>
        public T AsResponse<T>() where T : DataResponse, new() => DataResponse.FromBody<T>(Payload);

        public async Task WriteToAsync(Stream stream)
        {
            var body = new byte[5 + Payload.Length];
            BitConverter.GetBytes(Number).CopyTo(body, 0);
            body[4] = (byte)Kind;
            Payload.CopyTo(body, 5);
            var pack = new BinaryPack();
            pack.FillBody(body);
            await stream.WriteAsync(pack.FullBytes, 0, pack.FullBytesLength).ConfigureAwait(false);
            await stream.FlushAsync().ConfigureAwait(false);
        }

        /// <summary>The next packet of the stream; null when the stream has ended.</summary>
        public static async Task<QuotePacket> ReadFromAsync(Stream stream)
        {
            byte[] head = await ReadExactlyAsync(stream, BinaryPack.GarvitiaHeadLength).ConfigureAwait(false);
            if (head == null)
                return null;
            var pack = new BinaryPack();
            pack.ImportBytes(head);
            if (head[0] != 0xFD || pack.BodyLength < 5)
                throw new InvalidDataException("not a quote packet");
            byte[] body = await ReadExactlyAsync(stream, pack.BodyLength).ConfigureAwait(false);
            if (body == null)
                return null;
            return new QuotePacket(BitConverter.ToInt32(body, 0), (QuotePacketKind)body[4], body.Skip(5).ToArray());
        }

        private static async Task<byte[]> ReadExactlyAsync(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = await stream.ReadAsync(buffer, read, count - read).ConfigureAwait(false);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }
    }
}
