/*
 * Describes one server endpoint, with both address and port kept as strings.
 */
namespace Privotec.MqApi
{
    public class ServerInfo
    {
        public string Ip;
        public string Port;
        public bool IsTestServer;
    }
}
