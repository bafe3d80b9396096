namespace Privotec.Interface
{
    /// <summary>
    /// Kinds of data analysis chart.
    /// </summary>
    public enum DataAnalysis
    {
        /// <summary>
        /// 资金流入流出
        /// </summary>
        Invest,
        /// <summary>
        /// 资金效应图
        /// </summary>
        MoneyEffectDrawing,
        /// <summary>
        /// 资金强弱排序
        /// </summary>
        Strength,
        /// <summary>
        /// 商品主力资金
        /// </summary>
        CommodityCapitalChart,
        /// <summary>
        /// 个股主力资金
        /// </summary>
        MainInvestChart,
        /// <summary>
        /// 期权利润走势图
        /// </summary>
        OptionProfitChart,
        /// <summary>
        /// 期权策略利润图
        /// </summary>
        OptionStrategyChart,
        /// <summary>
        /// 期权敏感指标图
        /// </summary>
        OptionSenstiveChart,
        /// <summary>
        /// 收益线图
        /// </summary>
        PositionProfit
    }
}
