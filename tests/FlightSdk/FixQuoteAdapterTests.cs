/*
 * Feeds tag=value strings into the FIX stub through P/Invoke and collects what the adapter raises
 * through OnQuoteReceived in a blocking queue. The test checks that only the subscribed symbol's
 * quote comes out, and which fields it carries.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Flight.Quote;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The FIX quote adapter as QuoteManager.Load creates it for CounterType.Fix, over the FIX API
    /// stand-in (stubs/Fix), whose library the trade side has initialised.
    /// </summary>
    public class FixQuoteAdapterTests
    {
        [DllImport("FixApi.dll")]
        private static extern int FixStub_FeedQuote(string fields);

        [Fact]
        public void SubscribedSymbolsQuotesArrive()
        {
            Flight.TradeCore.FixDLLImport.Fix_Initialize();
            var quotes = new BlockingCollection<QuoteInfo>();
            var adapter = new FixQuoteAdapter { AdapterCfg = new QuoteAdapterCfg { Address = "127.0.0.1:41405" } };
            adapter.OnQuoteReceived += (symbol, quote) => quotes.Add(quote);
            Assert.True(adapter.Init());
            Assert.True(adapter.Sub(new List<string> { "IF2612" }));

            // m2609 is fed first but never subscribed, so the first quote taken must be IF2612's.
            FixStub_FeedQuote("719=m2609;729=3001;706=3300;703=2700");
            FixStub_FeedQuote("719=IF2612;729=4010;813=4000;706=4400;703=3600;850=4010.2;851=3;842=4009.8;843=5;850=4010.2;1359=4500;1806=1000;1807=1200;528=77");
            Assert.True(quotes.TryTake(out var quote, 5000));
            Assert.Equal("IF2612", quote.Symbol);
            Assert.Equal(4010.2, quote.AskPrice1);
            Assert.Equal(5, quote.BidVolume1);
            Assert.Equal(0, quote.AskPrice5);
            Assert.Equal(10, quote.Rise, 6);
            // Nothing further may arrive within 300 ms, which shows the unsubscribed m2609 record
            // produced no quote.
            Assert.False(quotes.TryTake(out _, 300));
            adapter.Dispose();
        }
    }
}
