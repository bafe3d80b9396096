/*
 * Chart event arguments for a change of overlaid securities: the list of securities, a map from
 * each security to its name strings, the base security, and trend and replot flags, all get-only.
 */
using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface.CustomizedArgs
{
    public class VarityOverlappingEventArgs : ChartEventArgs
    {
        public List<Security> OverlappedSecurities { get; }

        public Dictionary<Security, List<string>> SecurityNameDic { get; }

        public bool IsReplot { get; }

        /// <summary>
        /// 基础证券 当IsTrend==false时 为主图证券 当IsTrend==true时 为叠加证券
        /// </summary>
        public Security BaseSecurity { get; }

        public bool IsTrend { get; }

        /// <summary>
        /// isReplot is optional and defaults to false. The list and dictionary are stored by
        /// reference, not copied.
        /// </summary>
        public VarityOverlappingEventArgs(bool isTrend, List<Security> securities, Dictionary<Security, List<string>> securityNameDic, Security baseSecurity, bool isReplot = false)
        {
            this.IsTrend = isTrend;
            this.OverlappedSecurities = securities;
            this.SecurityNameDic = securityNameDic;
            this.BaseSecurity = baseSecurity;
            this.IsReplot = isReplot;
        }
    }
}
