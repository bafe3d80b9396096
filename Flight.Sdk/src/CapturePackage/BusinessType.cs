using System.ComponentModel;
using System.Text.Json;
using Jalsavan.Sdk.DataBase;

namespace Flight.Sdk.CapturePackage
{
    /// <summary>
    /// The members after Init take consecutive values in declaration order, so inserting or
    /// reordering members shifts every later number; stored or transmitted numeric values would
    /// then map to different members. Each Description holds the readable label shown for that kind
    /// of request or notification.
    /// </summary>
    public enum BusinessType
    {
        /// <summary>
        /// 初始化
        /// </summary>
        [Description("初始化")]
        Init = 0,

        /// <summary>
        /// 查询合约信息
        /// </summary>
        [Description("查询合约")]
        GetContractInfo,
        /// <summary>
        /// 查询期货合约保证金
        /// </summary>
        [Description("查询期货保证金")]
        GetContractMargin,
        /// <summary>
        /// 查询期权交易费用
        /// </summary>
        [Description("查询期权交易费用")]
        GetOptionTradeCost,
        /// <summary>
        /// 查询合约手续费
        /// </summary>
        [Description("查询手续费")]
        GetContractCommision,


        /// <summary>
        /// 查询资金账户信息
        /// </summary>
        [Description("查询资金")]
        GetAssestInfo,
        /// <summary>
        /// 查询交易委托信息
        /// </summary>
        [Description("查询委托")]
        GetOrderInfo,
        /// <summary>
        /// 查询持仓信息
        /// </summary>
        [Description("查询持仓")]
        GetPosition,
        /// <summary>
        /// 查询持仓明细信息
        /// </summary>
        [Description("查询持仓明细")]
        GetPositionDetail,
        /// <summary>
        /// 查询交易成交信息
        /// </summary>
        [Description("查询成交")]
        GetTradeInfo,
        



        /// <summary>
        /// 期货公司功能模块-通知
        /// </summary>
        [Description("期货公司通知")]
        GetNoticeInfo,
        /// <summary>
        /// 银行余额查询
        /// </summary>
        [Description("银行余额")]
        GetBankBalance,
        /// <summary>
        /// 可签约银行
        /// </summary>
        [Description("签约银行")]
        GetContractBanks,
        /// <summary>
        /// 银期转账明细查询
        /// </summary>
        [Description("银期转账明细")]
        GetTransferSerial,

        /// <summary>
        /// 修改资金密码
        /// </summary>
        [Description("修改资金密码")]
        ModifyFundAccountPassword,
        /// <summary>
        /// 修改交易密码
        /// </summary>
        [Description("修改交易密码")]
        ModifyUserPassword,

        /// <summary>
        /// 请求银行营业转期货
        /// </summary>
        [Description("银转期")]
        ReqBankToBroker,
        /// <summary>
        /// 请求期货营业转银行
        /// </summary>
        [Description("期转银")]
        ReqBrokerToBank,



        /// <summary>
        /// 下单
        /// </summary>
        [Description("下单")]
        SendOrder,
        /// <summary>
        /// 撤单
        /// </summary>
        [Description("撤单")]
        CancelOrder,



        /// <summary>
        /// 查询结算单有无确认
        /// </summary>
        [Description("查询结算单有无确认")]
        GetSettlementInfoConfirm,
        /// <summary>
        /// 查询结算单
        /// </summary>
        [Description("查询结算单")]
        GetSettlementInfo,
        /// <summary>
        /// 请求结算单确认
        /// </summary>
        [Description("确认结算单")]
        SettlementInfoConfirm,
        /// <summary>
        /// 风控信息
        /// </summary>
        [Description("保证金监控中心")]
        GetCFMMCTradingAccountToken,

        /// <summary>
        /// 查询行权指令
        /// </summary>
        [Description("查询行权")]
        GetExecOrder,
        /// <summary>
        /// 行权指令
        /// </summary>
        [Description("行权")]
        SendExecOrder,
        /// <summary>
        /// 撤销行权指令
        /// </summary>
        [Description("撤销行权")]
        CancelExecOrder,



        /// <summary>
        /// 发起询价请求
        /// </summary>
        [Description("发起询价请求")]
        SendForQuote,
        /// <summary>
        /// 查询询价信息
        /// </summary>
        [Description("查询询价")]
        GetForQuote,


        /// <summary>
        /// 连接测速
        /// </summary>
        [Description("连接测速")]
        Connect,
        /// <summary>
        /// 查询投资者信息
        /// </summary>
        [Description("查询投资者信息")]
        GetInvestorInfo,
        /// <summary>
        /// 查询柜台交易参数
        /// </summary>
        [Description("查询柜台交易参数")]
        GetCounterTradeConfig,

        /// <summary>
        /// 委托回报
        /// </summary>
        [Description("委托回报")]
        OrderChanged,
        /// <summary>
        /// 成交回报
        /// </summary>
        [Description("成交回报")]
        TradeChanged,
        /// <summary>
        /// 银期转账通知
        /// </summary>
        [Description("银期转账通知")]
        BankBrokerChanged,
        /// <summary>
        /// 交易信息通知
        /// </summary>
        [Description("交易消息通知")]
        Notify,
        /// <summary>
        /// 初始化
        /// </summary>
        [Description("初始化完成")]
        HasInited,
        /// <summary>
        /// 错误通知
        /// </summary>
        [Description("错误通知")]
        OnError,
        /// <summary>
        /// 断连
        /// </summary>
        [Description("断连")]
        OnDisConnected,
        /// <summary>
        /// 连接建立
        /// </summary>
        [Description("创建连接")]
        OnConnected,

        /// <summary>
        /// 行权委托回报
        /// </summary>
        [Description("行权委托回报")]
        ExecOrderChanged,

        /// <summary>
        /// From here the members cover condition orders. They carry only a Description with no doc
        /// comment, and their short names such as Create and Cancel are distinct from the plain
        /// order members SendOrder and CancelOrder above.
        /// </summary>
        [Description("创建条件单")]
        Create,
        [Description("创建嵌套条件单")]
        CreateNest,
        [Description("查询条件单")]
        Query,
        [Description("取消条件单")]
        Cancel,
        [Description("删除条件单")]
        Delete,
        [Description("修改条件单")]
        Modify,
        [Description("修改嵌套条件单")]
        ModifyNest,
        [Description("暂停条件单")]
        Pause,
        [Description("启动条件单")]
        Start,
        /// <summary>
        /// Lists the orders tied to a nested condition order.
        /// </summary>
        [Description("查询嵌套条件单关联委托")]
        QueryNestOrders,
        /// <summary>
        /// Changes the price of an order tied to a nested condition order.
        /// </summary>
        [Description("嵌套条件单关联委托改价")]
        NestOrderAlterPrice,
        /// <summary>
        /// Signals that condition-order setup has finished, separate from HasInited for the main
        /// connection.
        /// </summary>
        [Description("条件单初始化完成")]
        CondiInited,

        /// <summary>
        /// The members from here on are change notifications for condition orders, stop-loss and
        /// take-profit orders, and trigger prices, not requests.
        /// </summary>
        [Description("条件单更新")]
        CondiOrderChanged,
        [Description("止损止盈更新")]
        StopOrderChanged,
        [Description("触发价更新")]
        TriggerPriceChanged,
        /// <summary>
        /// Raised when an order placement creates a condition order linked to it.
        /// </summary>
        [Description("委托关联条件单创建")]
        OnOrderRelativeConditionCreated,
    }

}
