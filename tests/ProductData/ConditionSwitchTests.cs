/*
 * Each job runs in the DataProcessDomain. WithConditionList serves the canned ConditionList for
 * one request on a free loopback port and redirects the CONDITION URL there through
 * HttpManager.HttpReplaceConfig. It then passes the resolved IConditionSwitchService to the job
 * and returns the job's result. Within a job, SupportCondition is called first and the per-account
 * checks follow it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The broker feature switches (DpConditionSwitchHandler, as AppService resolves it in the data
    /// process), read from the cloud condition list that the test serves on loopback: the
    /// first row of the account's broker and counter that allows stop orders for an outside user
    /// gives the gateways and the condition kinds the account may use.
    /// </summary>
    public class ConditionSwitchTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public ConditionSwitchTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        /// <summary>
        /// Both rows share company C013, qs13 and wt13. The first has can_stop 2 and the second
        /// can_stop 1, and the test expects the second row's gateways, so the first row is passed
        /// over. The second row's condition_type list repeats one entry and holds a non-numeric
        /// one.
        /// </summary>
        private const string ConditionList = "{\"code\":\"0\",\"data\":[" +
            "{\"company_id\":\"C013\",\"qs_id\":\"qs13\",\"wt_id\":\"wt13\",\"can_stop\":2,\"can_condition\":1,\"condition_type\":\"0\",\"gateway_address\":\"127.0.0.1:7000\"}," +
            "{\"company_id\":\"C013\",\"qs_id\":\"qs13\",\"wt_id\":\"wt13\",\"can_stop\":1,\"can_condition\":1,\"condition_type\":\"10,8,x,8\",\"gateway_address\":\"127.0.0.1:7001,127.0.0.2:7002\"}]}";

        private static async Task<T> WithConditionList<T>(Func<IConditionSwitchService, Task<T>> run)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The task answers a single request and ends, so one fetch of the list must serve each
            // job.
            var serving = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                byte[] body = Encoding.UTF8.GetBytes(ConditionList);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            HttpManager.HttpReplaceConfig = new List<ReplaceConfig> { new ReplaceConfig { MatchKeyString = UrlType.CONDITION, NewUrlString = $"http://127.0.0.1:{port}/condition" } };
            try
            {
                // Awaiting run inside the try keeps the listener open until the job's calls
                // finish, and the finally closes it even when an assert throws.
                return await run(AppService.GetService<IConditionSwitchService>());
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void TheBrokersRowGivesGatewaysAndConditionKinds() => _domain.Run(GatewaysJob);

        private static async Task GatewaysJob()
        {
            // Broker C013 with counter 1, whose outer ids qs13 and wt13 match both rows of the
            // list.
            var account = new BrokerAccount("C013", 1, "13001");
            var counter = new Counter { CounterID = 1, OutCompanyID = "qs13", OutCounterID = "wt13" };
            var result = await WithConditionList(async service =>
            {
                var r = await service.SupportCondition(new Company { CompanyID = "C013" }, counter, account);
                // These checks come after SupportCondition: condition orders, repositioning and
                // reverse condition orders are allowed for this account, while auto stop is not.
                Assert.True(service.SupportCondiOrder(account));
                Assert.True(service.SupportReposition(account));
                Assert.True(service.SupportReverseCondiOrder(account));
                Assert.False(service.SupportAutoStop(account));
                return r;
            });
            Assert.Equal(0, result.ErrorNo);
            // The matching row's gateway string is split on commas into two addresses, and ErrorNo
            // 0 marks success.
            Assert.Equal(new List<string> { "127.0.0.1:7001", "127.0.0.2:7002" }, result.Data);
        }

        [Fact]
        public void ACounterTheListDoesNotNameIsRefused() => _domain.Run(RefusedJob);

        private static async Task RefusedJob()
        {
            var account = new BrokerAccount("C013", 2, "13002");
            // OutCounterID "other" matches no row's wt_id, so SupportCondition answers with
            // ErrorNo -1 and null Data.
            var counter = new Counter { CounterID = 2, OutCompanyID = "qs13", OutCounterID = "other" };
            var result = await WithConditionList(service => service.SupportCondition(new Company { CompanyID = "C013" }, counter, account));
            Assert.Equal(-1, result.ErrorNo);
            Assert.Null(result.Data);
        }
    }
}
