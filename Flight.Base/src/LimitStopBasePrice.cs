using ProtoBuf;
using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// 止盈止损线计算：基准价类型
    /// </summary>
    [ProtoContract]
    public enum LimitStopBasePrice
    {
        /// <summary>
        /// 第一批成交价
        /// </summary>
        [Description("第一批成交价")]
        [ProtoEnum(Name = "FirstTradePrice")]
        FirstTradePrice,

        /// <summary>
        /// 开仓委托发出时对价
        /// </summary>
        [Description("开仓委托发出时对价")]
        [ProtoEnum(Name = "CPTWhenOpen")]
        CPTWhenOpen,

        [Description("第一批成交价")] LastPrice = FirstTradePrice,
        // Flight.Product's stop settings: the opposite price when the open order is sent, the first fill's price
        [Description("开仓委托发出时对价")] AskOrBid = CPTWhenOpen, [Description("第一批成交价")] ProductPrice = FirstTradePrice,
    }
}
