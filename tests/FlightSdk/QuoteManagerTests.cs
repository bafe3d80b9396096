using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ctp.Core;
using Flight.Base;
using Flight.Quote;
using Jalsavan.Sdk;
using Tests.Jalsavan;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The trading side's quote hub with the CTP counter quotes loaded as the login configures
    /// them (QuoteManager.Load), its quote cache and the order prices it derives: the match price
    /// (the middle of bid and ask) snaps to the variety's tick, down for a sell and one tick up
    /// for a buy (rebar's tick, 1, from the web services' varieties). It runs with the
    /// window-process tests: the hub listens for market changes through AppService.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class QuoteManagerTests
    {
        [Fact]
        public async Task CounterQuotesAreCachedAndPriceTheOrders()
        {
            using (new WebStandIn())
            {
                Assert.True(await VarietyManager.InitVariety());
            }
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
            Assert.True(manager.GetOrderQuote("rb2610", OrderType.CPT, OrderSide.Buy, out price));
            Assert.Equal(3521, price);
            Assert.True(manager.GetOrderQuote("rb2610", OrderType.CPT, OrderSide.Sell, out price));
            Assert.Equal(3520, price);
            // A match price on a fractional tick stays where it is: IF's tick 0.2, bid 4000 and
            // ask 4000.4 give 4000.2 for a sell too.
            Assert.True(manager.QuoterAdapter.Sub(new List<string> { "IF2612" }));
            front.Feed(new RtnDepthMarketResponseData { InstrumentID = "IF2612", LastPrice = 4000.2, PreSettlementPrice = 4000, UpperLimitPrice = 4400, LowerLimitPrice = 3600, AskPrice1 = 4000.4, BidPrice1 = 4000 });
            Assert.True(SpinWait.SpinUntil(() => manager.GetQuoteInfo("IF2612", out _), 5000));
            Assert.True(manager.GetOrderQuote("IF2612", OrderType.CPT, OrderSide.Sell, out price));
            Assert.Equal(4000.2, price, 6);

            // A code with no quote gives no price.
            Assert.False(manager.GetOrderQuote("zz9999", OrderType.LMT, OrderSide.Buy, out price));
            Assert.Equal(0, price);
            manager.Dispose();
        }
    }
}
