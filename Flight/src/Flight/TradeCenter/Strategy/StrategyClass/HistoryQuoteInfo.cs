using System;

namespace Flight.TradeCenter.Strategy.StrategyClass
{
    /// <summary>
    /// 历史分笔数据
    /// </summary>
    public class HistoryQuoteInfo
    {
        //时间
        public DateTime DateTime { get; set; }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// 最新量
        /// </summary>
        public int LastVolume { get; set; }
    }
}
