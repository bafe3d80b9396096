// Stand-in for Femas.UstpFtdcQryInvestorFeeField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryInvestorFeeField
    {
        public string BrokerID { get; set; }
        public string InstrumentID { get; set; }
        public string InvestorID { get; set; }
    }
}
