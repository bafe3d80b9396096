using System;
using System.Xml.Linq;
using Privotec.Core;

namespace CoreTests
{
    /// <summary>
    /// The quote and auth server stand-in on a free loopback port, with the data centre configured
    /// from the shipped workspace\Services.xml pointed at that port.
    /// </summary>
    public sealed class QuoteServerFixture : IDisposable
    {
        public QuoteServerFixture()
        {
            XElement config = XElement.Load(DataCenter.ConfigFilePath);
            foreach (XAttribute port in config.Descendants().Attributes("port"))
                port.Value = Server.Port.ToString();
            DataCenter.Current.ConfigXml = config;
        }

        public QuoteServer.QuoteServer Server { get; } = new QuoteServer.QuoteServer();

        public void Dispose()
        {
            DataCenter.Current.CloseAllOnlineSession();
            Server.Dispose();
        }
    }
}
