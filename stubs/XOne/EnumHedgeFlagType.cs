// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): hedge flag.
namespace XOneWrap
{
    public enum EnumHedgeFlagType
    {
        Speculation = '1', Arbitrage = '2', Hedge = '3', MarketMaker = '5',
    }
}
