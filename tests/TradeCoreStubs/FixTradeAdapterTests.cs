using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Flight.Base;
using Flight.TradeCore.Fix;
using Xunit;

/// <summary>
/// The FIX adapter as TradeCaller creates it (new FIXTradeAdapter, AdapterCfg as LoginTrader fills
/// it), through FixDLLImport against the FIX API stand-in (libFixApi.so) and its in-memory counter.
/// </summary>
public class FixTradeAdapterTests : IDisposable
{
    /// <summary>
    /// Shared by every test instance and raised only through Interlocked, so tests running in
    /// parallel never get the same account.
    /// </summary>
    private static int _lastAccount;
    /// <summary>
    /// Filled by OnOrderChanged pushes; Reports.Next takes from it with a five-second wait per
    /// item.
    /// </summary>
    private readonly BlockingCollection<OrderInfo> _orders = new BlockingCollection<OrderInfo>();
    private readonly BlockingCollection<TransactionInfo> _trades = new BlockingCollection<TransactionInfo>();
    /// <summary>
    /// Overwritten by each Login, so a test that logs in twice must dispose the first adapter
    /// itself.
    /// </summary>
    private FIXTradeAdapter _adapter;

    private ResultInfo Login(string account, string password)
    {
        _adapter = new FIXTradeAdapter();
        _adapter.AdapterCfg = new TradeAdapterCfg
        {
            Address = "127.0.0.1@9102/tcp", BrokerAccount = account, Password = password, BrokerID = "9999",
            AppID = "client_pc_1.0", AuthCode = "0000000000000001",
        };
        // The handlers are attached before Init, so reports pushed while Init runs also reach the
        // collections.
        _adapter.OnOrderChanged += _orders.Add;
        _adapter.OnTransactionChanged += _trades.Add;
        return _adapter.Init();
    }

    /// <summary>
    /// This is string concatenation, not addition: the first call returns "82001" and the twelfth
    /// returns "820012".
    /// </summary>
    private static string NewAccount() => "8200" + Interlocked.Increment(ref _lastAccount);

    /// <summary>
    /// Builds a one-lot speculative sell-to-open of IF2612 on CFFEX at 4100.2, and only the order
    /// type varies. In these tests an LMT order stays at Inserted and an MKT order reads AllDealed.
    /// </summary>
    private static SendOrderArg Order(OrderType type) => new SendOrderArg
    {
        Symbol = "IF2612", Exchange = Exchange_F.CFFEX, OrderSide = OrderSide.Sell, Offset = Offset.Open,
        HedgeFlag = HedgeFlag.Speculation, OrderType = type, Price = 4100.2, Quantity = 1,
    };

    [Fact]
    public void LoginOpensTheSessionAndLoadsTheContracts()
    {
        var result = Login(NewAccount(), "111111");

        Assert.False(result.IsError, result.ErrorMsg);
        // The contract list is only requested once the login has succeeded.
        var contracts = _adapter.GetContractInfo(new GetContractArg { ProductClass = ProductClass.Futures });
        Assert.False(contracts.IsError, contracts.ErrorMsg);
        Assert.Contains(contracts.Data, c => c.Symbol.Contains("IF2612") && c.Exchange == Exchange_F.CFFEX);
    }

    [Fact]
    public void LoginWithAnotherPasswordIsRefused()
    {
        var account = NewAccount();
        Assert.False(Login(account, "111111").IsError);
        // Disposing ends the first session, so the second Login is a new logon on an account the
        // counter already knows with password 111111.
        _adapter.Dispose();

        var result = Login(account, "222222");

        Assert.True(result.IsError);
        Assert.Contains("密码错误", result.ErrorMsg);
    }

    [Fact]
    public void RestingOrderIsCancelledOnceAndThenRefused()
    {
        Login(NewAccount(), "111111");
        var sent = _adapter.SendOrder(Order(OrderType.LMT));
        Assert.False(sent.IsError, sent.ErrorMsg);

        // Cancelling needs the ID returned by SendOrder, together with the symbol and exchange.
        var cancel = _adapter.CancelOrder(new CancelOrderArg { OrderID = sent.Data, Symbol = "IF2612", Exchange = Exchange_F.CFFEX });

        Assert.False(cancel.IsError, cancel.ErrorMsg);
        // The cancel is confirmed by a pushed order report, not by the CancelOrder result. Earlier
        // reports for this order are skipped until one reads AllCancelled.
        var cancelled = Reports.Next(_orders, o => o.OrderID == sent.Data && o.Status == OrderStatus.AllCancelled);
        Assert.Equal(4100.2, cancelled.Price);
        // A second cancel of the order that is already cancelled must come back as an error.
        Assert.True(_adapter.CancelOrder(new CancelOrderArg { OrderID = sent.Data, Symbol = "IF2612", Exchange = Exchange_F.CFFEX }).IsError);
    }

    [Fact]
    public void OrderAndAssetQueriesAnswerFromTheCounter()
    {
        var account = NewAccount();
        Login(account, "111111");
        var sent = _adapter.SendOrder(Order(OrderType.LMT));

        var orders = _adapter.GetOrderInfo();
        var asset = _adapter.GetAssestInfo();

        Assert.Equal(OrderSource.U, orders.Data.Single(o => o.OrderID == sent.Data).OrderSource);
        // The plain Single() also asserts that this fresh account holds exactly one order.
        Assert.Equal(OrderStatus.Inserted, orders.Data.Single().Status);
        Assert.False(asset.IsError, asset.ErrorMsg);
    }

    [Fact]
    public void AFilledOrderReadsAllDealed()
    {
        Login(NewAccount(), "111111");
        var sent = _adapter.SendOrder(Order(OrderType.MKT));
        Assert.False(sent.IsError, sent.ErrorMsg);

        Assert.Equal(OrderStatus.AllDealed, _adapter.GetOrderInfo().Data.Single(o => o.OrderID == sent.Data).Status);
    }

    [Fact]
    public void AnotherAccountLoggingOutLeavesTheGatewayToALoginUnderWay()
    {
        // These sessions get no BrokerID, AppID or AuthCode, and InitConnect accepts them without
        // these fields.
        var first = new ServiceCall { AdapterCfg = new TradeAdapterCfg { Address = "127.0.0.1@9102/tcp", BrokerAccount = NewAccount(), Password = "111111" } };
        var second = new ServiceCall { AdapterCfg = new TradeAdapterCfg { Address = "127.0.0.1@9102/tcp", BrokerAccount = NewAccount(), Password = "111111" } };
        Assert.False(first.InitConnect().IsError);
        Assert.False(second.InitConnect().IsError);

        // The second session logs out before the first one subscribes, and the first's
        // subscription must still succeed.
        second.Dispose();
        var subscribed = first.SubCallback();
        first.Dispose();

        Assert.False(subscribed.IsError, subscribed.ErrorMsg);
    }

    public void Dispose()
    {
        _adapter?.Dispose();
    }
}
