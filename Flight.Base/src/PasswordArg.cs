using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 请求查询客户费率的参数
    /// </summary>
    [ProtoContract]
    public class GetCustomizedRateArg
    {
        /// <summary>
        /// 投资者账号
        /// </summary>
        [ProtoMember(1)]
        public string UserId { set; get; } = string.Empty;

        /// <summary>
        /// 交易账户
        /// </summary>
        [ProtoMember(2)]
        public BrokerAccount BrokerAccount { set; get; }
    }

    /// <summary>
    /// 客户费率查询返回的结果集对象
    /// </summary>
    [ProtoContract]
    public class QueryCustomizedRateRsp
    {
        /// <summary>
        /// 手续费参数 旧版数据
        /// </summary>
        [ProtoMember(1)]
        public double CommissionRate { set; get; }

        /// <summary>
        /// 保证金参数 旧版数据
        /// </summary>
        [ProtoMember(2)]
        public int MarginRate { set; get; }

        /// <summary>
        /// 手续费参数 新版数据
        /// </summary>
        [ProtoMember(3)]
        public string NewCommissionRate { set; get; } = string.Empty;

        /// <summary>
        /// 保证金参数  新版数据
        /// </summary>
        [ProtoMember(4)]
        public string NewMarginRate { set; get; } = string.Empty;
    }

    /// <summary>
    /// 设置客户费率的参数
    /// </summary>
    [ProtoContract]
    public class SetCustomizedRateArg
    {
        /// <summary>
        /// 投资者账号
        /// </summary>
        [ProtoMember(1)]
        public string UserId { set; get; } = string.Empty;

        /// <summary>
        /// 手续费参数
        /// </summary>
        [ProtoMember(2)]
        public double CommissionRate { set; get; }

        /// <summary>
        /// 保证金参数
        /// </summary>
        [ProtoMember(3)]
        public int MarginRate { set; get; }

        /// <summary>
        /// 交易账号
        /// </summary>
        [ProtoMember(4)]
        public BrokerAccount BrokerAccount { set; get; }
    }
}
