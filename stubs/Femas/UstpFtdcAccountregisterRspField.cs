// Stand-in for Femas.UstpFtdcAccountregisterRspField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcAccountregisterRspField
    {
        public string BankAccount { get; set; }
        public string BankID { get; set; }
    }
}
