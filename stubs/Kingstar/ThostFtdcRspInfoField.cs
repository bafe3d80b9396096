// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): the error part of a reply (ErrorID 0 is success).
namespace KSFT
{
    public class ThostFtdcRspInfoField
    {
        public int ErrorID { get; set; }
        public string ErrorMsg { get; set; }
    }
}
