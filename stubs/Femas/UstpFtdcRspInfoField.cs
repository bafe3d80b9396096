// Stand-in for Femas.UstpFtdcRspInfoField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspInfoField
    {
        public int ErrorID { get; set; }
        public string ErrorMsg { get; set; }
    }
}
