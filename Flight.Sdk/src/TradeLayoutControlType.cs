namespace Flight.Sdk
{
    /// <summary>
    /// 登录交易局部布局控件类型
    /// </summary>
    public enum TradeLayoutControlType
    {
        /// <summary>
        /// 持仓盘面
        /// </summary>
        PositionBoard = 0x0000,
        /// <summary>
        /// 即时交易盘面
        /// </summary>
        SmartTradeBoard = 0x0001,
        /// <summary>
        /// 行情盘面
        /// </summary>
        QuoteBoard = 0x0002
    }
}
