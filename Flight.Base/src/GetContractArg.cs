using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 请求获取指定品种的参数
    /// </summary>
    [ProtoContract]
    public class GetContractArg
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
        /// 品种
        /// </summary>
        [ProtoMember(3)]
        public ProductClass ProductClass { set; get; }
        /// <summary>
        /// 交易帐号
        /// </summary>
        [ProtoMember(4)]
        public BrokerAccount BrokerAccount { set; get; }
    }
}
