using ProtoBuf;
using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// Wire identity comes from the ProtoMember numbers, not from source order. Tag 8 is declared
    /// before 7 with no effect.
    /// </summary>
    [ProtoContract]
    public class CondiLoginReq
    {
        [ProtoMember(1)]
        /// <summary>
        /// 用户名
        /// </summary>
        public string client_id { get; set; }

        [ProtoMember(2)]
        /// <summary>
        /// 密码
        /// </summary>
        public string trade_password { get; set; }

        [ProtoMember(3)]
        /// <summary>
        /// 券商连接ID
        /// </summary>
        public string qsid { get; set; }

        [ProtoMember(4)]
        /// <summary>
        /// 委托连接ID
        /// </summary>
        public string wtid { get; set; }

        [ProtoMember(5)]
        /// <summary>
        /// 硬件绑定信息
        /// </summary>
        public string hardware_info { get; set; }

        /// <summary>
        /// With DefaultValue(true), protobuf-net omits the field when the value is true. Only false
        /// is written, so the receiver must also treat a missing field as true.
        /// </summary>
        [ProtoMember(8)]
        [DefaultValue(true)]
        /// <summary>
        /// 是否需要初始化
        /// </summary>
        public bool is_need_init { get; set; } = true;

        [ProtoMember(7)]
        /// <summary>
        /// 交易客户端信息，operator name
        /// 必传
        /// </summary>
        public string client_info { get; set; }

        /// <summary>
        /// Selects the counter type that the broker account below belongs to.
        /// </summary>
        [ProtoMember(9)]
        /// <summary>
        /// 柜台类型
        /// </summary>
        public CounterType counter_type { get; set; }

        [ProtoMember(10)]
        /// <summary>
        /// 经纪账户
        /// </summary>
        public BrokerAccount Account { get; set; }


    }

    /// <summary>
    /// 登录返回参数
    /// </summary>
    public class CondiLoginResp
    {
        public string session_id { get; set; }

        public string trading_day { get; set; }

        public string login_time { get; set; }

        public string client_name { get; set; }
    }
}
