namespace Privotec.Util.IPC
{
    /// <summary>
    /// A message to send to another process: its target, kind, request id and body.
    /// </summary>
    public class IPCDataRequest
    {
        /// <summary>Process id of the receiver.</summary>
        public int DstID { get; set; }

        public IPCDataType DataType { get; set; }

        /// <summary>Id that a reply carries back; 0 for a message that expects none.</summary>
        public int RequestID { get; set; }

        public byte[] Content { get; set; }

        /// <summary>Bytes of Content to send; 0 sends all of Content.</summary>
        public int ContentLength { get; set; }

        /// <summary>Content was rented from ArrayPool&lt;byte&gt;.Shared; the channel returns it once sent.</summary>
        public bool IsPooled { get; set; }

        /// <summary>Milliseconds to wait for the reply of a request.</summary>
        public int TimeOut { get; set; }

        /// <summary>Stopwatch timestamp taken when the request was made.</summary>
        public long CreatedQpc { get; set; }
    }
}
