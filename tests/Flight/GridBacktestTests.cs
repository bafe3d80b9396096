using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ctp.Core;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Flight.TradeCenter;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using ProductDataTests;
using Xunit;

namespace FlightTests
{
    /// <summary>
    /// The grid strategy's backtest (Flight.BusinessModule's GridStrategyTest.Start over a tick list), in the data
    /// process where the strategy service runs: the contract's limits come from the quote hub
    /// loaded on the in-memory CTP quote front of stubs/Ctp, the fees through the data process's
    /// trade-caller service (none for an account that is not logged in); and the live strategy
    /// (Flight.BusinessModule's GridStrategy, as the grid page starts it) at a typed open price, which the page hands
    /// on as OrderType.None, against the in-memory CTP front of stubs/Ctp.
    /// </summary>
    public class GridBacktestTests : IClassFixture<DataProcessDomain>
    {
        private const string QuoteFront = "tcp://127.0.0.1:41721";
        private const string TradeFront = "tcp://127.0.0.1:41726";

        private readonly DataProcessDomain _domain;

        public GridBacktestTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ABuyGridOpensAndClosesOnTheTicksUntilItsRunsAreDone() => _domain.Run(BacktestJob);

        [Fact]
        public void AGridStartedAtATypedPriceSendsItsFirstOpenAtThatPrice() => _domain.Run(LiveStartJob);

        private static async Task LiveStartJob()
        {
            // The strategy service marks a strategy running in the user's trade settings; the
            // store's change notice goes to the WPF dispatcher, which does not run here, so the
            // mark is set before the settings' accessor listens.
            NewProtocol.CurrentToken ??= new AuthTokenV1 { Info = new AuthSessionInfo("account=grid26", 0, "", "grid26", "") };
            AppService.GetService<IConfigService>().SetPropertyJson(nameof(TradeSettings), "Common.StrategyRunningState", "1");
            var account = new BrokerAccount("C1", 1, "8826");
            var caller = await CtpLogin.IntoDataProcess(TradeFront, account, "pw26");
            try
            {
                VarietyManager.VarietyInfos["rb"] = new VarietyInfo { PriceStep = 1, TradeUnit = 10, BidUnit = 1, ProductClass = ProductClass.Futures };
                var grid = new GridStrategy(account, new GridStrategyConfig
                {
                    Symbol = "rb2610", Exchange = Exchange_F.SHFE, OpenOrderSide = OrderSide.Sell, OpenPrice = 3512, OrderType = OrderType.None,
                    Volume = 2, LongPoint = 10, ShortPoint = 10, MaxPosition = 4,
                });

                await grid.Start();

                var open = Assert.Single((await caller.GetOrderInfo()).Data);
                Assert.Equal((OrderSide.Sell, Offset.Open, 2, 3512.0), (open.OrderSide, open.Offset, open.Quantity, open.Price));
                grid.Dispose();
            }
            finally
            {
                AppService.GetService<ITradeCallerManagerService>().RemoveTradeCaller(account, UseTraderMember.All, true);
            }
        }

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
                    Symbol = "rb2610", Exchange = Exchange_F.SHFE, OpenOrderSide = OrderSide.Buy, OpenPrice = 3500, OrderType = OrderType.None,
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

                // A close 300 ticks above the open is past the limit-up: the run stops at the open's
                // fill, and the lower open sent beside it (3490) does not fill on the last tick.
                var outOfBand = new GridStrategyTest { Account = backtest.Account };
                var stopped = new TaskCompletionSource<StopStrategyMode>();
                outOfBand.OnStrategyClosed += (mode, message) => stopped.TrySetResult(mode);
                config.LongPoint = 300;
                config.MaxPosition = 4;
                Assert.True(outOfBand.Start(config, ticks));
                Assert.Same(stopped.Task, await Task.WhenAny(stopped.Task, Task.Delay(5000)));
                Assert.Equal(StopStrategyMode.Other, stopped.Task.Result);
                await Task.Delay(500);
                Assert.Equal(1, outOfBand.RunningInfo.TradeCount);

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
