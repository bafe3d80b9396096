using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 请求获取结算单的参数
    /// </summary>
    [ProtoContract]
    public class GetSettlementInfoArg
    {
        /// <summary>
        /// 交易日期
        /// </summary>
        [ProtoMember(1)]
        public int TradingDay { set; get; }

        /// <summary>
        /// 结算单类型
        /// </summary>
        [ProtoMember(2)]
        public int SettlementType { set; get; }
        /// <summary>
        /// 交易帐号
        /// </summary>
        [ProtoMember(3)]
        public BrokerAccount BrokerAccount { set; get; }
    }
}
