using FlightTests;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using Xunit;

/// <summary>
/// Flight's TradeCaller as the program creates it (Load(CounterType.CTP, account), then the login's
/// TradeAdapterCfg and Init), against the in-memory CTP front of stubs/Ctp, and for Femas, KSYS
/// (Kingstar), XONE_TRADE, UFX, FIX and SIM_TRADE against the counters of stubs/Femas, Kingstar, XOne,
/// Hundsun, Fix and TradeNative.
/// </summary>
public class TradeCallerTests
{
    private const string Address = "tcp://127.0.0.1:41305";

    private static SendOrderArg Order(OrderSide side, Offset offset, double price, int quantity, string symbol = "rb2610", OrderType type = OrderType.LMT) =>
        new SendOrderArg { Symbol = symbol, Exchange = Exchange_F.SHFE, OrderSide = side, Offset = offset, Price = price, Quantity = quantity, OrderType = type, HedgeFlag = HedgeFlag.Speculation };

    /// <summary>Queries until a row matches (each poll is a query of its own) and returns it.</summary>
    private static T WaitFor<T>(Func<ResultInfo<List<T>>> query, Func<T, bool> match, string never) where T : class
    {
        for (var i = 0; i < 50; i++)
        {
            var rows = query();
            Assert.Equal(0, rows.ErrorNo);
            var row = rows.Data.FirstOrDefault(match);
            if (row != null)
                return row;
            Thread.Sleep(100);
        }
        throw new TimeoutException(never);
    }

    /// <summary>Queries the caller's orders until the order reaches the status.</summary>
    private static void WaitForOrder(TradeCaller caller, string orderID, OrderStatus status) =>
        WaitFor(() => caller.GetOrderInfo().Result, o => o.OrderID == orderID && o.Status == status, orderID + " never " + status);

    [Fact]
    public void ALoggedInCallerQueriesPlacesCancelsAndReportsARefusal()
    {
        CtpBroker.Serve(Address).AddInvestor("9999", "8801", "pw1", 1000000);
        var caller = CtpLogin.Caller(Address, new BrokerAccount("C1", 1, "8801"), "pw1");
        Assert.Equal(0, caller.Init().Result.ErrorNo);
        Assert.Equal(1000000, caller.GetAssestInfo().Result.Data.Available, 6);

        var filled = caller.SendOrder(Order(OrderSide.Buy, Offset.Open, 3500, 2)).Result;
        Assert.Equal(0, filled.ErrorNo);
        WaitForOrder(caller, filled.Data, OrderStatus.AllDealed);
        Assert.Equal(2, Assert.Single(caller.GetPositionInfo(false).Result.Data).Position);
        Assert.Equal(3500 * 2 * 10 * 0.1, caller.GetAssestInfo().Result.Data.Margin, 6);
        Assert.Equal(filled.Data, Assert.Single(caller.GetTransactionInfo().Result.Data).OrderID);

        var resting = caller.SendOrder(Order(OrderSide.Buy, Offset.Open, 3000, 1)).Result;
        Assert.Equal(0, resting.ErrorNo);
        Assert.Equal(0, caller.CancelOrder(new CancelOrderArg { OrderID = resting.Data, Symbol = "rb2610", Exchange = Exchange_F.SHFE }).Result.ErrorNo);
        WaitForOrder(caller, resting.Data, OrderStatus.AllCancelled);

        // Closing more than is held: the broker refuses it and the position stays.
        Assert.True(caller.SendOrder(Order(OrderSide.Sell, Offset.CloseToday, 3500, 5)).Result.IsError);
        Assert.Equal(2, caller.GetPositionInfo(false).Result.Data.Sum(p => p.Position));
        // A third funds query still runs once the earlier two have ended.
        Assert.Equal(0, caller.GetAssestInfo().Result.ErrorNo);
        caller.Dispose();
    }

    /// <summary>
    /// Loads a caller for the counter, logs in, places an order that rests and cancels it, then
    /// a limit buy that crosses the last price and fills: its order and trade read Buy, the
    /// position shows its lots at the fill price and the funds the margin held (10% of the fill's
    /// value, 10 a point), and a market order that fills; returns the resting order's ID.
    /// </summary>
    private static string LogsInPlacesAndCancels(CounterType counter, string address, string account, string symbol = "rb2610", bool detail = true)
    {
        var caller = new TradeCaller(UseTraderMember.MainTrade);
        caller.Load(counter, new BrokerAccount("C1", 1, account));
        caller.AdapterCfg = new TradeAdapterCfg
        {
            CompanyID = "C1", Address = address, BrokerAccount = account, Password = "pw2", BrokerID = "0001",
            AppID = "client_app_1.0", AuthCode = "AUTHCODE0002", AuthFile = Path.GetTempFileName(),
        };
        Assert.Equal(0, caller.Init().Result.ErrorNo);

        var resting = caller.SendOrder(Order(OrderSide.Buy, Offset.Open, 3000, 1, symbol)).Result;
        Assert.Equal(0, resting.ErrorNo);
        WaitForOrder(caller, resting.Data, OrderStatus.Inserted);
        Assert.Equal(0, caller.CancelOrder(new CancelOrderArg { OrderID = resting.Data, Symbol = symbol, Exchange = Exchange_F.SHFE }).Result.ErrorNo);
        WaitForOrder(caller, resting.Data, OrderStatus.AllCancelled);

        // A limit buy above the last price (3500, or the 3520 a quote test feeds Kingstar) fills at
        // the last price. Positions are read once the fill's push has been handled, as Flight's data
        // centres read them on the caller's OnTransactionChanged.
        var pushed = new BlockingCollection<TransactionInfo>();
        caller.OnTransactionChanged += (_, t) => pushed.Add(t);
        var filled = caller.SendOrder(Order(OrderSide.Buy, Offset.Open, 3600, 2, symbol)).Result;
        Assert.Equal(0, filled.ErrorNo);
        Reports.Next(pushed, t => t.OrderID == filled.Data);
        var trade = WaitFor(() => caller.GetTransactionInfo().Result, t => t.OrderID == filled.Data, filled.Data + " never filled");
        var price = trade.Price;
        Assert.InRange(price, 3500, 3520);
        Assert.Equal((OrderSide.Buy, OrderSide.Buy), (trade.OrderSide, caller.GetOrderInfo().Result.Data.Single(o => o.OrderID == filled.Data).OrderSide));
        var position = Assert.Single(caller.GetPositionInfo(false).Result.Data);
        Assert.Equal((2, PosSide.Long, "多", price), (position.Position, position.PosSide, position.PosSide.GetEnumDescription(), position.OpenAvgPrice));
        // The position's detail, as the position data centre queries it (where the adapter has it):
        // its lots at the fill price.
        if (detail)
        {
            var lots = Assert.Single(caller.GetPositionDetail(true).Result.Data);
            Assert.Equal((2, PosSide.Long, price), (lots.Volume, lots.PosSide, lots.OpenPrice));
        }
        Assert.Equal(price * 2 * 10 * 0.1, caller.GetAssestInfo().Result.Data.Margin, 6);
        var market = caller.SendOrder(Order(OrderSide.Buy, Offset.Open, 3500, 1, symbol, OrderType.MKT)).Result;
        Assert.Equal(0, market.ErrorNo);
        WaitFor(() => caller.GetTransactionInfo().Result, t => t.OrderID == market.Data, market.Data + " never filled");
        caller.Dispose();
        return resting.Data;
    }

    [Fact]
    public void AFemasCallerLogsInAndPlacesAnOrder() => Assert.Equal("1-SHFE", LogsInPlacesAndCancels(CounterType.Femas, "tcp://127.0.0.1:41307", "8802", "rb2612"));

    [Fact]
    public void AUfxCallerLogsInAndPlacesAnOrder() => Assert.Equal("1", LogsInPlacesAndCancels(CounterType.UFX, "127.0.0.1:41308", "8803", "rb2612"));

    [Fact]
    public void AFixCallerLogsInAndPlacesAnOrder() => Assert.NotEmpty(LogsInPlacesAndCancels(CounterType.FIX, "127.0.0.1@41309/tcp", "8804", "rb2612"));

    [Fact]
    public void AKingstarCallerLogsInAndPlacesAnOrder() => Assert.Equal("1-SHFE-1", LogsInPlacesAndCancels(CounterType.KSYS, "tcp://127.0.0.1:41301", "7001", detail: false));

    [Fact]
    public void AnXOneCallerLogsInAndPlacesAnOrder() => Assert.Equal("1-SHFE-1", LogsInPlacesAndCancels(CounterType.XONE_TRADE, "tcp://127.0.0.1:41302", "7001", detail: false));

    [Fact]
    public void ARequestReachesTwoHandlersOfEachCaptureEvent()
    {
        CtpBroker.Serve(Address).AddInvestor("9999", "8811", "pw1", 1000000);
        var caller = CtpLogin.Caller(Address, new BrokerAccount("C1", 1, "8811"), "pw1");
        Assert.Equal(0, caller.Init().Result.ErrorNo);
        var seen = new CountdownEvent(4);
        caller.Requested += _ => seen.Signal();
        caller.Requested += _ => seen.Signal();
        caller.Responsed += _ => seen.Signal();
        caller.Responsed += _ => seen.Signal();
        Assert.Equal(0, caller.GetAssestInfo().Result.ErrorNo);
        Assert.True(seen.Wait(5000));
        caller.Dispose();
    }

    [Fact]
    public void AFailedSettlementConfirmLeavesItUnconfirmed()
    {
        var caller = CtpLogin.Caller(Address, new BrokerAccount("C1", 1, "8812"), "pw1");
        Assert.True(caller.SettlementInfoConfirm().Result.IsError);
        Assert.Null(caller.SettlementConfirmed);
        caller.Dispose();
    }

    [Fact]
    public void TheFirstSimulationCounterStaysBehindItsRefusedLicence()
    {
        var caller = new TradeCaller(UseTraderMember.MainTrade);
        caller.Load(CounterType.SIM_TRADE, new BrokerAccount("C1", 1, "7001"));
        caller.AdapterCfg = new TradeAdapterCfg { Address = "tcp://127.0.0.1:41303", BrokerAccount = "7001", Password = "pw" };
        var result = caller.Init().Result;
        Assert.Equal(-1, result.ErrorNo);
        Assert.Equal("模拟交易初始化失败", result.ErrorMsg);
        caller.Dispose();
    }

    /// <summary>A strategy held on a symbol, in its state.</summary>
    private class HeldStrategy : Flight.TradeCenter.Strategy.ITradeStrategy
    {
        public string ID { get; set; }
        public Flight.TradeCenter.Strategy.StrategyType StrategyType { get; set; }
        public string Symbol { get; set; }
        public Flight.TradeCenter.Strategy.StrategyState State { get; set; }
        public event Action<Flight.TradeCenter.Strategy.StopStrategyMode, string> OnStrategyStoped;
        public void Dispose() { }
    }

    /// <summary>
    /// SendOrder's and CancelOrder's lock (StrategyManager.OrderLockedByStragety): a strategy that
    /// runs on the symbol locks it though a stopped one on the same symbol is listed first.
    /// </summary>
    [Fact]
    public void AStrategyRunningOnASymbolLocksItBesideAStoppedOne()
    {
        var stopped = new HeldStrategy { ID = "held-2", Symbol = "ag2612", State = Flight.TradeCenter.Strategy.StrategyState.Stoped };
        var running = new HeldStrategy { ID = "held-1", Symbol = "ag2612", State = Flight.TradeCenter.Strategy.StrategyState.Running };
        Flight.TradeCenter.Strategy.StrategyManager.Strategies.TryAdd(stopped.ID, stopped);
        Flight.TradeCenter.Strategy.StrategyManager.Strategies.TryAdd(running.ID, running);
        try
        {
            Assert.Same(stopped, Flight.TradeCenter.Strategy.StrategyManager.Strategies.Values.First(s => s.Symbol == "ag2612"));
            Assert.Equal(-1, Flight.TradeCenter.Strategy.StrategyManager.OrderLockedByStragety("ag2612").ErrorNo);
            Assert.True(Flight.TradeCenter.Strategy.StrategyManager.IsRunningByStrategy("ag2612"));
        }
        finally
        {
            Flight.TradeCenter.Strategy.StrategyManager.Strategies.TryRemove(stopped.ID, out _);
            Flight.TradeCenter.Strategy.StrategyManager.Strategies.TryRemove(running.ID, out _);
        }
    }
}
