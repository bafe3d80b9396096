namespace Flight.API
{
    /// <summary>
    /// Values after Login count up by one, so MainTrade is 101 and StockOptionCFMMC is 115.
    /// Inserting a member mid-list shifts every later value.
    /// </summary>
    public enum WindowType
    {
        /// <summary>
        /// None is 99, not 0, so default(WindowType), which is 0, matches no named member.
        /// </summary>
        None = 99,
        /// <summary>
        /// 登录主界面
        /// </summary>
        Login = 100,
        /// <summary>
        /// 交易主界面
        /// </summary>
        MainTrade,
        /// <summary>
        /// 穿仓明细
        /// </summary>
        CFMMC,
        /// <summary>
        /// 下单小窗
        /// </summary>
        OrderBox,
        /// <summary>
        ///结算信息查询 密码修改
        /// </summary>
        SettleQryAndMfyPwd,
        /// <summary>
        /// 期货转账界面
        /// </summary>
        TranferAccount,
        /// <summary>
        /// 多账户管理界面
        /// </summary>
        MultiAccount,
        /// <summary>
        /// 键盘下单界面
        /// </summary>
        KeyBoardOrder,
        /// <summary>
        /// 鼠标下单界面
        /// </summary>
        MouseOrder,
        /// <summary>
        /// 账户分析窗口
        /// </summary>
        AccountAnalyze,
        /// <summary>
        /// 自定义套利界面
        /// </summary>
        DiyArbitrageTrade,
        /// <summary>
        /// 策略管理
        /// </summary>
        StrategyManagement,
        /// <summary>
        /// 期权行情界面
        /// </summary>
        StockOptionMainTrade,
        /// <summary>
        /// 期权结算信息查询 密码修改
        /// </summary>
        StockOptionSettleQryAndMfyPwd,
        /// <summary>
        /// 期权转账界面
        /// </summary>
        StockOptionTranferAccount,
        /// <summary>
        /// 期权穿仓明细
        /// </summary>
        StockOptionCFMMC,
        FuncPageGroup,
        // Flight.Product's spelling
        Multiaccount = MultiAccount,
        // Product.Base's quick entries
        StockOrder = StockOptionMainTrade, AccountSearch = SettleQryAndMfyPwd, MarginMonitoring = CFMMC, Transfer = TranferAccount,
        // Flight.Product's main widgets' names (TradeMainWidget, StockOptionTradeMainWidget)
        TrdMainWindow = MainTrade, OrderShortcutWidget = OrderBox, ChangePwdWindow = SettleQryAndMfyPwd, TransferWindow = TranferAccount, CFMMCWindow = CFMMC, TrendBSMark = AccountAnalyze,
        ProfitAndLossWindow = StockOptionMainTrade, ModifyPasswordWindow = StockOptionSettleQryAndMfyPwd, TransferAccountWindow = StockOptionTranferAccount, ModifyCFMMC = StockOptionCFMMC, AccountAnalyzeWindowForOption = AccountAnalyze,
    }
}
