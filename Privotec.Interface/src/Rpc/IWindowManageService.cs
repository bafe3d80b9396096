using Flight.Base;
using ProtoBuf;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Opens the trade settings window and the indicator dialog.
    /// </summary>
    public interface IWindowManageService
    {
        /// <summary>
        /// Both arguments are optional. A null account and the Basic page are the defaults.
        /// </summary>
        void ShowTradeSettingWindow(BrokerAccount brokerAccount = null, SettingType settingType = SettingType.Basic);

        /// <summary>
        /// 展示指标弹框
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="period"></param>
        /// <param name="indicatorId"></param>
        /// <param name="indicatorBtnList"></param>
        /// <param name="fromType"></param>
        /// <param name="security"></param>
        Task ShowIndicatorWinAsync(string pageName, PeriodDto period, string indicatorId, IndicatorManagerBtnListDto indicatorBtnList, IndicatorManagerFromType fromType, SecurityDto security);
    }

    /// <summary>
    /// 指标弹框归属页面类型
    /// </summary>
    [ProtoContract]
    public enum IndicatorManagerFromType
    {
        /// <summary>
        /// 行情页面指标点击
        /// </summary>
        [ProtoEnum(Name = "QuotationPage")]
        QuotationPage = 0,
        /// <summary>
        /// 指标选择器详情图标点击
        /// </summary>
        [ProtoEnum(Name = "IndicatorSelectorPopoup")]
        IndicatorSelectorPopoup = 1,
        /// <summary>
        /// 策略通知
        /// </summary>
        [ProtoEnum(Name = "IndicatorNoticePage")]
        IndicatorNoticePage = 2,
        /// <summary>
        /// 策略广场
        /// </summary>
        [ProtoEnum(Name = "IndicatorSquarePage")]
        IndicatorSquarePage = 3,
        /// <summary>
        /// 策略运行
        /// </summary>
        [ProtoEnum(Name = "IndicatorStrategyRunPage")]
        IndicatorStrategyRunPage = 4
    }

    /// <summary>
    /// 设置类型
    /// </summary>
    [ProtoContract]
    public enum SettingType
    {
        /// <summary>
        /// 通用设置
        /// </summary>
        [Description("通用")]
        [ProtoEnum(Name = "General")]
        General = 0,
        /// <summary>
        /// 基本
        /// </summary>
        [Description("基本设置")]
        [ProtoEnum(Name = "Basic")]
        Basic,
        /// <summary>
        /// 默认手数
        /// </summary>
        [Description("默认手数")]
        [ProtoEnum(Name = "DefaultLots")]
        DefaultLots,
        /// <summary>
        /// 超价
        /// </summary>
        [Description("超价")]
        [ProtoEnum(Name = "OverPrice")]
        OverPrice,
        /// <summary>
        /// 追价
        /// </summary>
        [Description("追价")]
        [ProtoEnum(Name = "FollowPrice")]
        FollowPrice,
        /// <summary>
        /// 交易安全
        /// </summary>
        [Description("交易安全")]
        [ProtoEnum(Name = "Security")]
        Security,
        /// <summary>
        /// 预埋单
        /// </summary>
        [Description("条件单")]
        [ProtoEnum(Name = "Condition")]
        Condition = 6,
        /// <summary>
        /// 止损止盈
        /// </summary>
        [Description("止损止盈")]
        [ProtoEnum(Name = "StopOrder")]
        StopOrder = 7,
        /// <summary>
        /// 键盘下单
        /// </summary>
        [Description("键盘下单")]
        [ProtoEnum(Name = "KeyBoardOrder")]
        KeyBoardOrder = 8,
        /// <summary>
        /// 鼠标下单
        /// </summary>
        [Description("旋风下单")]
        [ProtoEnum(Name = "MouseOrder")]
        MouseOrder = 9,

        /// <summary>
        /// 期货交易
        /// </summary>
        [Description("期货交易")]
        [ProtoEnum(Name = "Future")]
        Future = 10,

        /// <summary>
        /// 期权交易
        /// </summary>
        [Description("期权交易")]
        [ProtoEnum(Name = "Option")]
        Option = 20,

        /// <summary>
        /// 股票期权交易
        /// </summary>
        [Description("股票期权交易")]
        [ProtoEnum(Name = "StockOption")]
        StockOption = 21,

        /// <summary>
        /// 证券现货
        /// </summary>
        [Description("证券现货")]
        [ProtoEnum(Name = "Stock")]
        Stock = 22,

        // Names callers use that match no member above.
        预下单设置,
        // the page names Flight.Product's settings windows spell (Flight.Product declared its own copy of this enum)
        [Description("通用")] eGeneral = General, [Description("通用")] 玩法设置 = General, [Description("基本设置")] eBasic = Basic, [Description("基本设置")] 首页 = Basic,
        [Description("基本设置")] Favorite = Basic, [Description("默认手数")] eDefaultLots = DefaultLots, [Description("默认手数")] 默认开仓 = DefaultLots, [Description("超价")] eOverPrice = OverPrice,
        [Description("超价")] 超价设置 = OverPrice, [Description("追价")] eFollowPrice = FollowPrice, [Description("交易安全")] eSafe = Security, [Description("交易安全")] 委托提示 = Security,
        [Description("条件单")] eConditionSetting = Condition, [Description("条件单")] ConditionOperateTradeSettingPage = Condition, [Description("止损止盈")] eStopOrderSetting = StopOrder, [Description("键盘下单")] eHotKeyOrder = KeyBoardOrder,
        [Description("旋风下单")] eMouseOrder = MouseOrder, [Description("期货交易")] eFuturesAndStockOptions = Future, [Description("期权交易")] eOption = Option, [Description("股票期权交易")] 股票期权交易 = StockOption,
        [Description("证券现货")] 股票交易 = Stock,
        // the pages Flight.Product's boards open: the trade settings, the stop and condition pages, the keyboard and mouse ("accelerated") order pages
        [Description("通用")] TradeSetting = General, [Description("止损止盈")] StopOrderSetting = StopOrder, [Description("条件单")] ConditionOrderSetting = Condition,
        [Description("键盘下单")] KeyBoardParaSetting = KeyBoardOrder, [Description("键盘下单")] KeyboardOrdering = KeyBoardOrder, [Description("旋风下单")] AcceleratedOrder = MouseOrder,
    }
}
