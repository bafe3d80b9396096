using Privotec.Core;
using System.Threading.Tasks;

namespace Drawing.Abstraction.DrawLineToolInterface
{
    /// <summary>
    /// Per-security trading data: the trade multiplier, the minimum price step and the trading
    /// sessions. All calls are asynchronous.
    /// </summary>
    public interface ITradeDataProvider
    {
        /// <summary>
        /// 获取合约交易乘数
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        Task<double> GetTradeUnitHandlerAsync(Security security);

        /// <summary>
        /// 获取合约最小变动价位
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        Task<double> GetPriceStepHandlerAsync(Security security);

        /// <summary>
        /// 获取合约的交易时间段
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        Task<TradeTimeSpanCollection> GetTradeTimeHandlerAsync(Security security);
    }
}
