namespace Privotec.Util.IPC
{
    /// <summary>
    /// Header of a message received over the IPC channel.
    /// </summary>
    public class MsgHeader
    {
        /// <summary>An IPCDataType value.</summary>
        public int DataType { get; set; }

        public int RequestID { get; set; }

        /// <summary>Process id of the sender; replies go back to it.</summary>
        public int SrcPID { get; set; }

        /// <summary>The sender waits for a reply with the same RequestID.</summary>
        public bool IsRequest { get; set; }
    }
}
