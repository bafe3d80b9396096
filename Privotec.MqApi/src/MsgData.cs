/*
 * Pairs one HelperMsgType kind with a string body; the constructor checks neither value.
 */
namespace Privotec.MqApi
{
    public class MsgData
    {
        public MsgData(HelperMsgType msgType, string msgBody)
        {
            MsgType = msgType;
            MsgBody = msgBody;
        }

        public HelperMsgType MsgType { get; set; }

        public string MsgBody { get; set; }
    }
}
