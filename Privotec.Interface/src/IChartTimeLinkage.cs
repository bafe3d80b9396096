/*
 * Links charts in time. Awaitable calls apply a TimeLinkageParam to the cross line, the visible
 * time range or the time itself, and others locate a candle time and clear the shadow a location
 * leaves. GetLinkageRangeParam reads the chart's range parameters.
 */
using System.Threading.Tasks;

namespace Privotec.Interface
{
    /// <summary>
    /// K线图时间联动设置接口
    /// </summary>
    public interface IChartTimeLinkage
    {
        Task SetCrossLineLink(TimeLinkageParam timeLinkageParam);

        Task SetTimeRangeLink(TimeLinkageParam timeLinkageParam);

        Task SetTimeLink(TimeLinkageParam timeLinkageParam);

        /// <summary>
        /// 获取图联动参数
        /// </summary>
        ChartLinkageRangeParam GetLinkageRangeParam();

        /// <summary>
        /// 定位时间
        /// </summary>
        Task LocateCandleTime(LocateCandleTimeParam param);

        /// <summary>
        /// 清除前面定位时间产生的阴影
        /// </summary>
        void ClearLocateCandleTimeShadow();
    }
}
