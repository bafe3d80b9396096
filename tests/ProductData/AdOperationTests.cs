/*
 * Each test runs a static job in the DataProcessDomain. WithOperationServer picks a free loopback
 * port, serves canned JSON there with HttpListener, and points the ad-operation URL at it through
 * HttpManager.HttpReplaceConfig. It then hands the resolved IAdOperationService to the job and
 * returns the query strings it received. Ad builds one advertisement's JSON, with a fatigue block
 * when one is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The advertisement positions (AdOperationClass, as AppService resolves it in the data
    /// process, where RunInstance starts it first) read from an operation server the test serves on loopback: per position
    /// the advertisement of the highest priority whose window holds now, and, when a full page came
    /// back fatigued, a second query naming the fatigued ids.
    /// </summary>
    public class AdOperationTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public AdOperationTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        /// <summary>
        /// These are Unix-second bounds a day either side of now: an ad ending at Past has a closed
        /// window, and one ending at Future is still open.
        /// </summary>
        private static readonly long Past = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds();
        private static readonly long Future = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds();

        private static string Ad(int id, int priority, long end, string fatigue = null) =>
            $"{{\"id\":{id},\"content\":\"ad{id}\",\"priority\":{priority},\"starttime\":{Past},\"endtime\":{end},\"link\":{{\"openType\":1,\"url\":\"http://127.0.0.1/{id}\"}}" +
            (fatigue == null ? "" : ",\"fatigueswitch\":1,\"fatigue\":" + fatigue) + "}";

        /// <summary>Serves the answer for each query (by its query string) and returns the queries seen.</summary>
        private static async Task<List<string>> WithOperationServer(Func<string, string> answer, Func<IAdOperationService, Task> run)
        {
            // Binding to port 0 lets the system choose a free port, which is released again so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var queries = new List<string>();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The loop answers each request in the background with answer(query), and it records
            // the query under a lock because the list is filled off the test's thread.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    string query = context.Request.Url.Query;
                    lock (queries) queries.Add(query);
                    byte[] body = Encoding.UTF8.GetBytes(answer(query));
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            // The doubled braces leave a literal {0} placeholder in the replacement URL for the
            // service's own formatting; every ad-operation request now reaches this server.
            HttpManager.HttpReplaceConfig = new List<ReplaceConfig> { new ReplaceConfig { MatchKeyString = UrlType.UrlAdOperation, NewUrlString = $"http://127.0.0.1:{port}/ad?versionid={{0}}" } };
            try
            {
                await run(AppService.GetService<IAdOperationService>());
            }
            finally
            {
                // Closing the listener in the finally stops the serving loop even when the job
                // throws.
                listener.Close();
            }
            return queries;
        }

        [Fact]
        public void EachPositionShowsItsHighestPriorityAdInItsWindow() => _domain.Run(PositionsJob);

        private static async Task PositionsJob()
        {
            // Ad 3 has the highest priority, 9, but its window ended yesterday, so ad 2 with
            // priority 5 beats ad 1; no Login ads are served, so that position is null.
            string page = "{\"status_code\":\"0\",\"data\":{\"TrayList\":[" + Ad(1, 1, Future) + "," + Ad(2, 5, Future) + "," + Ad(3, 9, Past) + "]}}";
            await WithOperationServer(q => page, async service =>
            {
                await service.InitOperation();
                var info = service.GetAdOperation(AdOperationType.TrayList);
                Assert.Equal(2, info.Id);
                Assert.Equal("http://127.0.0.1/2", info.LinkUrl);
                Assert.Null(service.GetAdOperation(AdOperationType.Login));
            });
        }

        [Fact]
        public void AFullPageOfFatiguedAdsIsAskedAgainWithoutThem() => _domain.Run(FatigueJob);

        private static async Task FatigueJob()
        {
            // The five page-fatigue counts are recorded before the server answers with exactly
            // those ids, each carrying a fatigue setting, so the first answer is a full page of
            // fatigued ads.
            for (int id = 9101; id <= 9105; id++)
                AdOperationConfig.Instance.IncrementCountFatigue(id, AdOperationType.TrayList, AdFatigueType.Page);
            string fatigued = "{\"status_code\":\"0\",\"data\":{\"TrayList\":[" + string.Join(",", Enumerable.Range(9101, 5).Select(id => Ad(id, 1, Future, "{\"show\":1}"))) + "]}}";
            string fresh = "{\"status_code\":\"0\",\"data\":{\"TrayList\":[" + Ad(9200, 1, Future) + "]}}";
            // The service is kept so the shown ad can be read after the server has closed, which
            // shows that the second answer was already taken in during InitOperation.
            IAdOperationService used = null;
            // Plain queries get the fatigued page, and a query carrying fatiguedegree= gets the
            // single fresh ad 9200; the asserts check that 9200 is shown and that the second query
            // named TrayList and all five ids in order.
            var queries = await WithOperationServer(q => q.Contains("fatiguedegree=") ? fresh : fatigued, async service =>
            {
                used = service;
                await service.InitOperation();
            });
            Assert.Equal(9200, used.GetAdOperation(AdOperationType.TrayList).Id);
            Assert.Contains(queries, q => q.Contains("adtype=TrayList") && q.Contains("fatiguedegree=9101,9102,9103,9104,9105"));
        }
    }
}
