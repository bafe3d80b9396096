using System.IO;
using System.Xml.Linq;

namespace Privotec.Core.Operations
{
    /// <summary>
    /// The distribution channel the client was installed from: the installer copies the channel's
    /// channel_info.xml beside the program; its root's <c>qsid</c> attribute (or element) names the
    /// channel. Empty when the client came without one.
    /// </summary>
    public static class Qsid
    {
        private static readonly Lazy<string> _current = new Lazy<string>(Read);

        public static string Current => _current.Value;

        private static string Read()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "channel_info.xml");
            if (!File.Exists(path))
                return string.Empty;
            try
            {
                var root = XElement.Load(path);
                return (string)root.Attribute("qsid") ?? (string)root.Element("qsid") ?? string.Empty;
            }
            catch (System.Xml.XmlException)
            {
                return string.Empty;
            }
        }
    }
}
