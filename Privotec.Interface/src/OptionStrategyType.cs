namespace Privotec.Interface
{
    /// <summary>
    /// Option strategy templates; OneLeg is the custom case, and the others are fixed multi-leg
    /// sets.
    /// </summary>
    public enum OptionStrategyType
	{
		//无
		None,
		//自定义
		OneLeg,
		//买入看涨
		BuyCall,
		//买入看跌
		BuyPut,
		//备兑开仓
		CoverCall,
		//保护性看跌策略
		HoldPut,


		//看跌期权牛市价差策略
		BullishPutSpread,
		//看涨期权牛市价差策略
		BullishCallSpread,
		//看跌期权熊市价差策略
		BearishPutSpread,
		//看涨期权熊市价差策略
		BearishCallSpread,

		//买入看涨期权蝶式套利策略
		BuyCallButterfly,
		//买入看跌期权蝶式套利策略
		BuyPutButterfly,
		//卖出看涨期权蝶式套利策略
		SellCallButterfly,
		//卖出看跌期权蝶式套利策略
		SellPutButterfly,

		//买进跨式组合
		BuyStraddle,
		//买进宽跨式策略
		BuyStrangle,
		//领式策略
		CollarStrategy,

		//卖出看涨期权策略
		SellCall,
		//卖出看跌期权策略
		SellPut,
		//卖出跨式组合
		SellStraddle,
		//卖出宽跨式策略
		SellStrangle,

		//买入看涨老鹰价差策略
		BuyCallEagle,
		//卖出看涨老鹰价差策略
		SellCallEagle,
		//买入看跌老鹰价差策略
		BuyPutEagle,
		//卖出看跌老鹰价差策略
		SellPutEagle


	}
}
