using System;
using System.Collections.Generic;
using System.Threading;
using Ctp.Core;
using Flight.API;
using Flight.Base;
using Flight.Quote;
using Jalsavan.Sdk;
using Tests.Jalsavan;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The quote hub's subscriptions per requester in a trading-client window process (its codes
    /// are Code_F, looked up through AppService in the data process's code table), over the CTP
    /// counter quotes.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class QuoteSubscriptionTests
    {
        /// <summary>
        /// Two screens watch one contract: it is subscribed at the counter once, the second screen
        /// is handed the cached quote at once, and the counter subscription ends only when the last
        /// screen lets go.
        /// </summary>
        [Fact]
        public void SubscriptionIsCountedPerRequester()
        {
            var product = ApiController.Instance.ProductType;
            ApiController.Instance.ProductType = ProductType.TradeClient;
            try
            {
                var front = CtpQuoteFront.Serve("tcp://127.0.0.1:41506");
                var manager = new QuoteManager();
                Assert.True(manager.Load(CounterType.CTP, new QuoteAdapterCfg { Address = "tcp://127.0.0.1:41506", BrokerAccount = "8800001" }));
                Assert.True(SpinWait.SpinUntil(() => manager.QuoterAdapter.UnSub(new List<string> { "zz0000" }), 5000));
                var codes = new List<Code_F> { new Code_F("rb2610") };
                var ticks = 0;
                manager.ReadyDataed += (symbol, quote) => Interlocked.Increment(ref ticks);
                Func<bool> tickArrives = () =>
                {
                    var before = Volatile.Read(ref ticks);
                    front.Feed(new RtnDepthMarketResponseData { InstrumentID = "rb2610", LastPrice = 3520, AskPrice1 = 3522, BidPrice1 = 3519, UpperLimitPrice = 3780, LowerLimitPrice = 3220 });
                    return SpinWait.SpinUntil(() => Volatile.Read(ref ticks) > before, 200);
                };

                manager.QuoteRequestSub(1, codes, null);
                Assert.True(SpinWait.SpinUntil(tickArrives, 5000));
                QuoteInfo replayed = null;
                manager.QuoteRequestSub(2, codes, (symbol, quote) => replayed = quote);
                Assert.Equal(3520, replayed.LastPrice);

                manager.QuoteRequestUnSub(1);
                Assert.True(tickArrives());
                manager.QuoteRequestUnSub(2, "rb2610");
                Assert.True(SpinWait.SpinUntil(() => !tickArrives(), 5000));
                manager.Dispose();
            }
            finally
            {
                ApiController.Instance.ProductType = product;
            }
        }
    }
}
