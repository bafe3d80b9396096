/*
 * Chart event argument with get-only properties for overlaying securities on a chart: whether the
 * view is a trend chart, the overlaid securities, per-security title lines, the base security and
 * a replot flag.
 */
using Drawing.Abstraction.Interface;
using Privotec.Api.Quotes;
using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 品种叠加的chart事件参数
    /// </summary>
    public class VarityOverlappingEventArgs : ChartEventArgs
    {
        /// <summary>
        /// isReplot is false when omitted; the list and the dictionary are stored by reference, so
        /// their contents can still change, and SecurityNameDic lookups depend on how Security
        /// compares as a key.
        /// </summary>
        public VarityOverlappingEventArgs(bool isTrend,List<Security> securities, Dictionary<Security, List<string>> securityNameDic, Security baseSecurity, bool isReplot = false)
        {
            this.IsTrend = isTrend;
            this.OverlappedSecurities = securities;
            this.SecurityNameDic = securityNameDic;
            this.BaseSecurity = baseSecurity;
            this.IsReplot = isReplot;
        }
        /// <summary>
        /// 叠加的证券
        /// </summary>
        public List<Security> OverlappedSecurities { get; }

        /// <summary>
        /// 标题信息
        /// </summary>
        public Dictionary<Security, List<string>> SecurityNameDic { get; }
        /// <summary>
        /// 用户鼠标右键菜单点击时指定需要重绘
        /// </summary>
        public bool IsReplot { get; }
        /// <summary>
        /// 基准证券
        /// </summary>
        public Security BaseSecurity { get; }
        /// <summary>
        /// 是否是走势图
        /// </summary>
        public bool IsTrend { get; }
    }
}
