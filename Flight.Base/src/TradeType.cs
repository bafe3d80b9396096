namespace Flight.Base
{
    /// <summary>
    /// 委托来源
    /// </summary>
    public enum TradeType
    {
        Normal,
        List,
        TradeCenter,
        FastTrade,
        TwoKey,
        ThreeKey,
        CancelOrder,
        ModifyPrice,
        Open,
        Order,
        Sell,
        StockTrade,
        AutoOpenAndClose,
        Robot,
        STRATEGY,
        Strategy = STRATEGY,
        // names the settings page and stock-option grid spell
        TwoKey1 = TwoKey, 撤单 = CancelOrder, 改价 = ModifyPrice,
    }
}
