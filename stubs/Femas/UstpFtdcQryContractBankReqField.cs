// Stand-in for Femas.UstpFtdcQryContractBankReqField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryContractBankReqField
    {
        public string BrokerID { get; set; }
    }
}
