using System.ComponentModel;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// 触发方式枚举配置
    /// </summary>
    public enum ConditionEntry
    {
        /// <summary>
        /// 条件单中心-所有枚举集合(内部使用)
        /// </summary>
        All = 0x0000,
        /// <summary>
        /// 价格条件单
        /// </summary>
        Price = 0x0001,
        /// <summary>
        /// 时间条件单
        /// </summary>
        Time = 0x0002,
        /// <summary>
        /// 动态追踪止损盈
        /// </summary>
        DynamicTrack = 0x0003,
        /// <summary>
        /// 保本止损盈
        /// </summary>
        BreakEvent = 0x0004,
        /// <summary>
        /// 开仓止损盈
        /// </summary>
        StopOpen = 0x0005,
        /// <summary>
        /// 条件单附加止损盈委托单
        /// </summary>
        ConditionAddStopOrder = 0x0006,
        /// <summary>
        /// 自动止损盈单
        /// </summary>
        AutoStop = 0x0007,
        /// <summary>
        /// 反手单
        /// </summary>
        Reverse = 0x0008,
        /// <summary>
        /// 期权组合保证金单
        /// </summary>
        Option = 0x0009,
        /// <summary>
        /// 换仓条件单
        /// </summary>
        Reposition = 0x000A,
        /// <summary>
        /// 套利期权单
        /// </summary>
        SerialOption = 0x000B,
        /// <summary>
        /// 主连合约
        /// </summary>
        MaFuture = 0x000C
    }

    /// <summary>
    /// 条件单状态-与服务端对应
    /// </summary>
    public enum ConditionStatus
    {
        /// <summary>
        /// 已入库-数据库已保存
        /// </summary>
        [Description("运行中")]
        Running = 0,
        /// <summary>
        /// 暂停
        /// </summary>
        [Description("已暂停")]
        Paused = 1,
        /// <summary>
        /// 触发
        /// </summary>
        [Description("已触发")]
        Triggered = 2,
        /// <summary>
        /// 自动取消
        /// </summary>
        [Description("已取消")]
        Canceled = 3,
        /// <summary>
        /// 过期失效
        /// </summary>
        [Description("已过期")]
        Expired = 4,
        /// <summary>
        /// 错误状态-操作错误
        /// </summary>
        [Description("错误")]
        Error = 5,
        /// <summary>
        /// 委托错误-条件单委托出错
        /// </summary>
        [Description("委托错误")]
        OrderError = 6,
        /// <summary>
        /// 满足条件，有组合单未触发
        /// </summary>        
        Valid= 10,
        /// <summary>
        /// 已满足条件，已执行交易逻辑
        /// </summary>
        HasOrder = 13,
        /// <summary>
        /// 关联的组合单被触发，本单作废
        /// </summary>
        Disabled=14,
        /// <summary>
        /// 删除
        /// </summary>
        Deleted=15
    }

    /// <summary>
    /// 条件单类型
    /// </summary>
    public enum ConditionType
    {
        /// <summary>
        /// 价格条件单
        /// </summary>
        [Description("价格条件单")]
        Price = 0,
        /// <summary>
        /// 时间条件单
        /// </summary>
        [Description("时间条件单")]
        Time = 1,
        /// <summary>
        /// 时间价格条件单
        /// </summary>
        [Description("时间价格条件单")]
        TimePrice = 2,
        /// <summary>
        /// 时间条件单
        /// </summary>
        [Description("时间条件单")]
        TimeOpenTrade = 3
    }

    /// <summary>
    /// 限价止损止盈的止损止盈值的基准价格
    /// </summary>
    public enum LimitStopBasePrice
    {
        /// <summary>
        /// 第一批成交价
        /// </summary>
        [Description("第一批成交价")]
        FirstTradePrice = 0,
        /// <summary>
        /// 开仓委托发出时对价
        /// </summary>
        [Description("开仓委托发出时对价")]
        CPTWhenOpen = 1
    }

    /// <summary>
    /// 响应方法类型
    /// </summary>
    public enum RspMethodType
    {
        /// <summary>
        /// 前置连接
        /// </summary>
        FRONT_CONNECT = 1,
        /// <summary>
        /// 前置断开
        /// </summary>
        FRONT_DISCONNECT = 2,
        /// <summary>
        /// 登录
        /// </summary>
        LOGIN = 3,
        /// <summary>
        /// 资金账号登录
        /// </summary>
        LOGIN_ACCOUNT = 4,
        /// <summary>
        /// 客户端被杀
        /// </summary>
        CLIENT_ACCOUNT_KILLED = 5,

        /// <summary>
        /// 创建条件单
        /// </summary>
        CONDITION_INSERT_ORDER = 100,

        /// <summary>
        /// 查询条件单
        /// </summary>
        CONDITION_QUERY_ORDER = 101,

        /// <summary>
        /// 批量查询条件单
        /// </summary>
        CONDITION_MULTI_QUERY_ORDER = 102,

        /// <summary>
        /// 暂停条件单
        /// </summary>
        CONDITION_PAUSE_ORDER = 103,

        /// <summary>
        /// 修改条件单
        /// </summary>
        CONDITION_MODIFY_ORDER = 104,

        /// <summary>
        /// 恢复条件单
        /// </summary>
        CONDITION_ACTIVE_ORDER = 105,

        /// <summary>
        /// 删除条件单
        /// </summary>
        CONDITION_DELETE_ORDER = 106,

        /// <summary>
        /// 撤销条件单
        /// </summary>
        CONDITION_CANCEL_ORDER = 107,
        /// <summary>
        /// 条件单状态改变 
        /// </summary>
        CONDITION_ORDER_EVENT = 108,
        /// <summary>
        /// 成交记录事件
        /// </summary>
        CONDITION_TRADE_EVENT = 109,

        /// <summary>
        /// 触发记录事件
        /// </summary>
        CONDITION_TRIGGER_EVENT = 110,

        /// <summary>
        /// 行情变化事件
        /// </summary>
        CONDITION_CHANGED_EVENT = 111,

        /// <summary>
        /// 添加组合条件合约
        /// </summary>
        COMPLEX_CONDITION_INSERT = 112,

        /// <summary>
        /// 查询组合条件关联的条件单
        /// </summary>
        COMPLEX_CONDITION_QUERY = 113,

        /// <summary>
        /// 修改组合条件单
        /// </summary>
        COMPLEX_CONDITION_MODIFY = 114,

        /// <summary>
        /// 组合条件触发
        /// </summary>
        COMPLEX_CONDITION_EVENT = 115,

        /// <summary>
        /// 条件单关联的计数器报价
        /// </summary>
        CONDITION_TRIGGERPRICE_EVENT = 116,

        /// <summary>
        /// 查询组合条件关联的委托单
        /// </summary>
        COMPLEX_CONDITION_ORDER_QUERY = 117,

        /// <summary>
        /// 组合条件关联委托单改价
        /// </summary>
        COMPLEX_CONDITION_ALTER_PRICE = 118,

        /// <summary>
        /// 组合条件关联委托单已委托
        /// </summary>
        COMPLEX_CONDITION_ENTRUST_EVENT = 119,

        /// <summary>
        /// 组合条件关联委托单委托失败
        /// </summary>
        COMPLEX_CONDITION_FAILED_EVENT = 120,

        /// <summary>
        /// 组合条件关联委托单撤单失败
        /// </summary>
        COMPLEX_CONDITION_ALTER_PRICE_CANCEL_ERROR_EVENT = 121,

        /// <summary>
        /// 创建续移仓单
        /// </summary>
        INSERT_REPOSITION_ORDER = 122,

        /// <summary>
        /// 取消续移仓单
        /// </summary>
        Cancel_REPOSITION_ORDER = 123,

        /// <summary>
        /// 查询续移仓单
        /// </summary>
        Query_REPOSITION_ORDER = 124,

        /// <summary>
        /// 续移仓单推送
        /// </summary>
        REPOSITION_ORDER_Notify = 125
    }

    /// <summary>
    /// 设置条件类型
    /// </summary>
    public enum SetCondOrderType
    {
        /// <summary>
        /// 创建
        /// </summary>
        [Description("创建")]
        Create = 0,
        /// <summary>
        /// 修改
        /// </summary>
        [Description("修改")]
        Modify = 1,
        /// <summary>
        /// 激活
        /// </summary>
        [Description("激活")]
        ReActive = 2,
    }

    /// <summary>
    /// 智能条件单数据来源
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        /// 综合交易平台PC端
        /// </summary>
        PC = 0,

        /// <summary>
        /// 综合交易平台APP端
        /// </summary>
        APP = 1,

        /// <summary>
        /// 外部策略
        /// </summary>
        SDK = 2,

        /// <summary>
        /// 盘面
        /// </summary>
        Trader = 3,

        /// <summary>
        /// 条件单
        /// </summary>
        Condition = 4,

        /// <summary>
        /// Http网关
        /// </summary>
        HttpGateway = 5
    }

    /// <summary>
    /// 止损盈类型
    /// </summary>
    public enum StopOrderType
    {
        /// <summary>
        /// 不设置
        /// </summary>
        [Description("不设置")]
        None = 0,
        /// <summary>
        /// 限价止损盈
        /// </summary>
        [Description("限价止损止盈")]
        LimitStopOrder = 1,
        /// <summary>
        /// 限价止损
        /// </summary>
        [Description("限价止损")]
        LimitStopLoss = 2,
        /// <summary>
        /// 限价止盈
        /// </summary>
        [Description("限价止盈")]
        LimitStopProfit = 3,
        /// <summary>
        /// 指定价格止损盈
        /// </summary>
        [Description("指定价格止损止盈")]
        PriceStopOrder = 4,
        /// <summary>
        /// 指定价格止损
        /// </summary>
        [Description("指定价格止损")]
        PriceStopLoss = 5,
        /// <summary>
        /// 指定价格止盈
        /// </summary>
        [Description("指定价格止盈")]
        PriceStopProfit = 6,
        /// <summary>
        /// 动态追踪
        /// </summary>
        [Description("动态追踪")]
        DynamicTrack = 7
    }

    /// <summary>
    /// 止盈类型
    /// </summary>
    public enum StopType
    {
        /// <summary>
        /// 止盈
        /// </summary>
        [Description("止盈")]
        StopProfit = 1,
        /// <summary>
        /// 止损
        /// </summary>
        [Description("止损")]
        StopLoss = 2,
        /// <summary>
        /// 保本
        /// </summary>
        [Description("保本")]
        BreakEvent = 3
    }

    /// <summary>
    /// 触发价格类型
    /// </summary>
    public enum TriggerPriceType
    {
        /// <summary>
        /// 任意价
        /// </summary>
        AnyPrice = 0,
        /// <summary>
        /// 限价
        /// </summary>
        LimitPrice = 1,
        /// <summary>
        /// 动态追踪
        /// </summary>
        DynamicTrack = 2
    }
}
