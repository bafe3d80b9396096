using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// K线图周期联动设置接口
    /// 用于多图联动的切换周期，外部显式切换不是此接口
    /// </summary>
    public interface IChartPeriodLinkage
    {
        /// <summary>
        /// <para>设置周期联动</para>
        /// <para name="sourceRange">缩放联动别的图，redrawtranslation</para>
        /// </summary>
        void SetPeriodLink(ChartLinkageRangeParam sourceRange, Period period);

        /// <summary>
        /// 获取联动参数
        /// </summary>
        ChartLinkageRangeParam GetLinkageRangeParam();
    }
}
