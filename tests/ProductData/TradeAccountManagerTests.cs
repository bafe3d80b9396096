using System;
using System.Text;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The trade accounts (TradeAccountManager, as AppService resolves it in the data process):
    /// an account added is kept in the user's config store with its password encrypted, keeps
    /// its plain password in use, and a manager loading the store again reads it back; the same
    /// account is not added twice.
    /// </summary>
    public class TradeAccountManagerTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public TradeAccountManagerTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void AnAccountsPasswordIsStoredEncryptedAndReadBackPlain() => _domain.Run(AccountJob);

        private static Task AccountJob()
        {
            string user = "acc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u013&account=" + user, 0, "", user, "") };
            var accounts = AppService.GetService<ITradeAccountService>();
            var account = new BrokerAccount("C1", 1, "70001") { Password = "pw70001" };

            Assert.Equal(0, accounts.AddAccount(new TradeAccount { BrokerAccount = account }).ErrorNo);
            Assert.Equal(-1, accounts.AddAccount(new TradeAccount { BrokerAccount = new BrokerAccount("C1", 1, "70001") }).ErrorNo);

            string stored = AppService.GetService<IConfigService>().GetConfigJson(nameof(TradeAccountListModel));
            Assert.Contains("70001", stored);
            Assert.DoesNotContain("pw70001", stored);
            Assert.DoesNotContain(Convert.ToBase64String(Encoding.UTF8.GetBytes("pw70001")), stored);
            Assert.Equal("pw70001", accounts.GetAccount(account).BrokerAccount.Password);
            var reloaded = (ITradeAccountService)Activator.CreateInstance(Type.GetType("Product.Data.TradeAccountManager, Product.Data", true));
            Assert.Equal("pw70001", reloaded.GetAccount(account).BrokerAccount.Password);
            return Task.CompletedTask;
        }
    }
}
