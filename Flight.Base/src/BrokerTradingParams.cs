/*
 * Trading parameters kept per broker; holds just the algorithm used for position profit and loss.
 */
using System.Text.Json.Serialization;

namespace Flight.Base
{
    public class BrokerTradingParams
    {
        /// <summary>
        /// 持仓计算盈亏的算法
        /// </summary>
        public ProfitAlgorithm ProfitAlgorithm { set; get; }
    }
}
