namespace Flight.Sdk
{
    /// <summary>
    /// Identifies which setting changed when subscribing or calling ExecuteEvent. Values run 0 to
    /// 16 in declaration order, so inserting a member shifts every later number.
    /// </summary>
    public enum DiyArbitrageSettingEnum
    {
        /// <summary>
        /// 下单确认
        /// </summary>
        OrderConfirm,
        /// <summary>
        /// 双击下单
        /// </summary>
        DoubleClickConfirm,
        /// <summary>
        /// 双击联动
        /// </summary>
        LinkCode,
        /// <summary>
        /// 下单窗是否独立显示
        /// </summary>
        OrderWidgetShowIndependently,
        /// <summary>
        /// 自动平衡单腿
        /// </summary>
        AutoOpenClose,
        /// <summary>
        /// 传统开平仓
        /// </summary>
        TraditionalOpenClose,

        /// <summary>
        /// 默认触发报单类型
        /// </summary>
        DefaultTriggerOrderType,
        /// <summary>
        /// 清理单腿报单类型
        /// </summary>
        CleanOrderType,
        /// <summary>
        /// 双击合约关仓报单类型
        /// </summary>
        DoubleClickCloseOrderType,

        /// <summary>
        /// 最大追单次数
        /// </summary>
        MaxFollowCount,
        /// <summary>
        /// 报单后多久新tick不追单
        /// </summary>
        KeepFollowWaitSeconds,
        /// <summary>
        /// 追单tick数
        /// </summary>
        FollowTickAmount,

        /// <summary>
        /// 主动腿挂单风险开关
        /// </summary>
        InitiativeRiskOpen,
        /// <summary>
        /// 主动腿挂单时间
        /// </summary>
        InitiativeWaitSeconds,
        /// <summary>
        /// 被动腿挂单风险处理类型
        /// </summary>
        UnInitiativeRiskAttachType,
        /// <summary>
        /// 被动腿挂单风险成交时间
        /// </summary>
        WaitSecondsForClean,
        /// <summary>
        /// 被动腿挂单风险成交执行offset
        /// </summary>
        TickOffsetForClean,
        /// <summary>
        /// 默认
        /// </summary>
        Default =17
    }

    /// <summary>
    /// Automatic or traditional opening/closing, matching the AutoOpenClose and
    /// TraditionalOpenClose flags.
    /// </summary>
    public enum OpenCloseType
    {
        /// <summary>
        /// 自动开平
        /// </summary>
        Auto,
        /// <summary>
        /// 传统开平
        /// </summary>
        Traditional
    }

    public enum UnInitiativeLegRiskAttachType
    {
        /// <summary>
        /// -1 means no passive-leg handling and is the default in UnInitiativeLegRiskAttach; the
        /// other values are fixed, so stored numbers keep their meaning.
        /// </summary>
        None = -1,
        Time = 0,
        Offset = 1,
        TimeOrOffset = 2,
        TimeAndOffset = 3,
    }
}
