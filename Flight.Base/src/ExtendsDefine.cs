namespace Flight.Base
{
    /// <summary>
    /// One historical trade tick: time, last price and last volume. The lock-close order request
    /// below carries account, symbol, exchange, volume and an int LockType.
    /// </summary>
    public class HistoryQuoteInfo
    {
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// 最新数量
        /// </summary>
        public int LastVolume { get; set; }
    }

    /// <summary>
    /// 锁平仓下单请求参数
    /// </summary>
    public class CoverLockOrderArg
    {
        /// <summary>
        /// 经纪账号
        /// </summary>
        public BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 交易所枚举
        /// </summary>
        public Exchange_F Exchange { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Volume { get; set; }

        /// <summary>
        /// 交易指令
        /// </summary>
        public int LockType { get; set; }
    }


}
