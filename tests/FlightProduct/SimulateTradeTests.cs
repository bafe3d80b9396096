/*
 * Runs an HttpListener on a free loopback port for each test instance; xunit builds one instance
 * per test. The listener answers from a per-test path map. The constructor points the
 * simulated-account and match-list URL types at it through HttpManager's replace list, and Dispose
 * closes the listener. Paths with no answer get status 500, so the tests can see how SimulateTrade
 * reports a failed query (-1) and a non-zero code in the match list (-2).
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Flight.Product;
using Jalsavan.Sdk;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The simulated account of the login's simulated company (SimulateTrade), against a loopback
    /// web server started here; the program's URLs are pointed at it the way the shipped
    /// HttpReplaceConfig.json points them (HttpManager's replace list).
    /// </summary>
    [Collection("Jalsavan web")]
    public class SimulateTradeTests : System.IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _base;

        /// <summary>The answer of each path (null: the server fails the request).</summary>
        private readonly Dictionary<string, string> _answers = new Dictionary<string, string>();

        public SimulateTradeTests()
        {
            // Binding port 0 lets the OS pick a free port. The probe is stopped at once so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash.
            _base = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(_base);
            _listener.Start();
            // Serve is left running in the background and is not awaited. It ends when Dispose
            // closes the listener.
            Task.Run(Serve);
            // The SimulateAccount template keeps {0} in p_name, so GetAccount("u1") requests
            // /verify?reqtype=islaunched&p_name=u1.
            HttpManager.HttpReplaceConfig = new List<ReplaceConfig>
            {
                new ReplaceConfig { MatchKeyString = UrlType.SimulateAccount, NewUrlString = _base + "verify?reqtype=islaunched&p_name={0}" },
                new ReplaceConfig { MatchKeyString = UrlType.SimulateMatchList, NewUrlString = _base + "match" },
            };
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener makes GetContextAsync throw; either exception type ends the
                // loop.
                try { context = await _listener.GetContextAsync(); }
                catch (HttpListenerException) { return; }
                catch (System.ObjectDisposedException) { return; }
                // The key is the path, "?" and p_name, so the verify request for u1 is answered by
                // "/verify?u1". /match has no p_name, so the key "/match?" misses and the bare
                // path is tried next.
                _answers.TryGetValue(context.Request.Url.AbsolutePath + "?" + context.Request.QueryString["p_name"], out var answer);
                if (answer == null) _answers.TryGetValue(context.Request.Url.AbsolutePath, out answer);
                // A missing answer gives 500 with an empty body.
                context.Response.StatusCode = answer == null ? 500 : 200;
                var body = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        [Fact]
        public void TheUsersSimulatedAccountIsRead()
        {
            _answers["/verify?u1"] = "{\"errorcode\":0,\"errormsg\":\"\",\"result\":[{\"usrid\":\"880001\"}]}";

            var account = SimulateTrade.GetAccount("u1").Result;

            Assert.Equal(0, account.ErrorNo);
            Assert.Equal("880001", account.Data);
        }

        [Fact]
        public void AFailedQueryIsReportedAsNoConnection()
        {
            var account = SimulateTrade.GetAccount("u2").Result;

            Assert.Equal(-1, account.ErrorNo);
        }

        [Fact]
        public void TheMatchAccountIsTheNamedMatchsOrTheLatest()
        {
            // The named match m1 yields a1. With no match code, the second listed entry, a2, is
            // taken.
            _answers["/match"] = "{\"code\":0,\"msg\":\"\",\"data\":[{\"match_code\":\"m1\",\"account\":\"a1\"},{\"match_code\":\"m2\",\"account\":\"a2\"}]}";

            Assert.Equal("a1", SimulateTrade.GetMatchAccount("u1", "m1").Result.Data);
            Assert.Equal("a2", SimulateTrade.GetMatchAccount("u1").Result.Data);
            // A non-zero code in a 200 response is reported as ErrorNo -2.
            _answers["/match"] = "{\"code\":-652,\"msg\":\"\",\"data\":null}";
            Assert.Equal(-2, SimulateTrade.GetMatchAccount("u1").Result.ErrorNo);
        }
    }
}
