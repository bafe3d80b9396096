/*
 * Exposes the BrokerAccount an implementer works with, readable and writable.
 */
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 交易账户接口
    /// </summary>
    public interface ITradeAccountInterface
    {
        BrokerAccount Account { get; set; }
    }
}
