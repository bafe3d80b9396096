using System.Collections.Concurrent;
using Jalsavan.Sdk;
using Privotec.Api.Quotes;
using Flight.Sdk;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Tests.FuturePro;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The quote façade as the window process calls it: DataCenterWrap builds the request,
    /// AppService hands it to the window process's quote handler, the data process answers from
    /// the data centre (logged in at the quote stand-in).
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class DataCenterWrapTests
    {
        private static readonly Security Rebar = new Security("UCFS", "rb2605");

        private readonly FutureProDataProcessFixture _dataProcess;

        public DataCenterWrapTests(FutureProDataProcessFixture dataProcess)
        {
            _dataProcess = dataProcess;
        }

        /// <summary>
        /// A chart's kline request as the chart group makes it: the day bar of the security is made
        /// of the prices the quote server served (the day's open, high, low) and was fed.
        /// </summary>
        [Fact]
        public async Task CandleRequestAnswersTheBarsOfTheServedPrices()
        {
            var fields = new[] { QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.latest };
            _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3670.0 });

            var responses = await DataCenterWrap.RequestCandleV2(Rebar, Periods.day, 200, "0", fields, new RightArgs());

            _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3650.0 });
            DataRecord bar = responses.Single().Records.Last();
            Assert.Equal((3670.0, 3670.0), ((double)bar[QuoteFields.high], (double)bar[QuoteFields.latest]));
        }

        /// <summary>
        /// The exchange's spread codes and the quote server's, mapped from the arbitrage markets'
        /// lists (each listed contract's original_code): both directions, and an unknown code.
        /// </summary>
        [Fact]
        public async Task ArbitrageCodesMapBetweenExchangeAndQuoteForms()
        {
            await ArbitrageContractManager.Instance.InitArbitrageCodeDic();

            Assert.True(ArbitrageContractManager.Instance.TryGetQuoteCode("SP m2605&m2609", out string quoteCode));
            Assert.Equal("m2605-m2609", quoteCode);
            Assert.True(ArbitrageContractManager.Instance.TryGetExchangeCode("m2605-m2609", out string exchangeCode));
            Assert.Equal("SP m2605&m2609", exchangeCode);
            Assert.False(ArbitrageContractManager.Instance.TryGetQuoteCode("SP c2605&c2609", out _));
        }

        /// <summary>
        /// Usage records (Flight.Sdk's CbasCenter, batched by Privotec.Cbas) are uploaded by DataCenterWrap twenty batches at a
        /// time: the twenty-first sends all of them (GBK, Snappy, Base64) to the quote server.
        /// </summary>
        [Fact]
        public async Task UsageLogIsUploadedTwentyBatchesAtATime()
        {
            await DataCenterWrap.RequestRealtimeV2(Rebar, new List<QuoteField> { QuoteFields.latest });
            for (int i = 1; i <= 20; i++)
            {
                CbasCenter.SendCbas(7001, FKeyInput.none, FMouseInput.click, "下单" + i);
                PrivotecCbas.Current.PushCacheData();
            }

            Assert.False(_dataProcess.QuoteServer.UsageLogs.TryTake(out _, 500));
            CbasCenter.SendCbas(7001, FKeyInput.none, FMouseInput.click, "下单21");
            PrivotecCbas.Current.PushCacheData();

            Assert.True(_dataProcess.QuoteServer.UsageLogs.TryTake(out string upload, 5000));
            var lines = upload.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(21, lines.Length);
            Assert.Contains("下单21", lines[20]);
        }
    }
}
