using Flight.Base;


namespace Flight.TradeCenter
{
    /// <summary>
    /// Values double as the numeric response kinds sent by the server, so existing numbers must not
    /// change. Members without an explicit value continue from the previous one: FRONT_CONNECT = 1
    /// gives FRONT_DISCONNECT = 2 up to CLIENT_ACCOUNT_KILLED = 5.
    /// </summary>
    public enum RspMethodType : int
    {
        /// <summary>
        /// 连接交易前置、经纪商
        /// </summary>
        FRONT_CONNECT = 1,

        /// <summary>
        /// 交易前置连接断开
        /// </summary>
        FRONT_DISCONNECT,     

        /// <summary>
        /// 系统登录
        /// </summary>
        LOGIN,    

        /// <summary>
        /// 账户登录
        /// </summary>
        LOGIN_ACCOUNT,
 
        /// <summary>
        /// 账户被踢
        /// </summary>
        CLIENT_ACCOUNT_KILLED,

        
        /// <summary>
        /// 委托条件单
        /// </summary>
        CONDITION_INSERT_ORDER = 100,       
              
        /// <summary>
        /// 查询条件单
        /// </summary>
        CONDITION_QUERY_ORDER = 101,

        /// <summary>
        /// 查询多个条件单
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
        /// 启动条件单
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
        /// 条件单事件
        /// </summary>
        CONDITION_ORDER_EVENT = 108,

        /// <summary>
        /// 成交事件
        /// </summary>
        CONDITION_TRADE_EVENT = 109,

        /// <summary>
        /// 触发事件
        /// </summary>
        CONDITION_TRIGGER_EVENT = 110,

        /// <summary>
        /// 事件变化
        /// </summary>
        CONDITION_CHANGED_EVENT,

        
        /// <summary>
        /// 新建复合指令
        /// </summary>
        COMPLEX_CONDITION_INSERT,

        /// <summary>
        /// 查询复合指令委托
        /// </summary>
        COMPLEX_CONDITION_QUERY,

        /// <summary>
        /// 修改复合指令委托
        /// </summary>
        COMPLEX_CONDITION_MODIFY,


        /// <summary>
        /// 复合指令委托推送
        /// </summary>
        COMPLEX_CONDITION_EVENT = 115,

        /// <summary>
        /// 条件单触发价推送
        /// </summary>
        CONDITION_TRIGGERPRICE_EVENT = 116,

        /// <summary>
        /// 组合查询关联订单
        /// </summary>
        COMPLEX_CONDITION_ORDER_QUERY,        
               
        /// <summary>
        /// 复合指令改价、追单
        /// </summary>
        COMPLEX_CONDITION_ALTER_PRICE,
        
        /// <summary>
        /// 关联订单推送
        /// </summary>
        COMPLEX_CONDITION_ENTRUST_EVENT,

        /// <summary>
        /// 复合指令失败事件
        /// </summary>
        COMPLEX_CONDITION_FAILED_EVENT,


        /// <summary>
        /// 复合指令改价事件
        /// </summary>
        COMPLEX_CONDITION_ALTER_PRICE_CANCEL_ERROR_EVENT,

        /// <summary>
        /// 委托追价
        /// </summary>
        INSERT_REPOSITION_ORDER = 122,

        /// <summary>
        /// 撤销追价
        /// </summary>
        Cancel_REPOSITION_ORDER = 123,

        /// <summary>
        /// 查询追价
        /// </summary>
        Query_REPOSITION_ORDER = 124,

        /// <summary>
        /// 追价订单推送
        /// </summary>
        REPOSITION_ORDER_Notify = 125,

    }
}
