using Flight.Base;

namespace Flight.TradeCenter.Strategy
{
    /// <summary>
    /// Settings for one grid run: open once, then keep entry and exit orders LongPoint or
    /// ShortPoint price steps away, capped by MaxPosition and stopped by RunTimes or StopConfig.
    /// </summary>
    public class GridStrategyConfig
    {
        public string Symbol { get; set; }
        /// <summary>
        /// Only SHFE and INE make closing orders use Offset.CloseT; every other exchange uses
        /// Offset.Close.
        /// </summary>
        public Exchange_F Exchange { get; set; }
        /// <summary>
        /// 单边开仓方向
        /// </summary>
        public OrderSide OpenOrderSide { get; set; }
        /// <summary>
        /// 开仓下单价格
        /// </summary>
        public double OpenPrice { get; set; }
        /// <summary>
        /// 开仓委托类型
        /// </summary>
        public OrderType OrderType { get; set; }
        /// <summary>
        /// 开仓数量
        /// </summary>
        public int Volume { get; set; }
        /// <summary>
        /// 多单点数
        /// </summary>
        public int LongPoint { get; set; }
        /// <summary>
        /// 空单点数
        /// </summary>
        public int ShortPoint { get; set; }
        /// <summary>
        /// 最大持单数量
        /// </summary>
        public int MaxPosition { get; set; }
        /// <summary>
        /// 循环次数 0 一直循环
        /// </summary>
        public int RunTimes { get; set; }
        /// <summary>
        /// 止损止赢参数
        /// </summary>
        public StrategyStopConfig StopConfig { get; set; }
        /// <summary>
        /// 自动清仓
        /// </summary>
        public bool AutoClose { get; set; }
    }
}
