using System.Net;
using System.Xml.Linq;

namespace Privotec.Core
{
    /// <summary>
    /// A group of quote servers that offer the same services: its tags, the port they listen on
    /// and their addresses, as the services file lists them
    /// (<c>&lt;ServerGroup tags="a,b" port="n"&gt;&lt;Address&gt;ip&lt;/Address&gt;...</c>).
    /// </summary>
    public class DataServerGroup
    {
        public List<string> ServiceTags { get; set; } = new List<string>();

        public uint Port { get; set; }

        public List<IPAddress> AddressList { get; set; } = new List<IPAddress>();

        public IEnumerable<IPEndPoint> EndPoints => AddressList.Select(address => new IPEndPoint(address, (int)Port));

        /// <summary>The group an element of the services file describes.</summary>
        public static DataServerGroup Parse(XElement element)
        {
            var group = new DataServerGroup
            {
                ServiceTags = ((string)element.Attribute("tags") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToList(),
                Port = uint.TryParse((string)element.Attribute("port"), out uint port) ? port : 0,
            };
            foreach (XElement address in element.Elements("Address"))
            {
                if (IPAddress.TryParse(address.Value.Trim(), out IPAddress ip))
                    group.AddressList.Add(ip);
                else
                    group.AddressList.AddRange(Dns.GetHostAddresses(address.Value.Trim()).Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork));
            }
            return group;
        }
    }
}
