/*
 * Public server listing of names and host/port sites; both lists start empty, so callers can add
 * without null checks.
 */
using System.Collections.Generic;

namespace Privotec.WelnoLio.GMSClientSDK {
    public class ServerInfoModel {
        public List<Server> ServerList { get; set; } = new List<Server>();

        public List<Site> Sites { get; set; } = new List<Site>();
    }

    public class Server {
        public string Name { get; set; }
    }

    public class Site {
        public string Host { get; set; }

        public int Port { get; set; }

    }
}
