using System.IO;
using Jalsavan.Sdk;
using Privotec.Util;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The web-services stand-in on a free loopback port, reached through the shipped
    /// workspace\HttpReplaceConfig.json as the program reads it (its port moved to the stand-in's).
    /// </summary>
    public sealed class WebStandIn : IDisposable
    {
        public WebServer.WebServer Server { get; } = new WebServer.WebServer();

        public WebStandIn()
        {
            var shipped = JsonHelper.ReadJsonFileData<List<ReplaceConfig>>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "HttpReplaceConfig.json"), out bool read);
            Assert.True(read);
            foreach (var config in shipped)
                config.NewUrlString = config.NewUrlString.Replace("127.0.0.1:9702", "127.0.0.1:" + Server.Port);
            HttpManager.HttpReplaceConfig = shipped;
        }

        public void Dispose() => Server.Dispose();
    }
}
