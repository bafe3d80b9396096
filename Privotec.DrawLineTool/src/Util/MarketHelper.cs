/*
 * Extension predicates that sort a Market into groups such as home futures, options, A shares, B
 * shares, foreign exchange and Hong Kong futures. Each one tests membership with IsOneOf against
 * fixed Markets values, and some reuse others.
 */
using Privotec.Core;

namespace Privotec.DrawLineTool.Util
{
    public static class MarketHelper
    {
        public static readonly Market IndexFuture = Market.Parse("UIFF");
        public static bool IsHomeFutures(this Market market)
        {
            // Home futures include the arbitrage markets tested by IsArbitrageMarket as well as
            // the listed exchanges.
            return market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.GuangZhouFutures)
                || IsArbitrageMarket(market);
        }
        public static bool IsArbitrageMarket(this Market market) 
        {
            return market.IsOneOf(Markets.UDFM, Markets.UZFM);
        }
        public static bool IsOption(this Market market)
        {
            return market.IsOneOf(Markets.DLOption, Markets.SHANGFOption, Markets.SHOption, Markets.ZZOption, Markets.IndexOption, Markets.SHENFOption, Markets.GZOption);
        }
        public static bool IsOneOfShanghaiShenzhenStockA(this Market market)
        {
            return market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.QuitArrange);
        }
        public static bool IsOneOfStockB(this Market market)
        {
            return market.IsOneOf(Markets.ShanghaiStockB, Markets.ShenzhenStockB);
        }
        public static bool IsForeignExchange(this Market market)
        {
            // Foreign exchange also covers every market that IsHongKongFutures accepts.
            return market.IsOneOf(Markets.ForeignFutures, Markets.LondonIce, Markets.SpecialFutures) || IsHongKongFutures(market);
        }
        public static bool IsHongKongFutures(this Market market)
        {
            return market.IsOneOf(Markets.HongKongFutures, Markets.HongKongFuturesStock, Markets.HongKongFuturesIndex, Markets.HongKongFuturesInterestRate, Markets.HongKongFuturesOtherMarket);
        }
        public static bool IsHasSecondPeriodChinaFutures(this Market market)
        {
            // Unlike IsHomeFutures, this set includes CommodityIndex and leaves out the index
            // future and the arbitrage markets.
            return market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.CommodityIndex, Markets.GuangZhouFutures);
        }
    }
}
