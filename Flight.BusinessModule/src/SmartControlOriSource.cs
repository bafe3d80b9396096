namespace Flight.BusinessModule
{
    /// <summary>
    /// Tells which window is hosting a smart order panel. The Description text is shown as the
    /// caption.
    /// </summary>
    public enum SmartControlOriSource
    {
        /// <summary>
        /// 主界面
        /// </summary>
        [System.ComponentModel.Description("主界面")]
        MainTrade,

        /// <summary>
        /// 旋风下单
        /// </summary>
        [System.ComponentModel.Description("旋风下单")]
        MouseOrder,

        /// <summary>
        /// Diy has a caption but no summary comment, unlike the members above it.
        /// </summary>
        [System.ComponentModel.Description("自定义页面")]
        Diy,
        // names the smart-trade panel and its algorithm controls spell
        [System.ComponentModel.Description("主界面")] Main = MainTrade, [System.ComponentModel.Description("旋风下单")] Content = MouseOrder,
        [System.ComponentModel.Description("自定义页面")] Popup = Diy, [System.ComponentModel.Description("自定义页面")] DiyQuote = Diy, [System.ComponentModel.Description("自定义页面")] MouseDiyOrder = Diy, [System.ComponentModel.Description("自定义页面")] MouseTrading = Diy, [System.ComponentModel.Description("自定义页面")] QuoteOrder = Diy,
        // Flight.Product's trade widget (the main screen's position area) and custom trade board
        [System.ComponentModel.Description("主界面")] PositionControl = MainTrade, [System.ComponentModel.Description("自定义页面")] TradeCustom = Diy,
    }
}
