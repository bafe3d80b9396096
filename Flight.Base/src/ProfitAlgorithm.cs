namespace Flight.Base
{
    /// <summary>
    /// 持仓计算盈亏的算法. None is the zero value an unset field holds.
    /// </summary>
    public enum ProfitAlgorithm
    {
        None,
        OnlyLost,
        All, AllAsPosi, AllButNet, AllButNetForCZCE, AllCost, AnyConditionByPosition, ByFIFO, FemasDefault, ProfitByEcach, Futures, Stock,
        逐日盯市 = All, 持仓盯市 = OnlyLost, 逐笔对冲 = None,
    }
}
