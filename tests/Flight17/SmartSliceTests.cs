using FlightTests;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using Flight.BusinessModule;
using Flight.TradeCenter;
using Jalsavan.Sdk;
using Privotec.Interface;
using ProductDataTests;
using Xunit;

namespace Flight17Tests
{
    /// <summary>
    /// A smart split order (an iceberg as SmartTradeFactory builds it) in the data process: each
    /// step sends its slice through the trade-caller service to the logged-in 003 TradeCaller,
    /// against the in-memory CTP front of stubs/Ctp; paused (what SmartTradeManager's pause
    /// button calls), it sends nothing until started again.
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
        public void AnIcebergsSlicesReachTheBrokerAndAPausedOneSendsNone() => _domain.Run(SliceJob);

        private static async Task SliceJob()
        {
            var account = new BrokerAccount("C1", 1, "8818");
            var caller = await CtpLogin.IntoDataProcess(Address, account, "pw18");
            try
            {
                var iceberg = new ClassicIcebergStrategy(new ClassicIcebergConfig
                {
                    BrokerAccount = account, Symbol = "rb2610", Exchange = Exchange_F.SHFE, Price = 3500, TotalVolume = 23,
                    OrderSide = OrderSide.Buy, Offset = Offset.Open, Hands = 10, TransactionType = TransactionType.CompleteTransaction,
                });
                await iceberg.Excute();
                var slice = Assert.Single((await caller.GetOrderInfo()).Data);
                Assert.Equal((OrderSide.Buy, 10, 3500.0), (slice.OrderSide, slice.Quantity, slice.Price));

                await iceberg.Stop();
                Assert.Equal(SmartTradeStrategyStatusType.Pause, iceberg.Status);
                await iceberg.Excute();
                Assert.Single((await caller.GetOrderInfo()).Data);

                await iceberg.Start();
                await iceberg.Excute();
                Assert.Equal(new[] { 10, 10 }, (await caller.GetOrderInfo()).Data.Select(o => o.Quantity));
                await iceberg.End();
            }
            finally
            {
                AppService.GetService<ITradeCallerManagerService>().RemoveTradeCaller(account, UseTraderMember.All, true);
            }
        }
    }
}
