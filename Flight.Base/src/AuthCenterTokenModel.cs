using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 认证中心token
    /// </summary>
    [ProtoContract]
    public class AuthCenterTokenModel
    {
        /// <summary>
        /// key
        /// </summary>
        [ProtoMember(1)]
        public string AuthPublicKey { get; set; }
        /// <summary>
        /// 会话信息
        /// </summary>
        [ProtoMember(2)]
        public string AuthSessionInfo { get; set; }
        /// <summary>
        /// Passport 用于鉴权中心认证
        /// </summary>
        [ProtoMember(3)]
        public string AuthPassport { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [ProtoMember(4)]
        public string Password { get; set; }

        /// <summary>
        /// 记住账号时账号
        /// </summary>
        [ProtoMember(5)]
        public string InputedUserName { get; set; }

    }
}
