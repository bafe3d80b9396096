/*
 * Internal config shapes for server names and IP/port sites; both lists stay null until assigned.
 */
using System.Collections.Generic;

namespace Privotec.WelnoLio.GMSClientSDK {
    internal class GMSConfgModel {

        public List<string> ServerNames { get; set; }

        public List<IPConfig> ServerSites { get; set; }
    }

    internal class IPConfig {
        public string IPAddress { get; set; }

        public int Port { get; set; }
    }
}
