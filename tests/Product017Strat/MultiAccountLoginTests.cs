using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Product.MultiTrade;
using Tests.Jalsavan;
using Xunit;

namespace Tests.Product017Strat
{
    /// <summary>
    /// Multi-account login as MultiAccountsControl starts it (TradeLoginManager.LoginAccounts): both
    /// accounts go to the data process's trade login service (013's), which logs them in at the CTP
    /// front of the company list; the one with a wrong password is refused and reported once the
    /// batch is complete.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class MultiAccountLoginTests
    {
        [Fact]
        public async Task TwoAccountsLogInAndTheWrongPasswordIsReportedRefused()
        {
            var good = new BrokerAccount("C1", 1, "7301") { Password = "111111" };
            var wrong = new BrokerAccount("C1", 1, "7302") { Password = "222222" };
            using (new WebStandIn())
            using (var manager = new TradeLoginManager())
            {
                var complete = new TaskCompletionSource<Dictionary<BrokerAccount, string>>();
                manager.LoginComplete += failed => complete.TrySetResult(failed);

                Assert.True(await manager.LoginAccounts(new List<BrokerAccount> { good, wrong }, needVerification: false));

                Assert.Same(complete.Task, await Task.WhenAny(complete.Task, Task.Delay(30000)));
                var refused = Assert.Single(complete.Task.Result);
                Assert.Equal(wrong, refused.Key);
                Assert.Contains("密码错误", refused.Value);
            }
        }
    }
}
