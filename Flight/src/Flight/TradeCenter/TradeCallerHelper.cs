/*
 * Picks the TradeCaller for a broker account: future accounts go to TradeCallerManager,
 * stock-option and stock accounts go to StockOptionTradeCallerManager, and anything else falls
 * back to TradeCallerManager.
 */
using Flight.Base;
using Flight.Sdk.CapturePackage;
using Flight.TradeCore;

namespace Flight.TradeCenter
{
    public class TradeCallerHelper
    {

        /// <summary> 根据账户往远端请求，期货账户由TradeCaller.traderspi返回数据，而期权账户由StockOptionTradeCaller返回数据
        /// </summary>
        /// <param name="brokerAccount">交易账户</param>
        /// <returns>交易账户对应的TradeCaller</returns>
        public static TradeCaller GetTraderCallerByBrokerAccount(BrokerAccount brokerAccount)
        {
            // Futures are checked first, so an account that also passes a stock check is served by
            // TradeCallerManager.
            if (CompanyCollection.IsFutureAccount(brokerAccount))
            {
                return TradeCallerManager.Get(brokerAccount);
            }
            else if (CompanyCollection.IsStockOptionAccount(brokerAccount) || CompanyCollection.IsStockAccount(brokerAccount))
            {
                return StockOptionTradeCallerManager.Get(brokerAccount);
            }
            return TradeCallerManager.Get(brokerAccount);
        }


    }
}
