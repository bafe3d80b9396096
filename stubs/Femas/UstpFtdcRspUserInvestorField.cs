// Stand-in for Femas.UstpFtdcRspUserInvestorField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspUserInvestorField
    {
        public string InvestorID { get; set; }
        public string InvestorName { get; set; }
        public string OpenAccountDate { get; set; }
    }
}
