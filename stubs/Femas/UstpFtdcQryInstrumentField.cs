// Stand-in for Femas.UstpFtdcQryInstrumentField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryInstrumentField
    {
        public string ExchangeID { get; set; }
        public string InstrumentID { get; set; }
    }
}
