/*
 * Two methods each take a BrokerAccount and a trade group ID: one sets the trade account, the
 * other the container account.
 */
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 设置交易账户
    /// </summary>
    public interface ITradeAccountSettable
    {
        void SetTradeAccount(BrokerAccount account, string tradeGroupID);

        void SetContainerAccount( BrokerAccount account , string tradeGroupID );
    }
}
