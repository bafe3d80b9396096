using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// 委托价格类型. The descriptions are the texts CondiOrderData shows for each type.
    /// </summary>
    public enum OrderType
    {
        [Description("指定价")] LMT,
        [Description("对手价")] CPT,
        [Description("最新价")] LAST,
        [Description("排队价")] LINE,
        [Description("市价")] MKT,
        [Description("超价")] OVER,
        // names the adapters spell differently
        [Description("指定价")] Limit = LMT, [Description("市价")] Market = MKT,
        [Description("对手价")] Aggressive = CPT,
        [Description("中间价")] MID = 8, [Description("保护价")] Protection = 7,
        // the price names 010 and 019 map their settings texts to (对价 and 对手价 alike)
        [Description("对手价")] LimitOrder = CPT, [Description("对手价")] Match = CPT, [Description("对手价")] Bid = CPT,
        [Description("排队价")] BestOrderTimeOut = LINE, [Description("排队价")] Mine = LINE,
        [Description("市价")] MarketOrder = MKT, [Description("市价")] OPT_Market = MKT,
        [Description("超价")] OverOrder = OVER, [Description("超价")] OPT_Supper = OVER,
        [Description("最新价")] NewestOrder = LAST, [Description("最新价")] OPT_CurrentPrice = LAST,
        [Description("中间价")] OPT_MiddlePrice = MID,
        [Description("对手价")] AGGRESSIVE = CPT, [Description("排队价")] PARTICIPATE_IN_THE_QUEUE = LINE, [Description("排队价+")] PARTICIPATE_IN_THE_QUEUE_PLUS = OVER + 1,
        // the price types of 019's condition orders (buy-one/sell-one price, five levels)
        [Description("指定价")] LIMIT = LMT, [Description("市价")] MARKET = MKT, BUY = 9, SELL, FIVELEVEL, TOP5, Slide, [Description("市价")] ShiJia = MKT, [Description("对手价")] OP = CPT, BP = BUY, AP = SELL,
        // the names 015's TradeHelper maps its labels to, and 017's stops test (超价 as a slide order)
        [Description("排队价")] QueuePrice = LINE, [Description("对手价")] OpponentPrice = CPT, [Description("市价")] MarketPrice = MKT, [Description("中间价")] MiddlePrice = MID, [Description("最新价")] LastPrice = LAST, [Description("超价")] OverPrice = OVER, [Description("超价")] SlideOrder = OVER,
        // the condition server's price codes (003's CondiConvert)
        Buy1 = BUY, Sell1 = SELL, MarketToLimit = 14, StandingStandard = 15, [Description("超价")] SlidePrice = OVER,
        // the DIY-arbitrage state machine's (015) queue prices
        [Description("排队价")] Line = LINE, [Description("排队价+")] LineHedge = PARTICIPATE_IN_THE_QUEUE_PLUS,
        [Description("中间价")] Mid = MID, [Description("对手价")] AFAK = CPT, [Description("最新价")] AA = LAST, [Description("排队价")] BestPrice = LINE,
        // the price names of 017's smart-trade, condition, arbitrage, stock and close windows; None is no price type, and the arbitrage legs' trigger orders are their own kinds
        [Description("最新价")] Latest = LAST, [Description("最新价")] ByPrice = LAST, [Description("最新价")] 最新价 = LAST, [Description("对手价")] Counter = CPT, [Description("对手价")] CounterPrice = CPT, [Description("对手价")] ByMarketRival = CPT, [Description("对手价")] Compete = CPT, [Description("对手价")] Rival = CPT,
        [Description("对手价")] CompetitivePriceOrder = CPT, [Description("对手价")] HANDICAP = CPT, [Description("超价")] Advance = OVER, [Description("超价")] ByOverPrice = OVER, [Description("超价")] MarketableLimitOrder = OVER, [Description("排队价")] ByLimit = LINE, [Description("排队价")] QueuePriceOrder = LINE,
        [Description("市价")] ByMarket = MKT, [Description("市价")] MuchPrice = MKT, [Description("市价")] MARKET_BEST = MKT, [Description("指定价")] LimitPrice = LMT, [Description("指定价")] OrderType_LimitOrder = LMT, [Description("指定价")] LIMIT_PRICE = LMT, Slip = Slide, FiveRange = FIVELEVEL,
        None = -1, NONE = None, Null = None, [Description("触价")] Touch = 20, [Description("条件单")] ConditionalOrder, [Description("止损单")] StopOrder, [Description("最优单")] GreatestOrder, [Description("跳转追单")] Jump,
        [Description("超价")] Over = OVER, [Description("指定价")] ExchReal = LMT, // 015's mouse orders: the price clicked
        TOP = 16, BBO = 17, BOP = 18, // 015's keyboard orders (the price buttons SX, EE, SI)
        // the DIY-arbitrage contract's leg price types (006): its five-level choices, an automatic price and the special reverse repurchase
        BestFive = TOP5, PrivotecOptimalFive = FIVELEVEL, [Description("自动")] Auto = 25, [Description("特殊逆回购")] SpecialReverseRepurchase = 26,
        // 017's cover-order window: its 中间价 and 市价 items
        [Description("中间价")] AnyPriceAndLimitRemain = MID, [Description("市价")] AnyPrice = MKT,
    }
}
