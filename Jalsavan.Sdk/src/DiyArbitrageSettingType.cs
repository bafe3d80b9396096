namespace Jalsavan.Sdk
{
    /// <summary>
    /// 策略属性名
    /// </summary>
    public enum DiyArbitrageSettingType
    {
        /// <summary>
        /// Names of the custom arbitrage strategy settings. Default is the fallback entry.
        /// </summary>
        OrderConfirm,
        DoubleClickConfirm,
        LinkCode,
        OrderWidgetShowIndependently,
        AutoOpenClose,
        DefaultTriggerOrderType,
        CleanOrderType,
        MaxFollowCount,
        KeepFollowSeconds,
        FollowTickAmount,
        InitiativeRiskAttach,
        InitiativeRiskOpen,
        InitiativeWaitSeconds,
        UnInitiativeRiskAttach,
        UnInitiativeRiskAttachType,
        WaitSecondsForClean,
        TickOffsetForClean,
        TickOffsetList,
        Default,
        // Flight.Product's settings control: the follow order type, the passive legs' risk-release type, the initiative leg's wait before its cancel,
        // and the release's unfilled seconds and tick offset
        TriggerOrderType = DefaultTriggerOrderType, UnitiativeRiskAttachType = UnInitiativeRiskAttachType, WaitForCancelSeconds = InitiativeWaitSeconds,
        ToUnitiativeRiskAttachSeconds = WaitSecondsForClean, UninitiativeRiskAttachTickOffset = TickOffsetForClean,

    }
}
