using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 请求获取合约手续费的参数
    /// </summary>
    [ProtoContract]
    public class GetContractCommisionArg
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
        /// 账户
        /// </summary>
        [ProtoMember(3)]
        public BrokerAccount BrokerAccount { set; get; }
    }

    /// <summary>
    /// 合约手续费请求返回的参数模型
    /// </summary>
    [ProtoContract]
    public class ContractCommision
    {
        /// <summary>
        /// The parameterless constructor lets protobuf-net create instances when reading. Open,
        /// close and close-today rates are each kept as a by-money and a by-volume value.
        /// Close-today is separate from close, so the two can differ. All six are doubles that
        /// default to 0, and nothing here checks their range.
        /// </summary>
        public ContractCommision()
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
        /// 平仓手续费率 按金额
        /// </summary>
        [ProtoMember(3)]
        public double CloseRatioByMoney { set; get; }

        /// <summary>
        /// 平仓手续费率 按手数
        /// </summary>
        [ProtoMember(4)]
        public double CloseRatioByVolume { set; get; }

        /// <summary>
        /// 今平手续费率 按金额
        /// </summary>
        [ProtoMember(5)]
        public double CloseTodayRatioByMoney { set; get; }

        /// <summary>
        /// 今平手续费率 按手数
        /// </summary>
        [ProtoMember(6)]
        public double CloseTodayRatioByVolume { set; get; }

        /// <summary>
        /// 开仓手续费率 按金额
        /// </summary>
        [ProtoMember(7)]
        public double OpenRatioByMoney { set; get; }

        /// <summary>
        /// 开仓手续费率 按手数
        /// </summary>
        [ProtoMember(8)]
        public double OpenRatioByVolume { set; get; }
    } 
}
