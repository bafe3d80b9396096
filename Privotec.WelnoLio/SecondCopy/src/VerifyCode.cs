namespace Privotec.WelnoLio
{
    /// <summary>
    /// 版本验证结果码
    /// </summary>
    internal enum VerifyCode
    {
        /// <summary>
        /// 不允许当前客户端版本
        /// </summary>
        not_allow_cur_client_version = -3,
        /// <summary>
        /// 达到设备数量上限
        /// </summary>
        fail_reach_upper_limit = -2,
        /// <summary>
        /// 未通过
        /// </summary>
        fail = -1,
        /// <summary>
        /// 通过
        /// </summary>
        ok = 0,
        /// <summary>
        /// 通过-未注册用户
        /// </summary>
        ok_user_not_registered = 1,
        /// <summary>
        /// 通过-内部用户
        /// </summary>
        ok_internal_user = 2,
        /// <summary>
        /// 通过-测试用户
        /// </summary>
        ok_test_user = 3,
    }
}
