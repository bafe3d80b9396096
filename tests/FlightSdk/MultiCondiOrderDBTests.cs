using System.Threading.Tasks;
using Flight.Base;
using Flight.Sdk.Condition;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using ProductDataTests;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The condition-order store (Flight.Sdk's MultiCondiOrderDB through MultiCondiOrderManager, and
    /// Flight's copy that Product.Data reads) after another user logs in within the same process
    /// (a domain of its own here): the new user's orders are in that user's file alone.
    /// </summary>
    public class MultiCondiOrderDBTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public MultiCondiOrderDBTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ALaterUsersOrdersGoToThatUsersFile() => _domain.Run(SwitchUser);

        private static Task SwitchUser()
        {
            LogIn("condiA" + System.Guid.NewGuid().ToString("N").Substring(0, 8));
            MultiCondiOrderManager.AddParentOrder(new ParentOrder());
            Assert.Single(Flight.TradeCenter.MultiCondiOrderDB.Query());

            LogIn("condiB" + System.Guid.NewGuid().ToString("N").Substring(0, 8));
            var second = new ParentOrder();
            MultiCondiOrderManager.AddParentOrder(second);
            Assert.Equal(second.ParentOrderID, Assert.Single(Flight.TradeCenter.MultiCondiOrderDB.Query()).ParentOrderID);
            return Task.CompletedTask;
        }

        private static void LogIn(string account) =>
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("account=" + account, 0, "", account, "") };
    }
}
