using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flight.Quote;
using Jalsavan.Sdk;
using KSFT;
using Tests.Jalsavan;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The Kingstar quote adapter as QuoteManager.Load creates it for CounterType.KSFT, against the
    /// in-memory market-data front of stubs/Kingstar. The API speaks four-digit Zhengzhou months;
    /// the adapter hands quotes on under the exchange's three-digit code, which it reads from the
    /// contract (Code_F: the varieties from the web services, the code table through AppService).
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class KsftQuoteAdapterTests : IDisposable
    {
        private readonly WebStandIn _web = new WebStandIn();

        public void Dispose() => _web.Dispose();

        [Fact]
        public async Task ZhengzhouTickArrivesUnderItsThreeDigitCode()
        {
            Assert.True(await VarietyManager.InitVariety());
            var front = KingstarQuoteFront.Serve("tcp://127.0.0.1:41605");
            var quotes = new BlockingCollection<QuoteInfo>();
            var adapter = new KSFTQuoteAdapter { AdapterCfg = new QuoteAdapterCfg { Address = "tcp://127.0.0.1:41605", BrokerAccount = "8800001" } };
            adapter.OnQuoteReceived += (symbol, quote) => quotes.Add(quote);
            Assert.True(adapter.Init());
            Assert.True(SpinWait.SpinUntil(() => adapter.Sub(new List<string> { "SR2701", "rb2610" }), 5000));

            front.Feed(new ThostFtdcDepthMarketDataField { InstrumentID = "SR2701", LastPrice = 5480, PreSettlementPrice = 5500, UpperLimitPrice = 5940, LowerLimitPrice = 5060, AskPrice1 = 5481, BidPrice1 = 5479 });
            Assert.True(quotes.TryTake(out var sugar, 5000));
            Assert.Equal("SR701", sugar.Symbol);
            Assert.Equal(-20, sugar.Rise);

            front.Feed(new ThostFtdcDepthMarketDataField { InstrumentID = "rb2610", LastPrice = 3520, PreSettlementPrice = 3500, UpperLimitPrice = 3780, LowerLimitPrice = 3220 });
            Assert.True(quotes.TryTake(out var rebar, 5000));
            Assert.Equal("rb2610", rebar.Symbol);
            adapter.Dispose();
        }
    }
}
