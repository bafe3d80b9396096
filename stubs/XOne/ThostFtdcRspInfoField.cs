// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): the error part of a reply (ErrorID 0 is success).
namespace XOneWrap
{
    public class ThostFtdcRspInfoField
    {
        public int ErrorID { get; set; }
        public string ErrorMsg { get; set; }
    }
}
