using Flight.Base;

namespace Flight.TradeCenter.Strategy
{
    public class StrategyStopConfig
    {
        /// <summary>
        /// 止损方式
        /// </summary>
        public StrategyStopType StopType { get; set; }
        /// <summary>
        /// 价格止损点位
        /// </summary>
        public double StopLossValue { get; set; }
        /// <summary>
        /// 价格止赢点位
        /// </summary>
        public double StopProfitValue { get; set; }
    }

}
