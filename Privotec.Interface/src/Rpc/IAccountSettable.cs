/*
 * Single-method contract for handing a BrokerAccount to an implementer.
 */
using Flight.Base;

namespace Privotec.Interface.Rpc
{
    public interface IAccountSettable
    {
        void SetAccount(BrokerAccount brokerAccount);
    }
}
