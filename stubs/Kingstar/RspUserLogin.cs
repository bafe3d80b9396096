// Part of the Kingstar stand-in (the KSFT API wrapper, namespace KSFT): the login reply callback.
namespace KSFT
{
    public delegate void RspUserLogin(ThostFtdcRspUserLoginField pRspUserLogin, ThostFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast);
}
