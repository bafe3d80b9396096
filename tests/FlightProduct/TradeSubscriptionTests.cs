using FlightTests;
using System.Collections.Generic;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.Quote;
using Flight.TradeCenter;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The contract query's trade subscription (QryContractWidget.ChangeCode: the searched code's
    /// "class.exchange" group through ITradeCallerService.AddTrdSubscribe, which the data process
    /// hands to the main trade caller): the caller subscribes the quotes of its counter's
    /// contracts in the group on the quote front the login loaded, against the in-memory CTP
    /// fronts of stubs/Ctp. It runs with the window-process tests: the quote hub listens through
    /// AppService.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class TradeSubscriptionTests
    {
        private const string TradeFront = "tcp://127.0.0.1:41701";
        private const string QuoteFront = "tcp://127.0.0.1:41702";

        [Fact]
        public void TheGroupsContractsGetTheirQuotesAndNoOthers()
        {
            CtpBroker.Serve(TradeFront).AddInvestor("9999", "8803", "pw3", 1000000);
            var front = CtpQuoteFront.Serve(QuoteFront);
            front.Feed(new RtnDepthMarketResponseData { InstrumentID = "rb2610", LastPrice = 3520, UpperLimitPrice = 3780, LowerLimitPrice = 3220 });
            front.Feed(new RtnDepthMarketResponseData { InstrumentID = "m2609", LastPrice = 2900, UpperLimitPrice = 3100, LowerLimitPrice = 2700 });
            var account = new BrokerAccount("C3", 1, "8803");
            var caller = CtpLogin.Caller(TradeFront, account, "pw3");
            // the counter's own contract load, which follows its login, ends before the login's list is given
            var contractsLoaded = new ManualResetEventSlim();
            caller.HasInited += (_, __) => contractsLoaded.Set();
            Assert.Equal(0, caller.Init().Result.ErrorNo);
            Assert.True(contractsLoaded.Wait(20000));
            Assert.True(QuoteManager.Instance.Load(CounterType.CTP, new QuoteAdapterCfg { Address = QuoteFront, BrokerAccount = "8803" }));
            try
            {
                Assert.True(SpinWait.SpinUntil(() => QuoteManager.Instance.QuoterAdapter.Sub(new List<string> { "zz9999" }), 5000));
                caller.InitAdapterContractInfos(new List<ContractInfo>
                {
                    new ContractInfo { Symbol = "rb2610", Exchange = Exchange_F.SHFE, ProductClass = ProductClass.Futures },
                    new ContractInfo { Symbol = "m2609", Exchange = Exchange_F.DCE, ProductClass = ProductClass.Futures },
                });

                Assert.Equal(0, caller.AddTrdSubscribe(new AddTrdSubsArg { Symbol = { $"{ProductClass.Futures.ToCode()}.{Exchange_F.SHFE}" } }).Result.ErrorNo);

                Assert.True(SpinWait.SpinUntil(() => QuoteManager.Instance.GetQuoteInfo("rb2610", out _), 5000));
                Assert.False(QuoteManager.Instance.GetQuoteInfo("m2609", out _));
            }
            finally
            {
                QuoteManager.Instance = null;
                caller.Dispose();
            }
        }

        [Fact]
        public void ACallerWithNoCounterLoadedRefuses()
        {
            var caller = new TradeCaller(UseTraderMember.MainTrade);

            Assert.Equal(-1, caller.AddTrdSubscribe(new AddTrdSubsArg { Symbol = { "F.SHFE" } }).Result.ErrorNo);
        }
    }
}
