namespace Jalsavan.Sdk
{
    /// <summary>
    /// 期货的命令类型
    /// </summary>
    public enum FutureCommandType
    {
        /// <summary>
        /// Values are explicit because they travel to the futures module; a changed number breaks
        /// the exchange on both sides.
        /// </summary>
        RegitEvent = 0,             //注册回调
        CancelEvent = 1,            //取消注册
        SendMessage = 2,            //发送消息
    }

    /// <summary>
    /// Each code is fixed explicitly and shared with the futures module, so new messages should
    /// take unused numbers rather than renumbering existing ones.
    /// </summary>
    public enum CommandMessageType
    {
        //请求获取的回调
        ShowPriceOederBox = 0,           //显示最近价格加仓
        RequestPosition = 1,             //请求获取当前持仓
        StopPositionAndResting = 2,      //挂止损并且是静态模式 -- base
        RequestOpenOrder = 3,            //请求获取当前委托单
        ClosePriceOrder = 4,             //平仓
        WarnShowFutureWin = 5,           //控制预警的显示
        ReqForQuote = 6,                 //发送请求行情的请求
        QryForQuote = 7,                 //发送行情信息
        RequestConditionOrder = 8,       //请求获取条件单
        ConditionLineSet = 9,            //条件线显示
        ShowConditionWindow = 10,        //显示条件单设置
        OperateConditionOrder = 11,      //设置/启动条件单
        ConditionSetButtonStatus = 12,   //设置/启用 按钮是否可用
        OperateStopOrder = 13,           //止损开仓单
        ShowStopWindow = 14,             //显示止损设置窗体
        RequestStopOrder = 15,           //请求停止单
        TradeLock = 16,                  //交易锁
        TrendBSMark = 17,                //买卖标记 - 分时
        CandleBSMark = 18,               //买卖标记 - K线
    }
}
