/*
 * Chooses the account-analysis implementation for a broker account from its counter's type. The
 * four named live counter types share AccountSettlementHandler, and the simulated type gets
 * SimAccountAnalyzeHandler.
 */
using Flight.Base;
using Flight.Sdk.Business;
using Flight.TradeCore;
using Jalsavan.Sdk;

namespace Flight.Sdk.Business.AccountAnalyze
{
    public class AccountAnalyzeFactory
    {
        public static IAccountAnalyze MakeAccountAnalyze(BrokerAccount account)
        {
            var counter = CompanyCollection.GetCounter(account); 
            IAccountAnalyze accountAnalyze = null;
            switch (counter.CounterType)
            {
                case CounterType.WENHUA:
                case CounterType.ZHONGYA:
                case CounterType.GUIDU:
                case CounterType.GUOHUA:
                    accountAnalyze = new AccountSettlementHandler(account);
                    break;
                case CounterType.Sim://模拟单子
                    accountAnalyze = new SimAccountAnalyzeHandler(account);
                    break;
            }

            // Any other counter type leaves the result null, so callers must handle a null
            // analyzer.
            return accountAnalyze;
        }
    }
}
