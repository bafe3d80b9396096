using System.Threading.Tasks;
using Flight.Product;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The conditional/stop-order risk agreement as StopOrderSign reads it: the sign status of a trade
    /// account from the web stand-in, the signature with its answer, and the device bind.
    /// </summary>
    [Collection("Jalsavan web")]
    public class StopOrderSignTests
    {
        /// <summary>
        /// Every call builds a new api for the same trade account, so a signature made through one
        /// api is seen by the next only through the server's record.
        /// </summary>
        private static StopOrderSignApi Api() => new StopOrderSignApi(new RiskUserInfo
        {
            CompanyID = "8080", CounterID = "6675", UserID = "u1", UserAccount = "user1", TradeAccount = "880001",
        });

        [Fact]
        public async Task AccountIsUnsignedUntilItSignsThenBindsItsDevice()
        {
            using (new WebStandIn())
            {
                var api = Api();
                var before = await api.GetUserInfo();
                Assert.False(before.IsError);
                Assert.False(before.Data.sign);

                // Binding before signing must fail; the sign-then-bind order is the point of the
                // test.
                Assert.True((await api.RiskBind()).IsError);
                Assert.False((await api.RiskSign("A,B,C", 30)).IsError);
                Assert.False((await api.RiskBind()).IsError);

                var after = await api.GetUserInfo();
                Assert.True(after.Data.sign);
                Assert.True(after.Data.bind);
            }
        }

        [Fact]
        public async Task SignWithoutAnswerIsRefusedAndNoServerGivesAnError()
        {
            // Created without using so the server can be shut mid-test; after Dispose the next
            // request has nothing to answer it.
            var web = new WebStandIn();
            var refused = await Api().RiskSign("", 30);
            Assert.True(refused.IsError);
            // The refused signature must leave the account unsigned on the server.
            Assert.False((await Api().GetUserInfo()).Data.sign);
            web.Dispose();
            var down = await Api().GetUserInfo();
            // With no server, GetUserInfo reports ErrorNo -1 instead of throwing.
            Assert.Equal(-1, down.ErrorNo);
        }
    }
}
