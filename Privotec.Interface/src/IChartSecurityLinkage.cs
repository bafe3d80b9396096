using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// K线图联动设置接口
    /// </summary>
    public interface IChartSecurityLinkage
    {
        /// <summary>
        /// <para>设置联动</para>
        /// <para name="sourceRange">缩放联动别的图，redrawtranslation</para>
        /// <para name="security">演化后的合约</para>
        /// </summary>
        void SetSecurityLink(ChartLinkageRangeParam sourceRange, Security security);

        /// <summary>
        /// 联动属性
        /// </summary>
        ChartLinkageRangeParam ChartLinkagePara { get; }
    }
}
