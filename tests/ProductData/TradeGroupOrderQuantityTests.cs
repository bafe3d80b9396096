using System;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// A trade group's order quantity per account (TradeGroupManager.GetOrderQuantity, as
    /// AppService resolves it in the data process, over the group's accounts in
    /// TradeAccountManager): by the multiple against the group's first (master) account, by the
    /// account's share of the group's shares, split evenly; an unknown group leaves the quantity
    /// as entered.
    /// </summary>
    public class TradeGroupOrderQuantityTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public TradeGroupOrderQuantityTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void EachStrategySizesAnAccountsOrderFromTheGroup() => _domain.Run(QuantityJob);

        private static async Task QuantityJob()
        {
            string user = "grp" + Guid.NewGuid().ToString("N").Substring(0, 8);
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u013&account=" + user, 0, "", user, "") };
            var accounts = AppService.GetService<ITradeAccountService>();
            var groups = AppService.GetService<ITradeGroupService>();
            var master = new BrokerAccount("C1", 1, "71001");
            var second = new BrokerAccount("C1", 1, "71002");
            var third = new BrokerAccount("C1", 1, "71003");
            foreach (var account in new[] { master, second, third })
                accounts.AddAccount(new TradeAccount { BrokerAccount = account });
            string groupID = (await groups.AddGroup("g1")).Data.GroupID;
            foreach (var account in new[] { master, second, third })
                accounts.SetAccountGroup(account, groupID);
            accounts.SetAccountUserOrderMultiple(master, 2);
            accounts.SetAccountUserOrderMultiple(second, 3);
            accounts.SetAccountUserOrderShare(second, 2);
            accounts.SetAccountUserOrderShare(third, 2);

            await groups.UpdateGroupStrategy(groupID, TradeGroupStrategy.ByMultiple);
            Assert.Equal(15, groups.GetOrderQuantity(groupID, 10, second));
            await groups.UpdateGroupStrategy(groupID, TradeGroupStrategy.ByOrderShare);
            Assert.Equal(40, groups.GetOrderQuantity(groupID, 100, second));
            await groups.UpdateGroupStrategy(groupID, TradeGroupStrategy.Average);
            Assert.Equal(3, groups.GetOrderQuantity(groupID, 10, third));
            Assert.Equal(7, groups.GetOrderQuantity("no-such-group", 7, second));
        }
    }
}
