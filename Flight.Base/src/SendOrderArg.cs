using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// Tags run 1 to 11 and then jump to 15 for BrokerAccount, leaving 12 to 14 unused. A new field
    /// must not reuse an existing number. Nothing here checks Price against OrderType or Quantity,
    /// and Quantity defaults to 0.
    /// </summary>
    [ProtoContract]
    public class SendOrderArg
    {
        /// <summary>
        /// 代码
        /// </summary>
        [ProtoMember(1)]
        public string Symbol { set; get; }
        /// <summary>
        /// 交易所
        /// </summary>
        [ProtoMember(2)]
        public Exchange_F Exchange { set; get; }
        /// <summary>
        /// 买卖方向 0-买、1-卖、3-市价买平昨、4-市价卖平昨、5-市价买平今、6-市价卖平今
        /// </summary>
        [ProtoMember(3)]
        public OrderSide OrderSide { set; get; }
        /// <summary>
        /// 价格
        /// </summary>
        [ProtoMember(4)]
        public double Price { set; get; }
        /// <summary>
        /// 数量
        /// </summary>
        [ProtoMember(5)]
        public int Quantity { set; get; }
        /// <summary>
        /// 委托类型
        /// </summary>
        [ProtoMember(6)]
        public OrderType OrderType { set; get; }
        /// <summary>
        /// 开平仓
        /// </summary>
        [ProtoMember(7)]
        public Offset Offset { set; get; }
        /// <summary>
        /// 委托来源
        /// </summary>
        [ProtoMember(8)]
        public TradeType SourceType { set; get; }
        /// <summary>
        /// 图表策略用的
        /// </summary>
        [ProtoMember(9)]
        public string ParentOrderID { set; get; }
        /// <summary>
        /// 投机 or 套保
        /// </summary>
        [ProtoMember(10)]
        public HedgeFlag HedgeFlag { set; get; }
        /// <summary>
        /// 报单请求命令
        /// </summary>
        [ProtoMember(11)]
        public OrderCommand OrderCommand { set; get; }

        /// <summary>
        /// 交易账号
        /// </summary>
        [ProtoMember(15)]
        public BrokerAccount BrokerAccount { set; get; }
    }
}
