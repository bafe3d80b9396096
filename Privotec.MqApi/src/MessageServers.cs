/*
 * Holds a server list that starts empty rather than null, so indexing it throws until it is
 * filled.
 */
using System.Collections.Generic;

namespace Privotec.MqApi
{
    //MessageServers,用法： messageServers.servers[0].Ip 
    public class MessageServers
    {
        public List<ServerInfo> servers = new List<ServerInfo>();
    }
}
