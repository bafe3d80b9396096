namespace Privotec.Util.IPC
{
    /// <summary>
    /// A message received over the IPC channel: a request or push handed to a receiver, or the
    /// reply to a request.
    /// </summary>
    public class MsgContent
    {
        public MsgHeader Header { get; set; } = new MsgHeader();

        public ArraySegment<byte> Body { get; set; } = new ArraySegment<byte>(Array.Empty<byte>());

        /// <summary>No reply came within the request's TimeOut, or the request could not be delivered.</summary>
        public bool IsTimeOutResponse { get; set; }
    }
}
