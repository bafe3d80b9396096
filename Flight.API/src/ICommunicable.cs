using Flight.Base;

namespace Flight.API
{
    /// <summary>
    /// Communication Interface
    /// </summary>
    public interface ICommunicable
    {
        /// <summary>
        /// Returns before the message is delivered.
        /// </summary>
        int SendAsync(MsgType msgType,string msg);
        /// <summary>
        /// Blocks until the receiver handles the message or the timeout ends.
        /// </summary>
        int Send(MsgType msgType, string msg);
        /// <summary>
        /// Listen to a global msg
        /// </summary>
        event DelegateReceiveGolbal OnReceiveGolbalMsg;
    }
}
