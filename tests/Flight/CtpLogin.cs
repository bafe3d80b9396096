using System.Threading.Tasks;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using Jalsavan.Sdk;
using Privotec.Interface;
using Xunit;

namespace FlightTests
{
    /// <summary>
    /// Flight's TradeCaller for an investor of the in-memory CTP front of stubs/Ctp, set up as the
    /// program creates it: Load(CounterType.CTP, account), then the login's TradeAdapterCfg.
    /// Static, so that jobs in a domain of their own (DataProcessDomain) call it there.
    /// </summary>
    public static class CtpLogin
    {
        /// <summary>The caller with its login set, not yet logged in (Init).</summary>
        public static TradeCaller Caller(string address, BrokerAccount account, string password)
        {
            var caller = new TradeCaller(UseTraderMember.MainTrade);
            caller.Load(CounterType.CTP, account);
            caller.AdapterCfg = new TradeAdapterCfg
            {
                CompanyID = account.CompanyID, Address = address, BrokerAccount = account.AccountID, Password = password, BrokerID = "9999",
                BrokerName = "CTP", AppID = "client_app_1.0", AuthCode = "AUTHCODE0001", TradeAdapterCfgEx = new TradeAdapterCfgEx(),
            };
            return caller;
        }

        /// <summary>
        /// Serves the investor on the front, logs its caller in and adds it to the trade-caller
        /// manager AppService resolves (in DataProcessDomain, the data process's).
        /// </summary>
        public static async Task<TradeCaller> IntoDataProcess(string address, BrokerAccount account, string password)
        {
            CtpBroker.Serve(address).AddInvestor("9999", account.AccountID, password, 1000000);
            var caller = Caller(address, account, password);
            Assert.Equal(0, (await caller.Init()).ErrorNo);
            Assert.Equal(0, AppService.GetService<ITradeCallerManagerService>().AddTradeCaller(caller).ErrorNo);
            return caller;
        }
    }
}
