/*
 * Each test builds a CTPTradeAdapter against a CtpBroker served at one loopback address, gives it
 * a fresh investor, and reads what the adapter reports through events collected into this
 * instance's blocking collections. The calls run in a fixed order: NewInvestor, then Adapter or
 * LoggedIn, then orders or queries. Queries come only after the inited event, which the adapter
 * raises once contracts load. xUnit makes a new instance per test, so the collections and the
 * inited event never carry reports from one test into another.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCore;
using Flight.TradeCore.Ctp;
using Xunit;

/// <summary>
/// The CTP adapter as Flight's TradeCaller creates it for CounterType.CTP, configured as the login
/// fills TradeAdapterCfg, against the in-memory CTP front of stubs/Ctp.
/// </summary>
public class CtpAdapterTests
{
    private const string Address = "tcp://127.0.0.1:41205";
    private const string BrokerID = "9999";
    /// <summary>
    /// The counter is static so it outlives each per-test instance; Interlocked.Increment hands out
    /// 1, 2, 3…, giving investor IDs "88001", "88002", "88003" so no two tests log in as one
    /// account.
    /// </summary>
    private static int accountSeq;

    private readonly CtpBroker broker = CtpBroker.Serve(Address);
    private readonly BlockingCollection<OrderInfo> orders = new BlockingCollection<OrderInfo>();
    private readonly BlockingCollection<TransactionInfo> trades = new BlockingCollection<TransactionInfo>();
    /// <summary>
    /// This is set only by a successful HasInited, never reset, and waited on by LoggedIn and the
    /// login test.
    /// </summary>
    private readonly ManualResetEventSlim inited = new ManualResetEventSlim();

    /// <summary>
    /// The balances seeded here feed the transfer test: futures 1,000,000 and bank 50,000.
    /// </summary>
    private CtpInvestor NewInvestor()
    {
        var investor = broker.AddInvestor(BrokerID, "8800" + Interlocked.Increment(ref accountSeq), "pw1", 1000000);
        investor.BankAccount = "6222000011112222";
        investor.BankPassword = "bank1";
        investor.BankBalance = 50000;
        return investor;
    }

    /// <summary>
    /// The config is filled but Init is not called, so each caller chooses when to log in and can
    /// hook more events first, as the login test does with OnConnected.
    /// </summary>
    private CTPTradeAdapter Adapter(string account, string password)
    {
        var adapter = new CTPTradeAdapter();
        adapter.AdapterCfg = new TradeAdapterCfg
        {
            CompanyID = "C1",
            Address = Address,
            BackupAddresses = new System.Collections.Generic.List<string> { "tcp://127.0.0.1:41206" },
            BrokerAccount = account,
            Password = password,
            BrokerID = BrokerID,
            BrokerName = "CTP",
            AppID = "client_app_1.0",
            AuthCode = "AUTHCODE0001",
        };
        adapter.AdapterCfg.TradeAdapterCfgEx = new TradeAdapterCfgEx();
        adapter.OnOrderChanged += orders.Add;
        adapter.OnTransactionChanged += trades.Add;
        // A false result leaves the event unset, so a failed contract load shows up as a 10-second
        // wait that fails, not as an exception.
        adapter.HasInited += ok => { if (ok) inited.Set(); };
        return adapter;
    }

    /// <summary>
    /// Both checks must pass before any query: Init returning 0 and the contracts loading within 10
    /// seconds.
    /// </summary>
    private CTPTradeAdapter LoggedIn(CtpInvestor investor)
    {
        var adapter = Adapter(investor.InvestorID, investor.Password);
        var result = adapter.Init();
        Assert.Equal(0, result.ErrorNo);
        Assert.True(inited.Wait(10000), "contracts loaded");
        return adapter;
    }

    /// <summary>
    /// The arguments are always SHFE limit orders; the option test builds its own DCE argument.
    /// </summary>
    private static SendOrderArg Order(string symbol, OrderSide side, Offset offset, double price, int quantity) =>
        new SendOrderArg { Symbol = symbol, Exchange = Exchange_F.SHFE, OrderSide = side, Offset = offset, Price = price, Quantity = quantity, OrderType = OrderType.LMT };

    [Fact]
    public void LoginKeepsTheSessionAndAWrongPasswordIsRefused()
    {
        var investor = NewInvestor();
        string connected = null;
        var adapter = Adapter(investor.InvestorID, investor.Password);
        adapter.OnConnected += a => connected = a;
        Assert.Equal(0, adapter.Init().ErrorNo);
        // This is checked as soon as Init returns, so OnConnected must already have fired with the
        // primary address, not the backup.
        Assert.Equal(Address, connected);
        Assert.False(string.IsNullOrEmpty(adapter.LoginInfo.SessionID));
        Assert.Equal(DateTime.Today, adapter.LoginInfo.TradingDay);
        Assert.True(inited.Wait(10000));
        Assert.Contains("rb2610", adapter.ContractDict.Keys);
        // The config above never sets ProfitAlgorithm, so All here comes from a default, not from
        // this test.
        Assert.Equal(ProfitAlgorithm.All, adapter.AdapterCfg.ProfitAlgorithm);
        Assert.Equal(0, adapter.GetInvestorInfo().ErrorNo);

        // The refusal must take under 3 seconds; the message reports the elapsed time if it
        // doesn't.
        var watch = System.Diagnostics.Stopwatch.StartNew();
        var refused = Adapter(investor.InvestorID, "wrong").Init();
        Assert.True(refused.IsError);
        Assert.Equal("CTP:账号或密码错误", refused.ErrorMsg);
        Assert.True(watch.ElapsedMilliseconds < 3000, "refused after " + watch.ElapsedMilliseconds + " ms");
    }

    [Fact]
    public void AnOrderIsPlacedReportedCancelledAndACancelOfAnUnknownOrderFails()
    {
        var adapter = LoggedIn(NewInvestor());

        var sent = adapter.SendOrder(Order("rb2610", OrderSide.Buy, Offset.Open, 3400, 2));
        Assert.Equal(0, sent.ErrorNo);
        // The order ID carries the exchange as a "-SHFE" suffix. The unknown cancel below uses the
        // same shape, so it fails on lookup, not on format.
        Assert.EndsWith("-SHFE", sent.Data);
        var queued = Reports.Next(orders, o => o.OrderID == sent.Data);
        Assert.Equal(OrderStatus.Inserted, queued.Status);
        Assert.Equal(OrderSource.Local, queued.OrderSource);

        Assert.Equal(0, adapter.CancelOrder(new CancelOrderArg { OrderID = sent.Data, Symbol = "rb2610", Exchange = Exchange_F.SHFE }).ErrorNo);
        // The predicate skips the Inserted report, so the next report for this order is the one
        // the cancel produced.
        Assert.Equal(OrderStatus.AllCancelled, Reports.Next(orders, o => o.OrderID == sent.Data && o.Status != OrderStatus.Inserted).Status);

        var unknown = adapter.CancelOrder(new CancelOrderArg { OrderID = "99999-SHFE", Symbol = "rb2610", Exchange = Exchange_F.SHFE });
        Assert.Equal(-1, unknown.ErrorNo);
        Assert.Contains("找不到", unknown.ErrorMsg);
    }

    [Fact]
    public void FillsArePushedAndTheQueriesAnswerFromThem()
    {
        var adapter = LoggedIn(NewInvestor());
        var sent = adapter.SendOrder(Order("rb2610", OrderSide.Buy, Offset.Open, 3500, 3));
        Assert.Equal(0, sent.ErrorNo);
        // At 3,500 all 3 lots are expected to fill; the test waits for the AllDealed report before
        // reading the fill.
        Assert.Equal(OrderStatus.AllDealed, Reports.Next(orders, o => o.OrderID == sent.Data && o.Status == OrderStatus.AllDealed).Status);
        Assert.True(trades.TryTake(out var fill, 5000));
        Assert.Equal(sent.Data, fill.OrderID);
        Assert.Equal(3, fill.Volume);
        Assert.Equal(OrderSide.Buy, fill.OrderSide);

        var asset = adapter.GetAssestInfo();
        Assert.Equal(0, asset.ErrorNo);
        // Traced: 3500 × 3 × 10 × 0.1 = 10,500. The 0.1 is the margin ratio the margin query
        // reports below.
        Assert.Equal(3500 * 3 * 10 * 0.1, asset.Data.Margin, 6);
        // Available is the starting 1,000,000 less commission and margin, so nothing else is held
        // back after one fill.
        Assert.Equal(1000000 - asset.Data.Commission - asset.Data.Margin, asset.Data.Available, 6);

        var position = Assert.Single(adapter.GetPositionInfo(false).Data);
        Assert.Equal(PosSide.Long, position.PosSide);
        Assert.Equal(3, position.Position);
        Assert.Equal(3500, position.OpenAvgPrice, 6);
        var detail = Assert.Single(adapter.GetPositionDetail(false).Data);
        Assert.Equal(3, detail.Volume);
        // The position detail is tied to the pushed fill by its ExecutionID.
        Assert.Equal(fill.ExecutionID, detail.ExecutionID);

        Assert.Contains(adapter.GetOrderInfo().Data, o => o.OrderID == sent.Data && o.Filled == 3);
        Assert.Equal(fill.ExecutionID, Assert.Single(adapter.GetTransactionInfo().Data).ExecutionID);
        Assert.Contains(adapter.GetContractInfo(new GetContractArg { ProductClass = ProductClass.All }).Data, c => c.Symbol == "IF2612");
        Assert.Equal(0.1, Assert.Single(adapter.GetContractMargin(new GetContractMarginArg { Symbol = "rb2610", Exchange = Exchange_F.SHFE }).Data).LongMarginRatioByMoney, 6);
        Assert.Equal(0.0001, Assert.Single(adapter.GetContractCommision(new GetContractCommisionArg { Symbol = "rb2610", Exchange = Exchange_F.SHFE }).Data).OpenRatioByMoney, 6);

        // Closing 5 lots against 3 held must be refused.
        var close = adapter.SendOrder(Order("rb2610", OrderSide.Sell, Offset.CloseToday, 3500, 5));
        Assert.True(close.IsError);
    }

    [Fact]
    public void ASpreadsLegsKeepTheirSides()
    {
        var investor = NewInvestor();
        var adapter = LoggedIn(investor);
        // The spread contract is added to the dictionary by hand. Its position record and its
        // legs' records are then seeded on the investor with CTP direction chars: '1' for the
        // spread and m2609, '0' for m2701.
        adapter.ContractDict["SP m2609&m2701"] = new ContractInfo { Symbol = "SP m2609&m2701" };
        foreach (var (id, side) in new[] { ("SP m2609&m2701", '1'), ("m2609", '1'), ("m2701", '0') })
            investor.Details.Add(new InvestorPositionDetailResponseData { InstrumentID = id, ExchangeID = "DCE", Direction = (sbyte)side, TradeID = "90", Volume = 1 });
        // The detail is read first unsplit, then with true. Two rows are expected: Short for the
        // '1' leg and Long for the '0' leg.
        adapter.GetPositionDetail(false);
        var legs = adapter.GetPositionDetail(true).Data;
        Assert.Equal((2, PosSide.Short, PosSide.Long), (legs.Count, legs[0].PosSide, legs[1].PosSide));
    }

    [Fact]
    public void BankFuturesTransfersMoveTheMoneyAndAreListed()
    {
        var investor = NewInvestor();
        var adapter = LoggedIn(investor);
        var bank = Assert.Single(adapter.GetContractBanks().Data);
        Assert.Equal("工商银行", bank.BankName);

        var arg = new BankBrokerTransferArg { BankID = bank.BankID, BankAccount = bank.BankAccount, BankPassword = "bank1", FundPassword = "pw1", TradeAmount = 20000 };
        // Traced: the bank side goes 50,000 − 20,000 + 5,000 = 35,000, and the futures balance
        // 1,000,000 + 20,000 − 5,000 = 1,015,000.
        Assert.Equal(0, adapter.ReqBankToBroker(arg).ErrorNo);
        arg.TradeAmount = 5000;
        Assert.Equal(0, adapter.ReqBrokerToBank(arg).ErrorNo);
        Assert.Equal(35000, adapter.GetBankBalance(new GetBankBalanceArg { BankID = "1", BankAccount = bank.BankAccount, BankPassword = "bank1", FundPassword = "pw1" }).Data, 6);

        var serials = adapter.GetTransferSerial(new GetTransferSerialArg { BankID = "1" }).Data;
        // Newest first; both may fall in the same second.
        Assert.Equal(new[] { TransferType.BankToFuture, TransferType.FutureToBank }, serials.Select(s => s.TransferType).OrderBy(t => t).ToArray());
        Assert.True(serials[0].TradeTime >= serials[1].TradeTime);
        Assert.Equal(20000, serials.Single(s => s.TransferType == TransferType.BankToFuture).TradeAmount, 6);
        Assert.Equal(1015000, adapter.GetAssestInfo().Data.CurrentBalance, 6);

        arg.BankPassword = "wrong";
        // The same argument with a wrong bank password must be refused.
        Assert.True(adapter.ReqBankToBroker(arg).IsError);
    }

    [Fact]
    public void AHeldOptionIsExercisedAndAQuoteIsRequested()
    {
        var adapter = LoggedIn(NewInvestor());
        var bought = adapter.SendOrder(new SendOrderArg { Symbol = "m2609-C-3000", Exchange = Exchange_F.DCE, OrderSide = OrderSide.Buy, Offset = Offset.Open, Price = 80, Quantity = 2, OrderType = OrderType.LMT });
        Assert.Equal(0, bought.ErrorNo);
        Reports.Next(orders, o => o.OrderID == bought.Data && o.Status == OrderStatus.AllDealed);

        var exec = new SendExecOrderArg { Symbol = "m2609-C-3000", Exchange = Exchange_F.DCE, Quantity = 2, Offset = Offset.Close, ActionType = ActionType.Execute, PosSide = PosSide.Long };
        // Exercising 2 matches the 2 lots bought. After the cancel those 2 are still held, so
        // asking to exercise 5 must fail.
        var execID = adapter.SendExecOrder(exec);
        Assert.Equal(0, execID.ErrorNo);
        Assert.False(string.IsNullOrEmpty(execID.Data));
        Assert.Equal(ExecOrderStatus.Accepted, Assert.Single(adapter.GetExecOrder().Data).Status);
        Assert.Equal(0, adapter.CancelExecOrder(new CancelExecOrderArg { OrderID = execID.Data, Symbol = exec.Symbol, Exchange = Exchange_F.DCE }).ErrorNo);
        exec.Quantity = 5;
        Assert.True(adapter.SendExecOrder(exec).IsError);

        // A quote request is expected to appear once in the quote list under the option's symbol.
        Assert.Equal(0, adapter.SendForQuote(new SymbolInfo { Symbol = "m2609-C-3000", Exchange = Exchange_F.DCE }).ErrorNo);
        Assert.Equal("m2609-C-3000", Assert.Single(adapter.GetForQuote().Data).Symbol);
        var cost = Assert.Single(adapter.GetOptionTradeCost(new GetOptionTradeCostArg { Symbol = "m2609-C-3000", Exchange = Exchange_F.DCE, InputPrice = 80 }).Data);
        Assert.Equal(800, cost.Royalty, 6);
    }
}
