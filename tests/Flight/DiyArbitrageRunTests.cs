using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CoreTests;
using Flight.Base;
using Flight.BusinessModule;
using Flight.TradeCenter;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Util;
using ProductDataTests;
using Xunit;

namespace FlightTests
{
    /// <summary>
    /// A two-leg DIY-arbitrage strategy in the data process, as DiyArbiStrategyManager creates
    /// and starts it: the trigger state reads the spread's quote (served by the quote stand-in
    /// like any other code), the initiative leg goes to the logged-in Flight TradeCaller, and its
    /// fill at the in-memory CTP front sends the passive leg, which fills too.
    /// </summary>
    public class DiyArbitrageRunTests : IClassFixture<DataProcessDomain>
    {
        /// <summary>
        /// This is its own front port, apart from the 41724 and 41851 that the other Flight tests
        /// serve.
        /// </summary>
        private const string Address = "tcp://127.0.0.1:41725";

        private readonly DataProcessDomain _domain;

        public DiyArbitrageRunTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ATriggeredStrategySendsTheInitiativeLegThenThePassiveLegAndBothFill() => _domain.Run(ArbitrageJob);

        private static async Task ArbitrageJob()
        {
            using var quotes = new QuoteServerFixture();
            NewProtocol.CurrentToken = await AuthCenter.AuthAsync("demo", "demo123");
            DataCenter.Current.UserToken = NewProtocol.CurrentToken;
            Assert.True(await DataCenter.Current.TryStartAsync());
            // a session time outside the legs' pauses
            DateTimeService.SetServerTime(DateTime.Today.AddHours(9.5));

            var account = new BrokerAccount(CompanyCollection.MoNiId, 1, "8819");
            // Serves investor 8819 with 1,000,000 on the front, logs the caller in and registers
            // it; the finally removes it again.
            var caller = await CtpLogin.IntoDataProcess(Address, account, "pw19");
            try
            {
                // Written straight into the shared variety table, so each leg has its exchange, a
                // price step of 1 and 10 units a lot.
                VarietyManager.VarietyInfos["rb"] = new VarietyInfo { Market = Exchange_F.SHFE, PriceStep = 1, TradeUnit = 10, BidUnit = 1 };
                VarietyManager.VarietyInfos["m"] = new VarietyInfo { Market = Exchange_F.DCE, PriceStep = 1, TradeUnit = 10, BidUnit = 1 };
                var contract = new ArbitrageContract { Name = "rb-m", Code = "DIYRBM1", Detail = "rb2610-m2609", TradeStrategy = ArbitrageTradeStrategy.Sequential, InitiativeOrderType = OrderType.LMT };
                // the spread's best offer (500) is under the strategy's 600
                quotes.Server.FeedTick(DiyArbitrageHelper.GetSecurity(contract.Code), new Dictionary<QuoteField, object>
                {
                    [QuoteFields.ask_price_1] = 500.0, [QuoteFields.ask_count_1] = 5.0, [QuoteFields.bid_price_1] = 490.0, [QuoteFields.bid_count_1] = 5.0,
                });
                var rebar = new Code_F("rb2610");
                var meal = new Code_F("m2609");
                // Buys one part at a spread of 600: the initiative leg buys 2 rb2610 at 3500, then
                // the passive leg sells 1 m2609 at 3000.
                var strategy = new DiyArbiStrategy
                {
                    Contract = contract, BrokerAccount = account, OrderSide = OrderSide.Buy, Offset = DiyArbitrageOffset.Open,
                    PriceDiff = 600, Parts = 1, InitiativeCode = rebar,
                    OrderList = new List<DiyArbitrageLegOrderArg>
                    {
                        new DiyArbitrageLegOrderArg { OrderCode = rebar, OrderSide = OrderSide.Buy, Quantity = 2, IsInitiative = true, OrderPrice = 3500 },
                        new DiyArbitrageLegOrderArg { OrderCode = meal, OrderSide = OrderSide.Sell, Quantity = 1, OrderPrice = 3000 },
                    },
                };

                var started = await DiyArbiStrategyManager.Instance.CreateStartStrategy(strategy);
                Assert.True(started.ErrorNo == 0, started.ErrorMsg);

                // A null Data counts as no orders, so the polls do not throw while the caller has
                // nothing yet.
                Func<List<OrderInfo>> orders = () => caller.GetOrderInfo().Result.Data ?? new List<OrderInfo>();
                // Waits up to 10 seconds; on failure the message lists every order's symbol, side,
                // quantity and status.
                Assert.True(SpinWait.SpinUntil(() => orders().Count == 2 && orders().All(o => o.Status == OrderStatus.AllDealed), 10000),
                    string.Join("; ", orders().Select(o => $"{o.Symbol} {o.OrderSide} {o.Quantity} {o.Status}")));
                // the initiative leg went first; the passive leg followed its fill
                var initiative = orders()[0];
                var passive = orders()[1];
                Assert.Equal(("rb2610", "m2609"), (initiative.Symbol, passive.Symbol));
                Assert.Equal((OrderSide.Buy, Offset.Open, 2), (initiative.OrderSide, initiative.Offset, initiative.Quantity));
                Assert.Equal((OrderSide.Sell, Offset.Open, 1), (passive.OrderSide, passive.Offset, passive.Quantity));
            }
            finally
            {
                // Runs even when an assertion fails, so the domain's trade-caller manager does not
                // keep this account afterwards.
                AppService.GetService<ITradeCallerManagerService>().RemoveTradeCaller(account, UseTraderMember.All, true);
            }
        }
    }
}
