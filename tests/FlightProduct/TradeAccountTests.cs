using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.CustomControls.Strategy;
using Flight.Product.MultiTrade;
using Jalsavan.Sdk;
using Privotec.Interface;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The jobs of a trade account logged in through the data process: multi-account login as
    /// MultiAccountsControl starts it (TradeLoginManager.LoginAccounts, to Product.Data's trade login service
    /// and the CTP front of the company list), the grid strategy's volume and profit bounds
    /// (StrategyHelper) and smart-trade orders' slices, all against that account.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class TradeAccountTests
    {
        private static readonly BrokerAccount Good = new BrokerAccount("C1", 1, "7301") { Password = "111111" };

        private static readonly BrokerAccount Wrong = new BrokerAccount("C1", 1, "7302") { Password = "222222" };

        /// <summary>Both accounts logged in once for the class; the failed ones as LoginComplete gives them.</summary>
        private static readonly Lazy<Task<Dictionary<BrokerAccount, string>>> Login = new Lazy<Task<Dictionary<BrokerAccount, string>>>(LoginBothAsync);

        private static async Task<Dictionary<BrokerAccount, string>> LoginBothAsync()
        {
            using (new WebStandIn())
            using (var manager = new TradeLoginManager())
            {
                var complete = new TaskCompletionSource<Dictionary<BrokerAccount, string>>();
                manager.LoginComplete += failed => complete.TrySetResult(failed);
                Assert.True(await manager.LoginAccounts(new List<BrokerAccount> { Good, Wrong }, needVerification: false));
                Assert.Same(complete.Task, await Task.WhenAny(complete.Task, Task.Delay(30000)));
                return complete.Task.Result;
            }
        }

        [Fact]
        public async Task TwoAccountsLogInAndTheWrongPasswordIsReportedRefused()
        {
            var refused = Assert.Single(await Login.Value);
            Assert.Equal(Wrong, refused.Key);
            Assert.Contains("密码错误", refused.Value);
        }

        /// <summary>
        /// LoginAccounts returns once its logins have finished: by then LoginComplete has given the
        /// refused account.
        /// </summary>
        [Fact]
        public async Task LoginAccountsReturnsOnceItsLoginsHaveFinished()
        {
            using (new WebStandIn())
            using (var manager = new TradeLoginManager())
            {
                Dictionary<BrokerAccount, string> failed = null;
                manager.LoginComplete += f => failed = f;
                Assert.True(await manager.LoginAccounts(new List<BrokerAccount> { new BrokerAccount("C1", 1, "8801") { Password = "222222" } }, needVerification: false));
                Assert.NotNull(failed);
            }
        }

        /// <summary>
        /// The grid page's least profit step for rb2610 at 3500, from the account's fee rates at the
        /// CTP front: opening and closing one lot today cost 3.5 each, 0.7 price steps of 1 at 10
        /// tons a lot. (Its most lots divide the funds the data centre holds, which it requests under
        /// the account's hidden unique key, so they stay unknown here.)
        /// </summary>
        [Fact]
        public async Task GridMinimumProfitPointCoversTheAccountsOpenAndCloseTodayFees()
        {
            await Login.Value;
            Assert.Equal(0.7, await StrategyHelper.GetMinProfitPoint(Good, new Code_F("rb2610"), 3500), 6);
            Assert.Equal(0, await StrategyHelper.GetMinProfitPoint(Good, new Code_F("zz2610"), 3500));
        }

        /// <summary>
        /// A time-sliced order of 5 lots at 2 a slice, made as SmartTradeManager.CreateSmartTrade
        /// makes it once the algorithm is unlocked, sends 2, 2 and then the last lot.
        /// </summary>
        [Fact]
        public async Task ATimeSlicedOrderIsSentInSlicesOfItsSize()
        {
            await Login.Value;
            var config = new TimeSlicingConfig
            {
                BrokerAccount = Good, Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open,
                Price = 3400, TotalVolume = 5, TimeInterval = 1, Hands = 2,
            };
            var strategy = SmartTradeFactory.GetSmartTradeStrategy(SmartTradeType.TimeSlicing, config);
            for (int i = 0; i < 4; i++)
                await strategy.Excute();

            Assert.True(SpinWait.SpinUntil(() => Slices().Count == 3, 5000));
            Assert.Equal(new[] { 2, 2, 1 }, Slices());
        }

        /// <summary>
        /// An iceberg of 23 lots at 10 a slice, as SmartTradeFactory builds it for CreateSmartTrade:
        /// paused, a step sends the CTP front nothing; started as the boards start it, SmartTradeManager's timer
        /// sends each slice once the one before has filled at the CTP front, until all have filled.
        /// </summary>
        [Fact]
        public async Task AStartedIcebergsSlicesAllFillAndAPausedOneSendsNone()
        {
            await Login.Value;
            var iceberg = SmartTradeFactory.GetSmartTradeStrategy(SmartTradeType.ClassicIceberg, new ClassicIcebergConfig
            {
                BrokerAccount = Good, Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open,
                Price = 3500, TotalVolume = 23, Hands = 10, TransactionType = TransactionType.CompleteTransaction,
            });
            await iceberg.Stop();
            await iceberg.Excute();
            Assert.DoesNotContain((await AppService.GetService<ITradeCallerService>().GetOrderInfo(Good)).Data, o => o.Symbol == "rb2610" && o.Price == 3500);

            await iceberg.Start();
            Assert.True(SpinWait.SpinUntil(() => iceberg.Progress == 1 && iceberg.Status == SmartTradeStrategyStatusType.End && Slices(3500).Count == 3, 15000), $"progress {iceberg.Progress}, {iceberg.Status}");
            Assert.Equal(new[] { 3, 10, 10 }, Slices(3500).OrderBy(q => q));
        }

        private static List<int> Slices(double price = 3400) => AppService.TradeDataCenter.GetOrderInfos(Good)
            .Where(o => o.Symbol == "rb2610" && o.Price == price).OrderBy(o => o.OrderTime).Select(o => (int)o.Quantity).ToList();
    }
}
