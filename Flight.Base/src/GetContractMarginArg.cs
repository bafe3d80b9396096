using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 请求获取合约保证金的参数
    /// </summary>
    [ProtoContract]
    public class GetContractMarginArg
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
        /// 投机套保
        /// </summary>
        [ProtoMember(4)]
        public HedgeFlag HedgeFlag { set; get; }

        /// <summary>
        /// 账户
        /// </summary>
        [ProtoMember(5)]
        public BrokerAccount BrokerAccount { set; get; }
    }

    /// <summary>
    /// 合约保证金请求返回的参数模型
    /// </summary>
    [ProtoContract]
    public class ContractMargin
    {
        /// <summary>
        /// The parameterless constructor lets protobuf-net create instances when reading. Long and
        /// short rates are kept apart, and each side has a by-money and a by-volume value. All four
        /// are doubles that default to 0, and nothing here checks their range or which of the pair
        /// applies.
        /// </summary>
        public ContractMargin()
        {
        }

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
        /// 做多保证金率 按金额
        /// </summary>
        [ProtoMember(3)]
        public double LongMarginRatioByMoney { set; get; }

        /// <summary>
        /// 做多保证金率 按手数
        /// </summary>
        [ProtoMember(4)]
        public double LongMarginRatioByVolume { set; get; }

        /// <summary>
        /// 做空保证金率 按金额
        /// </summary>
        [ProtoMember(5)]
        public double ShortMarginRatioByMoney { set; get; }

        /// <summary>
        /// 做空保证金率 按手数
        /// </summary>
        [ProtoMember(6)]
        public double ShortMarginRatioByVolume { set; get; }
    }
}
