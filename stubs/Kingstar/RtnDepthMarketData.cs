// Part of the Kingstar stand-in (the KSFT API wrapper, namespace KSFT): the depth-market tick callback.
namespace KSFT
{
    public delegate void RtnDepthMarketData(ThostFtdcDepthMarketDataField pDepthMarketData);
}
