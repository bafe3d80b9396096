using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Privotec.DrawLineTool.Manager;
using Privotec.Util;
using Xunit;

namespace Tests.DrawLine
{
    /// <summary>
    /// J10: the backup hosts listed in workspace\FuturesDNS.xml and the HTTP retry through them.
    /// The main host (127.0.0.2) refuses; its backups are a second refusing address and the
    /// loopback server the test starts.
    /// </summary>
    public class BackupHostTests
    {
        private static readonly int Port = FreePort();

        static BackupHostTests()
        {
            // DnsTestManager reads the list once, beside the entry assembly, when first used. Under
            // Mono File.Exists takes its "workspace\FuturesDNS.xml" as one file name while
            // XmlDocument.Load reads it as workspace/FuturesDNS.xml, so both are written.
            var dir = Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(DnsTestManager).Assembly).Location);
            var xml = "<hosts timestamp=\"1\">" +
                "<host main=\"127.0.0.2\"><ip>127.0.0.3</ip><ip>127.0.0.1</ip></host>" +
                "<host main=\"127.0.0.4\"><ip>127.0.0.5</ip></host>" +
                "</hosts>";
            Directory.CreateDirectory(Path.Combine(dir, "workspace"));
            File.WriteAllText(Path.Combine(dir, "workspace", "FuturesDNS.xml"), xml);
            File.WriteAllText(Path.Combine(dir, @"workspace\FuturesDNS.xml"), xml);
            // Another test may have used the manager first, before the list was there: read it now.
            typeof(DnsTestManager).GetMethod("LoadFuturesDNS", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(DnsTestManager.Instance, null);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void GetFallsBackToTheFirstBackupThatAnswersAndRemembersIt()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            var server = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    context.Response.Close(Encoding.UTF8.GetBytes("lines " + context.Request.Url.AbsolutePath), false);
                }
            });
            try
            {
                var url = $"http://127.0.0.2:{Port}/drawline/metadata";
                Assert.Equal("lines /drawline/metadata", HttpHelper.HttpGetStringAsync(url).Result);
                Assert.Equal("127.0.0.1", DnsTestManager.Instance.DnsMainIp["127.0.0.2"]);

                // The remembered backup is asked first next time.
                Assert.Equal("lines /drawline/metadata", HttpHelper.HttpGetStringAsync(url).Result);
                Assert.True(server.Wait(5000));
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void GetReturnsNullWhenTheMainHostAndEveryBackupRefuse()
        {
            Assert.Null(HttpHelper.HttpGetStringAsync($"http://127.0.0.4:{Port}/x").Result);
            Assert.False(DnsTestManager.Instance.DnsMainIp.ContainsKey("127.0.0.4"));
        }

        [Fact]
        public void CookieValueWithEqualsSignsIsSentWhole()
        {
            var sent = AnswerOnce(r => r.Headers["Cookie"] ?? "", () => HttpHelper.HttpGetStringAsync($"http://127.0.0.1:{Port}/drawline/metadata", cookie: "token=YWJjZA==").Result);
            Assert.Contains("token=YWJjZA==", sent);
        }

        [Fact]
        public void DeleteWithNoBodyIsSent()
        {
            var sent = AnswerOnce(r => r.HttpMethod + " " + r.Url.AbsolutePath, () => HttpHelper.HttpDeleteStringAsync($"http://127.0.0.1:{Port}/drawline/lines", null).Result);
            Assert.Equal("DELETE /drawline/lines", sent);
        }

        /// <summary>
        /// Serves one request on the loopback port, answering with what <paramref name="answer"/>
        /// reads off it, while <paramref name="call"/> runs.
        /// </summary>
        private static string AnswerOnce(Func<HttpListenerRequest, string> answer, Func<string> call)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            Task.Run(() =>
            {
                var context = listener.GetContext();
                context.Response.Close(Encoding.UTF8.GetBytes(answer(context.Request)), false);
            });
            try
            {
                return call();
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
