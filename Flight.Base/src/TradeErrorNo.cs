namespace Flight.Base
{
    /// <summary>
    /// Success is 0, and the failures use both negative and positive values. A new constant must
    /// not reuse an existing number.
    /// </summary>
    public class TradeErrorNo
    {
        public const int Success = 0;

        public const int NormalError = -1;
        /// <summary>
        /// 在线查询流量控制
        /// e.g. -2 前端超过每秒查询限制
        /// </summary>
        public const int OnlineQryFlowLimit = -2;

        /// <summary>
        /// 查询流量控制
        /// -3 每秒查询次数流量控制
        /// </summary>
        public const int QryFlowLimit = -3;
        public const int ConnectError = -4;


        /// <summary>
        /// TimeOut is set well apart from the small negative codes -1 to -4.
        /// </summary>
        public const int TimeOut = -100;
        /// <summary>
        /// Unlike ConnectError, DisConnect is positive.
        /// </summary>
        public const int DisConnect = 1;

        /// <summary>
        /// Codes 2 to 4 cover the password changes: trade, fund, or both.
        /// </summary>
        public const int ModifyTradePassword = 2;
        public const int ModifyFundPassword = 3;
        public const int ModifyAllPassword = 4;

        public const int OrderFollowError = 100;

        #region CSFuture Error
        /*
        ERRC_OFF_DISSERVICE 委托与帐户服务器未连接
        ERRC_NO_ORDER，委托编号不存在
        1001  SSL连接错误
        1003  证书登录成功，工作密钥成功
        1011  SSL连接错误
        1012  RSA环境未初始化成功
        1013  RSA PSW环境未初始化成功
        1051  SSL连接错误
        1052  RSA Encode登录失败
        1053  工作密钥协商失败，密钥未解密成功
        1054  工作密钥协商失败，密钥分包未接收
        1055  初始化加密环境失败
        1056  RSA PSW登录失败
        1101  RSA加密错误
        1102  证书登录账号不存在
        1103  证书登录账户停用或无效
        1104  密码错误
        1105 用户已经登录
        1106  登录失败
        1107  SSL连接错误
        2101  报单失败
        2102  撤单失败
        2103  开平仓类型错误
        4101  Bind加密插件失败
        4102  证书验证失败
        4103  初始化加密插件错误
        4104  上送PIN失败
        4105  读取服务器证书失败
        4106  获取客户端证书签名失败
        4107  证书不存在
        4108  证书过期
        4109  加密机中PIN密钥校验错误
        4110  加密机中PIN密钥已锁定
        9999  更改密码失败
         */
        public const int CertSSLConnectError = 4100;//SSL连接错误
        /// <summary>
        /// These match the 4102 and 4107 to 4110 entries in the list above, so keep the two in
        /// step.
        /// </summary>
        public const int CertVerifyFailed = 4102;//证书验证失败
        public const int CertNotExisted = 4107;//证书不存在
        public const int CertIsExpired = 4108;//证书过期
        public const int PINIsNotCorrected = 4109;//加密机中PIN密钥校验错误
        public const int PINIsLocked = 4110;//加密机中PIN密钥已锁定
        #endregion CSFuture Error
    }
}
