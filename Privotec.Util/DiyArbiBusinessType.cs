namespace Privotec.Util
{
    /// <summary>
    /// 自定义套利 APM 业务类型
    /// </summary>
    public enum DiyArbiBusinessType
    {
        /// <summary>
        /// 策略状态机
        /// </summary>
        StateMachine,

        /// <summary>
        /// 下单
        /// </summary>
        Order
    }
}
