using FlightTests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using Flight.TradeCenter.DataCenter;
using Xunit;

/// <summary>
/// The registry of live connections (TradeCallerManager, as the login registers a caller and
/// makes it the main account) and CancelOrderManager cancelling several of its orders at once,
/// against the in-memory CTP front of stubs/Ctp.
/// </summary>
public class TradeCallerManagerTests
{
    private const string Address = "tcp://127.0.0.1:41306";

    [Fact]
    public void TheMainAccountPlacesOrdersThatAreCancelledTogether()
    {
        CtpBroker.Serve(Address).AddInvestor("9999", "8802", "pw2", 1000000);
        var account = new BrokerAccount("C1", 1, "8802");
        // The account's company and counter, as the company list the login reads holds them.
        var company = new Company { CompanyID = "C1", CounterList = new List<Counter> { new Counter { CounterID = 1, CounterName = "CTP", CounterType = CounterType.CTP } } };
        CompanyCollection.Companies = new List<ICompany>(CompanyCollection.Companies ?? new List<ICompany>()) { company };
        var caller = CtpLogin.Caller(Address, account, "pw2");
        Assert.Equal(0, caller.Init().Result.ErrorNo);
        Assert.False(TradeCallerManager.AddTradeCaller(caller).IsError);
        // One connection an account: a second caller for it is refused.
        Assert.True(TradeCallerManager.AddTradeCaller(caller).IsError);
        TradeCallerManager.SetMainTrader(caller);
        try
        {
            Assert.Same(caller, TradeCallerManager.Get(account));
            var ids = new[] { 3000.0, 3010.0 }.Select(price => TradeCallerManager.Main.SendOrder(new SendOrderArg
            {
                Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open, Price = price, Quantity = 1, OrderType = OrderType.LMT,
            }).Result).Select(r => { Assert.Equal(0, r.ErrorNo); return r.Data; }).ToList();
            var orders = caller.GetOrderInfo().Result.Data.FindAll(o => ids.Contains(o.OrderID));
            Assert.Equal(2, orders.Count);
            orders.ForEach(o => o.BrokerAccount = account);

            Assert.Equal(0, CancelOrderManager.Instance.CancelAllAsync(orders).Result.ErrorNo);
            Assert.True(SpinWait.SpinUntil(() => caller.GetOrderInfo().Result.Data.FindAll(o => ids.Contains(o.OrderID)).All(o => o.Status == OrderStatus.AllCancelled), 5000));
            Assert.Equal(-1, CancelOrderManager.Instance.CancelAllAsync(new List<OrderInfo>()).Result.ErrorNo);
        }
        finally
        {
            Assert.True(TradeCallerManager.RemoveTradeCaller(account, UseTraderMember.All, true));
        }
        Assert.Null(TradeCallerManager.Get(account));
        // The removed main account is main no more.
        Assert.Null(TradeCallerManager.Main);
    }
}
