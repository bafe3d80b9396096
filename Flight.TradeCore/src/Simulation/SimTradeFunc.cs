namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// 场景中交易请求系统功能枚举值
    /// </summary>
    public class SimTradeFunc
    {
        /**
         * 连接服务器
         */
        public const int FRONT_CONNECT = 1;
        /**
         * 断开服务器
         */
        public const int FRONT_DISCONNECT = 2;
        /**
         * 登录系统
         */
        public const int LOGIN = 3;
        /**
         * 登录指定账户
         */
        public const int LOGIN_ACCOUNT = 4;

        /// <summary>
        /// 客户账户被杀
        /// </summary>
        public const int CLIENT_ACCOUNT_KILLED = 5;

        #region 信息查询
        /**
         * 查询资金账户
         */
        public const int QUERY_ASSERT = 20;
        /**
         * 查询委托信息
         */
        public const int QUERY_ORDER = 21;
        /**
         * 查询交易成交记录
         */
        public const int QUERY_TRADE = 22;
        /**
         * 查询投资者持仓
         */
        public const int QUERY_POSITION = 23;
        /**
         * 查询投资者持仓明细
         */
        public const int QUERY_POSITION_DETAIL = 24;
        /**
         * 查询交易手续费
         */
        public const int QUERY_COMMISSION_RATE = 25;
        /**
         * 查询保证金率
         */
        public const int QUERY_MARGIN_RATE = 26;
        /**
         * 查询报单合约
         */
        public const int QUERY_INSTRUMENT = 27;
        /**
         * 查询银期签约关系
         */
        public const int QUERY_CONTRACT_BANK = 28;
        /**
         * 查询银行账户
         */
        public const int QUERY_ACCOUNT_REGISTER = 29;
        /**
         * 查询转账流水
         */
        public const int QUERY_TRANSFERSERIAL = 30;
        /**
         * 查询银行余额
         */
        public const int QUERY_BANK_ACCOUNT_MONEY = 31;
        #endregion

        /**
        * 银行转期货
        */
        public const int FROM_BANK_TO_FUTURES = 20 + 12;
        /**
         * 期货转银行
         */
        public const int FROM_FUTURES_TO_BANK = 21 + 12;

        #region 信息回调
        /**
         * 委托回报
         */
        public const int ORDER_EVENT = 22 + 12;
        /**
         * 成交回报
         */
        public const int TRADE_EVENT = 23 + 12;
        /**
         * 撤单失败
         */
        public const int CANCEL_ORDER_ERROR = 24 + 12;
        /**
         * 发送委托
         */
        public const int ORDER_INSERT = 25 + 12;
        /**
         * 发送撤单
         */
        public const int ORDER_CANCEL = 26 + 12;
        #endregion

        /**
         * 投资者结算信息确认
         */
        public const int CONFIRM_SETTLEMENTINFO = 27 + 12;
        /**
         * 结算信息
         */
        public const int QUERY_SETTLEMENTINFO = 28 + 12;
        /**
         * 结算信息，查询投资者结算结果的确认
         */
        public const int QUERY_SETTLEMENTINFO_CONFIRM = 29 + 12;

        #region 期权特有

        /**
         * 请求查询期权合约手续费
         */
        public const int QUERY_OPTIONCOST = 28 + 22;

        /**
         * 查询行权信息
         */
        public const int QUERY_EXECORDER = 28 + 23;

        /**
         * 发送行权请求
         */
        public const int EXECORDERINSERT = 28 + 24;

        /**
         * 发送行权撤单请求
         */
        public const int EXECORDERCANCEL = 28 + 25;


        /**
         * 行权回报
         */
        public const int ONEXECORDER= 28 + 26;

        /**
         * 行权撤单回报
         */
        public const int ONEXECORDERCANCEL = 28 + 27;

        #endregion
    }
}
