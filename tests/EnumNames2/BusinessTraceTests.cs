using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Sdk.Condition;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Tests.Jalsavan;
using Xunit;
using CondiLoginReq = Flight.Sdk.Condition.CondiLoginReq;

namespace Tests.EnumNames2
{
    /// <summary>
    /// The APM trace names each trade business by its BusinessType name (ToString); a value with a
    /// second name would go out under either. The condition service's start (refused here behind
    /// the stand-in library's licence) is counted and its failure traced as InitCondition.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class BusinessTraceTests
    {
        private class Lines : TraceListener
        {
            public readonly List<string> All = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
            public override void WriteLine(string message, string category)
            {
                lock (All) All.Add(category + " " + message);
            }
        }

        [Fact]
        public async Task TheConditionServiceStartIsTracedUnderItsBusinessName()
        {
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u902&account=880902", 0, "", "880902", "") };
            var account = new BrokerAccount { AccountID = "880902" };
            var gateway = new TcpListener(IPAddress.Loopback, 0);
            var lines = new Lines();
            gateway.Start();
            Trace.Listeners.Add(lines);
            try
            {
                var login = new CondiLoginReq { client_id = "880902", trade_password = "111111", qsid = "8080", wtid = "6675", Account = account };
                Assert.NotEmpty(await CondiRequest.Init(login, new List<string> { "127.0.0.1:" + ((IPEndPoint)gateway.LocalEndpoint).Port }, account));
            }
            finally
            {
                Trace.Listeners.Remove(lines);
                gateway.Stop();
            }
            Assert.Contains("APM TradeBusinessCount InitCondition 880902", lines.All);
            Assert.Contains(lines.All, l => l.StartsWith("APM TradeBusinessFailed InitCondition -1 "));
        }
    }
}
