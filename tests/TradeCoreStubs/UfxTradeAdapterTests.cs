/*
 * Drives UFXTradeAdapter through login, order entry, cancel and asset query. Login builds a new
 * adapter with a fixed configuration and routes its order and trade reports into blocking
 * collections that Reports.Next drains. After a successful Init, Login waits for HasInited before
 * any order is sent. Accounts come from a shared counter, so each login gets a fresh one. Dispose
 * closes the last adapter and deletes the temporary licence file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Flight.Base;
using Flight.TradeCore.UFX;
using Xunit;

/// <summary>
/// The Hundsun UFX adapter as TradeCaller creates it (new UFXTradeAdapter, AdapterCfg as
/// LoginTrader fills it), against the in-memory UFX counter of the hundsun.t2sdk stand-in.
/// </summary>
public class UfxTradeAdapterTests : IDisposable
{
    /// <summary>
    /// An empty temporary file passed as AuthFile, so the configuration names a file that exists.
    /// </summary>
    private readonly string _licenceFile = Path.GetTempFileName();
    private readonly BlockingCollection<OrderInfo> _orders = new BlockingCollection<OrderInfo>();
    private readonly BlockingCollection<TransactionInfo> _trades = new BlockingCollection<TransactionInfo>();
    /// <summary>
    /// Set by HasInited and never reset, so a second login on one instance finds it already set.
    /// </summary>
    private readonly ManualResetEventSlim _inited = new ManualResetEventSlim();
    private UFXTradeAdapter _adapter;

    private ResultInfo Login(string account, string password)
    {
        _adapter = new UFXTradeAdapter();
        _adapter.AdapterCfg = new TradeAdapterCfg
        {
            Address = "127.0.0.1:9101", BrokerAccount = account, Password = password, BrokerID = "9999",
            AppID = "client_pc_1.0", AuthCode = "0000000000000001", AuthFile = _licenceFile, EntrustWay = "7",
        };
        _adapter.OnOrderChanged += _orders.Add;
        _adapter.OnTransactionChanged += _trades.Add;
        _adapter.HasInited += ok => _inited.Set();
        var result = _adapter.Init();
        // A refused login returns at once without waiting for initialisation.
        if (!result.IsError)
            Assert.True(_inited.Wait(10000), "subscriptions and contract load did not finish");
        return result;
    }

    private static int _lastAccount;

    /// <summary>
    /// Interlocked keeps account numbers distinct across concurrently running instances, for
    /// example 81001 then 81002.
    /// </summary>
    private static string NewAccount() => "8100" + Interlocked.Increment(ref _lastAccount);

    private static SendOrderArg Order(OrderType type) => new SendOrderArg
    {
        Symbol = "rb2612", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open,
        HedgeFlag = HedgeFlag.Speculation, OrderType = type, Price = 3400, Quantity = 2,
    };

    [Fact]
    public void LoginKeepsTheCountersSessionAndAnotherPasswordIsRefused()
    {
        var account = NewAccount();
        var first = Login(account, "111111");
        Assert.False(first.IsError, first.ErrorMsg);
        Assert.False(string.IsNullOrEmpty(_adapter.LoginInfo.SessionID));
        // The trading day is today's date at midnight.
        Assert.Equal(DateTime.Today, _adapter.LoginInfo.TradingDay);
        _adapter.Dispose();

        // Same account with another password after the first session: the login is refused with
        // the error text checked below.
        var result = Login(account, "222222");

        Assert.True(result.IsError);
        Assert.Contains("密码错误", result.ErrorMsg);
    }

    [Fact]
    public void RestingOrderIsCancelledOnceAndThenRefused()
    {
        Login(NewAccount(), "111111");
        var sent = _adapter.SendOrder(Order(OrderType.LMT));
        // Waits for the Inserted report before cancelling, so the cancel meets a resting order.
        Reports.Next(_orders, o => o.OrderID == sent.Data && o.Status == OrderStatus.Inserted);

        var cancel = _adapter.CancelOrder(new CancelOrderArg { OrderID = sent.Data, Symbol = "rb2612", Exchange = Exchange_F.SHFE });

        Assert.False(cancel.IsError, cancel.ErrorMsg);
        Reports.Next(_orders, o => o.OrderID == sent.Data && o.Status == OrderStatus.AllCancelled);
        Assert.Equal(OrderStatus.AllCancelled, _adapter.GetOrderInfo().Data.Single().Status);
        // A second cancel of the same order fails, and so does a cancel of an id that was never
        // sent.
        Assert.True(_adapter.CancelOrder(new CancelOrderArg { OrderID = sent.Data, Symbol = "rb2612", Exchange = Exchange_F.SHFE }).IsError);
        Assert.True(_adapter.CancelOrder(new CancelOrderArg { OrderID = "99999", Symbol = "rb2612", Exchange = Exchange_F.SHFE }).IsError);
    }

    [Fact]
    public void AssetQueryShowsTheMarginARestingOrderFreezes()
    {
        var account = NewAccount();
        Login(account, "111111");
        _adapter.SendOrder(Order(OrderType.LMT));

        var asset = _adapter.GetAssestInfo();

        Assert.False(asset.IsError, asset.ErrorMsg);
        Assert.Equal(account, asset.Data.AccountID);
        // Available is 1,000,000 less the frozen amount 3400 × 2 × 10 × 0.1 = 6,800, giving
        // 993,200, compared to six decimal places.
        Assert.Equal(1000000 - 3400 * 2 * 10 * 0.1, asset.Data.Available, 6);
    }

    public void Dispose()
    {
        _adapter?.Dispose();
        File.Delete(_licenceFile);
    }
}
