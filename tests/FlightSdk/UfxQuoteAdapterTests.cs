using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Flight.Quote;
using hundsun.t2sdk;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The Hundsun UFX quote adapter as QuoteManager.Load creates it for CounterType.HSSGIT, against
    /// the in-memory quote service of the hundsun.t2sdk stand-in.
    /// </summary>
    public class UfxQuoteAdapterTests : IDisposable
    {
        /// <summary>
        /// A fresh empty temporary file per test instance stands in as an existing licence, and
        /// Dispose deletes it.
        /// </summary>
        private readonly string _licenceFile = Path.GetTempFileName();

        public void Dispose() => File.Delete(_licenceFile);

        /// <summary>A QH record: symbol at 6, last price at 12, bid/ask 1 at 13-16, limits at 19/20.</summary>
        private static string[] Record(string symbol, double last, double bid1, double ask1)
        {
            var f = Enumerable.Repeat("0", 46).ToArray();
            f[6] = symbol; f[7] = "3500"; f[9] = "1000"; f[12] = last.ToString(); f[13] = bid1.ToString(); f[14] = "4";
            // Index 22 carries last minus 3500, so a last of 3520 gives 20, the numerator of the
            // RisePercent the test expects.
            f[15] = ask1.ToString(); f[16] = "6"; f[19] = "3780"; f[20] = "3220"; f[22] = (last - 3500).ToString(); f[24] = "1250";
            return f;
        }

        [Fact]
        public void FensAddressIsFollowedAndSubscribedQuotesArrive()
        {
            // The adapter connects to 9201 with IsFens set, while quotes are fed only on 9202, so
            // receiving them proves it followed the FENS address.
            UfxQuoteBoard.At("127.0.0.1:9201").UseFens("127.0.0.1:9202", "", "");
            var board = UfxQuoteBoard.At("127.0.0.1:9202");
            var quotes = new BlockingCollection<QuoteInfo>();
            var adapter = new UFXQuoteAdapter { AdapterCfg = new QuoteAdapterCfg { Address = "127.0.0.1:9201", Auth = _licenceFile, BrokerAccount = "8100001", IsFens = true } };
            adapter.OnQuoteReceived += (symbol, quote) => quotes.Add(quote);
            Assert.True(adapter.Init());
            Assert.True(adapter.Sub(new List<string> { "rb2610" }));

            // m2609 is not subscribed, so the first quote taken must be rb2610's.
            board.Feed(Record("m2609", 3001, 3000, 3002));
            board.Feed(Record("rb2610", 3520, 3519, 3521));
            Assert.True(quotes.TryTake(out var quote, 5000));
            Assert.Equal("rb2610", quote.Symbol);
            Assert.Equal(3521, quote.AskPrice1);
            Assert.Equal(4, quote.BidVolume1);
            Assert.Equal(250, quote.TodayPosition);
            Assert.Equal(20 / 3500.0, quote.RisePercent, 9);

            Assert.True(adapter.UnSub(new List<string> { "rb2610" }));
            board.Feed(Record("rb2610", 3530, 3529, 3531));
            Assert.False(quotes.TryTake(out _, 300));
            adapter.Dispose();
        }

        [Fact]
        public void NoLicenceFileNoConnection()
        {
            var adapter = new UFXQuoteAdapter { AdapterCfg = new QuoteAdapterCfg { Address = "127.0.0.1:9203", Auth = "missing.dat" } };
            Assert.False(adapter.Init());
            Assert.False(adapter.Sub(new List<string> { "rb2610" }));
        }
    }
}
