namespace Flight.BusinessModule
{
    /// <summary>
    /// Run state of a strategy's state machine, kept apart from the strategy's own status shown to
    /// the user.
    /// </summary>
    public enum StateMachineStatus
    {
        /// <summary>
        /// 运行中
        /// </summary>
        Running,
        /// <summary>
        /// 暂停
        /// </summary>
        Pause,
        /// <summary>
        /// 结束
        /// </summary>
        End,
    }
}
