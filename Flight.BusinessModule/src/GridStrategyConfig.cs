namespace Flight.BusinessModule
{
    using Base;

    /// <summary>
    /// Settings for one grid run, used by both live and backtest.
    /// </summary>
    public class GridStrategyConfig
    {
        public string Symbol { get; set; }
        public Exchange_F Exchange { get; set; }

        public OrderSide OpenOrderSide { get; set; }

        /// <summary>
        /// 开仓价格
        /// </summary>
        public double OpenPrice { get; set; }

        public OrderType OrderType { get; set; }

        /// <summary>
        /// 每次下单数量
        /// </summary>
        public int Volume { get; set; }

        /// <summary>
        /// 上涨间距
        /// </summary>
        public int LongPoint { get; set; }

        /// <summary>
        /// 下跌间距
        /// </summary>
        public int ShortPoint { get; set; }

        /// <summary>
        /// Position in lots at which new grid opens stop.
        /// </summary>
        public int MaxPosition { get; set; }

        /// <summary>
        /// 运行次数
        /// </summary>
        public int RunTimes { get; set; }

        /// <summary>
        /// 止损配置
        /// </summary>
        public StrategyStopConfig StopConfig { get; set; }

        /// <summary>
        /// 自动平仓
        /// </summary>
        public bool AutoClose { get; set; }
    }
}
