
/*
 * Holds a running count of failed login attempts.
 */
namespace Flight.Sdk
{
    public class LoginRecord
    {
        /// <summary>
        /// 登录错误次数
        /// </summary>
        public int LoginErrorCount { get; set; }
    }
}
