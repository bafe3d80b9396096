using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// The order is named by OrderID together with Exchange and Symbol. Tags run 1 to 5 with none
    /// skipped.
    /// </summary>
    [ProtoContract]
    public class CancelOrderArg
    {
        /// <summary>
        /// 撤单号
        /// </summary>
        [ProtoMember(1)]
        public string OrderID { set; get; }
        /// <summary>
        /// 交易所
        /// </summary>
        [ProtoMember(2)]
        public Exchange_F Exchange { set; get; }
        /// <summary>
        /// 代码
        /// </summary>
        [ProtoMember(3)]
        public string Symbol { set; get; }

        /// <summary>
        /// 撤单的来源
        /// </summary>
        [ProtoMember(4)]
        public TradeType SourceType { set; get; }

        /// <summary>
        /// 交易账号
        /// </summary>
        [ProtoMember(5)]
        public BrokerAccount BrokerAccount { set; get; }
    }
}
