namespace Flight.Sdk
{
    /// <summary>
    /// Setting identifiers for stock and option configuration events. The values run 0x0000 to
    /// 0x000C with no gaps. Give new entries the next number and leave existing ones unchanged,
    /// because a different number would point at a different setting.
    /// </summary>
    public enum StockOptionConfigEventType
    {
        /// <summary>
        /// 持仓拆分提醒
        /// </summary>
        PositionDissection = 0x0000,
        /// <summary>
        /// 自动登录股票账号
        /// </summary>
        AutoLoginStock = 0x0001,
        /// <summary>
        /// 默认委托价格类型
        /// </summary>
        DefaultOrderPrice = 0x0002,
        /// <summary>
        /// 默认基准价格类型
        /// </summary>
        BasicPrice = 0x0003,
        /// <summary>
        /// 以价为准设置项
        /// </summary>
        OverPriceSet = 0x0004,
        /// <summary>
        /// 期权默认委托手数
        /// </summary>
        DefaultLots = 0x0005,
        /// <summary>
        /// 手数添加方式
        /// </summary>
        LotsType = 0x0006,
        /// <summary>
        /// 担保比例提示
        /// </summary>
        TipRiskRate = 0x0007,
        /// <summary>
        /// 下单确认
        /// </summary>
        OrderConfirm = 0x0008,
        /// <summary>
        /// 双击列表快速交易
        /// </summary>
        DoubleCllickOp = 0x0009,
        /// <summary>
        /// 修改确认
        /// </summary>
        ModifyPriceConfirm = 0x000A,
        /// <summary>
        /// 平仓可开提示
        /// </summary>
        CloseAvailableConfirm = 0x000B,
        /// <summary>
        /// 默认股票手数
        /// </summary>
        StockDefaultLots = 0x000C
    }
}
