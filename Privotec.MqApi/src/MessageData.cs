/*
 * Holds three strings set by the constructor; Protocol is a public field, while Aid and Pushid are
 * properties.
 */
namespace Privotec.MqApi
{
    public class MessageData
    {
        public string Protocol;

        public MessageData(string aid, string pushid, string protocol)
        {
            Aid = aid;
            Pushid = pushid;
            Protocol = protocol;
        }

        public string Aid { get; set; }

        public string Pushid { get; set; }
    }
}
