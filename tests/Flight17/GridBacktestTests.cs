using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ctp.Core;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Jalsavan.Sdk;
using ProductDataTests;
using Xunit;

namespace Flight17Tests
{
    /// <summary>
    /// The grid strategy's backtest (015's GridStrategyTest.Start over a tick list), in the data
    /// process where the strategy service runs: the contract's limits come from the quote hub
    /// loaded on the in-memory CTP quote front of stubs/Ctp, the fees through the data process's
    /// trade-caller service (none for an account that is not logged in).
    /// </summary>
    public class GridBacktestTests : IClassFixture<DataProcessDomain>
    {
        private const string QuoteFront = "tcp://127.0.0.1:41721";

        private readonly DataProcessDomain _domain;

        public GridBacktestTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ABuyGridOpensAndClosesOnTheTicksUntilItsRunsAreDone() => _domain.Run(BacktestJob);

        private static async Task BacktestJob()
        {
            CtpQuoteFront.Serve(QuoteFront).Feed(new RtnDepthMarketResponseData { InstrumentID = "rb2610", LastPrice = 3505, UpperLimitPrice = 3780, LowerLimitPrice = 3220 });
            Assert.True(QuoteManager.Instance.Load(CounterType.CTP, new QuoteAdapterCfg { Address = QuoteFront, BrokerAccount = "8817" }));
            try
            {
                Assert.True(SpinWait.SpinUntil(() => QuoteManager.Instance.QuoterAdapter.Sub(new List<string> { "rb2610" }), 5000));
                Assert.True(SpinWait.SpinUntil(() => QuoteManager.Instance.GetQuoteInfo("rb2610", out _), 5000));
                VarietyManager.VarietyInfos["rb"] = new VarietyInfo { PriceStep = 1, TradeUnit = 10, BidUnit = 1 };

                var backtest = new GridStrategyTest { Account = new BrokerAccount("C1", 1, "8817") };
                var closed = new TaskCompletionSource<StopStrategyMode>();
                backtest.OnStrategyClosed += (mode, message) => closed.TrySetResult(mode);
                var start = new DateTime(2026, 12, 14, 9, 0, 0);
                var ticks = new List<HistoryQuoteInfo>();
                foreach (var price in new[] { 3505.0, 3500, 3505, 3510, 3490 })
                    ticks.Add(new HistoryQuoteInfo { DateTime = start.AddSeconds(ticks.Count), LastPrice = price, LastVolume = 5 });
                var config = new GridStrategyConfig
                {
                    Symbol = "rb2610", Exchange = Exchange_F.SHFE, OpenOrderSide = OrderSide.Buy, OpenPrice = 3500, OrderType = OrderType.LMT,
                    Volume = 2, LongPoint = 10, ShortPoint = 10, MaxPosition = 2, RunTimes = 1,
                };

                Assert.True(backtest.Start(config, ticks));
                Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(5000)));
                // The open at 3500 fills on the second tick, its close 10 ticks above on the fourth;
                // that ends the one run before the last tick.
                Assert.Equal(StopStrategyMode.ReachRunTimes, closed.Task.Result);
                Assert.Equal(2, backtest.RunningInfo.TradeCount);
                Assert.Equal(Offset.Open, backtest.TradeInfos[0].Offset);
                Assert.Equal(Offset.CloseYesterday, backtest.TradeInfos[1].Offset);
                Assert.Equal((3510 - 3500) * 2 * 10, backtest.RunningInfo.ProfitInfo.CloseProfit, 6);
                Assert.Equal(TimeSpan.FromSeconds(3), backtest.RunningInfo.RunningTime);

                // No history, nothing runs.
                Assert.False(new GridStrategyTest().Start(config, new List<HistoryQuoteInfo>()));
            }
            finally
            {
                QuoteManager.Instance = null;
            }
        }
    }
}
