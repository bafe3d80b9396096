using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.Quote;
using Flight.TradeCenter;
using Flight.TradeCenter.DataCenter;
using Xunit;

namespace FlightTests
{
    /// <summary>
    /// The per-account data centres as TradeCallerManager registers them for a logged-in caller,
    /// against the in-memory CTP front of stubs/Ctp: the order centre keeps what the caller pushes
    /// (the order, then its fill), and the position centre prices a held position from a quote.
    /// The centres' own loads (their init and reload queries) key each account by
    /// BrokerAccount.GetUniqueAccountID, whose format string stays hidden: they cannot run here,
    /// so the stored positions, funds and trades are not loaded.
    /// </summary>
    public class DataCenterFillTests
    {
        private const string Address = "tcp://127.0.0.1:41724";

        [Fact]
        public void TheOrderCentreKeepsThePushedOrderAndItsFillAndAPositionIsPricedFromAQuote()
        {
            CtpBroker.Serve(Address).AddInvestor("9999", "8819", "pw19", 1000000);
            var account = new BrokerAccount("C1", 1, "8819");
            // The account's company and counter, as the company list the login reads holds them.
            var company = new Company { CompanyID = "C1", CounterList = new List<Counter> { new Counter { CounterID = 1, CounterName = "CTP", CounterType = CounterType.CTP } } };
            CompanyCollection.Companies = new List<ICompany>(CompanyCollection.Companies ?? new List<ICompany>()) { company };
            var caller = CtpLogin.Caller(Address, account, "pw19");
            Assert.Equal(0, caller.Init().Result.ErrorNo);
            Assert.False(TradeCallerManager.AddTradeCaller(caller).IsError);
            try
            {
                var sent = caller.SendOrder(new SendOrderArg
                {
                    Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open, Price = 3500, Quantity = 2, OrderType = OrderType.LMT,
                }).Result;
                Assert.Equal(0, sent.ErrorNo);
                Assert.True(SpinWait.SpinUntil(() => DataCenterManger.OrderCenter.Get(account).Any(o => o.OrderID == sent.Data && o.Status == OrderStatus.AllDealed && o.Filled == 2), 5000));
                Assert.Equal(account, DataCenterManger.OrderCenter.Get(account).Single().BrokerAccount);
                Assert.Empty(DataCenterManger.OrderCenter.GetOpenOrderInfos(account));

                // The stand-in reports the order filled before it books the trade into the position,
                // and the position's open price follows its volume.
                List<PositionInfo> positions = null;
                Assert.True(SpinWait.SpinUntil(() => (positions = caller.GetPositionInfo(false).Result.Data)?.Count == 1 && positions[0].OpenAvgPrice > 0, 5000));
                var position = positions[0];
                var rebar = new VarietyInfo { Market = Exchange_F.SHFE, PriceStep = 1, TradeUnit = 10, BidUnit = 1 };
                Assert.True(DataCenterManger.PositionCenter.UpdateProfitByQuote(position, new QuoteInfo { LastPrice = 3520, SettlementPx = 3520 }, rebar, account));
                Assert.Equal((3520 - 3500) * 2 * 10, position.DropIncomeFloat, 6);
                Assert.Equal(3520 * 2 * 10, position.MarketValue, 6);
            }
            finally
            {
                Assert.True(TradeCallerManager.RemoveTradeCaller(account, UseTraderMember.All, true));
            }
            Assert.Empty(DataCenterManger.OrderCenter.Get(account));
        }

        [Fact]
        public void AFillDeliveredTwiceAdvancesItsOrderOnce()
        {
            var account = new BrokerAccount("C1", 1, "8820");
            var center = new OrderDataCenter();
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(OrderDataCenter).GetMethod("SetOrderInfos", flags).Invoke(center, new object[] { account, new List<OrderInfo> { new OrderInfo { OrderID = "O1", Quantity = 3, Status = OrderStatus.Inserted } } });
            var fill = typeof(OrderDataCenter).GetMethod("OrderFilledOperate", flags);
            fill.Invoke(center, new object[] { account, new TransactionInfo { OrderID = "O1", ExecutionID = "T1", Volume = 1 } });
            fill.Invoke(center, new object[] { account, new TransactionInfo { OrderID = "O1", ExecutionID = "T1", Volume = 1 } });

            var order = center.Get(account).Single();
            Assert.Equal((1, OrderStatus.PartialDealed), (order.Filled, order.Status));
        }
    }
}
