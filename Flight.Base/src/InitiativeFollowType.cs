using System.ComponentModel;

namespace Flight.Base
{
    //主动追单方式
    /// <summary>
    /// 部分成交是否要追单
    /// </summary>
    public enum InitiativeFollowType
    {
        /// <summary>
        /// 部分成交不追单
        /// </summary>
        [Description("部分成交不追单")]
        PartialFillNoFollow,

        /// <summary>
        /// 部分成交立即追单
        /// </summary>
        [Description("部分成交立即追单")]
        PartialFillFollow,

        /// <summary>
        /// 不考虑盘口
        /// </summary>
        [Description("不考虑盘口")]
        IgnoreOrder,
        [Description("部分成交不追单")] FOLLOWING = PartialFillNoFollow, [Description("部分成交立即追单")] PURSUE = PartialFillFollow,
        // the DIY-arbitrage state machine's (Flight.BusinessModule) names: Stop cancels the rest of a partly filled initiative order, None follows it
        [Description("部分成交不追单")] Stop = PartialFillNoFollow, [Description("部分成交立即追单")] None = PartialFillFollow,
        // the DIY-arbitrage contract's (Jalsavan.Sdk) choices: no follow, or a follow at the counter price or at the latest price
        [Description("部分成交不追单")] Nothing = PartialFillNoFollow, [Description("对手价")] Bid = 3, [Description("最新价")] NewestPrice = 4,
        // Flight.Product's arbitrage windows: a follow at once, and the two follows the contract offers (strictly at the counter price, after the quotes' latest price)
        [Description("部分成交立即追单")] Follow = PartialFillFollow, [Description("对手价")] StrictFollow = Bid, [Description("最新价")] FollowQuotes = NewestPrice,
    }
}
