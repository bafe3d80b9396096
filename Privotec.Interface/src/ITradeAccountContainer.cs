/*
 * Implementers receive a broker account together with a trade group ID string.
 */
using Flight.Base;

namespace Privotec.Interface
{
    public interface ITradeAccountContainer
    {
        void SetTradeAccount(BrokerAccount account, string tradeGroupID);
    }
}
