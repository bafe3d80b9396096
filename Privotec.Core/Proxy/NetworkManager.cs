/*
 * Holds the proxy settings as plain properties, reads and writes them as one Network element, and
 * turns them into the shared ProxyProvider. ImportConfig has to run before CreateProxyProvider for
 * loaded values to count; CreateProxyProvider only replaces ProxyProvider.Current, and web
 * requests use it only once HttpGlobalProxy is called on it.
 */
using System.Xml.Linq;

namespace Privotec.Core.Proxy
{
    /// <summary>
    /// The user's network settings (Network.xml in the user's config folder):
    /// <c>&lt;Network&gt;&lt;Proxy enable=".." host=".." port=".." user=".." password=".."/&gt;&lt;/Network&gt;</c>.
    /// CreateProxyProvider makes ProxyProvider.Current from them.
    /// </summary>
    public class NetworkManager
    {
        /// <summary>
        /// Changes to this shared instance reach the proxy only when CreateProxyProvider runs
        /// again.
        /// </summary>
        public static NetworkManager Current { get; } = new NetworkManager();

        public bool ProxyEnabled { get; set; }

        public string ProxyHost { get; set; } = string.Empty;

        public int ProxyPort { get; set; }

        public string ProxyUser { get; set; } = string.Empty;

        public string ProxyPassword { get; set; } = string.Empty;

        public XElement ExportConfig()
        {
            return new XElement("Network", new XElement("Proxy",
                new XAttribute("enable", ProxyEnabled), new XAttribute("host", ProxyHost), new XAttribute("port", ProxyPort),
                new XAttribute("user", ProxyUser), new XAttribute("password", ProxyPassword)));
        }

        public void ImportConfig(XElement element)
        {
            XElement proxy = element?.Element("Proxy");
            // Without a Proxy child the current values stay as they are; they are not reset.
            if (proxy == null)
                return;
            // A missing attribute falls back to its default, but a value that is not a valid bool
            // or int makes the explicit cast throw FormatException.
            ProxyEnabled = (bool?)proxy.Attribute("enable") ?? false;
            ProxyHost = (string)proxy.Attribute("host") ?? string.Empty;
            ProxyPort = (int?)proxy.Attribute("port") ?? 0;
            ProxyUser = (string)proxy.Attribute("user") ?? string.Empty;
            ProxyPassword = (string)proxy.Attribute("password") ?? string.Empty;
        }

        public void CreateProxyProvider()
        {
            ProxyProvider.Current = new ProxyProvider(ProxyEnabled && !string.IsNullOrEmpty(ProxyHost) && ProxyPort > 0
                ? new Uri($"http://{ProxyHost}:{ProxyPort}") : null, ProxyUser, ProxyPassword);
        }
    }
}
