using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 修改密码请求参数
    /// </summary>
    [ProtoContract]
    public class ModifyPasswordArg
    {
        /// <summary>
        /// 旧密码
        /// </summary>
        [ProtoMember(1)]
        public string OldPassword { set; get; }

        /// <summary>
        /// 新密码
        /// </summary>
        [ProtoMember(2)]
        public string NewPassword { set; get; }

        /// <summary>
        /// 交易账户
        /// </summary>
        [ProtoMember(3)]
        public BrokerAccount BrokerAccount { set; get; }
    }
}
