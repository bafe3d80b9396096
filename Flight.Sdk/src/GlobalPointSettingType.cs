namespace Flight.Sdk
{ 
    public enum GlobalPointSettingType
    {
        /// <summary>
        /// 全部跳数
        /// </summary>
        [System.ComponentModel.Description("全部跳点数")]
        Both =0,
        /// <summary>
        /// 止损跳数
        /// </summary>
        [System.ComponentModel.Description("止损跳点数")]
        Loss=1,
        /// <summary>
        /// 止盈跳数
        /// </summary>
        [System.ComponentModel.Description("止盈跳点数")]
        Profit=2,
        /// <summary>
        /// Over-price tick counts used for buy and sell orders.
        /// </summary>
        [System.ComponentModel.Description("买入超价跳点数")]
        BuyOver=3,
        [System.ComponentModel.Description("卖出超价跳点数")]
        SellOver= 4,
        // Flight.Product's stop settings: one tick count for both sides, the stop-loss's, the take-profit's
        [System.ComponentModel.Description("全部跳点数")] UnitePoint = Both, [System.ComponentModel.Description("止损跳点数")] LossPoint = Loss, [System.ComponentModel.Description("止盈跳点数")] ProfitPoint = Profit,
    }
}
