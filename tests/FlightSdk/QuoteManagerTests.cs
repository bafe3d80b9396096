using System;
using System.Collections.Generic;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.Quote;
using Tests.Jalsavan;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The trading side's quote hub with the CTP counter quotes loaded as the login configures
    /// them (QuoteManager.Load), its quote cache and the order prices it derives. It runs with
    /// the window-process tests: the hub listens for market changes through AppService.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class QuoteManagerTests
    {
        [Fact]
        public void CounterQuotesAreCachedAndPriceTheOrders()
        {
            var front = CtpQuoteFront.Serve("tcp://127.0.0.1:41505");
            var manager = new QuoteManager();
            Assert.True(manager.Load(CounterType.CTP, new QuoteAdapterCfg { Address = "tcp://127.0.0.1:41505", BrokerAccount = "8800001" }));
            Assert.True(SpinWait.SpinUntil(() => manager.QuoterAdapter.Sub(new List<string> { "rb2610" }), 5000));

            front.Feed(new RtnDepthMarketResponseData { InstrumentID = "rb2610", LastPrice = 3520, PreSettlementPrice = 3500, UpperLimitPrice = 3780, LowerLimitPrice = 3220, AskPrice1 = 3522, BidPrice1 = 3519 });
            Assert.True(SpinWait.SpinUntil(() => manager.GetQuoteInfo("rb2610", out _), 5000));

            Assert.True(manager.GetOrderQuote("rb2610", OrderType.LMT, OrderSide.Buy, out var price));
            Assert.Equal(3519, price);
            Assert.True(manager.GetOrderQuote("rb2610", OrderType.MKT, OrderSide.Buy, out price));
            Assert.Equal(3522, price);
            Assert.True(manager.GetOrderQuote("rb2610", OrderType.Protection, OrderSide.Sell, out price));
            Assert.Equal(3220, price);

            // A code with no quote gives no price.
            Assert.False(manager.GetOrderQuote("zz9999", OrderType.LMT, OrderSide.Buy, out price));
            Assert.Equal(0, price);
            manager.Dispose();
        }
    }
}
