using FlightTests;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using Flight.BusinessModule;
using Flight.TradeCenter;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using ProductDataTests;
using Xunit;

namespace Flight17Tests
{
    /// <summary>
    /// A smart split order in the data process, an iceberg as SmartTradeFactory builds it for
    /// SmartTradeManager.CreateSmartTrade: paused, a step sends nothing; started as the boards
    /// start it, SmartTradeManager's timer sends its slices through the trade-caller service to
    /// the logged-in 003 TradeCaller and the in-memory CTP front of stubs/Ctp, each released by
    /// the fill of the one before, until all are filled.
    /// </summary>
    public class SmartSliceTests : IClassFixture<DataProcessDomain>
    {
        private const string Address = "tcp://127.0.0.1:41723";

        private readonly DataProcessDomain _domain;

        public SmartSliceTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void AStartedIcebergsSlicesAllFillAtTheBrokerAndAPausedOneSendsNone() => _domain.Run(SliceJob);

        private static async Task SliceJob()
        {
            // the data process's signed-in user, whose settings record the running strategies
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u018&account=880018", 0, "", "880018", "") };
            var account = new BrokerAccount("C1", 1, "8818");
            var caller = await CtpLogin.IntoDataProcess(Address, account, "pw18");
            // The caller stays logged in: the domain is this class's own, and under Mono a removal's
            // disconnect reaches SmartTradeManager's handler, which names a WPF tip.
            var iceberg = SmartTradeFactory.GetSmartTradeStrategy(SmartTradeType.ClassicIceberg, new ClassicIcebergConfig
            {
                BrokerAccount = account, Symbol = "rb2610", Exchange = Exchange_F.SHFE, Price = 3500, TotalVolume = 23,
                OrderSide = OrderSide.Buy, Offset = Offset.Open, Hands = 10, TransactionType = TransactionType.CompleteTransaction,
            });
            await iceberg.Stop();
            await iceberg.Excute();
            Assert.Empty((await caller.GetOrderInfo()).Data ?? new List<OrderInfo>());

            await iceberg.Start();
            Assert.True(SpinWait.SpinUntil(() => iceberg.Progress == 1, 15000), $"progress {iceberg.Progress}");
            var slices = (await caller.GetOrderInfo()).Data;
            Assert.Equal(new[] { 10, 10, 3 }, slices.Select(o => o.Quantity));
            Assert.All(slices, o => Assert.Equal((OrderStatus.AllDealed, 3500.0), (o.Status, o.Price)));
            Assert.Equal(SmartTradeStrategyStatusType.End, iceberg.Status);
        }
    }
}
