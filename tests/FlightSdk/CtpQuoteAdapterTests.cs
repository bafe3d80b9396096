/*
 * Tests CTPQuoteAdapter against an in-memory market-data front: a fed tick reaches the
 * OnQuoteReceived subscriber with derived fields filled and out-of-band prices zeroed,
 * unsubscribing stops delivery, and with no front listening a subscription is refused.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Ctp.Core;
using Flight.Quote;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The CTP quote adapter as QuoteManager.Load creates it for CounterType.CTP, against the
    /// in-memory market-data front of stubs/Ctp.
    /// </summary>
    public class CtpQuoteAdapterTests
    {
        private static CTPQuoteAdapter Connected(string address, BlockingCollection<QuoteInfo> quotes)
        {
            // Only the address and broker account are set in the config.
            var adapter = new CTPQuoteAdapter { AdapterCfg = new QuoteAdapterCfg { Address = address, BrokerAccount = "8800001" } };
            adapter.OnQuoteReceived += (symbol, quote) => quotes.Add(quote);
            // Each test uses its own port, so fronts from other tests are not reached.
            Assert.True(adapter.Init());
            // The front's connect callback arrives on a pool thread.
            SpinWait.SpinUntil(() => adapter.Sub(new List<string> { "rb2610" }), 5000);
            return adapter;
        }

        [Fact]
        public void TickReachesSubscriberWithOutOfBandPricesZeroed()
        {
            var front = CtpQuoteFront.Serve("tcp://127.0.0.1:41305");
            var quotes = new BlockingCollection<QuoteInfo>();
            var adapter = Connected("tcp://127.0.0.1:41305", quotes);

            front.Feed(new RtnDepthMarketResponseData
            {
                InstrumentID = "rb2610", LastPrice = 3520, PreSettlementPrice = 3500, UpperLimitPrice = 3780, LowerLimitPrice = 3220,
                AskPrice1 = 3521, AskVolume1 = 7, BidPrice1 = 3519, BidPrice2 = 3100, OpenInterest = 1200, PreOpenInterest = 1000, Volume = 55,
            });
            // The tick is delivered asynchronously; up to 5 s is allowed for it.
            Assert.True(quotes.TryTake(out var quote, 5000));
            Assert.Equal("rb2610", quote.Symbol);
            Assert.Equal(3521, quote.AskPrice1);
            // BidPrice2 3100 lies below the lower limit 3220, so it is zeroed, while AskPrice1
            // 3521 is inside the band and kept.
            Assert.Equal(0, quote.BidPrice2);
            // Rise is last minus previous settlement: 3520 - 3500 = 20.
            Assert.Equal(20, quote.Rise);
            // TodayPosition is open interest minus previous open interest: 1200 - 1000 = 200.
            Assert.Equal(200, quote.TodayPosition);

            Assert.True(adapter.UnSub(new List<string> { "rb2610" }));
            front.Feed(new RtnDepthMarketResponseData { InstrumentID = "rb2610", LastPrice = 3530, PreSettlementPrice = 3500, UpperLimitPrice = 3780 });
            // After UnSub, no tick may arrive within 300 ms.
            Assert.False(quotes.TryTake(out _, 300));
            adapter.Dispose();
        }

        [Fact]
        public void NoFrontMeansNoSubscription()
        {
            // Nothing listens on this port, so Init cannot connect.
            var adapter = new CTPQuoteAdapter { AdapterCfg = new QuoteAdapterCfg { Address = "tcp://127.0.0.1:41399" } };
            adapter.Init();
            Assert.False(adapter.Sub(new List<string> { "rb2610" }));
        }
    }
}
