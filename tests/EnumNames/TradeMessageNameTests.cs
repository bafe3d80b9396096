using FlightTests;
using System.Collections.Concurrent;
using Ctp.Core;
using Flight.Base;
using Flight.Sdk;
using Flight.TradeCenter;
using Flight.TradeCenter.DataCenter;
using Xunit;

namespace Tests.EnumNames
{
    /// <summary>
    /// Flight's TradeCaller and OrderDataCenter tell the user of an order and its fill in lines that
    /// name the status, side and offset (GetEnumDescription, which for these enums is the value's
    /// name), so each must have one name: with second names they read "Reported ... buy OPEN".
    /// </summary>
    public class TradeMessageNameTests
    {
        private const string Address = "tcp://127.0.0.1:41851";

        [Fact]
        public void AnOrderAndItsFillAreReportedWithStatusSideAndOffsetByName()
        {
            CtpBroker.Serve(Address).AddInvestor("9999", "8851", "pw1", 1000000);
            var account = new BrokerAccount("C1", 1, "8851");
            var caller = CtpLogin.Caller(Address, account, "pw1");
            var lines = new BlockingCollection<string>();
            Action<BrokerAccount, string> print = (a, msg) => { if (a?.AccountID == "8851") lines.Add(msg); };
            NotifyCommands.Instance.PrintLogMessage += print;
            try
            {
                Assert.Equal(0, caller.Init().Result.ErrorNo);
                new OrderDataCenter().Register(caller).Wait();
                var arg = new SendOrderArg { Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open, Price = 3500, Quantity = 2, OrderType = OrderType.LMT };
                Assert.Equal(0, caller.SendOrder(arg).Result.ErrorNo);

                var seen = new List<string>();
                while (!(seen.Contains("成交 rb2610 Buy Open 3500 2手") && seen.Contains("Inserted rb2610 Buy Open 3500 2手")) && lines.TryTake(out var line, 5000))
                    seen.Add(line);
                Assert.Contains("成交 rb2610 Buy Open 3500 2手", seen);
                Assert.Contains("Inserted rb2610 Buy Open 3500 2手", seen);
            }
            finally
            {
                NotifyCommands.Instance.PrintLogMessage -= print;
                caller.Dispose();
            }
        }
    }
}
