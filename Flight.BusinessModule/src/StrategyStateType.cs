namespace Flight.BusinessModule
{
    /// <summary>
    /// The steps of a multi-leg strategy. End is first, so it is the default value of this type.
    /// </summary>
    public enum StrategyStateType
    {
        /// <summary>
        /// 结束
        /// </summary>
        End,
        /// <summary>
        /// 触发条件
        /// </summary>
        TriggerCondition,
        /// <summary>
        /// 主动下单
        /// </summary>
        InitiativeSendOrder,
        /// <summary>
        /// 被动下单
        /// </summary>
        UnInitiativeSendOrder,
        /// <summary>
        /// 清理
        /// </summary>
        Clean,
        /// <summary>
        /// 暂停
        /// </summary>
        Pause,
        None = End
    }
}
