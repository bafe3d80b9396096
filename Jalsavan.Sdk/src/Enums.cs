namespace Jalsavan.Sdk
{
    /// <summary>
    /// Members take implicit values from zero in declaration order, so adding or reordering entries
    /// shifts the numbers of every later kind.
    /// </summary>
    public enum EventTypes
    {
        /// <summary>
        /// 收到持仓
        /// </summary>
        RecievePosition,
        /// <summary>
        /// 收到委托
        /// </summary>
        RecieveOpenOrders,
        /// <summary>
        /// 收到止损单
        /// </summary>
        RecieveStopOrder,
        /// <summary>
        /// 加载设置的条件线
        /// </summary>
        LoadConditionLine,
        /// <summary>
        /// 收到fs行情清除条件线
        /// </summary>
        ClearAllConditionLine,
        /// <summary>
        /// 收到条件线设置
        /// </summary>
        ConditionLineSet,
        /// <summary>
        /// 条件线成交擦除
        /// </summary>
        ConditionEraser,
        /// <summary>
        /// 条件线状态回退
        /// </summary>
        ConditionStatusCancel,
    }

    /// <summary>
    /// Identifies which grid a handler targets; values are implicit, so keep the existing order
    /// stable.
    /// </summary>
    public enum DataGridName
    {
        /// <summary>
        /// 净持仓列表
        /// </summary>
        Reposition,
        /// <summary>
        /// SmartTrade的持列表
        /// </summary>
        SmartTrade
    }
}
