namespace Flight.Sdk
{
    public class PersongConfigKeys
    {
        /// <summary>
        /// These values are the stored setting names; renaming a value orphans what users have
        /// already saved.
        /// </summary>
        public const string MarketGear = "MarketGear";

        public const string EmbedMode = "EmbedMode";

        //个股配置键
        public const string StockOptionWindowSize = "StockOptionWindowSize";
        /// <summary>
        /// Window size and point are stored under separate keys for the stock option window.
        /// </summary>
        public const string StockOptionWindowPoint = "StockOptionWindowPoint";
        //个股键盘下单配置键
        public const string OrderWidgetHeight = "OrderWigetHeight";

        //窗体配置键
        public const string WindowSize = "WindowSize";
        /// <summary>
        /// Main window geometry, kept apart from the stock option window keys above.
        /// </summary>
        public const string WindowPoint = "WindowPoint";

        /// <summary>
        /// 交易窗体布局索引
        /// </summary>
        public const string TraderLayoutIndexNew = "TraderLayoutIndexNew";
        /// <summary>
        /// The New key sits beside the old one, so both names stay in use and must not be merged.
        /// </summary>
        public const string TraderLayoutIndex = "TraderLayoutIndex";

        /// <summary>
        /// 条件单设置弹窗窗口位置
        /// </summary>
        public const string ConditionLineSetWindowPoint = "ConditionLineSetWindowPoint";
        /// <summary>
        /// 是否显示反向提醒弹窗
        /// </summary>
        public const string IsShowReverseConditionTip = "IsShowReverseConditionTip";
        /// <summary>
        /// A second key for the same tip, so that clearing one does not affect the other.
        /// </summary>
        public const string IsShowReverseConditionTipNew = "IsShowReverseConditionTipNew";
        /// <summary>
        /// 键盘下单窗体位置
        /// </summary>
        public const string KeyBoardWindowPoint = "KeyBoardWindowPoint";

        /// <summary>
        /// 键盘下单展开方向
        /// </summary>
        public const string KeyBoardExpand = "KeyBoardExpand";
        /// <summary>
        /// 键盘下单紧凑模式
        /// </summary>
        public const string KeyBoardEmed = "KeyBoardEmed";
        #region 快手下单配置
        /// <summary>
        /// 快手窗口左右（ True左开， False右开 ）
        /// </summary>
        public const string MouseOrderLeftExpand = "MouseOrderLeftExpand";
        /// <summary>
        /// 快手窗口上下（ True上开， False下开 ）
        /// </summary>
        public const string MouseOrderTopExpand = "MouseOrderTopExpand";
        /// <summary>
        /// 最新价中线
        /// </summary>
        public const string MouseOrderLastPriceIsCenter = "MouseOrderLastPriceIsCenter";
        /// <summary>
        /// 1:全部展示 2：数量优先 3：价格优先
        /// </summary>
        public const string MouseOrderGridType = "MouseOrderGridType";
        /// <summary>
        /// 1:开平布局（ 全部买开，卖开，买平，卖平 ） 2:多空布局（ 全部买开，卖开，买平，卖平 ）
        /// </summary>
        public const string MouseOrderOpenClose = "MouseOrderOpenClose";
        /// <summary>
        /// 买开指令类型
        /// </summary>
        public const string MouseOrderTradingInstructions = "MouseOrderTradingInstructions";
        /// <summary>
        /// 买开自动保险
        /// </summary>
        public const string MouseOrderInsure = "MouseOrderInsure";
        /// <summary>
        /// 补仓-保险
        /// </summary>
        public const string RepositionOrderInsure = "RepositionOrderInsure";
        /// <summary>
        /// 补仓-买开指令
        /// </summary>
        public const string RepositionOrderOpenInstructions = "RepositionOrderOpenInstructions";
        /// <summary>
        /// 补仓-卖平指令
        /// </summary>
        public const string RepositionOrderCloseInstructions = "RepositionOrderCloseInstructions";
        /// <summary>
        /// 补仓-窗口位置
        /// </summary>
        public const string MouseWindowPoint = "MouseWindowPoint";
        /// <summary>
        /// 补仓-窗口大小
        /// </summary>
        public const string MouseWindowSize = "MouseWindowSize";
        /// <summary>
        /// 补仓-表格列宽
        /// </summary>
        public const string MouseWindowColumnWidth = "MouseWindowColumnWidth";
        /// <summary>
        /// 智能交易
        /// </summary>
        public const string SmartTradeNew = "SmartTradeNew";
        #endregion
        /// <summary>
        /// 智能交易提示
        /// </summary>
        public const string FirstUseTradeDrawline = "FirstUseTradeDrawline";
        /// <summary>
        /// 条件单新手引导提示
        /// </summary>
        public const string FirstUseConditionTrade = "FirstUseConditionTrade";
        /// <summary>
        /// 止损止盈 新手引导提示
        /// </summary>
        public const string FirstUseStopOrderTrade = "FirstUseStopOrderTrade";

        /// <summary>
        /// 是否展示智能交易对锁-弹窗提示
        /// </summary>
        public const string IsShowHedgeTips = "IsShowHedgeTips";

        /// <summary>
        /// 是否展示交易主菜单-融合模式的红点功能提示
        /// </summary>
        public const string IsShowMergeModeRedPoint = "IsShowMergeRedPoint";
    }
}
