using FlightTests;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Quote;
using Flight.TradeCenter;
using Jalsavan.Sdk;
using Privotec.Interface;
using ProductDataTests;
using Tests.Jalsavan;
using Xunit;
using TradeCallerExtension = Flight.Quote.TradeCallerExtension;
using TradeDataAssist = Flight.Quote.TradeDataAssist;

namespace FlightSdkTests
{
    /// <summary>
    /// Flight.Quote's margin and commission (TradeCallerExtension, TradeDataAssist) as the trade board and
    /// the keyboard order call them, in the data process: the rates come from the CTP stand-in
    /// through a logged-in caller that the trade-caller service finds, the contract multipliers
    /// from the web services' varieties.
    /// </summary>
    public class MarginCommissionTests : IClassFixture<DataProcessDomain>
    {
        private const string Address = "tcp://127.0.0.1:41611";

        private readonly DataProcessDomain _domain;

        public MarginCommissionTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void FutureAndOptionMarginAndCommissionFromTheBrokersRates() => _domain.Run(MarginJob);

        private static async Task MarginJob()
        {
            using (new WebStandIn())
            {
                Assert.True(await VarietyManager.InitVariety());
                var account = new BrokerAccount("C1", 1, "81601");
                var caller = await CtpLogin.IntoDataProcess(Address, account, "pw16");
                AppService.GetService<ITradeCallerManagerService>().SetMainAccount(account);

                // Future: price 3500 x multiplier 10 x the broker's 0.1 by money, for two lots.
                var margin = await TradeCallerExtension.GetMargin(account, "rb2610", 3500, 2);
                Assert.Equal(7000, margin.MarginLong, 6);
                Assert.Equal(7000, margin.MarginShort, 6);

                // Commission of an opening order: 2 lots x 3500 x 10 x 0.0001.
                var order = new OrderInfo { Symbol = "rb2610", Exchange = Exchange_F.SHFE, Price = 3500, Quantity = 2, Offset = Offset.Open };
                Assert.Equal(7, await account.GetCommision(order), 6);

                // Call 3600 on rb2610 out of the money by 100: premium 75 x 10 + max(3500 - 1000 / 2, 3500 / 2).
                Assert.Equal(3750, await TradeDataAssist.GetMarginAsync(account, "rb2610C3600", 80, 75, 3500), 6);

                // An unknown variety has no margin.
                Assert.Equal(0, (await TradeCallerExtension.GetMargin(account, "zz2610", 3500, 2)).MarginLong);
                caller.Dispose();
            }
        }
    }
}
