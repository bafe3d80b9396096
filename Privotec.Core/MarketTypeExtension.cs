namespace Privotec.Core
{
    /// <summary>
    /// Classification of markets. Each test is a membership test over <see cref="Markets"/>, so a
    /// market absent from every list answers false everywhere.
    /// </summary>
    public static class MarketTypeExtension
    {
        /// <summary>
        /// A "new" market has no numeric id in the old quote protocol and is named by its market
        /// string alone.
        /// </summary>
        public static bool IsNewMarket(this Market market)
        {
            return !Market.IsNullOrBad(market) && (market.Info == null || market.Info.OldID == 0);
        }

        /// <summary>
        /// The markets of the futures trading module: domestic futures, the options traded through
        /// the futures counter and exchange arbitrage.
        /// </summary>
        public static readonly List<Market> FlightMarketList = new List<Market>
        {
            Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.GuangZhouFutures,
            Markets.DLOption, Markets.SHOption, Markets.ZZOption, Markets.IndexOption, Markets.GZOption, Markets.ZZSOption, Markets.DLSOption,
            Markets.UDFM, Markets.UZFM, Markets.UGAM,
        };

        /// <summary>Index futures (CFFEX).</summary>
        public static bool IsIndexFuture(this Market market) => market.IsOneOf(Markets.IndexFuture);

        public static bool IsZhengZhouFutures(this Market market) => market.IsOneOf(Markets.ZhengZhouFutures);

        /// <summary>Dalian average-price futures.</summary>
        public static bool IsAvgFutures(this Market market) => market.IsOneOf(Markets.DaLianAvgFutures);

        /// <summary>Domestic commodity futures and the commodity index: the markets with tick and seconds periods.</summary>
        public static bool IsChinaFutures(this Market market)
        {
            return market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.CommodityIndex, Markets.GuangZhouFutures);
        }

        /// <summary>Only domestic commodity futures have seconds periods.</summary>
        public static bool IsSupportSecondPeriod(this Market market) => market.IsChinaFutures();

        /// <summary>Domestic futures exchanges' futures (index and commodity), arbitrage excluded.</summary>
        public static bool IsOnlyChinaFutures(this Market market)
        {
            return market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.GuangZhouFutures);
        }

        /// <summary>Domestic futures, exchange arbitrage included.</summary>
        public static bool IsHomeFutures(this Market market) => market.IsOnlyChinaFutures() || market.IsArbitrageMarket();

        /// <summary>Level-2 quotes are given for domestic futures.</summary>
        public static bool IsFurtureLevel2(this Market market) => market.IsOnlyChinaFutures();

        /// <summary>Exchange arbitrage markets (Dalian, Zhengzhou, Guangzhou).</summary>
        public static bool IsArbitrageMarket(this Market market) => market.IsOneOf(Markets.UDFM, Markets.UZFM, Markets.UGAM);

        /// <summary>The user-defined arbitrage market.</summary>
        public static bool IsDiyArbitrageMarket(this Market market) => market.IsOneOf(Markets.UUAM);

        /// <summary>CME markets with real-time quotes.</summary>
        public static bool IsCMERealtimeMarket(this Market market) => market.IsOneOf(Markets.UCTF, Markets.UCXF, Markets.UMEF, Markets.UNXF);

        public static bool IsHongKongFutures(this Market market)
        {
            return market.IsOneOf(Markets.HongKongFutures, Markets.HongKongFuturesStock, Markets.HongKongFuturesIndex, Markets.HongKongFuturesInterestRate, Markets.HongKongFuturesOtherMarket);
        }

        /// <summary>Foreign futures; Hong Kong futures count here too.</summary>
        public static bool IsForeignExchange(this Market market)
        {
            return market.IsOneOf(Markets.ForeignFutures, Markets.LondonIce, Markets.SpecialFutures) || market.IsHongKongFutures();
        }

        /// <summary>Futures outside the domestic exchanges, CME real-time markets included.</summary>
        public static bool IsNotHomeFutures(this Market market) => market.IsForeignExchange() || market.IsCMERealtimeMarket();

        /// <summary>Futures markets themselves, domestic or foreign (not options, not spot).</summary>
        public static bool IsFuturesSelf(this Market market)
        {
            return market.IsHomeFutures() || market.IsNotHomeFutures() || market.IsAvgFutures();
        }

        /// <summary>Futures, or the spot and index markets quoted beside them.</summary>
        public static bool IsFutureOrSpot(this Market market)
        {
            return market.IsFuturesSelf() || market.IsOneOf(Markets.CommodityIndex, Markets.ShangHaiGold, Markets.PreciousMetal);
        }

        /// <summary>Stock options (Shanghai and Shenzhen ETF options).</summary>
        public static bool IsStockOption(this Market market) => market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption);

        /// <summary>Serial options of Zhengzhou and Dalian.</summary>
        public static bool IsSerialOption(this Market market) => market.IsOneOf(Markets.ZZSOption, Markets.DLSOption);

        /// <summary>Every option market, the option strategy market included.</summary>
        public static bool IsOption(this Market market)
        {
            return market.IsOneOf(Markets.DLOption, Markets.SHANGFOption, Markets.SHOption, Markets.ZZOption, Markets.IndexOption,
                Markets.SHENFOption, Markets.GZOption, Markets.ZZSOption, Markets.DLSOption, Markets.OptionStrategy);
        }

        /// <summary>Options traded through the futures counter: commodity and index options.</summary>
        public static bool IsProOrderOption(this Market market)
        {
            return market.IsOption() && !market.IsStockOption() && market != Markets.OptionStrategy;
        }

        /// <summary>
        /// Option markets whose alphanumeric codes the cloud stores as numbers (the futures-counter
        /// options).
        /// </summary>
        public static bool IsCloudTransformedOptionMarket(this Market market) => market.IsProOrderOption();

        public static bool IsOptionOrArbitrageMarket(this Market market) => market.IsOption() || market.IsArbitrageMarket();

        /// <summary>Synthetic markets whose quotes are computed from their legs.</summary>
        public static bool IsNeedReveal(this Market market) => market.IsDiyArbitrageMarket() || market == Markets.OptionStrategy;

        public static bool IsOneOfShanghaiShenzhenStockA(this Market market)
        {
            return market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.QuitArrange);
        }

        public static bool IsOneOfStockB(this Market market) => market.IsOneOf(Markets.ShanghaiStockB, Markets.ShenzhenStockB);

        /// <summary>Shanghai and Shenzhen stocks: A and B shares, risk-warning, delisting, CDR and STAR boards.</summary>
        public static bool IsStock(this Market market)
        {
            return market.IsOneOfShanghaiShenzhenStockA() || market.IsOneOfStockB()
                || market.IsOneOf(Markets.StockOff, Markets.ShanghaiCDR, Markets.ShenzhenCDR, Markets.USKM, Markets.USKG, Markets.UZKM);
        }

        public static bool IsOneofBonds(this Market market) => market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond);

        public static bool IsOneOfHongkong(this Market market)
        {
            return market.IsOneOf(Markets.HongkongStock, Markets.HongkongIndex, Markets.HongkongStockG, Markets.HongkongFund,
                Markets.HongkongW, Markets.HongkongD, Markets.HongkongB);
        }

        /// <summary>US and UK stock markets.</summary>
        public static bool IsOneOfForeign(this Market market)
        {
            return market.IsOneOf(Markets.UsaUnyc, Markets.UsaUnyi, Markets.UsaNyse, Markets.UsaAmes, Markets.UsaUnqi, Markets.UsaNasdaqQ,
                Markets.UsaNasdaqS, Markets.UsaBatsNyse, Markets.UsaBatsNsdq, Markets.UsaIndex, Markets.UKQBYG, Markets.UKIndex);
        }

        /// <summary>Markets with half-day sessions: Hong Kong stocks and futures.</summary>
        public static bool IsSupportHalfDay(this Market market) => market.IsOneOfHongkong() || market.IsHongKongFutures();
    }
}
