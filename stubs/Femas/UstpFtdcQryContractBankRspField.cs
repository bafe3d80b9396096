// Stand-in for Femas.UstpFtdcQryContractBankRspField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryContractBankRspField
    {
        public string BankID { get; set; }
        public string BankName { get; set; }
    }
}
