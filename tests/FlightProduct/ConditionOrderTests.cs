using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Product;
using Flight.Sdk.Condition;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Tests.Jalsavan;
using Xunit;
using CondiLoginReq = Flight.Sdk.Condition.CondiLoginReq;

namespace Tests.FlightProduct
{
    /// <summary>
    /// A cloud conditional order as the chart's condition line hands it to ConditionInteractHelper,
    /// sent through the condition service, whose library (the stand-in of stubs/TradeNative) always
    /// refuses its software licence; the refused start is counted and traced under its
    /// BusinessType name (ToString: a value with a second name would go out under either).
    /// Contract codes go through AppService (Code_F), so the test runs in that collection.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class ConditionOrderTests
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
        public async Task ADrawnConditionOrderIsBuiltOnTheTickAndRefusedBehindTheLicence()
        {
            using (new WebStandIn())
            {
                Assert.True(await VarietyManager.InitVariety());
            }
            // add | id | contract | - | condition | buy | open | 2 lots | limit | price | not reverse
            var order = ConditionInteractHelper.ToCondiOrderInfo("1|c1|rb2610|-|>=3500.3|1|1|2|0|3501|False");

            Assert.Equal(">=3500", order.Condition);
            Assert.Equal("rb2610", order.Symbol);
            Assert.Equal(Exchange_F.SHFE, order.Exchange);
            Assert.Equal(OrderSide.Buy, order.OrderSide);
            Assert.Equal(2, order.Volume);
            Assert.Equal(OrderType.LMT, order.OrderType);
            Assert.Null(ConditionInteractHelper.ToCondiOrderInfo("1|c1|rb2610|-|>=3500"));

            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u017&account=880017", 0, "", "880017", "") };
            var account = new BrokerAccount { AccountID = "880017" };
            var gateway = new TcpListener(IPAddress.Loopback, 0);
            var lines = new Lines();
            gateway.Start();
            Trace.Listeners.Add(lines);
            try
            {
                string address = "127.0.0.1:" + ((IPEndPoint)gateway.LocalEndpoint).Port;
                var login = new CondiLoginReq { client_id = "880017", trade_password = "111111", qsid = "8080", wtid = "6675", Account = account };
                string refused = await CondiRequest.Init(login, new List<string> { address }, account);
                Assert.Contains("软件许可", refused);
            }
            finally
            {
                Trace.Listeners.Remove(lines);
                gateway.Stop();
            }
            Assert.Contains("APM TradeBusinessCount InitCondition 880017", lines.All);
            Assert.Contains(lines.All, l => l.StartsWith("APM TradeBusinessFailed InitCondition -1 "));

            var sent = await CondiOrderOp.CreatePlus(account, order);
            Assert.True(sent.IsError);
            Assert.Equal(-101, sent.ErrorNo);
        }

        [Fact]
        public async Task AGatewayListedAfterAMalformedOneIsStillTried()
        {
            // The list is tried in a random order: each round, the good gateway must be reached
            // (and refused behind the licence) whichever side of the malformed entry it lands on.
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u017&account=880018", 0, "", "880018", "") };
            var account = new BrokerAccount { AccountID = "880018" };
            var gateway = new TcpListener(IPAddress.Loopback, 0);
            gateway.Start();
            try
            {
                string address = "127.0.0.1:" + ((IPEndPoint)gateway.LocalEndpoint).Port;
                for (int round = 0; round < 10; round++)
                {
                    var login = new CondiLoginReq { client_id = "880018", trade_password = "111111", qsid = "8080", wtid = "6675", Account = account };
                    string refused = await CondiRequest.Init(login, new List<string> { "127.0.0.1:port", address }, account);
                    Assert.Contains("软件许可", refused);
                }
            }
            finally
            {
                gateway.Stop();
            }
        }
    }
}
