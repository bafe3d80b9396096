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
        // No second names: the order messages name a price type, and the boards show it by its
        // description, or its name where it has none. No known values for these (values chosen here):
        [Description("中间价")] MID = 8, [Description("保护价")] Protection = 7,
        [Description("排队价+")] PARTICIPATE_IN_THE_QUEUE_PLUS = OVER + 1,
        // the price types of Flight.Sdk's condition orders (buy-one/sell-one price, five levels) and the condition server's codes (Flight's CondiConvert)
        BUY = 9, SELL, FIVELEVEL, TOP5, Slide, MarketToLimit = 14, StandingStandard = 15,
        // None is no price type; the arbitrage legs' trigger orders are their own kinds
        None = -1, [Description("触价")] Touch = 20, [Description("条件单")] ConditionalOrder, [Description("止损单")] StopOrder, [Description("最优单")] GreatestOrder, [Description("跳转追单")] Jump,
        TOP = 16, BBO = 17, BOP = 18, // Flight.BusinessModule's keyboard orders (the price buttons SX, EE, SI)
        // the DIY-arbitrage contract's leg price types (Jalsavan.Sdk): an automatic price and the special reverse repurchase
        [Description("自动")] Auto = 25, [Description("特殊逆回购")] SpecialReverseRepurchase = 26,
    }
}
